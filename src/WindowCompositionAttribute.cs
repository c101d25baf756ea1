namespace RunMemtest
{
    /// <summary>
    /// user32's window composition attributes.
    /// </summary>
    public enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19
    }
}
