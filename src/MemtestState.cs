namespace RunMemtest
{
    /// <summary>
    /// Run states in order: CheckBox_Click and slider_ValueChanged ignore events below READY.
    /// </summary>
    public enum MemtestState
    {
        MEMTEST_INITIALIZE,
        MEMTEST_READY,
        MEMTEST_WAITING_TO_START,
        MEMTEST_OPENING,
        MEMTEST_BURNING
    }
}
