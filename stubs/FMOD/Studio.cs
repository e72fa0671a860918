// Stand-in for FMOD Studio's API handles (no FMOD here): EventInstance, EventDescription, Bus and the
// Studio System, backed by the bank file and the instance registry in Bank.cs. Calls return RESULT as
// FMOD's do: ERR_INVALID_HANDLE for a default, unknown or released handle, ERR_EVENT_NOTFOUND for names.
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public struct PARAMETER_ID
    {
        public uint data1;
        public uint data2;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
        public float defaultvalue;
    }

    /// <summary>A playing (or stopped) copy of an event. No fades here: a stop takes effect at once.</summary>
    public struct EventInstance
    {
        internal readonly int handle;

        internal EventInstance(int handle) => this.handle = handle;

        private InstanceState State => Bank.Instance(handle);

        public bool isValid() => State != null;

        /// <summary>Starts from the beginning (or from a position set while stopped); restarts if playing.</summary>
        public RESULT start()
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            if (!s.Seeked) s.PositionMs = 0f;
            s.Seeked = false;
            // FMOD reports STARTING until its next update. This stub reports PLAYING at once.
            s.State = PLAYBACK_STATE.PLAYING;
            Bank.Started.Add(s.Event.Path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.State = PLAYBACK_STATE.STOPPED;
            Bank.Instance(handle);
            return RESULT.OK;
        }

        /// <summary>The instance is destroyed once it is stopped (at once if it already is).</summary>
        public RESULT release()
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Released = true;
            Bank.Instance(handle);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            InstanceState s = State;
            state = s?.State ?? PLAYBACK_STATE.STOPPED;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            InstanceState s = State;
            paused = s != null && s.Paused;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            InstanceState s = State;
            volume = s?.Volume ?? 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>
        /// The ignoreseekspeed argument is ignored in all these setters. The value always takes
        /// effect at once, as FMOD does when that flag is true.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            InstanceState s = State;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.SetValue(s.Values, Bank.Parameter(s.Event.Parameters, name), value);
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            InstanceState s = State;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.SetValue(s.Values, Bank.Parameter(s.Event.Parameters, id), value);
        }

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
        {
            InstanceState s = State;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.SetLabel(s.Values, Bank.Parameter(s.Event.Parameters, name), label);
        }

        public RESULT setParameterByIDWithLabel(PARAMETER_ID id, string label, bool ignoreseekspeed = false)
        {
            InstanceState s = State;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.SetLabel(s.Values, Bank.Parameter(s.Event.Parameters, id), label);
        }

        public RESULT getParameterByName(string name, out float value)
        {
            InstanceState s = State;
            value = 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.GetValue(s.Values, Bank.Parameter(s.Event.Parameters, name), out value);
        }

        public RESULT getParameterByID(PARAMETER_ID id, out float value)
        {
            InstanceState s = State;
            value = 0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : Bank.GetValue(s.Values, Bank.Parameter(s.Event.Parameters, id), out value);
        }

        /// <summary>Milliseconds; set while stopped, it is where the next start begins.</summary>
        public RESULT setTimelinePosition(int position)
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.PositionMs = Mathf.Max(0, position);
            s.Seeked = s.State != PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        public RESULT getTimelinePosition(out int position)
        {
            InstanceState s = State;
            position = s == null ? 0 : Mathf.RoundToInt(s.PositionMs);
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            InstanceState s = State;
            description = new EventDescription(s?.Event.Path);
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Attributes = attributes;
            return RESULT.OK;
        }
    }

    /// <summary>An event as the bank describes it.</summary>
    public struct EventDescription
    {
        internal readonly string path;

        internal EventDescription(string path) => this.path = path;

        private EventDef Def => Bank.Event(path);

        public bool isValid() => Def != null;

        public RESULT createInstance(out EventInstance instance)
        {
            EventDef e = Def;
            instance = e == null ? default : new EventInstance(Bank.Create(e));
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>Milliseconds; 0 for a looping event.</summary>
        public RESULT getLength(out int length)
        {
            EventDef e = Def;
            length = e?.LengthMs ?? 0;
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getPath(out string path)
        {
            EventDef e = Def;
            path = e?.Path;
            return e == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getParameterDescriptionByID(PARAMETER_ID id, out PARAMETER_DESCRIPTION parameter)
        {
            EventDef e = Def;
            return Describe(e, e == null ? null : Bank.Parameter(e.Parameters, id), out parameter);
        }

        private static RESULT Describe(EventDef e, ParameterDef p, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = p == null ? default : new PARAMETER_DESCRIPTION { name = p.Name, id = p.Id, defaultvalue = p.Default };
            return e == null ? RESULT.ERR_INVALID_HANDLE : p == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }
    }

    /// <summary>A mixer bus: volume, mute and pause. Pausing a bus pauses the events routed through it.</summary>
    public struct Bus
    {
        internal readonly string path;

        internal Bus(string path) => this.path = path;

        private BusState State => Bank.Bus(path);

        public bool isValid() => State != null;

        /// <summary>
        /// Bus volume and mute are only stored here: no instance reads them. In FMOD they change
        /// what is heard through the bus.
        /// </summary>
        public RESULT setVolume(float volume)
        {
            BusState b = State;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            b.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            BusState b = State;
            volume = b?.Volume ?? 0f;
            return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setMute(bool mute)
        {
            BusState b = State;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            b.Muted = mute;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            BusState b = State;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            Bank.AdvanceAll();
            b.Paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            BusState b = State;
            paused = b != null && b.Paused;
            return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>The Studio system: finds events and buses by path and holds the global parameters.</summary>
    public struct System
    {
        /// <summary>
        /// This always gives true, because every System here is the default struct. FMOD's isValid
        /// checks a real handle.
        /// </summary>
        public bool isValid() => true;

        public RESULT getBus(string path, out Bus bus)
        {
            bus = Bank.Bus(path) == null ? default : new Bus(path);
            return bus.path == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
            => Bank.SetValue(Bank.GlobalValues, Bank.Global(name), value);

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
            => Bank.SetLabel(Bank.GlobalValues, Bank.Global(name), label);

        public RESULT getParameterByName(string name, out float value)
            => Bank.GetValue(Bank.GlobalValues, Bank.Global(name), out value);
    }
}
