namespace OneP.InfinityScrollView
{
    /// <summary>
    /// Infinity move type
    /// </summary>
    public enum DetemineLocationType
    {
        /// <summary>
        /// Base on object create
        /// </summary>
        BaseOnObjectCreate,
        /// <summary>
        /// is override Location this is scrollView
        /// </summary>
        OverrideLocation,
    }
}
