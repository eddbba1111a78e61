namespace OneP.InfinityScrollView
{
    /// <summary>
    /// Horizontal of type
    /// </summary>
    public enum HorizontalType
    {
        /// <summary>
        /// Left to right
        /// </summary>
        LeftToRight,
        /// <summary>
        /// Right to left
        /// </summary>
        RigthToLeft,
    }
}
