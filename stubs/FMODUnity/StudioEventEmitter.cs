// Stand-in for FMOD for Unity's StudioEventEmitter (no FMOD here): plays its EventReference at the
// object's position, keeps parameters set before play, lets a playing one-shot play out when replayed.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>
    /// Only None and ObjectStart are defined. FMOD's emitter also has enable, disable, destroy and
    /// trigger events.
    /// </summary>
    public enum EmitterGameEvent
    {
        None,
        ObjectStart
    }

    [AddComponentMenu("FMOD Studio/FMOD Studio Event Emitter")]
    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
        public bool AllowFadeout = true;

        protected EventInstance instance;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public EventInstance EventInstance => instance;

        public EventDescription EventDescription => RuntimeManager.GetEventDescription(EventReference);

        protected virtual void Start()
        {
            if (PlayEvent == EmitterGameEvent.ObjectStart) Play();
        }

        /// <summary>A destroyed emitter falls silent.</summary>
        protected virtual void OnDestroy() => Stop();

        public void Play()
        {
            if (EventReference.IsNull) return;
            EventDescription.getLength(out int length);
            if (instance.isValid() && length > 0)
            {
                instance.release();
                instance = default;
            }
            if (!instance.isValid())
            {
                instance = RuntimeManager.CreateInstance(EventReference);
                if (!instance.isValid()) return;
                foreach (KeyValuePair<string, float> p in parameters) instance.setParameterByName(p.Key, p.Value);
            }
            // The position is set only when Play runs. FMOD's emitter attaches a 3D instance to
            // the object so the position follows it.
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            instance.start();
        }

        public void Stop()
        {
            if (!instance.isValid()) return;
            instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            instance.release();
            instance = default;
        }

        /// <summary>Sets the value on the playing instance and keeps it for instances made later.</summary>
        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            if (instance.isValid()) instance.setParameterByName(name, value, ignoreseekspeed);
        }

        public void SetParameter(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            if (EventDescription.getParameterDescriptionByID(id, out PARAMETER_DESCRIPTION p) == FMOD.RESULT.OK) parameters[p.name] = value;
            if (instance.isValid()) instance.setParameterByID(id, value, ignoreseekspeed);
        }

        public bool IsPlaying()
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            return instance.isValid() && state != PLAYBACK_STATE.STOPPED;
        }
    }
}
