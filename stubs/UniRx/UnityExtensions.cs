// Stand-in for UniRx's Unity bindings: SubscribeToText on a TextMesh Pro text, Slider.OnValueChangedAsObservable.
using System;
using System.Reactive.Disposables;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, TextMeshProUGUI text)
        {
            return source.Subscribe(x => text.text = x == null ? "" : x.ToString());
        }

        /// <summary>The slider's current value at once, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
        {
            return new SliderValues(slider);
        }

        sealed class SliderValues : IObservable<float>
        {
            readonly Slider slider;
            public SliderValues(Slider slider) { this.slider = slider; }

            public IDisposable Subscribe(IObserver<float> observer)
            {
                observer.OnNext(slider.value);
                UnityAction<float> handler = observer.OnNext;
                slider.onValueChanged.AddListener(handler);
                return Disposable.Create(() => slider.onValueChanged.RemoveListener(handler));
            }
        }
    }
}
