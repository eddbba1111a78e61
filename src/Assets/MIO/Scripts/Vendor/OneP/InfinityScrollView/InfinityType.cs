namespace OneP.InfinityScrollView
{
    /// <summary>
    /// Infinity rescroll type
    /// </summary>
    public enum InfinityType
    {
        /// <summary>
        /// is vertical
        /// </summary>
        Vertical,
        /// <summary>
        /// is horizontal
        /// </summary>
        Horizontal,
    }
}
