// Stand-in for FMOD Studio's loaded banks and live objects (no FMOD here): events, buses and global
// parameters read once from FMODBanks.txt beside the program, and every live event instance.
// Bank file, one entry a line ('#' starts a comment):
//   event:/Path/Name <lengthSeconds> [bus:/Route] [param ...]   0 s = looping; route defaults to bus:/
//   bus:/Path                                                     bus:/ (master) always exists
//   param:<name> <value>                                          a global parameter
// A param is name, name=<default> or name=<Label0>,<Label1>,... (labelled, value = label index).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace FMOD.Studio
{
    internal sealed class ParameterDef
    {
        public string Name;
        public PARAMETER_ID Id;
        public float Default;
        public string[] Labels = new string[0];
    }

    internal sealed class EventDef
    {
        public string Path;
        public GUID Guid;
        public int LengthMs;
        public string Bus = "bus:/";
        public List<ParameterDef> Parameters = new List<ParameterDef>();
    }

    internal sealed class BusState
    {
        public float Volume = 1f;
        public bool Muted;
        public bool Paused;
    }

    internal sealed class InstanceState
    {
        public EventDef Event;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Paused;
        public bool Released;
        public bool Seeked;
        public float Volume = 1f;
        public float PositionMs;
        public float SyncedAt;
        public ATTRIBUTES_3D Attributes;
        public Dictionary<string, float> Values = new Dictionary<string, float>();
    }

    internal static class Bank
    {
        public const string FileName = "FMODBanks.txt";
        public const string MasterBus = "bus:/";

        private static bool loaded;
        private static int nextHandle;
        private static uint nextParameterId;
        private static readonly Dictionary<string, EventDef> events = new Dictionary<string, EventDef>();
        private static readonly Dictionary<GUID, EventDef> eventsByGuid = new Dictionary<GUID, EventDef>();
        private static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();
        private static readonly List<ParameterDef> globals = new List<ParameterDef>();
        private static readonly Dictionary<string, float> globalValues = new Dictionary<string, float>();
        private static readonly Dictionary<int, InstanceState> instances = new Dictionary<int, InstanceState>();
        internal static readonly List<string> Started = new List<string>();

        static Bank() => Host.OnReset(Clear);

        /// <summary>
        /// After a reset, every instance handle made before it stops being valid. The bank file is
        /// read again on the next lookup.
        /// </summary>
        private static void Clear()
        {
            loaded = false;
            events.Clear();
            eventsByGuid.Clear();
            buses.Clear();
            globals.Clear();
            globalValues.Clear();
            instances.Clear();
            Started.Clear();
        }

        /// <summary>Deterministic id of an event path (an MD5 of it), so references and lookups agree.</summary>
        public static GUID GuidOf(string path)
            => string.IsNullOrEmpty(path) ? default : new GUID(new Guid(MD5.HashData(Encoding.UTF8.GetBytes(path))));

        /// <summary>
        /// Banks load on the first lookup rather than through loadBankFile, as FMOD needs, and the
        /// file is read once. If the file is missing, only the master bus exists and every event
        /// lookup gives null.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (loaded) return;
            loaded = true;
            buses[MasterBus] = new BusState();
            string file = Path.Combine(AppContext.BaseDirectory, FileName);
            if (!File.Exists(file))
            {
                UnityEngine.Debug.LogWarning($"[FMOD] No bank file at {file}");
                return;
            }
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (t[0].StartsWith("event:/"))
                {
                    var e = new EventDef { Path = t[0], Guid = GuidOf(t[0]) };
                    if (t.Length > 1) e.LengthMs = Mathf.RoundToInt(float.Parse(t[1], CultureInfo.InvariantCulture) * 1000f);
                    foreach (string token in t.Skip(2))
                    {
                        if (token.StartsWith("bus:/")) e.Bus = token;
                        else
                        {
                            string[] kv = token.Split('=', 2);
                            e.Parameters.Add(ParseParameter(kv[0], kv.Length > 1 ? kv[1] : "0"));
                        }
                    }
                    events[e.Path] = e;
                    eventsByGuid[e.Guid] = e;
                }
                else if (t[0].StartsWith("bus:/")) buses[t[0]] = new BusState();
                else if (t[0].StartsWith("param:"))
                {
                    ParameterDef p = ParseParameter(t[0].Substring(6), t.Length > 1 ? t[1] : "0");
                    globals.Add(p);
                    globalValues[p.Name] = p.Default;
                }
                else UnityEngine.Debug.LogWarning($"[FMOD] Unknown bank entry '{line}'");
            }
        }

        private static ParameterDef ParseParameter(string name, string value)
        {
            var p = new ParameterDef { Name = name, Id = new PARAMETER_ID { data1 = ++nextParameterId } };
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out p.Default)) p.Labels = value.Split(',');
            return p;
        }

        public static EventDef Event(string path)
        {
            EnsureLoaded();
            return path != null && events.TryGetValue(path, out EventDef e) ? e : null;
        }

        public static EventDef Event(GUID guid)
        {
            EnsureLoaded();
            return eventsByGuid.TryGetValue(guid, out EventDef e) ? e : null;
        }

        public static BusState Bus(string path)
        {
            EnsureLoaded();
            return path != null && buses.TryGetValue(path, out BusState b) ? b : null;
        }

        /// <summary>A bus pauses everything routed to it or to a bus below it.</summary>
        public static bool BusPaused(string route)
        {
            for (string p = route; ; )
            {
                if (buses.TryGetValue(p, out BusState b) && b.Paused) return true;
                if (p == MasterBus) return false;
                int cut = p.LastIndexOf('/');
                p = cut <= 4 ? MasterBus : p.Substring(0, cut);
            }
        }

        public static int Create(EventDef e)
        {
            var s = new InstanceState { Event = e, SyncedAt = UnityEngine.Time.realtimeSinceStartup };
            foreach (ParameterDef p in e.Parameters) s.Values[p.Name] = p.Default;
            instances[++nextHandle] = s;
            return nextHandle;
        }

        /// <summary>A live instance brought up to the current time, or null once gone (released and stopped).</summary>
        public static InstanceState Instance(int handle)
        {
            if (handle == 0 || !instances.TryGetValue(handle, out InstanceState s)) return null;
            Advance(s);
            if (s.Released && s.State == PLAYBACK_STATE.STOPPED)
            {
                instances.Remove(handle);
                return null;
            }
            return s;
        }

        /// <summary>Brings every instance up to now, before a bus pause changes how they advance.</summary>
        public static void AdvanceAll()
        {
            foreach (int handle in instances.Keys.ToList()) Instance(handle);
        }

        /// <summary>A playing, unpaused timeline follows real time; a one-shot stops at its length.</summary>
        private static void Advance(InstanceState s)
        {
            float now = UnityEngine.Time.realtimeSinceStartup;
            if (s.State == PLAYBACK_STATE.PLAYING && !s.Paused && !BusPaused(s.Event.Bus))
            {
                s.PositionMs += (now - s.SyncedAt) * 1000f;
                // A looping event (length 0) moves its position forward with real time and never
                // wraps. FMOD would move it back to the loop start.
                if (s.Event.LengthMs > 0 && s.PositionMs >= s.Event.LengthMs)
                {
                    s.PositionMs = s.Event.LengthMs;
                    s.State = PLAYBACK_STATE.STOPPED;
                }
            }
            s.SyncedAt = now;
        }

        public static ParameterDef Parameter(List<ParameterDef> list, string name)
            => list.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public static ParameterDef Parameter(List<ParameterDef> list, PARAMETER_ID id)
            => list.FirstOrDefault(p => p.Id.data1 == id.data1 && p.Id.data2 == id.data2);

        public static Dictionary<string, float> GlobalValues => globalValues;

        public static ParameterDef Global(string name)
        {
            EnsureLoaded();
            return Parameter(globals, name);
        }

        public static RESULT SetValue(Dictionary<string, float> values, ParameterDef p, float value)
        {
            if (p == null) return RESULT.ERR_EVENT_NOTFOUND;
            // Only labelled parameters are rounded and clamped. For example, 1.6 on a three-label
            // parameter stores 2, and 7 also stores 2. A numeric value is stored as given. FMOD
            // clamps it to the parameter's minimum and maximum.
            values[p.Name] = p.Labels.Length > 0 ? Mathf.Clamp(Mathf.Round(value), 0, p.Labels.Length - 1) : value;
            return RESULT.OK;
        }

        public static RESULT SetLabel(Dictionary<string, float> values, ParameterDef p, string label)
        {
            if (p == null) return RESULT.ERR_EVENT_NOTFOUND;
            int index = Array.FindIndex(p.Labels, l => string.Equals(l, label, StringComparison.OrdinalIgnoreCase));
            if (index < 0) return RESULT.ERR_INVALID_PARAM;
            values[p.Name] = index;
            return RESULT.OK;
        }

        public static RESULT GetValue(Dictionary<string, float> values, ParameterDef p, out float value)
        {
            value = 0f;
            if (p == null) return RESULT.ERR_EVENT_NOTFOUND;
            value = values[p.Name];
            return RESULT.OK;
        }
    }
}
