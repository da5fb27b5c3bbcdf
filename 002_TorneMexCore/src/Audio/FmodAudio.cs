/*
 * Wraps FMOD's RuntimeManager so gameplay code can fire one-shot events (2D, at a world position,
 * or attached to an object) and start or stop looped 3D event instances. Every play method first
 * checks whether its event reference is null. If it is null, the method logs a warning at most
 * once per source label and plays nothing. Starting a loop returns an FmodLoopHandle that carries
 * the created instance. Passing that handle to StopLooped stops the instance and releases it.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace TorneMex.Core.Audio
{
    public static class FmodAudio
    {
        /// <summary>
        /// Labels already warned about, so a missing reference hit every frame logs only on its
        /// first call.
        /// </summary>
        private static readonly HashSet<string> _warnedSources = new();

        public static void Play2D(EventReference reference, string sourceLabel)
        {
            if (reference.IsNull)
            {
                WarnUnwired(sourceLabel);
                return;
            }

            RuntimeManager.PlayOneShot(reference);
        }

        public static void PlayAt(EventReference reference, Vector3 worldPosition, string sourceLabel)
        {
            if (reference.IsNull)
            {
                WarnUnwired(sourceLabel);
                return;
            }

            RuntimeManager.PlayOneShot(reference, worldPosition);
        }

        public static void PlayAttached(EventReference reference, GameObject target, string sourceLabel)
        {
            if (reference.IsNull)
            {
                WarnUnwired(sourceLabel);
                return;
            }

            RuntimeManager.PlayOneShotAttached(reference, target);
        }

        public static FmodLoopHandle StartLooped3D(
            EventReference reference,
            Vector3 worldPosition,
            string sourceLabel)
        {
            if (reference.IsNull)
            {
                WarnUnwired(sourceLabel);
                // The default handle holds no valid instance, so passing it to StopLooped returns
                // early at the isValid check.
                return default;
            }

            var instance = RuntimeManager.CreateInstance(reference);
            // The position is applied once, before start, and is not updated afterwards, so the
            // loop stays where it began.
            instance.set3DAttributes(worldPosition.To3DAttributes());
            instance.start();
            return new FmodLoopHandle(instance);
        }

        public static void StopLooped(FmodLoopHandle handle, bool allowFadeout = true)
        {
            var instance = handle.Instance;
            if (!instance.isValid())
                return;

            instance.stop(allowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
            // Release frees the instance after it stops; with ALLOWFADEOUT the fade still plays
            // out first.
            instance.release();
        }

        private static void WarnUnwired(string sourceLabel)
        {
            // HashSet.Add returns true only the first time a label is seen.
            if (_warnedSources.Add(sourceLabel))
                Debug.LogWarning($"[FmodAudio] EventReference '{sourceLabel}' is not wired. Assign FMOD event in config.");
        }
    }

    /// <summary>
    /// Opaque wrapper for a looped event instance; the instance is internal, so only this assembly,
    /// for example StopLooped, can touch it.
    /// </summary>
    public readonly struct FmodLoopHandle
    {
        internal readonly FMOD.Studio.EventInstance Instance;

        internal FmodLoopHandle(FMOD.Studio.EventInstance instance)
        {
            Instance = instance;
        }
    }
}
