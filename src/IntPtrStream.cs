using System;
using System.IO;

/// <summary>
/// A read-only stream over native memory that stays owned by its creator.
/// </summary>
public unsafe class IntPtrStream : UnmanagedMemoryStream
{
    public IntPtrStream(IntPtr data, int length) : base((byte*)data, length)
    {
    }
}
