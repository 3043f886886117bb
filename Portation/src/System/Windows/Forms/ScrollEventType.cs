namespace System.Windows.Forms
{
    /// <summary>
    /// Kind of scroll step.
    /// </summary>
    public enum ScrollEventType
    {
        SmallDecrement,
        SmallIncrement,
        LargeDecrement,
        LargeIncrement,
        ThumbPosition,
        ThumbTrack,
        First,
        Last,
        EndScroll
    }
}
