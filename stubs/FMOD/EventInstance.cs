// Stand-in for FMOD.Studio (FMOD's event API): an EventInstance is a handle on one entry of
// FMODUnity.RuntimeManager.Played; its calls write what happened to the sound into that entry.
using FMODUnity;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public struct EventInstance
    {
        internal PlayedEvent Record;

        internal EventInstance(PlayedEvent record) { Record = record; }

        public bool isValid() => Record != null && !Record.Released;

        /// <summary>
        /// Marks the log entry as started; nothing plays, unlike FMOD.
        /// </summary>
        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            Record.Started = true;
            Record.Stopped = false;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            if (Record.Started && !Record.Stopped)
            {
                Record.Stopped = true;
                Record.StopMode = mode;
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Invalidates the handle at once, whereas FMOD frees a released instance only once it
        /// stops.
        /// </summary>
        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            Record.Released = true;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            Record.Position = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z);
            return RESULT.OK;
        }
    }
}
