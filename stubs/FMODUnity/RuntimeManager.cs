// Stand-in for FMOD for Unity's RuntimeManager, RuntimeUtils and EventReference (no FMOD here):
// events and buses come from the bank file read by FMOD.Studio.Bank; an unknown path gives an invalid handle.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Names an event by GUID (and path). The stand-in also accepts a path-only reference.</summary>
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull && string.IsNullOrEmpty(Path);

        public static EventReference Find(string path) => new EventReference { Path = path, Guid = RuntimeManager.PathToGUID(path) };

        public override string ToString() => $"{Guid} {Path}";
    }

    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => default;

        /// <summary>Stand-in only: the path of every event instance started since the world reset, one-shots included.</summary>
        public static IReadOnlyList<string> StartedEvents => Bank.Started;

        public static FMOD.GUID PathToGUID(string path) => Bank.GuidOf(path);

        public static Bus GetBus(string path)
        {
            StudioSystem.getBus(path, out Bus bus);
            return bus;
        }

        public static EventDescription GetEventDescription(EventReference eventReference)
        {
            EventDef e = eventReference.Guid.IsNull ? Bank.Event(eventReference.Path) : Bank.Event(eventReference.Guid);
            return new EventDescription(e?.Path);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            if (GetEventDescription(eventReference).createInstance(out EventInstance instance) != FMOD.RESULT.OK)
            {
                Debug.LogWarning($"[FMOD] Event not found: {eventReference}");
            }
            return instance;
        }

        public static EventInstance CreateInstance(string path) => CreateInstance(new EventReference { Path = path });

        /// <summary>Starts a released instance at the position: it plays out on its own.</summary>
        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            EventInstance instance = CreateInstance(eventReference);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.start();
            instance.release();
        }

        public static void PlayOneShot(string path, Vector3 position = default) => PlayOneShot(new EventReference { Path = path }, position);
    }

    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(this Vector3 vector) => new FMOD.VECTOR { x = vector.x, y = vector.y, z = vector.z };

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 position) => new FMOD.ATTRIBUTES_3D
        {
            position = position.ToFMODVector(),
            forward = Vector3.forward.ToFMODVector(),
            up = Vector3.up.ToFMODVector()
        };
    }
}
