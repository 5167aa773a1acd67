namespace Nokia.CareSuite.ProductAdaptation
{
    /// <summary>
    /// Provides information about the state of PAPI.
    /// </summary>
    public sealed class PapiState
    {
        /// <summary>
        /// The connection ID.
        /// </summary>
        private readonly string connectionId;

        /// <summary>
        /// The flag indicating whether the product is connected or not.
        /// </summary>
        private readonly bool isProductConnected;

        /// <summary>
        /// The flag indicating whether PAPI is ready or not.
        /// </summary>
        private readonly bool isReady;

        /// <summary>
        /// Initializes a new instance of the PapiState class.
        /// </summary>
        /// <param name="connectionId">The connection ID.</param>
        /// <param name="isProductConnected">True if product is connected, otherwise false.</param>
        /// <param name="isReady">True if PAPI is ready, otherwise false.</param>
        public PapiState(string connectionId, bool isProductConnected, bool isReady)
        {
            // PapiState is immutable, and Papi replaces the whole instance on each change. A state
            // held by a subscriber therefore keeps describing the moment it was created.
            this.connectionId = connectionId;
            this.isProductConnected = isProductConnected;
            // isReady is true only when the connection ID was non-empty and either a product or a
            // Prommer connection was present.
            this.isReady = isReady;
        }

        /// <summary>
        /// Gets a value indicating whether PAPI is ready.
        /// </summary>
        public bool IsReady
        {
            get { return this.isReady; }
        }

        /// <summary>
        /// Gets the connection ID.
        /// </summary>
        public string ConnectionId
        {
            // This may be null or empty when no connection is selected.
            get { return this.connectionId; }
        }

        /// <summary>
        /// Gets a value indicating whether a product is connected.
        /// </summary>
        public bool IsProductConnected
        {
            get { return this.isProductConnected; }
        }
    }
}
