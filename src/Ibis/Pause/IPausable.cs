/*
 * Contract for objects that can be paused and later unpaused.
 */
namespace Ibis.Pause
{
    public interface IPausable
    {
        public void Pause();
        public void Unpause();
    }
}
