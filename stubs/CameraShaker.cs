// Stand-in for the EZCameraShake asset's CameraShaker, not the asset itself: ShakeOnce moves the
// object it sits on around where it rests, fading in and out, then puts it back.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake;

public class CameraShaker : MonoBehaviour
{
    public static CameraShaker Instance;

    class Shake
    {
        public float magnitude, roughness, fadeIn, fadeOut, age;
    }

    readonly List<Shake> shakes = new();
    Vector3 rest;

    void Awake() => Instance = this;

    public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
    {
        if (shakes.Count == 0) rest = transform.position;
        shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeIn = fadeInTime, fadeOut = fadeOutTime });
    }

    void Update()
    {
        if (shakes.Count == 0) return;
        Vector3 offset = new Vector3(0, 0, 0);
        foreach (Shake shake in shakes)
        {
            shake.age += Time.deltaTime;
            float strength = shake.age < shake.fadeIn ? shake.age / shake.fadeIn : 1 - (shake.age - shake.fadeIn) / shake.fadeOut;
            float phase = shake.age * shake.roughness * 5;
            // both parts at most 0.7, so the offset stays within the magnitude
            offset += new Vector3(MathF.Sin(phase), MathF.Sin(phase * 1.3f + 1), 0) * (0.7f * shake.magnitude * Math.Clamp(strength, 0, 1));
        }
        shakes.RemoveAll(s => s.age >= s.fadeIn + s.fadeOut);
        transform.position = rest + offset;
    }
}
