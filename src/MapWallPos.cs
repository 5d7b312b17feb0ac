/*
 * Holds a from and to pair of integers, set together by the constructor.
 */
using UnityEngine;
using Utility;

public struct MapWallPos
{
    public int _from;
    public int _to;
    public MapWallPos(int from, int to)
    {
        _from = from;
        _to = to;
    }
}
