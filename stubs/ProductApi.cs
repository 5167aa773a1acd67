// Stand-in for the product API (PAPI), a COM library that reaches a connected phone: the interfaces, enums and
// classes that Papi uses. It is not rebuilt; its classes reach no phone and only keep what they are told, so that
// a caller can read back what Papi did.
namespace Nokia.ProductApi.ProductApiLoader
{
    using Nokia.ProductApi.Product;

    /// <summary>
    /// Loads the product API.
    /// </summary>
    public interface IProductApiLoader
    {
        /// <summary>
        /// Loads the product API from a library path.
        /// </summary>
        /// <param name="path">The library path.</param>
        /// <returns>The product.</returns>
        object LoadFromPath(string path);
    }

    /// <summary>
    /// The stand-in loader.
    /// </summary>
    public sealed class ProductApiLoaderClass : IProductApiLoader
    {
        /// <summary>
        /// Returns a new stand-in product that keeps the path.
        /// </summary>
        /// <param name="path">The library path.</param>
        /// <returns>The product.</returns>
        public object LoadFromPath(string path)
        {
            return new ProductClass(path);
        }
    }
}

namespace Nokia.ProductApi.Product
{
    using Nokia.ProductApi.Communication;
    using Nokia.ProductApi.Framework;
    using Nokia.ProductApi.ProductInformation;

    /// <summary>
    /// A product, reached through the product API.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// Gets the product information.
        /// </summary>
        IProductInformation ProductInformation { get; }

        /// <summary>
        /// Gets the communication.
        /// </summary>
        ICommunication Communication { get; }

        /// <summary>
        /// Gets the test automation framework.
        /// </summary>
        object TaFramework { get; }
    }

    /// <summary>
    /// The stand-in product.
    /// </summary>
    public sealed class ProductClass : IProduct
    {
        /// <summary>
        /// Initializes a new instance of the ProductClass class.
        /// </summary>
        /// <param name="path">The library path it was loaded from.</param>
        public ProductClass(string path)
        {
            this.Path = path;
            this.ProductInformation = new ProductInformationClass();
            this.Communication = new CommunicationClass();
            this.TaFramework = new TaFrameworkClass();
        }

        /// <summary>
        /// Gets the library path the product was loaded from.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the product information.
        /// </summary>
        public IProductInformation ProductInformation { get; private set; }

        /// <summary>
        /// Gets the communication.
        /// </summary>
        public ICommunication Communication { get; private set; }

        /// <summary>
        /// Gets the test automation framework.
        /// </summary>
        public object TaFramework { get; private set; }
    }
}

namespace Nokia.ProductApi.ProductInformation
{
    /// <summary>
    /// The kinds of product information.
    /// </summary>
    public enum EnumProductInformationType
    {
        /// <summary>
        /// The product id.
        /// </summary>
        EProductInformationType_ProductId
    }

    /// <summary>
    /// The product detection options.
    /// </summary>
    public enum EnumProductDetectionOption
    {
        /// <summary>
        /// No option.
        /// </summary>
        EProdDetectOption_NONE
    }

    /// <summary>
    /// Information about the product.
    /// </summary>
    public interface IProductInformation
    {
        /// <summary>
        /// Gets the product detection.
        /// </summary>
        object ProductDetection { get; }
    }

    /// <summary>
    /// Product detection settings.
    /// </summary>
    public interface IProductDetection3
    {
        /// <summary>
        /// Sets how detection retries reading a kind of information.
        /// </summary>
        /// <param name="informationType">The kind of information.</param>
        /// <param name="retries">The number of retries.</param>
        /// <param name="delay">The delay between retries.</param>
        void SetRetryValues(EnumProductInformationType informationType, int retries, int delay);
    }

    /// <summary>
    /// Product detection control.
    /// </summary>
    public interface IProductDetectionControl3
    {
        /// <summary>
        /// Gets or sets a value indicating whether the product is detected automatically.
        /// </summary>
        bool AutomaticDetection { get; set; }

        /// <summary>
        /// Clears a forced detection option.
        /// </summary>
        /// <param name="option">The option.</param>
        void ClearForcedOption(EnumProductDetectionOption option);

        /// <summary>
        /// Detects the product.
        /// </summary>
        void DetectProduct();
    }

    /// <summary>
    /// The stand-in product information.
    /// </summary>
    public sealed class ProductInformationClass : IProductInformation
    {
        /// <summary>
        /// Initializes a new instance of the ProductInformationClass class.
        /// </summary>
        public ProductInformationClass()
        {
            this.ProductDetection = new ProductDetectionClass();
        }

        /// <summary>
        /// Gets the product detection.
        /// </summary>
        public object ProductDetection { get; private set; }
    }

    /// <summary>
    /// The stand-in product detection, which keeps what it was told.
    /// </summary>
    public sealed class ProductDetectionClass : IProductDetection3, IProductDetectionControl3
    {
        /// <summary>
        /// Initializes a new instance of the ProductDetectionClass class, with automatic detection on.
        /// </summary>
        public ProductDetectionClass()
        {
            this.AutomaticDetection = true;
        }

        /// <summary>
        /// Gets the kind of information whose retries were set.
        /// </summary>
        public EnumProductInformationType? RetryInformationType { get; private set; }

        /// <summary>
        /// Gets the number of retries set.
        /// </summary>
        public int Retries { get; private set; }

        /// <summary>
        /// Gets the delay between retries set.
        /// </summary>
        public int RetryDelay { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the product is detected automatically.
        /// </summary>
        public bool AutomaticDetection { get; set; }

        /// <summary>
        /// Gets the forced option last cleared.
        /// </summary>
        public EnumProductDetectionOption? ClearedOption { get; private set; }

        /// <summary>
        /// Gets how many times detection ran.
        /// </summary>
        public int DetectionCount { get; private set; }

        /// <summary>
        /// Keeps the retry values.
        /// </summary>
        /// <param name="informationType">The kind of information.</param>
        /// <param name="retries">The number of retries.</param>
        /// <param name="delay">The delay between retries.</param>
        public void SetRetryValues(EnumProductInformationType informationType, int retries, int delay)
        {
            this.RetryInformationType = informationType;
            this.Retries = retries;
            this.RetryDelay = delay;
        }

        /// <summary>
        /// Keeps the cleared option.
        /// </summary>
        /// <param name="option">The option.</param>
        public void ClearForcedOption(EnumProductDetectionOption option)
        {
            this.ClearedOption = option;
        }

        /// <summary>
        /// Counts a detection.
        /// </summary>
        public void DetectProduct()
        {
            this.DetectionCount++;
        }
    }
}

namespace Nokia.ProductApi.Communication
{
    using FuseLib;

    /// <summary>
    /// The product's connections.
    /// </summary>
    public interface ICommunication
    {
        /// <summary>
        /// Gets the connection to the product.
        /// </summary>
        object Connection { get; }

        /// <summary>
        /// Gets the connection to the service adapter.
        /// </summary>
        object ServiceAdapterConnection { get; }
    }

    /// <summary>
    /// A connection that runs over a DTL connection.
    /// </summary>
    public interface IConnectionEx
    {
        /// <summary>
        /// Gets or sets the DTL connection.
        /// </summary>
        DtlConnection InternalConnection { get; set; }
    }

    /// <summary>
    /// The stand-in communication.
    /// </summary>
    public sealed class CommunicationClass : ICommunication
    {
        /// <summary>
        /// Initializes a new instance of the CommunicationClass class.
        /// </summary>
        public CommunicationClass()
        {
            this.Connection = new ConnectionClass();
            this.ServiceAdapterConnection = new ConnectionClass();
        }

        /// <summary>
        /// Gets the connection to the product.
        /// </summary>
        public object Connection { get; private set; }

        /// <summary>
        /// Gets the connection to the service adapter.
        /// </summary>
        public object ServiceAdapterConnection { get; private set; }
    }

    /// <summary>
    /// The stand-in connection, which keeps its DTL connection.
    /// </summary>
    public sealed class ConnectionClass : IConnectionEx
    {
        /// <summary>
        /// Gets or sets the DTL connection.
        /// </summary>
        public DtlConnection InternalConnection { get; set; }
    }
}

namespace Nokia.ProductApi.Framework
{
    using System.Collections.Generic;

    /// <summary>
    /// Control of the data package used by the test automation framework.
    /// </summary>
    public interface ITaDataPackageControl
    {
        /// <summary>
        /// Loads a variant configuration (VPL) file.
        /// </summary>
        /// <param name="path">The VPL path.</param>
        void LoadVariantConfiguration(string path);
    }

    /// <summary>
    /// The test automation framework.
    /// </summary>
    public interface ITaFramework8
    {
        /// <summary>
        /// Gets the data package control.
        /// </summary>
        ITaDataPackageControl TaDataPackageControl { get; }
    }

    /// <summary>
    /// The stand-in test automation framework.
    /// </summary>
    public sealed class TaFrameworkClass : ITaFramework8
    {
        /// <summary>
        /// Initializes a new instance of the TaFrameworkClass class.
        /// </summary>
        public TaFrameworkClass()
        {
            this.TaDataPackageControl = new TaDataPackageControlClass();
        }

        /// <summary>
        /// Gets the data package control.
        /// </summary>
        public ITaDataPackageControl TaDataPackageControl { get; private set; }
    }

    /// <summary>
    /// The stand-in data package control, which keeps each VPL path loaded.
    /// </summary>
    public sealed class TaDataPackageControlClass : ITaDataPackageControl
    {
        /// <summary>
        /// Initializes a new instance of the TaDataPackageControlClass class.
        /// </summary>
        public TaDataPackageControlClass()
        {
            this.LoadedPaths = new List<string>();
        }

        /// <summary>
        /// Gets the VPL paths loaded, in order.
        /// </summary>
        public IList<string> LoadedPaths { get; private set; }

        /// <summary>
        /// Keeps the VPL path.
        /// </summary>
        /// <param name="path">The VPL path.</param>
        public void LoadVariantConfiguration(string path)
        {
            this.LoadedPaths.Add(path);
        }
    }
}
