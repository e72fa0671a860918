/*
 * Holds a typed callback and an argument-free callback for one event.
 */
using System;

namespace TorriVel.Framework
{
	public interface IEventBinding<T>
	{
		public Action<T> OnEvent { get; set; }
		public Action OnEventNoArgs { get; set; }
	}
}
