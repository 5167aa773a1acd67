// Stand-in for the DTL connection of the product API's transport library (a COM interface and its class). It
// reaches no device: ConnectToMedia only marks the connection as connected.
namespace FuseLib
{
    /// <summary>
    /// A DTL connection to the media that a phone is attached to.
    /// </summary>
    public interface DtlConnection
    {
        /// <summary>
        /// Connects to the media.
        /// </summary>
        void ConnectToMedia();
    }

    /// <summary>
    /// The stand-in DTL connection, which keeps whether it was connected.
    /// </summary>
    public sealed class DtlConnectionClass : DtlConnection
    {
        /// <summary>
        /// Gets a value indicating whether ConnectToMedia was called.
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        /// Marks the connection as connected.
        /// </summary>
        public void ConnectToMedia()
        {
            this.Connected = true;
        }
    }
}
