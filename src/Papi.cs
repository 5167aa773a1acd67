namespace Nokia.CareSuite.ProductAdaptation
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Runtime.InteropServices;
    using Nokia.CareSuite.Connectivity;
    using Nokia.CareSuite.DataPackages;
    using Nokia.CareSuite.Diagnostics;
    using Nokia.CareSuite.ProductAdaptation.Properties;
    using Nokia.ProductApi.Communication;
    using Nokia.ProductApi.Framework;
    using Nokia.ProductApi.Product;
    using Nokia.ProductApi.ProductApiLoader;
    using Nokia.ProductApi.ProductInformation;

    /// <summary>
    /// Provides access to the PAPI.
    /// </summary>
    [Export(typeof(IPapi))]
    #pragma warning disable 618 // disable obsolete warning for now.
    public sealed class Papi : IPapi, IDisposable, IPartImportsSatisfiedNotification
    #pragma warning restore 618
    {
        /// <summary>
        /// Sync root object.
        /// </summary>
        private readonly object syncRoot = new object();
        
        /// <summary>
        /// The selected PAPI connection.
        /// </summary>
        private readonly IPapiConnection selectedPapiConnection;

        /// <summary>
        /// The data package.
        /// </summary>
        private readonly IDataPackage dataPackage;

        /// <summary>
        /// The product api loader.
        /// </summary>
        private readonly IProductApiLoader apiLoader;

        /// <summary>
        /// The marshal utility.
        /// </summary>
        private readonly IMarshalUtility marshalUtility;

        /// <summary>
        /// The PAPI path.
        /// </summary>
        [Import("Nokia.CareSuite.ProductAdaptation.Papi.PapiPath")]
        private string papiPath;

        /// <summary>
        /// The product object.
        /// </summary>
        private IProduct product;

        /// <summary>
        /// Indicates whether the object is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The state.
        /// </summary>
        private PapiState state;

        /// <summary>
        /// Indicates whether the instance is initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Initializes a new instance of the Papi class.
        /// </summary>
        /// <param name="papiConnection">The PAPI connection.</param>
        /// <param name="dataPackage">The data package.</param>
        [ImportingConstructor]
        [CLSCompliant(false)]
        public Papi(IPapiConnection papiConnection, IDataPackage dataPackage)
            : this(
            papiConnection,
            dataPackage,
            new ProductApiLoaderClass(),
            new MarshalUtility())
        {
        }

        /// <summary>
        /// Initializes a new instance of the Papi class.
        /// </summary>
        /// <param name="papiConnection">The PAPI connection.</param>
        /// <param name="dataPackage">The data package.</param>
        /// <param name="apiLoader">The API loader.</param>
        /// <param name="marshalUtility">An instance of the <see cref="IMarshalUtility" />.</param>
        internal Papi(
            IPapiConnection papiConnection,
            IDataPackage dataPackage,
            IProductApiLoader apiLoader,
            IMarshalUtility marshalUtility)
        {
            // Initialize and Dispose use both of these without checking, so a null is rejected
            // here, before any event is subscribed.
            if (papiConnection == null)
            {
                throw new ArgumentNullException("papiConnection");
            }

            if (dataPackage == null)
            {
                throw new ArgumentNullException("dataPackage");
            }

            this.selectedPapiConnection = papiConnection;
            this.dataPackage = dataPackage;
            this.apiLoader = apiLoader;
            this.marshalUtility = marshalUtility;
        }

        /// <summary>
        /// Occurs when PAPI state has changed.
        /// </summary>
        public event EventHandler<PapiStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Gets the connection ID.
        /// </summary>
        public string ConnectionId
        {
            get { return this.GetState().ConnectionId; }
        }

        /// <summary>
        /// Gets a value indicating whether the product is connected or not.
        /// </summary>
        public bool IsProductConnected
        {
            get { return this.GetState().IsProductConnected; }
        }

        /// <summary>
        /// Gets a value indicating whether PAPI is ready or not.
        /// </summary>
        public bool IsReady
        {
            get { return this.GetState().IsReady; }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="papiPath">The PAPI path.</param>
        public void Initialize(string papiPath)
        {
            // The imported path may be missing. Rejecting null here stops before the library load,
            // which would otherwise fail inside Path.Combine.
            if (papiPath == null)
            {
                throw new ArgumentNullException("papiPath");
            }

            // The product must exist before the handlers below run, because linking, detection and
            // package loading all use it.
            this.InitializeProduct(papiPath);
            
            // The first state is never ready. Readiness is set only by the connection handler once
            // linking has been tried.
            this.state = new PapiState(
                this.selectedPapiConnection.ConnectionId,
                this.selectedPapiConnection.ProductConnected,
                false);

            // This has to be set before the handler calls below, because the connection handler
            // calls GetState, which throws until this flag is true.
            this.initialized = true;

#pragma warning disable 618 // disable obsolete warning for now.
            this.selectedPapiConnection.ConnectionStateChanged += this.HandlePapiConnectionStateChanged;
#pragma warning restore 618
            this.dataPackage.CurrentDataPackageChanged += this.HandleCurrentDataPackageChanged;

            PapiConnectionStateChangedEventArgs eventArgs = new PapiConnectionStateChangedEventArgs(
                this.selectedPapiConnection.ConnectionId,
                this.selectedPapiConnection.ProductConnected,
                this.selectedPapiConnection.MediaType);

            // Subscribing only reacts to later changes, so the current connection is replayed by
            // hand. It runs before the package replay because the package handler does nothing
            // unless a product is connected.
            this.HandlePapiConnectionStateChanged(this.selectedPapiConnection, eventArgs);

            this.HandleCurrentDataPackageChanged(this.dataPackage, new DataPackageEventArgs(this.dataPackage.CurrentDataPackage));
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <returns>The state.</returns>
        public PapiState GetState()
        {
            // Dispose clears the state but not the initialized flag, so after Dispose this returns
            // null instead of throwing.
            this.CheckInitialized();
            return this.state;
        }

        /// <summary>
        /// Gets an instance of the product.
        /// </summary>
        /// <returns>An instance of the product.</returns>
        [CLSCompliant(false)]
        public IProduct GetProduct()
        {
            this.CheckInitialized();

            // Locks on the same object the handlers use while they work on the product.
            lock (this.syncRoot)
            {
               return this.product;
            }
        }

        /// <summary>
        /// Enables or disables event suppression.
        /// </summary>
        /// <param name="suppress">True to suppress, otherwise false.</param>
            #pragma warning disable 618 // disable obsolete warning for now. 
        [Obsolete("Use SuppressEvents() instead of SuppressEvents(true). Use ResumeEvents() and then Refresh() instead of SuppressEvents(false).")]
        public void SuppressEvents(bool suppress)
        {
            this.CheckInitialized();
#pragma warning disable 618         
            this.selectedPapiConnection.SuppressEvents(suppress);
#pragma warning restore 618 
        }
        #pragma warning restore 618
        /// <summary>
        /// Suppresses events.
        /// </summary>
        public void SuppressEvents()
        {
#pragma warning disable 618
            this.selectedPapiConnection.SuppressEvents();
#pragma warning restore 618
        }

        /// <summary>
        /// Resumes events.
        /// </summary>
        public void ResumeEvents()
        {
#pragma warning disable 618
            this.selectedPapiConnection.ResumeEvents();
#pragma warning restore 618
        }

        /// <summary>
        /// Forces the service adapter to check if a connection exists, and if nonary of the connections has been deactivated, it sends to all interested objects events informing about the status of the connection.
        /// </summary>
        public void Refresh()
        {
#pragma warning disable 618
            this.selectedPapiConnection.Refresh();
#pragma warning restore 618
        }

        /// <summary>
        /// Releases the resources held by the object.
        /// </summary>
        public void Dispose()
        {
            // A second call returns at once, so the product is released only one time.
            if (this.disposed)
            {
                return;
            }

            // Both handlers use the product, so they are detached before it is released.
            this.dataPackage.CurrentDataPackageChanged -= this.HandleCurrentDataPackageChanged;
#pragma warning disable 618
            this.selectedPapiConnection.ConnectionStateChanged -= this.HandlePapiConnectionStateChanged;
#pragma warning restore 618
            this.ReleaseComObject(this.product);
            this.product = null;

            this.state = null;
            this.disposed = true;
        }

        /// <summary>
        /// Called when imports are satisfied.
        /// </summary>
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // MEF calls this only after the path import is set, so the import must be present
            // before initialization runs.
            this.Initialize(this.papiPath);
        }

        /// <summary>
        /// Gets a value indicating whether a Prommer connection has been made.
        /// </summary>
        /// <param name="mediaType">The media type.</param>
        /// <returns>True if media type indicates a prommer connection, otherwise false.</returns>
        private static bool PrommerConnection(string mediaType)
        {
            // Null or empty is never a Prommer connection. The prefix match ignores case, so
            // "nfpd1" and "NFPD1" both count.
            return !string.IsNullOrEmpty(mediaType) && mediaType.StartsWith("NFPD", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Handles a data package changed.
        /// </summary>
        /// <param name="sender"> The sender.</param>
        /// <param name="e">The event args.</param>
        private void HandleCurrentDataPackageChanged(object sender, DataPackageEventArgs e)
        {
            // A package that arrives while no product is connected is dropped. The connection
            // handler does not apply it later.
            if (e.DataPackageInfo == null || string.IsNullOrEmpty(e.DataPackageInfo.VplPath) ||
                this.selectedPapiConnection == null || !this.selectedPapiConnection.ProductConnected)
            {
                return;
            }

            Tracer<Papi>.WriteInformation("Setting data package.");
            try
            {
                // The lock keeps package loading from overlapping with linking and detection on
                // the same product.
                lock (this.syncRoot)
                {
                    ((ITaFramework8)this.product.TaFramework).TaDataPackageControl.LoadVariantConfiguration(e.DataPackageInfo.VplPath);
                }
            }
            catch (COMException ex)
            {
                // A COM failure is only logged and is not passed back to whoever raised the
                // change.
                Tracer<Papi>.WriteWarning(ex, "Data package could not be set");
            }
        }

        /// <summary>
        /// Handles a connection state changed.
        /// </summary>
        /// <param name="sender"> The sender.</param>
        /// <param name="e">The event args.</param>
        private void HandlePapiConnectionStateChanged(object sender, PapiConnectionStateChangedEventArgs e)
        {
            Tracer<Papi>.WriteVerbose("Selected connection changed. ConnectionId: {0}, ProductConnected: {1}", e.ConnectionId, e.ProductConnected);

            PapiState oldState;
            PapiState newState;

            // Reading the old state and storing the new one under one lock keeps each old/new pair
            // consistent when changes overlap. The event is raised after the lock is released.
            lock (this.syncRoot)
            {
                oldState = this.GetState();

                bool isReady = false;
                // With an empty connection ID nothing is linked, and the state is stored as not
                // ready.
                if (!string.IsNullOrEmpty(e.ConnectionId))
                {
                    // A Prommer connection goes ahead even when no product is reported connected.
                    if (e.ProductConnected || PrommerConnection(e.MediaType))
                    {
                        // The DTL link must be assigned to the product before ConnectToMedia and
                        // detection use it.
                        this.SetDtlConnection();

                        try
                        {
#pragma warning disable 618
                            this.selectedPapiConnection.GetDtlConnection().ConnectToMedia();
#pragma warning restore 618
                            this.SetServiceAdapterConnection();
                            this.DetectProduct();
                        }
                        catch (COMException ex)
                        {
                            Tracer<Papi>.WriteWarning(ex);

                            // If the media type is Prommer there no need to throw here as the connection is made trough this method.
                            if (!PrommerConnection(e.MediaType))
                            {
                                throw;
                            }
                        }

                        // This is reached even after a swallowed Prommer failure or a failed
                        // detection, so ready does not mean a product was identified.
                        isReady = true;
                    }
                }

                // The new state is stored before the event is raised, so subscribers that call
                // GetState see it.
                newState = new PapiState(e.ConnectionId, e.ProductConnected, isReady);
                this.state = newState;
            }

            // The event is raised on every connection change, even when the old and new values
            // match.
            this.OnStateChanged(new PapiStateChangedEventArgs(oldState, newState));
        }

        /// <summary>
        /// Initialize the product object.
        /// </summary>
        /// <param name="papiPath">The ta_main.dll path.</param>
        private void InitializeProduct(string papiPath)
        {
            lock (this.syncRoot)
            {
                // papiPath names the folder. The library file name is always ta_main.dll.
                this.product = (IProduct)this.apiLoader.LoadFromPath(Path.Combine(papiPath, "ta_main.dll"));
                
                // Sets force retry on detect.
                IProductDetection3 productDetection = (IProductDetection3)this.product.ProductInformation.ProductDetection;
                productDetection.SetRetryValues(EnumProductInformationType.EProductInformationType_ProductId, 3, 700);
                
                // Disable autodetection
                IProductDetectionControl3 productDetectionControl = (IProductDetectionControl3)this.product.ProductInformation.ProductDetection;
                // With automatic detection off, detection only happens through DetectProduct in
                // the connection handler.
                productDetectionControl.AutomaticDetection = false;
            }
        }

        /// <summary>
        /// Sets the DTL connection.
        /// </summary>
        private void SetDtlConnection()
        {
            FuseLib.DtlConnection internalConnection = this.selectedPapiConnection.GetDtlConnection();
            IConnectionEx connection = (IConnectionEx)this.product.Communication.Connection;

            connection.InternalConnection = internalConnection;
        }

        /// <summary>
        /// Sets the Service Adapter connection.
        /// </summary>
        private void SetServiceAdapterConnection()
        {
            // For unpaired connections the product's service adapter connection is left unchanged.
            if (!this.selectedPapiConnection.IsServiceAdapterPairedConnection())
            {
                return;
            }

            FuseLib.DtlConnection serviceAdapterInternalConnection = this.selectedPapiConnection.GetServiceAdapterDtlConnection();
            IConnectionEx serviceAdapterConnection = (IConnectionEx)this.product.Communication.ServiceAdapterConnection;
            serviceAdapterConnection.InternalConnection = serviceAdapterInternalConnection;

            try
            {
                // A failure here is only logged verbosely. It does not stop detection and does not
                // affect readiness.
                serviceAdapterInternalConnection.ConnectToMedia();
            }
            catch (COMException e)
            {
                Tracer<Papi>.WriteVerbose(e, "ConnectToMedia on service adapter connection failed.");
            }
        }

        /// <summary>
        /// Detects the product. An exception is not thrown when a product can't be detected.
        /// </summary>
        private void DetectProduct()
        {
            try
            {
                // Clears forced option.
                IProductDetectionControl3 productDetectionControl = (IProductDetectionControl3)this.product.ProductInformation.ProductDetection;
                productDetectionControl.ClearForcedOption(EnumProductDetectionOption.EProdDetectOption_NONE);
                    
                // Detects product.
                productDetectionControl.DetectProduct();
                }
            catch (COMException e)
            {
                // Only COM errors are swallowed here. Any other exception reaches the connection
                // handler.
                Tracer<Papi>.WriteWarning(e, "Product detection failed.");
            }
        }

        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnStateChanged(PapiStateChangedEventArgs args)
        {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot leave it null.
            var handler = this.StateChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Releases the COM object. If releasing the COM object is not possible the method does nothing.
        /// </summary>
        /// <param name="objectToRelease">The object to release.</param>
        private void ReleaseComObject(object objectToRelease)
        {
            // The null check comes first because IsComObject throws on null. Non-COM objects are
            // skipped without error.
            if (objectToRelease == null || !this.marshalUtility.IsComObject(objectToRelease))
            {
                return;
            }
            
            // One reference is released. The remaining count is not checked.
            this.marshalUtility.ReleaseComObject(objectToRelease);
         }

        /// <summary>
        /// Checks if Initialized() has been called or not.
        /// </summary>
        private void CheckInitialized()
        {
            // Only initialization is checked, not disposal.
            if (!this.initialized)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_ErrorMessage_InstanceNotInitialized);
            }
        }
    }
}
