/*
 * Composes Papi through MEF from the assembly that holds it, after exporting a connection, a data
 * package and the PAPI folder taken from the command line. It then prints what Papi did to the
 * product it loaded, such as the retry values, the detection count, the linked DTL connection and
 * the loaded VPL paths. Finally it marks the product as disconnected, which Papi reports through
 * the StateChanged handler, and prints the state again.
 */
namespace Nokia.CareSuite.ProductAdaptation.Example
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics;
    using FuseLib;
    using Nokia.CareSuite.Connectivity;
    using Nokia.CareSuite.DataPackages;
    using Nokia.ProductApi.Communication;
    using Nokia.ProductApi.Framework;
    using Nokia.ProductApi.Product;
    using Nokia.ProductApi.ProductInformation;

    /// <summary>
    /// Does the loading program's part: composes Papi through MEF with the stand-in connection and data package.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Composes Papi, prints what it did, then disconnects the phone.
        /// </summary>
        /// <param name="args">The PAPI folder, the connection id, the media type, whether a product is connected, and optionally a VPL path.</param>
        /// <returns>The exit code.</returns>
        private static int Main(string[] args)
        {
            bool productConnected;
            // bool.TryParse accepts only "true" or "false", in any case, so an argument such as
            // "yes" also leads to the usage message and exit code 2.
            if (args.Length < 4 || !bool.TryParse(args[3], out productConnected))
            {
                Console.Error.WriteLine("usage: <PAPI folder> <connection id> <media type> <product connected: true|false> [VPL path]");
                return 2;
            }

            Trace.Listeners.Add(new ConsoleTraceListener());
            var dtlConnection = new DtlConnectionClass();
            // The null service adapter DTL connection makes IsServiceAdapterPairedConnection
            // return false.
            var connection = new PapiConnection(args[1], productConnected, args[2], dtlConnection, null);
            // The current package is set before anything subscribes, so this raises no change.
            // Without a fifth argument the VPL path is null.
            var dataPackage = new DataPackage { CurrentDataPackage = new DataPackageInfo(args.Length > 4 ? args[4] : null) };

            var batch = new CompositionBatch();
            batch.AddExportedValue<IPapiConnection>(connection);
            batch.AddExportedValue<IDataPackage>(dataPackage);
            // The tests export the folder under this same contract name.
            batch.AddExportedValue("Nokia.CareSuite.ProductAdaptation.Papi.PapiPath", args[0]);
            // Disposing the container at the end of this block disposes Papi, which the tests show
            // detaches it from the connection.
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(Papi).Assembly)))
            {
                container.Compose(batch);
                IPapi papi = container.GetExportedValue<IPapi>();
                papi.StateChanged += (sender, e) => Console.WriteLine("StateChanged: " + Describe(e.OldState) + " -> " + Describe(e.NewState));
                Console.WriteLine("State: " + Describe(papi.GetState()));

                // These casts hold only for the product classes that ProductApiLoaderClass
                // creates; any other product would throw InvalidCastException.
                var product = (ProductClass)papi.GetProduct();
                var detection = (ProductDetectionClass)product.ProductInformation.ProductDetection;
                var control = (TaDataPackageControlClass)((ITaFramework8)product.TaFramework).TaDataPackageControl;
                Console.WriteLine("Product loaded from: " + product.Path);
                Console.WriteLine("Retry values: " + detection.RetryInformationType + ", " + detection.Retries + ", " + detection.RetryDelay);
                Console.WriteLine("Automatic detection: " + detection.AutomaticDetection + "; detections run: " + detection.DetectionCount);
                // This is a reference comparison, so it is true only if Papi linked this very
                // object.
                Console.WriteLine("DTL connection linked: " + (((IConnectionEx)product.Communication.Connection).InternalConnection == dtlConnection) + "; connected: " + dtlConnection.Connected);
                Console.WriteLine("VPL paths loaded: " + string.Join(", ", control.LoadedPaths));

                Console.WriteLine("Disconnecting the phone.");
                // Change keeps the id and media but clears the product flag, then calls Refresh.
                // Papi's StateChanged handler above prints the transition.
                connection.Change(connection.ConnectionId, false, connection.MediaType);
                Console.WriteLine("State: " + Describe(papi.GetState()));
            }

            return 0;
        }

        /// <summary>
        /// Describes a state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>The description.</returns>
        private static string Describe(PapiState state)
        {
            return "ConnectionId=" + state.ConnectionId + ", IsProductConnected=" + state.IsProductConnected + ", IsReady=" + state.IsReady;
        }
    }
}
