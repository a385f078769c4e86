// Stand-in for EZ Camera Shake: the shaker moves its transform about its rest position by the live shakes,
// each a magnitude faded in and out on game time.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public enum CameraShakeState { FadingIn, FadingOut, Sustained, Inactive }

    public class CameraShakeInstance
    {
        public float Magnitude, Roughness;
        public float ScaleMagnitude = 1f, ScaleRoughness = 1f;
        /// <summary>Removed from the shaker once faded out (one-shots always are).</summary>
        public bool DeleteOnInactive;
        internal readonly bool oneShot;
        float fadeInDuration, fadeOutDuration;
        float fade; // 0..1
        CameraShakeState state;

        /// <summary>A one-shot: fades in, then out, then is removed.</summary>
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude; Roughness = roughness;
            oneShot = true;
            fadeOutDuration = fadeOutTime;
            if (fadeInTime > 0f) { fadeInDuration = fadeInTime; state = CameraShakeState.FadingIn; }
            else { fade = 1f; StartFadeOut(fadeOutTime); }
        }

        /// <summary>Sustained at full magnitude until StartFadeOut.</summary>
        public CameraShakeInstance(float magnitude, float roughness)
        {
            Magnitude = magnitude; Roughness = roughness;
            fade = 1f;
            state = CameraShakeState.Sustained;
        }

        public CameraShakeState CurrentState { get { return state; } }
        public float NormalizedFadeTime { get { return fade; } }
        /// <summary>Magnitude x ScaleMagnitude x the fade.</summary>
        public float CurrentMagnitude { get { return Magnitude * ScaleMagnitude * fade; } }

        public void StartFadeIn(float fadeInTime)
        {
            if (fadeInTime <= 0f) { fade = 1f; state = CameraShakeState.Sustained; return; }
            fadeInDuration = fadeInTime;
            state = CameraShakeState.FadingIn;
        }

        public void StartFadeOut(float fadeOutTime)
        {
            if (fadeOutTime <= 0f || fade <= 0f) { fade = 0f; state = CameraShakeState.Inactive; return; }
            fadeOutDuration = fadeOutTime;
            state = CameraShakeState.FadingOut;
        }

        internal void Advance(float dt)
        {
            if (state == CameraShakeState.FadingIn)
            {
                fade += dt / fadeInDuration;
                if (fade < 1f) return;
                fade = 1f;
                if (oneShot) StartFadeOut(fadeOutDuration); else state = CameraShakeState.Sustained;
            }
            else if (state == CameraShakeState.FadingOut)
            {
                fade -= dt / fadeOutDuration;
                if (fade <= 0f) { fade = 0f; state = CameraShakeState.Inactive; }
            }
        }

        internal bool Gone { get { return state == CameraShakeState.Inactive && (oneShot || DeleteOnInactive); } }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
        Vector3 restPosition;

        /// <summary>The live shakes, for tests.</summary>
        public IReadOnlyList<CameraShakeInstance> ShakeInstances { get { return shakes.AsReadOnly(); } }
        public Vector3 RestPosition { get { return restPosition; } }

        void Awake()
        {
            Instance = this;
            restPosition = transform.localPosition;
        }

        void Update()
        {
            var offset = Vector3.zero;
            foreach (var shake in shakes.ToArray())
            {
                shake.Advance(Time.deltaTime);
                if (shake.Gone) { shakes.Remove(shake); continue; }
                // Roughness and ScaleRoughness are never read, and the offset is a fresh random
                // point each frame, moving the position only. EZ Camera Shake drives the shake
                // with Perlin noise whose speed follows the roughness, and it also rotates the
                // camera.
                offset += Random.insideUnitSphere * shake.CurrentMagnitude;
            }
            transform.localPosition = restPosition + offset;
        }

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            if (shake != null && !shakes.Contains(shake)) shakes.Add(shake);
            return shake;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            return Shake(new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime));
        }

        /// <summary>A sustained shake, fading in from nothing over fadeInTime.</summary>
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness);
            shake.StartFadeOut(0f);
            shake.StartFadeIn(fadeInTime);
            return Shake(shake);
        }
    }

    public static class CameraShakePresets
    {
        /// <summary>A sharp one-shot: no fade-in, fading out over 1.5 s.</summary>
        public static CameraShakeInstance Explosion { get { return new CameraShakeInstance(5f, 10f, 0f, 1.5f); } }
    }
}
