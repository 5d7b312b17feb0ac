/*
 * Shared movement thresholds and mount point names for characters, as mutable static fields.
 */
using UnityEngine;

public static class CharacterConst
{
    public static float MOVE_STOP_DISTANCE = 0.001f;
    //位移同步距离
    public static float REPORT_MOVE_DELTA = 0.1f;

    //挂载点
    public static string[] MOUNT_POINT = { "000", "weapon", "weapon" };
}
