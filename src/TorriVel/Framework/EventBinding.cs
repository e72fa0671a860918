/*
 * Wraps two handlers for event type T, one taking the event value and one taking no arguments, and
 * exposes them only through explicit IEventBinding<T> members; Add and Remove attach or detach
 * further handlers by delegate combination.
 */
namespace TorriVel.Framework
{
    using System;

    public class EventBinding<T> : IEventBinding<T> where T : IEvent
    {
        Action<T> IEventBinding<T>.OnEvent
        {
            get => onEvent;
            set => onEvent = value;
        }

        Action IEventBinding<T>.OnEventNoArgs
        {
            get => onEventNoArgs;
            set => onEventNoArgs = value;
        }

        /// <summary>
        /// Both start as no-op lambdas, so whichever constructor runs, the other delegate is still
        /// non-null.
        /// </summary>
        private Action<T> onEvent = _ => { };
        private Action onEventNoArgs = () => { };

        public EventBinding(Action<T> onEvent) => this.onEvent = onEvent;
        public EventBinding(Action onEventNoArgs) => this.onEventNoArgs = onEventNoArgs;

        public void Add(Action onEvent) => onEventNoArgs += onEvent;
        public void Remove(Action onEvent) => onEventNoArgs -= onEvent;

        public void Add(Action<T> onEvent) => this.onEvent += onEvent;
        public void Remove(Action<T> onEvent) => this.onEvent -= onEvent;
    }
}
