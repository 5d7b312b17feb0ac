using System;
using System.IO;

public static class CNative
{
    /// <summary>
    /// Bytes of memory still available on the device (MemAvailable of /proc/meminfo), 0 when unknown.
    /// </summary>
    public static long GetAvailMemory()
    {
        foreach (string line in File.ReadAllLines("/proc/meminfo"))
        {
            if (line.StartsWith("MemAvailable:"))
            {
                string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return long.Parse(parts[1]) * 1024;
            }
        }
        return 0;
    }
}
