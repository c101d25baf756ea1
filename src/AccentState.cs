namespace RunMemtest
{
    /// <summary>
    /// user32's accent states for SetWindowCompositionAttribute.
    /// </summary>
    public enum AccentState
    {
        ACCENT_ENABLE_BLURBEHIND = 3
    }
}
