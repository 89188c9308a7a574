// A small working replacement of the EZCameraShake library, written from the scripts' calls: a
// shaker on the camera that adds up its live shakes each frame and moves the camera about its
// rest position.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float ScaleMagnitude = 1f;
        public bool DeleteOnInactive;

        internal readonly float magnitude, roughness;
        internal float fade, tick;
        float fadeInRate, fadeOutRate;
        readonly bool once;
        readonly float onceFadeOut;

        internal CameraShakeInstance(float magnitude, float roughness, float fadeInTime, bool once, float fadeOutTime)
        {
            this.magnitude = magnitude;
            this.roughness = roughness;
            this.once = once;
            onceFadeOut = fadeOutTime;
            tick = Random.Range(-100f, 100f);
            StartFadeIn(fadeInTime);
        }

        public void StartFadeIn(float time)
        {
            fadeOutRate = 0;
            if (time <= 0)
            {
                fade = 1;
                fadeInRate = 0;
                if (once)
                    StartFadeOut(onceFadeOut);
            }
            else
                fadeInRate = 1 / time;
        }

        // A fade-out of 0 silences the shake at once without ending it.
        public void StartFadeOut(float time)
        {
            fadeInRate = 0;
            if (time <= 0)
            {
                fade = 0;
                fadeOutRate = 0;
            }
            else
                fadeOutRate = 1 / time;
        }

        // Advances the fades; returns false once a fade-out brings a deletable shake to nothing.
        internal bool Update(float dt)
        {
            tick += dt * roughness;
            if (fadeInRate > 0)
            {
                fade += fadeInRate * dt;
                if (fade >= 1)
                {
                    fade = 1;
                    fadeInRate = 0;
                    if (once)
                        StartFadeOut(onceFadeOut);
                }
            }
            else if (fadeOutRate > 0)
            {
                fade -= fadeOutRate * dt;
                if (fade <= 0)
                {
                    fade = 0;
                    fadeOutRate = 0;
                    return !(once || DeleteOnInactive);
                }
            }
            return true;
        }

        internal Vector3 Offset() =>
            new Vector3(Mathf.Sin(tick * 1.7f), Mathf.Sin(tick * 2.3f + 1f), 0) * magnitude * fade * ScaleMagnitude;
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
        Vector3 lastOffset, shakenPosition;

        void Awake()
        {
            Instance = this;
        }

        // Fades in, then straight out.
        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, true, fadeOutTime);
            shakes.Add(shake);
            return shake;
        }

        // Fades in and holds until StartFadeOut.
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, false, 0);
            shakes.Add(shake);
            return shake;
        }

        void LateUpdate()
        {
            // Whatever else moved the camera this frame sets the new rest position.
            Vector3 rest = transform.localPosition == shakenPosition ? shakenPosition - lastOffset : transform.localPosition;
            Vector3 offset = Vector3.zero;
            shakes.RemoveAll(s => !s.Update(Time.deltaTime));
            foreach (CameraShakeInstance s in shakes)
                offset += s.Offset();
            lastOffset = offset;
            transform.localPosition = shakenPosition = rest + offset;
        }
    }
}
