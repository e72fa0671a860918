// Stand-in for FMOD's core types (no FMOD here): result codes, vectors, 3D attributes and GUIDs.
using System;

namespace FMOD
{
    /// <summary>
    /// Only four of FMOD's result codes are defined here, and only OK has FMOD's number. Compare
    /// results by name, not by number.
    /// </summary>
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    /// <summary>A 128-bit id held as four ints, as FMOD stores it.</summary>
    [Serializable]
    public struct GUID
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public GUID(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            Data1 = BitConverter.ToInt32(b, 0);
            Data2 = BitConverter.ToInt32(b, 4);
            Data3 = BitConverter.ToInt32(b, 8);
            Data4 = BitConverter.ToInt32(b, 12);
        }

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public override string ToString()
        {
            var b = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(b, 0);
            BitConverter.GetBytes(Data2).CopyTo(b, 4);
            BitConverter.GetBytes(Data3).CopyTo(b, 8);
            BitConverter.GetBytes(Data4).CopyTo(b, 12);
            return new Guid(b).ToString("B");
        }
    }
}
