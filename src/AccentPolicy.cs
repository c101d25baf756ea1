using System.Runtime.InteropServices;

namespace RunMemtest
{
    /// <summary>
    /// The accent policy that WCA_ACCENT_POLICY passes to user32; all four fields make its size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }
}
