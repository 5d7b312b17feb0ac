/*
 * Wraps the native AngelicaMobile path finder in static methods that game code calls with Unity
 * positions. InitMapDataPool must succeed before LoadMapData accepts a scene. The s_hasMapData
 * flag that LoadMapData sets gates the path and reachability queries, which return null or true
 * when no map is loaded. World positions become Pos2D values built from their x and z, so height
 * is dropped. Path results come back through the CopyData callback into the shared way_points
 * array, and the remaining calls place and remove buildings, boards, mines, walls and doors, read
 * the map size and copy cell lists.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using UnityEngine;

public static class CGamePathFinder
{
	public const string IMPORT_NAME = "AngelicaMobile";

	/// <summary>
	/// True only when the last LoadMapData call succeeded; FindPath, FindPathV3, both
	/// GetReachablePos overloads, LinkCheck and SkillLinkCheck test it before calling native code.
	/// </summary>
	private static bool s_hasMapData;
	/// <summary>
	/// Set by InitMapDataPool and cleared by Release; LoadMapData refuses to load while it is
	/// false.
	/// </summary>
	private static bool s_isInited = false;

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_InitMapDataPool")]
	private static extern bool API_PathFinder_InitMapDataPool(bool bLoadFromPck);

	public static bool InitMapDataPool()
	{
		// The native side loads from the package when DataPoolMgr is not reading loose .dpc files,
		// so isReadDPC must already hold its final value when this runs.
		s_isInited = API_PathFinder_InitMapDataPool(!DataPoolMgr.Instance.isReadDPC);

		if (!s_isInited)
		{
			Debug.Log("InitMapDataPool failed");
		}
		
		return s_isInited;
	}

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_Release")]
	private static extern void API_PathFinder_Release();
	
	public static void Release()
	{
		// Map data is cleared before the pool is released; afterwards LoadMapData returns false
		// until InitMapDataPool succeeds again.
		API_PathFinder_ClearMapData();
		API_PathFinder_Release();
		s_isInited = false;
	}

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_LoadMapData")]
	private static extern bool API_PathFinder_LoadMapData(int id);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_ClearMapData")]
	private static extern void API_PathFinder_ClearMapData();

	public static bool LoadMapData(int sceneID)
	{
		if (s_isInited == false) return false;

		// The previous scene's map is cleared first, so after a failed load the old map is gone as
		// well and s_hasMapData is false.
		API_PathFinder_ClearMapData();
		s_hasMapData = API_PathFinder_LoadMapData(sceneID);
		return s_hasMapData;
	}

	/// <summary>
	/// Signature of the callback the native search uses to hand over its path: a pointer to len
	/// consecutive Pos2D values.
	/// </summary>
	private delegate void CopyPathData(IntPtr pt, int len);
	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetReachablePos")]
	private static extern bool API_PathFinder_GetReachablePos(Pos2D src, Pos2D dest, ref Pos2D stop, ref Pos2D stoplt, ref Pos2D stoprb);


	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_FindPath")]
	private static extern bool API_PathFinder_FindPath(Pos2D src, Pos2D dest, CopyPathData cb);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_FindPath4Owner")]
	private static extern bool API_PathFinder_FindPath4Owner(Pos2D src, Pos2D dest, CopyPathData cb);

	/// <summary>
	/// Native callback. Each point is read at pt + i * sizeof(Pos2D); for example, with an 8-byte
	/// Pos2D, point 3 is at pt+24. When len is 0 the array is not replaced, so way_points stays the
	/// null the search set.
	/// </summary>
	private static void CopyData(IntPtr pt, int len)
	{
		if (len > 0)
		{
			way_points = new Pos2D[len];
		}
		
		for (int i = 0; i < len; ++i)
		{
			way_points[i] =(Pos2D) Marshal.PtrToStructure(new IntPtr(pt.ToInt64() + i * Marshal.SizeOf(typeof(Pos2D))), typeof(Pos2D));
		}
	}

	/// <summary>
	/// Each search sets it to null and CopyData assigns a fresh array, so an array returned by an
	/// earlier FindPath is not overwritten by later searches.
	/// </summary>
	private static Pos2D[] way_points;
	/// <summary>
	/// FindPathV3 allocates a new array on every call that finds points; the field only keeps the
	/// latest result.
	/// </summary>
	private static UnityEngine.Vector3[] way_points3;

	/// <summary>
	/// Returns the points this search copied, even when the native call reports failure. Returns
	/// null when no map is loaded, when the search copied no points, or when copying throws.
	/// </summary>
	public static Pos2D[] FindPath(Pos2D from, Pos2D to, bool is4Owner)
	{
		if (!s_hasMapData) return null;

		bool stat = false;
		try
		{
			// Reset before the call so that a search whose callback never runs, or runs with len
			// 0, returns null rather than the previous path.
			way_points = null;
			if (is4Owner)
			{
				stat = API_PathFinder_FindPath4Owner(from, to, CopyData);
			}
			else
			{
				stat = API_PathFinder_FindPath(from, to, CopyData);
			}
			return way_points;
		}
		catch (Exception)
		{
			Debug.LogError("copy path error!");
		}
		return null;
	}

	public static UnityEngine.Vector3[] FindPathV3(UnityEngine.Vector3 from, UnityEngine.Vector3 to, bool is4Owner)
	{
		if (!s_hasMapData) return null;

		bool stat = false;
		try
		{
			way_points = null;
			if (is4Owner)
			{
				// The Vector3 x and z become the Pos2D coordinates; y is not passed to the native
				// search.
				stat = API_PathFinder_FindPath4Owner(new Pos2D(from.x, from.z), new Pos2D(to.x, to.z), CopyData);
			}
			else
			{
				stat = API_PathFinder_FindPath(new Pos2D(from.x, from.z), new Pos2D(to.x, to.z), CopyData);
			}
			// way_points is still null when this search copied no points.
			if (way_points == null)
				return null;
			// One Vector3 per way point, each converted from its Pos2D with Pos2D.ToVector3 in the
			// same order.
			way_points3 = new UnityEngine.Vector3[way_points.Length];
			for(int i = 0;i<way_points.Length;++i)
                Pos2D.ToVector3(way_points[i], ref way_points3[i]);
			return way_points3;
		}
		catch (Exception)
		{
			Debug.LogError("copy path error!");
		}
		return null;
	}

	public static bool GetReachablePos(UnityEngine.Vector3 from, UnityEngine.Vector3 to, out UnityEngine.Vector3 stop, out UnityEngine.Vector3 stoplt, out UnityEngine.Vector3 stoprb)
	{
		// All three outputs start as the target, which is what the caller gets when no map is
		// loaded or when the native call returns true.
		stop = to;
		stoplt = to;
		stoprb = to;
		
		// Without a map every target is reported as reachable.
		if (!s_hasMapData) return true;

		Pos2D from2 = new Pos2D(from.x, from.z);
		Pos2D to2 = new Pos2D(to.x, to.z);
		// The ref arguments are seeded with the target before the native call may overwrite them.
		Pos2D stop2 = to2;
		Pos2D stoplt2 = to2;
		Pos2D stoprb2 = to2;

		bool ret = API_PathFinder_GetReachablePos(from2, to2, ref stop2, ref stoplt2, ref stoprb2);
		// Only a false result copies the native stop points back; for example, a query from
		// (0,0,0) to (10,0,0) that returns false gives stop the native stop point instead of
		// (10,0,0).
		if (!ret)
		{
			Pos2D.ToVector3(stop2, ref stop);
			Pos2D.ToVector3(stoplt2, ref stoplt);
			Pos2D.ToVector3(stoprb2, ref stoprb);
		}
		return ret;
	}

	
	/**
     * @brief 得到一个可到达的坐标
     */
	public static bool GetReachablePos(UnityEngine.Vector3 from, UnityEngine.Vector3 to, out UnityEngine.Vector3 stop)
	{
        // Makes the same native call as the three-output overload but discards the stoplt and
        // stoprb results.
        stop = to;
		
		if (!s_hasMapData) return true;

		Pos2D from2 = new Pos2D(from.x, from.z);
		Pos2D to2 = new Pos2D(to.x, to.z);
        Pos2D stop2 = to2;
        Pos2D stoplt = to2;
        Pos2D stoprb = to2;

		bool ret = API_PathFinder_GetReachablePos(from2, to2, ref stop2, ref stoplt, ref stoprb);
		if (!ret)
		{
		    Pos2D.ToVector3(stop2, ref stop);
		}
		return ret;
	}

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_IsCellReachable")]
    public static extern bool API_PathFinder_IsCellReachable(int cell_id);

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetCellId")]
    public static extern int API_PathFinder_GetCellId(Pos2D pos);

    /// <summary>
    /// Unlike the other queries this does not check s_hasMapData; it maps the x and z to a cell id
    /// and returns true when that cell is not reachable.
    /// </summary>
    public static bool isInObstacle(UnityEngine.Vector3 pos)
    {
        var cell_id = API_PathFinder_GetCellId(new Pos2D(pos.x, pos.z));
        return !API_PathFinder_IsCellReachable(cell_id);
    }

    /**
     * @brief 校验from->to是否可通行
     */
	public static bool LinkCheck(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
	{
		// Returns the native GetReachablePos result unchanged and drops the stop points it fills;
		// without a map the answer is true.
		if (!s_hasMapData) return true;
		
		Pos2D from2 = new Pos2D(from.x, from.z);
		Pos2D to2 = new Pos2D(to.x, to.z);
		Pos2D stop2 = to2;
        Pos2D stoplt = to2;
        Pos2D stoprb = to2;
		return API_PathFinder_GetReachablePos(from2, to2, ref stop2, ref stoplt, ref stoprb);
	}

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetReachablePos4Skill")]
    private static extern bool API_PathFinder_GetReachablePos4Skill(Pos2D src, Pos2D dest, Pos2D stop, float radius);
    public static bool SkillLinkCheck(UnityEngine.Vector3 from, UnityEngine.Vector3 to, float radius)
    {
        if (!s_hasMapData) return true;
        Pos2D from2 = new Pos2D(from.x, from.z);
        Pos2D to2 = new Pos2D(to.x, to.z);
        // The target is passed as both the destination and the stop argument, which goes by value
        // here, so nothing is read back.
        return API_PathFinder_GetReachablePos4Skill(from2, to2, to2, radius);
    }

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_PlaceItem")]
    private static extern int API_PathFinder_PlaceItem(int lt_big_cell_id, int item_tid, int dir);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_RemoveItem")]
    private static extern void API_PathFinder_RemoveItem(int id);

	/// <summary>
	/// Forwards the left-top cell index, template id and direction to the native placer; the caller
	/// keeps the returned int to pass to RemoveBuilding.
	/// </summary>
	public static int AddBuilding(int lefttopindex, int tid, int dir)
	{
		return API_PathFinder_PlaceItem(lefttopindex, tid, dir);
	}

	public static void RemoveBuilding(int id)
	{
		API_PathFinder_RemoveItem(id);
	}

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_PlaceBoard")]
    private static extern int API_PathFinder_PlaceBoard(int big_cell_id, int board_tid);

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_RemoveBoard")]
    private static extern void API_PathFinder_RemoveBoard(int id);

    public static int AddBoard(int lefttopindex,int tid)
    {
        return API_PathFinder_PlaceBoard(lefttopindex, tid);
    }
    public static void RemoveBoardBuilding(int id)
    {
        API_PathFinder_RemoveBoard(id);
    }

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_PlaceMine")]
	private static extern int API_PathFinder_PlaceMine(int lt_cell_id, int mine_tid, int dir);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_RemoveMine")]
	private static extern void API_PathFinder_RemoveMine(int id);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_PlaceWall")]
	public static extern int API_PathFinder_PlaceWall(MapWallPos wpos, int wall_tid);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_RemoveWall")]
	public static extern void API_PathFinder_RemoveWall(int id);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_PlaceDoor")]
	public static extern int API_PathFinder_PlaceDoor(MapWallPos wpos, int door_tid, bool open);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_RemoveDoor")]
	public static extern void API_PathFinder_RemoveDoor(int id);

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_OpenDoor")]
	public static extern void API_PathFinder_OpenDoor(int id, bool open);

	public static int AddWall(int one, int another, int tid)
	{
		// The two cell values one and another are packed into a MapWallPos for the native call;
		// AddDoor builds its position the same way and also passes the open state.
		MapWallPos wpos = new MapWallPos(one, another);
		return API_PathFinder_PlaceWall(wpos, tid);
	}

	public static void RemoveWall(int id)
	{
		API_PathFinder_RemoveWall(id);
	}

	public static int AddDoor(int one, int another, int tid, bool opened)
	{
		MapWallPos wpos = new MapWallPos(one, another);
		return API_PathFinder_PlaceDoor(wpos, tid, opened);
	}

	public static void RemoveDoor(int id)
	{
		API_PathFinder_RemoveDoor(id);
	}

	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetMapWidth")]
	private static extern int API_PathFinder_GetMapWidth();

	public static int GetMapWidth()
	{
		return API_PathFinder_GetMapWidth();
	}
	
	[DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetMapHeight")]
	private static extern int API_PathFinder_GetMapHeight();
	
	public static int GetMapHeight()
	{
		return API_PathFinder_GetMapHeight();
	}


    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetAllRedCell")]
    private static extern void API_PathFinder_GetAllRedCell(out IntPtr ptr, out int num);


    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_GetAllBlueAndRedCell")]
    private static extern void API_PathFinder_GetAllBlueAndRedCell(out IntPtr ptr, out int num);

    [DllImport("AngelicaMobile", EntryPoint = "API_PathFinder_ReleaseMem")]
    private static extern void API_PathFinder_ReleaseMem();

    public static int AddMine(int lt_cell_id, int mine_tid, int dir)
	{
		return API_PathFinder_PlaceMine(lt_cell_id, mine_tid, dir);
	}
	public static void RemoveMine(int id)
	{
		API_PathFinder_RemoveMine(id);
	}

    /// <summary>
    /// Copies num ints from the buffer the native side returns into a new managed array sized by
    /// num; this method does not release that buffer, and ReleasePtr is the separate call that
    /// reaches API_PathFinder_ReleaseMem.
    /// </summary>
    public static int[] GetAllRedCells()
    {
        IntPtr ptr = new IntPtr();
        int num = 0;
        API_PathFinder_GetAllRedCell(out ptr, out num);
        int[] cells = new int[num];
        Marshal.Copy(ptr, cells, 0, num);
        return cells;
    }

    public static int[] GetAllBlueAndRedCells()
    {
        IntPtr ptr = new IntPtr();
        int num = 0;
        API_PathFinder_GetAllBlueAndRedCell(out ptr, out num);
        int[] cells = new int[num];
        Marshal.Copy(ptr, cells, 0, num);
        return cells;
    }

    public static void ReleasePtr()
    {
        API_PathFinder_ReleaseMem();
    }
}
