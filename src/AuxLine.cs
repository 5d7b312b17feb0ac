/*
 * Draws the outlines of map cells reported by CGamePathFinder as two line meshes on the ground
 * plane. Red outlines show the cells from GetAllRedCells. Blue outlines show the cells from
 * GetAllBlueAndRedCells that are not also red. Awake creates the two mesh objects, their renderers
 * and a shared material, and Start reads the map size and the first cell lists. Update then
 * refetches both lists about once per second and rebuilds each mesh, refilling the shared vertexes
 * and indexes lists, so the red and blue rebuilds must run one after the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class AuxLine: MonoBehaviour
{
    GameObject redmesh;
    GameObject bluemesh;
    Mesh custommeshr;
    Mesh custommeshb;

    bool showlines=true;

    List<Vector3> vertexes;
    List<int> indexes;
    int[] unreachables;
    int[] selectiveunreachables;

    Material lineMat;
    float mapwidth;
    float mapheight;

    /// <summary>
    /// Side length of one square cell in world units; each outline corner lies half of this from
    /// the cell center along x and z.
    /// </summary>
    float mapcellwidth = 0.6666667f;
    Vector3 lefttopcorner;

    private void Awake()
    {
        redmesh = new GameObject();
        redmesh.transform.position = Vector3.zero;
        custommeshr = GetMesh(redmesh);

        bluemesh = new GameObject();
        bluemesh.transform.position = Vector3.zero;
        custommeshb = GetMesh(bluemesh);
        
        SetMaterial();

        vertexes = new List<Vector3>();
        indexes = new List<int>();
    }

    void SetMaterial()
    {
        SetMeshMat(redmesh, Color.red);
        SetMeshMat(bluemesh, Color.blue);
    }

    void SetMeshMat(GameObject go, Color cl)
    {
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if (mr == null)
        {
            mr = go.AddComponent<MeshRenderer>();
        }
        mr.material = GetMaterial();
        mr.material.color = cl;
    }

    Material GetMaterial()
    {
        if (lineMat == null)
        {
            // Unity has a built-in shader that is useful for drawing
            // simple colored things.
            Shader shader = Shader.Find("Hidden/Internal-Colored");
            lineMat = new Material(shader);
            lineMat.hideFlags = HideFlags.HideAndDontSave;
            lineMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
            lineMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            // Turn backface culling off
            lineMat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            // Turn off depth writes
            lineMat.SetInt("_ZWrite", 0);
            // With depth testing disabled too, the lines are drawn over scene geometry instead of
            // being hidden by it.
            lineMat.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Disabled);
        }
        return lineMat;
    }

    Mesh GetMesh(GameObject go)
    {
        MeshFilter mf = go.GetComponent<MeshFilter>();
        if (mf == null)
        {
            mf = go.AddComponent<MeshFilter>();
        }
        return mf.mesh;
    }

    void Start()
    {
        showlines = true;
        mapwidth = CGamePathFinder.GetMapWidth();
        mapheight = CGamePathFinder.GetMapHeight();
        // Rows are counted from this corner toward negative z, so row 0 lies at the map's far
        // edge, z = mapheight.
        lefttopcorner = new Vector3(0, 0, mapheight);

        unreachables = new int[(int)mapwidth * (int)mapheight];
        unreachables = CGamePathFinder.GetAllRedCells();
        selectiveunreachables = new int[(int)mapwidth * (int)mapheight];
        selectiveunreachables = CGamePathFinder.GetAllBlueAndRedCells();
    }

    float cd = 0;
    void Update()
    {
        cd += Time.deltaTime;
        // cd accumulates frame time, and keeping the remainder after % 1 keeps rebuilds about one
        // second apart.
        if (cd >= 1 && showlines)
        {
            RefreshData();
            SetIndexesToMesh(custommeshr, unreachables, null);
            // Passing the red cells as exclusions leaves a cell that is in both lists outlined
            // only in red.
            SetIndexesToMesh(custommeshb, selectiveunreachables, new List<int>(unreachables));
            cd = cd % 1;
        }
    }

    void SetIndexesToMesh(Mesh dst, int[] uns, List<int> without)
    {
        // Clearing first drops the previous index buffer, so assigning a smaller vertex array does
        // not clash with indices left from the last rebuild.
        dst.Clear();
        vertexes.Clear();
        CalculateLineVertexes(uns, without);
        dst.vertices = vertexes.ToArray();
        dst.SetIndices(indexes.ToArray(), MeshTopology.Lines, 0);	// 顶点的索引
        dst.RecalculateBounds();
    }

    void SetIndexes(int[] unreachables, List<int> without)
    {
    }
    private void OnDestroy()
    {
        CGamePathFinder.ReleasePtr();
        // Both outline objects were created in Awake without a parent, so they are destroyed here
        // explicitly.
        Destroy(redmesh);
        Destroy(bluemesh);
    }
    void CalculateLineVertexes(int[] unreachables, List<int> without)
    {
        indexes.Clear();
        float width = mapcellwidth;
        foreach (var k in unreachables)
        {
            // A value of 0 is skipped, so cell index 0 is never outlined.
            if (k == 0)
            {
                continue;
            }
            if (without != null && without.Contains(k))
            {
                continue;
            }
            //获得以格子中心为基准的4个顶点
            Vector3 center = GetCenterByIndex(k);
            //左上
            Vector3 v1 = center + new Vector3(-1, 0, 1) * width / 2;
            //右上
            Vector3 v2 = center + new Vector3(1, 0, 1) * width / 2;
            //右下
            Vector3 v3 = center + new Vector3(1, 0, -1) * width / 2;
            //左下
            Vector3 v4 = center + new Vector3(-1, 0, -1) * width / 2;
            // Vertices accumulate across every cell in this pass, so each cell's indexes are
            // offset by the count before it. The eight entries form four segments: v1-v2, v2-v3,
            // v3-v4 and v4-v1.
            int lastindex = vertexes.Count;
            vertexes.Add(v1);
            vertexes.Add(v2);
            vertexes.Add(v3);
            vertexes.Add(v4);
            indexes.Add(lastindex);
            indexes.Add(lastindex + 1);
            indexes.Add(lastindex + 1);
            indexes.Add(lastindex + 2);
            indexes.Add(lastindex + 2);
            indexes.Add(lastindex + 3);
            indexes.Add(lastindex + 3);
            indexes.Add(lastindex);
        }
    }
    void RefreshData()
    {
        unreachables = CGamePathFinder.GetAllRedCells();
        selectiveunreachables = CGamePathFinder.GetAllBlueAndRedCells();
    }
    public Vector3 GetCenterByIndex(int index)
    {
        float MapCellSize = 0.6666667f;
        // Cells per row. With mapwidth 20 this is round(20 / 0.6666667) = 30, so index 31 gives i
        // = 1 and j = 1, with a center at x = 1.0 and z = mapheight - 1.0.
        int width = (int)Mathf.Round(mapwidth / MapCellSize);
        int i = index % width;
        int j = index / width;
        return new Vector3(lefttopcorner.x + i * MapCellSize + MapCellSize / 2, 0, lefttopcorner.z - j * MapCellSize - MapCellSize / 2);
    }
}
