namespace Nokia.CareSuite.ProductAdaptation
{
    /// <summary>
    /// Provides methods for working with unmanaged types.
    /// </summary>
    internal interface IMarshalUtility
    {
        /// <summary>
        /// Determines whether the object provided represents a COM object.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>True if the COM object is a RCW, otherwise false.</returns>
        bool IsComObject(object o);

        /// <summary>
        /// Releases the object provided.
        /// </summary>
        /// <param name="o">The object to be released.</param>
        /// <returns>The RCW internal counter.</returns>
        int ReleaseComObject(object o);
    }
}
