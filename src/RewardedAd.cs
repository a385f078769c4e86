/*
 * Checks AdsManager every 5 s and, while a rewarded ad is available, pulses the button between
 * scale 1 and 1.1 in an endless yoyo; when none is available the tween is rewound to its starting
 * scale and killed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RewardedAd : MonoBehaviour
{
    public Color adAvailableColor;

    Image buttonImage;

    /// <summary>
    /// Null means no pulse is running, which keeps repeated checks from stacking tweens.
    /// </summary>
    Tweener tweener;
    void Start()
    {
        buttonImage = GetComponent<Image>();
        InvokeRepeating("CheckRewardedAd", 0f, 5f);
    }

    internal void CheckRewardedAd()
    {
        if (AdsManager.instance.IsRewaredAdAvailable())
        {
            if (tweener == null)
            {
                tweener = transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            if (!AdsManager.instance.IsRewaredAdAvailable())
            {

                tweener?.Rewind();
                tweener?.Kill(false);
                tweener = null;

            }
        }
    }
}
