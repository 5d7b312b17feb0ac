/*
 * Managed wrappers around the native "AngelicaMobile" library that compress float audio samples
 * into bytes and decompress them back. Each call pins its input and output arrays with GCHandle so
 * native code can use their addresses. It asks the library for the output size, allocates an array
 * of that size, runs the conversion, then frees both handles. A false result from the library
 * becomes a null return.
 */
using System;
using System.Runtime.InteropServices;

public static class AudioCode
{
    [DllImport(IMPORT_NAME)]
    private static extern uint AudioCode_CalcCompressSize(IntPtr pDataIn, uint inDataSize, int mode);
    [DllImport(IMPORT_NAME)]
    private static extern bool AudioCode_Compress(IntPtr pDataIn, uint inDataSize, IntPtr pBufferOut, ref uint outSize, int mode);
    [DllImport(IMPORT_NAME)]
    private static extern uint AudioCode_CalcDecompressSize(IntPtr pDataIn, uint inDataSize);
    [DllImport(IMPORT_NAME)]
    private static extern bool AudioCode_Decompress(IntPtr pDataIn, uint inSize, IntPtr pBufferOut, ref uint outSize);

    /// <summary>
    /// mode goes unchanged to both native calls, so size estimation and compression use the same
    /// setting. The returned array keeps the size from AudioCode_CalcCompressSize, and the tmpSize
    /// value that the native call may update is not used to trim it.
    /// </summary>
    public static byte[] Compress(float[] samples, int mode)
    {
        GCHandle hSamples = GCHandle.Alloc(samples, GCHandleType.Pinned);
        uint compressedSize = AudioCode_CalcCompressSize(hSamples.AddrOfPinnedObject(), (uint)samples.Length, mode);

        byte[] compressedData = new byte[compressedSize];

        GCHandle hCompressedData = GCHandle.Alloc(compressedData, GCHandleType.Pinned);
        uint tmpSize = (uint)compressedData.Length;
        bool res = AudioCode_Compress(hSamples.AddrOfPinnedObject(), (uint)samples.Length, hCompressedData.AddrOfPinnedObject(), ref tmpSize, mode); 

        // Both handles are freed before the result is checked, so the pins are released on failure
        // as well.
        hSamples.Free();
        hCompressedData.Free();

        if (!res)
        {
            return null;
        }
        return compressedData;
    }

    /// <summary>
    /// decodeSize is overwritten with the sample count from AudioCode_CalcDecompressSize before
    /// decoding. It stays set even when the method then returns null.
    /// </summary>
    public static float[] Decompress(byte[] compressedData, ref uint decodeSize)
    {
        GCHandle hCompressedData = GCHandle.Alloc(compressedData, GCHandleType.Pinned);
        decodeSize = AudioCode_CalcDecompressSize(hCompressedData.AddrOfPinnedObject(), (uint)compressedData.Length);
        float[] samples = new float[decodeSize];

        GCHandle hSamples = GCHandle.Alloc(samples, GCHandleType.Pinned);
        uint tmpSize = decodeSize;
        bool res = AudioCode_Decompress(hCompressedData.AddrOfPinnedObject(), (uint)compressedData.Length, hSamples.AddrOfPinnedObject(), ref tmpSize);

        hCompressedData.Free();
        hSamples.Free();

        if (!res)
        {
            return null;
        }
        return samples;
    }

    private const string IMPORT_NAME = "AngelicaMobile";
};
