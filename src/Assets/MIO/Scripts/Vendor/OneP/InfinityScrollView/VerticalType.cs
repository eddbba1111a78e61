namespace OneP.InfinityScrollView
{
    /// <summary>
    /// vertical type
    /// </summary>
    public enum VerticalType
    {
        /// <summary>
        /// Top to bottom
        /// </summary>
        TopToBottom,
        /// <summary>
        /// Bottom to topd
        /// </summary>
        BottomToTop,
    }
}
