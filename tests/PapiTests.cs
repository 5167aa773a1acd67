namespace Nokia.CareSuite.ProductAdaptation.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using System.Runtime.InteropServices;
    using FuseLib;
    using Nokia.CareSuite.Connectivity;
    using Nokia.CareSuite.DataPackages;
    using Nokia.ProductApi.Communication;
    using Nokia.ProductApi.Framework;
    using Nokia.ProductApi.Product;
    using Nokia.ProductApi.ProductApiLoader;
    using Nokia.ProductApi.ProductInformation;
    using Xunit;

    /// <summary>
    /// Tests of Papi, composed as the loading program composes it.
    /// </summary>
    public sealed class PapiTests
    {
        /// <summary>
        /// The PAPI folder handed in.
        /// </summary>
        private const string Folder = "papi";

        /// <summary>
        /// Composing Papi loads and sets up the product, links the connection and loads the current package.
        /// </summary>
        [Fact]
        public void ComposeInitializesProductConnectionAndPackage()
        {
            var dtlConnection = new DtlConnectionClass();
            var dataPackage = new DataPackage { CurrentDataPackage = new DataPackageInfo("rm1.vpl") };
            using (var container = Compose(new PapiConnection("USB1", true, "USB", dtlConnection, null), dataPackage))
            {
                IPapi papi = container.GetExportedValue<IPapi>();
                var product = (ProductClass)papi.GetProduct();
                ProductDetectionClass detection = Detection(papi);

                Assert.Equal(Path.Combine(Folder, "ta_main.dll"), product.Path);
                Assert.Equal(EnumProductInformationType.EProductInformationType_ProductId, detection.RetryInformationType);
                Assert.Equal(new[] { 3, 700 }, new[] { detection.Retries, detection.RetryDelay });
                Assert.False(detection.AutomaticDetection);
                Assert.Same(dtlConnection, ((IConnectionEx)product.Communication.Connection).InternalConnection);
                Assert.True(dtlConnection.Connected);
                Assert.Equal(1, detection.DetectionCount);
                Assert.Equal(new[] { "rm1.vpl" }, LoadedPaths(papi));
                Assert.Equal("USB1", papi.ConnectionId);
                Assert.True(papi.IsProductConnected);
                Assert.True(papi.IsReady);
            }
        }

        /// <summary>
        /// A later change on the connection raises StateChanged with the old and the new state.
        /// </summary>
        [Fact]
        public void ConnectionChangeRaisesStateChanged()
        {
            var connection = new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null);
            using (var container = Compose(connection, new DataPackage()))
            {
                IPapi papi = container.GetExportedValue<IPapi>();
                List<PapiStateChangedEventArgs> changes = Record(papi);

                connection.Change("USB1", false, "USB");

                PapiStateChangedEventArgs change = Assert.Single(changes);
                Assert.True(change.OldState.IsReady);
                Assert.False(change.NewState.IsProductConnected);
                Assert.False(change.NewState.IsReady);
                Assert.Same(change.NewState, papi.GetState());
            }
        }

        /// <summary>
        /// A new package with a VPL path is loaded while a product is connected, and no other.
        /// </summary>
        [Fact]
        public void CurrentPackageIsLoadedOnlyWithVplPathAndProduct()
        {
            var connection = new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null);
            var dataPackage = new DataPackage();
            using (var container = Compose(connection, dataPackage))
            {
                IPapi papi = container.GetExportedValue<IPapi>();

                dataPackage.CurrentDataPackage = new DataPackageInfo("rm1.vpl");
                dataPackage.CurrentDataPackage = new DataPackageInfo(null);
                connection.Change("USB1", false, "USB");
                dataPackage.CurrentDataPackage = new DataPackageInfo("rm2.vpl");

                Assert.Equal(new[] { "rm1.vpl" }, LoadedPaths(papi));
            }
        }

        /// <summary>
        /// A Papi that was made but not initialized refuses GetState.
        /// </summary>
        [Fact]
        public void GetStateBeforeInitializeThrows()
        {
            var papi = new Papi(new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null), new DataPackage());

            var exception = Assert.Throws<InvalidOperationException>(() => papi.GetState());
            Assert.Equal("The instance is not initialized.", exception.Message);
        }

        /// <summary>
        /// Suppressed changes raise nothing; resuming and refreshing delivers the current state.
        /// </summary>
        [Fact]
        public void SuppressedEventsAreDeliveredOnResumeAndRefresh()
        {
            var connection = new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null);
            using (var container = Compose(connection, new DataPackage()))
            {
                IPapi papi = container.GetExportedValue<IPapi>();
                List<PapiStateChangedEventArgs> changes = Record(papi);

                papi.SuppressEvents();
                connection.Change("USB1", false, "USB");
                Assert.Empty(changes);

                papi.ResumeEvents();
                papi.Refresh();
                Assert.False(Assert.Single(changes).NewState.IsProductConnected);
            }
        }

        /// <summary>
        /// Disposing detaches Papi from the connection and releases the product once.
        /// </summary>
        [Fact]
        public void DisposeDetachesAndReleasesProductOnce()
        {
            var connection = new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null);
            IPapi papi;
            List<PapiStateChangedEventArgs> changes;
            using (var container = Compose(connection, new DataPackage()))
            {
                papi = container.GetExportedValue<IPapi>();
                changes = Record(papi);
            }

            connection.Change("USB1", false, "USB");
            Assert.Empty(changes);
            Assert.Null(papi.GetState());

            var marshalUtility = new RecordingMarshalUtility();
            var disposable = new Papi(connection, new DataPackage(), new ProductApiLoaderClass(), marshalUtility);
            disposable.Initialize(Folder);
            object product = disposable.GetProduct();
            disposable.Dispose();
            disposable.Dispose();
            Assert.Same(product, Assert.Single(marshalUtility.Released));
        }

        /// <summary>
        /// Readiness needs a connection id and either a product or a Prommer media; only then is the media connected.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="productConnected">Whether a product is connected.</param>
        /// <param name="mediaType">The media type.</param>
        /// <param name="ready">Whether Papi is expected to be ready.</param>
        [Theory]
        [InlineData("", true, "USB", false)]
        [InlineData("USB1", false, "USB", false)]
        [InlineData("PROMMER1", false, "NFPD1", true)]
        [InlineData("PROMMER1", false, "nfpd1", true)]
        public void ReadinessFollowsConnection(string connectionId, bool productConnected, string mediaType, bool ready)
        {
            var dtlConnection = new DtlConnectionClass();
            using (var container = Compose(new PapiConnection(connectionId, productConnected, mediaType, dtlConnection, null), new DataPackage()))
            {
                Assert.Equal(ready, container.GetExportedValue<IPapi>().IsReady);
                Assert.Equal(ready, dtlConnection.Connected);
            }
        }

        /// <summary>
        /// A failed ConnectToMedia reaches the caller only on a non-Prommer media; a failed service adapter connection
        /// does not stop detection.
        /// </summary>
        [Fact]
        public void ComFailuresReachCallerOnlyOnNonPrommerMedia()
        {
            var usb = new Papi(new PapiConnection("USB1", true, "USB", new FailingDtlConnection(), null), new DataPackage());
            Assert.Throws<COMException>(() => usb.Initialize(Folder));

            var prommer = new Papi(new PapiConnection("PROMMER1", false, "NFPD1", new FailingDtlConnection(), null), new DataPackage());
            prommer.Initialize(Folder);
            Assert.True(prommer.IsReady);

            var paired = new Papi(new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), new FailingDtlConnection()), new DataPackage());
            paired.Initialize(Folder);
            Assert.True(paired.IsReady);
            Assert.Equal(1, Detection(paired).DetectionCount);
        }

        /// <summary>
        /// Initialize(null) throws before the product is loaded.
        /// </summary>
        [Fact]
        public void InitializeWithNullPathThrowsBeforeLoading()
        {
            var loader = new RecordingLoader();
            var papi = new Papi(new PapiConnection("USB1", true, "USB", new DtlConnectionClass(), null), new DataPackage(), loader, new MarshalUtility());

            Assert.Throws<ArgumentNullException>(() => papi.Initialize(null));
            Assert.Equal(0, loader.Loads);
        }

        /// <summary>
        /// Composes Papi as the loading program does.
        /// </summary>
        /// <param name="connection">The connection handed in.</param>
        /// <param name="dataPackage">The data package handed in.</param>
        /// <returns>The container.</returns>
        private static CompositionContainer Compose(IPapiConnection connection, IDataPackage dataPackage)
        {
            var batch = new CompositionBatch();
            batch.AddExportedValue(connection);
            batch.AddExportedValue(dataPackage);
            batch.AddExportedValue("Nokia.CareSuite.ProductAdaptation.Papi.PapiPath", Folder);
            var container = new CompositionContainer(new AssemblyCatalog(typeof(Papi).Assembly));
            container.Compose(batch);
            return container;
        }

        /// <summary>
        /// Records the StateChanged events of a Papi.
        /// </summary>
        /// <param name="papi">The Papi.</param>
        /// <returns>The events raised from now on.</returns>
        private static List<PapiStateChangedEventArgs> Record(IPapi papi)
        {
            var changes = new List<PapiStateChangedEventArgs>();
            papi.StateChanged += (sender, e) => changes.Add(e);
            return changes;
        }

        /// <summary>
        /// Gets the product detection of the product that Papi loaded.
        /// </summary>
        /// <param name="papi">The Papi.</param>
        /// <returns>The product detection.</returns>
        private static ProductDetectionClass Detection(IPapi papi)
        {
            return (ProductDetectionClass)papi.GetProduct().ProductInformation.ProductDetection;
        }

        /// <summary>
        /// Gets the VPL paths loaded into the product that Papi loaded.
        /// </summary>
        /// <param name="papi">The Papi.</param>
        /// <returns>The VPL paths.</returns>
        private static IList<string> LoadedPaths(IPapi papi)
        {
            return ((TaDataPackageControlClass)((ITaFramework8)papi.GetProduct().TaFramework).TaDataPackageControl).LoadedPaths;
        }

        /// <summary>
        /// A DTL connection whose ConnectToMedia fails.
        /// </summary>
        private sealed class FailingDtlConnection : DtlConnection
        {
            /// <summary>
            /// Fails with a COM exception.
            /// </summary>
            public void ConnectToMedia()
            {
                throw new COMException("No media.");
            }
        }

        /// <summary>
        /// A marshal utility that takes every object for a COM object and records what is released.
        /// </summary>
        private sealed class RecordingMarshalUtility : IMarshalUtility
        {
            /// <summary>
            /// Gets the objects released.
            /// </summary>
            public List<object> Released { get; } = new List<object>();

            /// <summary>
            /// Reports a COM object.
            /// </summary>
            /// <param name="o">The object.</param>
            /// <returns>Always true.</returns>
            public bool IsComObject(object o)
            {
                return true;
            }

            /// <summary>
            /// Records the release.
            /// </summary>
            /// <param name="o">The object.</param>
            /// <returns>Zero.</returns>
            public int ReleaseComObject(object o)
            {
                this.Released.Add(o);
                return 0;
            }
        }

        /// <summary>
        /// A loader that counts its loads.
        /// </summary>
        private sealed class RecordingLoader : IProductApiLoader
        {
            /// <summary>
            /// Gets the number of loads.
            /// </summary>
            public int Loads { get; private set; }

            /// <summary>
            /// Counts the load and loads a stand-in product.
            /// </summary>
            /// <param name="path">The library path.</param>
            /// <returns>The product.</returns>
            public object LoadFromPath(string path)
            {
                this.Loads++;
                return new ProductApiLoaderClass().LoadFromPath(path);
            }
        }
    }
}
