using System;
using System.Runtime.InteropServices;

namespace RunMemtest
{
    /// <summary>
    /// The attribute, a pointer to its data and the data's size, as SetWindowCompositionAttribute takes them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        public IntPtr Data;
        public int SizeOfData;
    }
}
