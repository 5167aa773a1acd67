namespace Nokia.CareSuite.ProductAdaptation
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Utility class used to encapsulate the marshaling logic.
    /// </summary>
    internal sealed class MarshalUtility : IMarshalUtility
    {
        /// <summary>
        /// Determines whether the interface provided represents a COM object.
        /// </summary>
        /// <param name="o">The interface object.</param>
        /// <returns>True if the COM object is a RCW, otherwise false.</returns>
        public bool IsComObject(object o)
        {
            // Marshal.IsComObject throws ArgumentNullException for null, so callers check for null
            // before calling this.
            return Marshal.IsComObject(o);
        }

        /// <summary>
        /// Releases the object provided.
        /// </summary>
        /// <param name="o">The object to be released.</param>
        /// <returns>The RCW internal counter.</returns>
        public int ReleaseComObject(object o)
        {
            // Each call drops the wrapper's reference count by one and returns the new count. Zero
            // means the wrapper no longer holds the COM object.
            return Marshal.ReleaseComObject(o);
        }
    }
}
