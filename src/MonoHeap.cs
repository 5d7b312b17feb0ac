/*
 * Static heap-reporting hook taking a label string, a flag and a long threshold.
 */
using UnityEngine;

public class MonoHeap
{
    public static void PrintMonoHeapInfo(string ExtraInfo, bool CheckBreak = false, long breakPointValue = 0)
    {

    }
}
