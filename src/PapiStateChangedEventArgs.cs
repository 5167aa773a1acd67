namespace Nokia.CareSuite.ProductAdaptation
{
    using System;

    /// <summary>
    /// Event args for the StateChanged event.
    /// </summary>
    public class PapiStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old state.
        /// </summary>
        private readonly PapiState oldState;
        
        /// <summary>
        /// The new state.
        /// </summary>
        private readonly PapiState newState;

        /// <summary>
        /// Initializes a new instance of the PapiStateChangedEventArgs class.
        /// </summary>
        /// <param name="oldState">The old state.</param>
        /// <param name="newState">The new state.</param>
        public PapiStateChangedEventArgs(PapiState oldState, PapiState newState)
        {
            // Neither state is checked for null. Both come from Papi, which may pass two states
            // with equal values when nothing actually changed.
            this.oldState = oldState;
            this.newState = newState;
        }

        /// <summary>
        /// Gets the new state.
        /// </summary>
        public PapiState NewState
        {
            get { return this.newState; }
        }

        /// <summary>
        /// Gets the old state.
        /// </summary>
        public PapiState OldState
        {
            get { return this.oldState; }
        }
    }
}
