// Stand-in for the loading program's connectivity types: the connection that it hands to Papi through MEF, and one
// plain connection that keeps its id, product flag, media type and DTL connections and raises their changes.
namespace Nokia.CareSuite.Connectivity
{
    using System;
    using FuseLib;

    /// <summary>
    /// The connection that PAPI uses to reach a phone.
    /// </summary>
    public interface IPapiConnection
    {
        /// <summary>
        /// Occurs when what is connected has changed.
        /// </summary>
        event EventHandler<PapiConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        string ConnectionId { get; }

        /// <summary>
        /// Gets a value indicating whether a product is connected.
        /// </summary>
        bool ProductConnected { get; }

        /// <summary>
        /// Gets the media type.
        /// </summary>
        string MediaType { get; }

        /// <summary>
        /// Enables or disables event suppression.
        /// </summary>
        /// <param name="suppress">True to suppress, otherwise false.</param>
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
        /// Raises an event with the current connection state.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Gets the DTL connection.
        /// </summary>
        /// <returns>The DTL connection.</returns>
        DtlConnection GetDtlConnection();

        /// <summary>
        /// Gets a value indicating whether the connection is paired with a service adapter.
        /// </summary>
        /// <returns>True if paired, otherwise false.</returns>
        bool IsServiceAdapterPairedConnection();

        /// <summary>
        /// Gets the service adapter's DTL connection.
        /// </summary>
        /// <returns>The service adapter's DTL connection.</returns>
        DtlConnection GetServiceAdapterDtlConnection();
    }

    /// <summary>
    /// Event args for the ConnectionStateChanged event.
    /// </summary>
    public class PapiConnectionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PapiConnectionStateChangedEventArgs class.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="productConnected">True if a product is connected, otherwise false.</param>
        /// <param name="mediaType">The media type.</param>
        public PapiConnectionStateChangedEventArgs(string connectionId, bool productConnected, string mediaType)
        {
            this.ConnectionId = connectionId;
            this.ProductConnected = productConnected;
            this.MediaType = mediaType;
        }

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        public string ConnectionId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a product is connected.
        /// </summary>
        public bool ProductConnected { get; private set; }

        /// <summary>
        /// Gets the media type.
        /// </summary>
        public string MediaType { get; private set; }
    }

    /// <summary>
    /// The stand-in connection; it is paired with a service adapter when it has a service adapter DTL connection.
    /// </summary>
    public sealed class PapiConnection : IPapiConnection
    {
        /// <summary>
        /// The DTL connection.
        /// </summary>
        private readonly DtlConnection dtlConnection;

        /// <summary>
        /// The service adapter's DTL connection, or null when not paired.
        /// </summary>
        private readonly DtlConnection serviceAdapterDtlConnection;

        /// <summary>
        /// Indicates whether events are held back.
        /// </summary>
        private bool suppressed;

        /// <summary>
        /// Initializes a new instance of the PapiConnection class.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="productConnected">True if a product is connected, otherwise false.</param>
        /// <param name="mediaType">The media type.</param>
        /// <param name="dtlConnection">The DTL connection.</param>
        /// <param name="serviceAdapterDtlConnection">The service adapter's DTL connection, or null when not paired.</param>
        public PapiConnection(string connectionId, bool productConnected, string mediaType, DtlConnection dtlConnection, DtlConnection serviceAdapterDtlConnection)
        {
            this.ConnectionId = connectionId;
            this.ProductConnected = productConnected;
            this.MediaType = mediaType;
            this.dtlConnection = dtlConnection;
            this.serviceAdapterDtlConnection = serviceAdapterDtlConnection;
        }

        /// <summary>
        /// Occurs when what is connected has changed.
        /// </summary>
        public event EventHandler<PapiConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        public string ConnectionId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a product is connected.
        /// </summary>
        public bool ProductConnected { get; private set; }

        /// <summary>
        /// Gets the media type.
        /// </summary>
        public string MediaType { get; private set; }

        /// <summary>
        /// Changes what is connected and raises the change.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="productConnected">True if a product is connected, otherwise false.</param>
        /// <param name="mediaType">The media type.</param>
        public void Change(string connectionId, bool productConnected, string mediaType)
        {
            this.ConnectionId = connectionId;
            this.ProductConnected = productConnected;
            this.MediaType = mediaType;
            this.Refresh();
        }

        /// <summary>
        /// Suppresses events when true; otherwise resumes events and raises the current state.
        /// </summary>
        /// <param name="suppress">True to suppress, otherwise false.</param>
        public void SuppressEvents(bool suppress)
        {
            if (suppress)
            {
                this.SuppressEvents();
                return;
            }

            this.ResumeEvents();
            this.Refresh();
        }

        /// <summary>
        /// Holds events back.
        /// </summary>
        public void SuppressEvents()
        {
            this.suppressed = true;
        }

        /// <summary>
        /// Lets events through again.
        /// </summary>
        public void ResumeEvents()
        {
            this.suppressed = false;
        }

        /// <summary>
        /// Raises an event with the current connection state, unless events are held back.
        /// </summary>
        public void Refresh()
        {
            var handler = this.ConnectionStateChanged;
            if (!this.suppressed && handler != null)
            {
                handler(this, new PapiConnectionStateChangedEventArgs(this.ConnectionId, this.ProductConnected, this.MediaType));
            }
        }

        /// <summary>
        /// Gets the DTL connection.
        /// </summary>
        /// <returns>The DTL connection.</returns>
        public DtlConnection GetDtlConnection()
        {
            return this.dtlConnection;
        }

        /// <summary>
        /// Gets a value indicating whether the connection has a service adapter DTL connection.
        /// </summary>
        /// <returns>True if paired, otherwise false.</returns>
        public bool IsServiceAdapterPairedConnection()
        {
            return this.serviceAdapterDtlConnection != null;
        }

        /// <summary>
        /// Gets the service adapter's DTL connection.
        /// </summary>
        /// <returns>The service adapter's DTL connection, or null when not paired.</returns>
        public DtlConnection GetServiceAdapterDtlConnection()
        {
            return this.serviceAdapterDtlConnection;
        }
    }
}
