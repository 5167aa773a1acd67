// Stand-in for the loading program's data package types: the current data package that it hands to Papi through
// MEF, and one plain data package whose current package can be set.
namespace Nokia.CareSuite.DataPackages
{
    using System;

    /// <summary>
    /// The data package in use.
    /// </summary>
    public interface IDataPackage
    {
        /// <summary>
        /// Occurs when the current data package has changed.
        /// </summary>
        event EventHandler<DataPackageEventArgs> CurrentDataPackageChanged;

        /// <summary>
        /// Gets the current data package.
        /// </summary>
        DataPackageInfo CurrentDataPackage { get; }
    }

    /// <summary>
    /// Information about a data package.
    /// </summary>
    public sealed class DataPackageInfo
    {
        /// <summary>
        /// Initializes a new instance of the DataPackageInfo class.
        /// </summary>
        /// <param name="vplPath">The VPL path, or null when the package has none.</param>
        public DataPackageInfo(string vplPath)
        {
            this.VplPath = vplPath;
        }

        /// <summary>
        /// Gets the path of the package's variant configuration (VPL) file.
        /// </summary>
        public string VplPath { get; private set; }
    }

    /// <summary>
    /// Event args for the CurrentDataPackageChanged event.
    /// </summary>
    public class DataPackageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DataPackageEventArgs class.
        /// </summary>
        /// <param name="info">The data package information.</param>
        public DataPackageEventArgs(DataPackageInfo info)
        {
            this.DataPackageInfo = info;
        }

        /// <summary>
        /// Gets the data package information.
        /// </summary>
        public DataPackageInfo DataPackageInfo { get; private set; }
    }

    /// <summary>
    /// The stand-in data package, which raises CurrentDataPackageChanged when its current package is set.
    /// </summary>
    public sealed class DataPackage : IDataPackage
    {
        /// <summary>
        /// The current data package.
        /// </summary>
        private DataPackageInfo currentDataPackage;

        /// <summary>
        /// Occurs when the current data package has changed.
        /// </summary>
        public event EventHandler<DataPackageEventArgs> CurrentDataPackageChanged;

        /// <summary>
        /// Gets or sets the current data package.
        /// </summary>
        public DataPackageInfo CurrentDataPackage
        {
            get
            {
                return this.currentDataPackage;
            }

            set
            {
                this.currentDataPackage = value;
                var handler = this.CurrentDataPackageChanged;
                if (handler != null)
                {
                    handler(this, new DataPackageEventArgs(value));
                }
            }
        }
    }
}
