namespace TorriVel.Framework
{
    /// <summary>
    /// Evento emitido cuando el estado del juego cambia.
    /// </summary>
    public struct GameStateChangedEvent : IEvent
    {
        /// <summary>
        /// The previous state is sent along with the new one so listeners can react to specific
        /// transitions, such as Paused to Gameplay.
        /// </summary>
        public Management.GameState previousState;
        public Management.GameState newState;

        public GameStateChangedEvent(Management.GameState previousState, Management.GameState newState)
        {
            this.previousState = previousState;
            this.newState = newState;
        }
    }
}
