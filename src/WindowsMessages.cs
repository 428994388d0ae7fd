namespace Conferences
{
    /// <summary>
    /// The window messages and answers that the overlays handle in DefWndProc.
    /// </summary>
    static class WindowsMessages
    {
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int MA_NOACTIVATE = 0x0003;
    }
}
