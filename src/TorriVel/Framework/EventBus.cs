using System.Collections.Generic;

namespace TorriVel.Framework
{
    /// <summary>
    /// One static bus per event type. Raise calls both delegates of every registered binding, in
    /// registration order, over a copy, so a handler may register or deregister while it runs.
    /// </summary>
    public static class EventBus<T> where T : IEvent
    {
        private static readonly List<IEventBinding<T>> bindings = new List<IEventBinding<T>>();

        /// <summary>
        /// Registering the same binding twice keeps one entry, so it is still called once per raise.
        /// </summary>
        public static void Register(IEventBinding<T> binding)
        {
            if (binding != null && !bindings.Contains(binding))
                bindings.Add(binding);
        }

        public static void Deregister(IEventBinding<T> binding) => bindings.Remove(binding);

        public static void Raise(T @event)
        {
            foreach (IEventBinding<T> binding in bindings.ToArray())
            {
                binding.OnEvent?.Invoke(@event);
                binding.OnEventNoArgs?.Invoke();
            }
        }
    }
}
