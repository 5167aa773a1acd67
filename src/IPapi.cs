namespace Nokia.CareSuite.ProductAdaptation
{
    using System;
    using Nokia.ProductApi.Product;

    /// <summary>
    /// Provides access to the PAPI.
    /// </summary>
    #pragma warning disable 618
    [CLSCompliant(false)]
    public interface IPapi
    #pragma warning restore 618 
    {
        /// <summary>
        /// Occurs when PAPI state has changed.
        /// </summary>
        event EventHandler<PapiStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        string ConnectionId { get; }
        
        /// <summary>
        /// Gets a value indicating whether a product is connected.
        /// </summary>
        bool IsProductConnected { get; }

        /// <summary>
        /// Gets a value indicating whether PAPI is ready.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Gets an instance of the product.
        /// </summary>
        /// <returns>An instance of the product.</returns>
        [CLSCompliant(false)]
        IProduct GetProduct();

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <returns>Gets the state.</returns>
        PapiState GetState();

        /// <summary>
        /// Enables or disables event suppression.
        /// </summary>
        /// <param name="suppress">True to suppress, otherwise false.</param>
        [Obsolete("Use SuppressEvents() instead of SuppressEvents(true). Use ResumeEvents() and then Refresh() instead of SuppressEvents(false).")]
        void SuppressEvents(bool suppress);

        /// <summary>
        /// Suppresses events.
        /// </summary>
        void SuppressEvents();

        /// <summary>
        /// Resumes events.
        /// </summary>
        void ResumeEvents();

        /// <summary>
        /// Forces the service adapter to check if a connection exists, and if nonary of the connections has been deactivated, it sends to all interested objects events informing about the status of the connection.
        /// </summary>
        void Refresh();
    }
}
