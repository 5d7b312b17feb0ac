using UnityEngine;

/// <summary>
/// Helpers for positions in the game world.
/// </summary>
public static class CGame3DUtility {

    public static Vector3 GetDestPos(Vector3 from,float angle,float distance)
    {
        // Direction on the XZ plane from a compass angle in degrees: 0 points to +Z, 90 to +X. The
        // Y component is 0, so the destination keeps the start's height.
        Vector3 dest = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), 0, Mathf.Cos(angle * Mathf.Deg2Rad));
        dest = from + dest * distance;
        Vector3 validDest = dest;
        // The straight-line target is clamped by the path finder to a reachable point; validDest
        // starts as dest in case the call leaves it unchanged.
        CGamePathFinder.GetReachablePos(from, dest,out validDest);
        return validDest;

    }
}
