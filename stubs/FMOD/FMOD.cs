// Stand-in for FMOD (the FMOD Engine's core API): the event GUID, result codes and 3D attributes that the
// project's audio code passes around.
using System;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
    }

    public struct GUID : IEquatable<GUID>
    {
        public int Data1, Data2, Data3, Data4;

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public bool Equals(GUID o) => Data1 == o.Data1 && Data2 == o.Data2 && Data3 == o.Data3 && Data4 == o.Data4;
        public override bool Equals(object o) => o is GUID g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);
        public override string ToString() => $"{{{Data1:x8}-{Data2:x8}-{Data3:x8}-{Data4:x8}}}";
    }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
    }
}
