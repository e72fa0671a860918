namespace TorriVel.Framework
{
    /// <summary>
    /// Marks a struct or class as an event that EventBus can carry.
    /// </summary>
    public interface IEvent { }
}
