// Stand-in for FMODUnity.RuntimeManager (FMOD for Unity's audio entry point): no sound is made; every one-shot
// and every created instance is written to the Played log, which tests and the example read.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>One sound asked of FMOD, and what became of it.</summary>
    public sealed class PlayedEvent
    {
        public FMOD.GUID Guid;
        public string Path;
        public bool OneShot;
        public Vector3 Position;
        public GameObject AttachedTo;
        public bool Started;
        public bool Stopped;
        public STOP_MODE StopMode;
        public bool Released;

        public override string ToString() =>
            $"{(OneShot ? "one-shot" : "instance")} {Path ?? Guid.ToString()} at {Position}" +
            (AttachedTo != null ? $" on {AttachedTo.name}" : "") +
            (OneShot ? "" : Stopped ? $", stopped ({StopMode})" : Started ? ", started" : ", not started") +
            (Released && !OneShot ? ", released" : "");
    }

    public static class RuntimeManager
    {
        private static readonly List<PlayedEvent> _played = new();
        private static readonly Dictionary<FMOD.GUID, string> _paths = new();

        /// <summary>Stand-in API: everything played since the last ResetLog, in order.</summary>
        public static IReadOnlyList<PlayedEvent> Played => _played;

        /// <summary>Stand-in API: forgets what was played.</summary>
        public static void ResetLog() => _played.Clear();

        internal static void RememberPath(FMOD.GUID guid, string path) => _paths[guid] = path;

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default) => RecordOneShot(eventReference, position);

        public static void PlayOneShotAttached(EventReference eventReference, GameObject gameObject)
        {
            if (gameObject == null) throw new ArgumentNullException(nameof(gameObject));
            RecordOneShot(eventReference, gameObject.transform.position).AttachedTo = gameObject;
        }

        public static EventInstance CreateInstance(EventReference eventReference) => new(Record(eventReference));

        // A one-shot starts at once and frees itself when done.
        private static PlayedEvent RecordOneShot(EventReference reference, Vector3 position)
        {
            var e = Record(reference);
            e.OneShot = true;
            e.Position = position;
            e.Started = true;
            e.Released = true;
            return e;
        }

        private static PlayedEvent Record(EventReference reference)
        {
            if (reference.IsNull) throw new ArgumentException("FMOD event reference is null (no GUID).", nameof(reference));
            var e = new PlayedEvent
            {
                Guid = reference.Guid,
                Path = reference.Path ?? (_paths.TryGetValue(reference.Guid, out var p) ? p : null),
            };
            lock (_played) _played.Add(e);
            return e;
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos) =>
            new() { position = new FMOD.VECTOR { x = pos.x, y = pos.y, z = pos.z } };
    }
}
