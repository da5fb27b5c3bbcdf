// Stand-in for FMODUnity.EventReference (FMOD for Unity's serialized event handle): a GUID, plus the event path.
using System;
using System.Security.Cryptography;
using System.Text;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull;

        /// <summary>The reference for an event path; its GUID is derived from the path, so the same path always
        /// gives the same GUID, and RuntimeManager learns the path to show it in its log.</summary>
        public static EventReference Find(string path)
        {
            byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(path));
            var guid = new FMOD.GUID
            {
                Data1 = BitConverter.ToInt32(h, 0), Data2 = BitConverter.ToInt32(h, 4),
                Data3 = BitConverter.ToInt32(h, 8), Data4 = BitConverter.ToInt32(h, 12),
            };
            RuntimeManager.RememberPath(guid, path);
            return new EventReference { Guid = guid, Path = path };
        }

        public override string ToString() => Path ?? Guid.ToString();
    }
}
