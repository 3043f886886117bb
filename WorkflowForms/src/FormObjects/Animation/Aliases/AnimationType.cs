namespace FormObjects.Animation.Aliases
{
    /// <summary>
    /// State shown by the status-bar animation of a form.
    /// </summary>
    public enum AnimationType
    {
        Empty,
        Work,
        Done,
        Error
    }
}
