/*
 * Drives the started game's main and minimap cameras, the joystick, path-finder sliding and build
 * mode. These are shared singletons, so each test saves what it changes and puts it back at the
 * end. KeepCamera hands back a restore action for the main camera, and Touch feeds one touch phase
 * for a single frame.
 */
using System;
using System.Reflection;
using Game3DAbout;
using LuaInterface;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The started game's cameras and minimap, the movement stick, and build mode (see WorldTests).
/// </summary>
public partial class WorldTests
{
    // Puts the started game's main camera back as it was.
    static Action KeepCamera(CMainCamera cam)
    {
        (GameObject target, Vector3 pos, Quaternion rot, float fov) = (cam.target, cam.transform.position, cam.transform.rotation, cam.cmr.fieldOfView);
        // The returned action puts back the captured target, pose and field of view, but sets
        // baseOffset to zero and smoothing to 10 as fixed values, not captured ones.
        return () =>
        {
            (cam.target, cam.transform.position, cam.transform.rotation, cam.cmr.fieldOfView) = (target, pos, rot, fov);
            (cam.baseOffset, cam.smoothing) = (Vector3.zero, 10);
            // Turns off concentration, which J32 switches on.
            cam.Concentrate(false);
        };
    }

    [Fact]
    public void J32_Cameras_FollowZoomAndShake_AndMinimapIconsFaceTheMinimapCamera()
    {
        CMainCamera cam = GameEngine.Instance.mainCamera;
        CMiniMapCamera mini = GameEngine.Instance.miniMapCamera;
        Action restore = KeepCamera(cam);
        GameObject target = new GameObject("camTarget");
        target.transform.position = new Vector3(10, 0, 0);
        cam.target = mini.target = target;
        cam.baseOffset = new Vector3(0, 10, -10);
        cam.transform.position = new Vector3(10, 12, -10);
        cam.cmr.fieldOfView = 60;
        Frames(1);
        // A third of the way at smoothing 10 and 30 frames a second, to target + offset + focus (0,-1,0).
        AssertNear(new Vector3(10, 11, -10), cam.transform.position);
        // The field of view moves by the same third: 60 - 38/3, about 47.33.
        Assert.Equal(60 - 38 / 3f, cam.cmr.fieldOfView, 3);

        cam.smoothing = mini.smoothing = 30;
        cam.Concentrate(true);
        cam.SetCameraShakeParam(0.6f, 0.2f, 3);
        Frames(1);
        // At smoothing 30 the camera reaches its rest point, (10, 0, 0) + (0, 10, -10) + (0, -1,
        // 0) = (10, 9, -10), in one frame; only the shake offset, under 0.2, remains.
        Assert.InRange(Vector3.Distance(new Vector3(10, 9, -10), cam.transform.position), 0.0001f, 0.2f);
        Assert.Equal(CMainCamera.s_ConcentratedFieldOfView, cam.cmr.fieldOfView);
        // 0.6 less 3 a second ends after 0.2 s and the position comes back.
        Frames(7);
        AssertNear(new Vector3(10, 9, -10), cam.transform.position);
        // The minimap camera follows the same target, resting 20 above it.
        AssertNear(new Vector3(10, 20, 0), mini.transform.position);

        C3DDynamicObject tree = Objects.CreateDynamicObject(87, (int)ObjectType.e_DynamicObj, Box, new Vector3(3, 0, 3), 0, true);
        Frames(5);
        tree.AddMiniMapIcon((int)E_MiniMap.e_tree);
        Frames(3);
        Assert.Same(tree.gameObject.transform, tree.m_miniMapIcon.transform.parent);
        // The icon is parented to the tree and turned to euler angles (90, 225, 0).
        AssertNear(new Vector3(90, 225, 0), tree.m_miniMapIcon.transform.eulerAngles);
        Objects.DestoryObj(87L);
        restore();
        // KeepCamera covers only the main camera, so the minimap camera's target and smoothing are
        // reset by hand.
        mini.target = null;
        mini.smoothing = 10;
        Object.Destroy(target);
    }

    [Fact]
    public void J33_TheStickMovesTheMainPlayerThroughLua_AndMovesSlideAlongThePathFinderMap()
    {
        Assert.True(CGamePathFinder.LoadMapData(1));
        C3DCharacter man = NewMan(97, new Vector3(2, 0, 1));
        MainPlayerController.Instance.SetMainPlayer(man);
        // The stick's collider spans -0.5..0.5 in front of the UI camera, which sees -16/9..16/9 by -1..1.
        GameObject ui = new GameObject("UI Root");
        UITests.UICam(ui).orthographicSize = 1;
        GameObject pad = new GameObject("stick");
        pad.transform.SetParent(ui.transform, false);
        pad.AddComponent<BoxCollider>();
        // The pad stays inactive until thumb and panel are assigned; only after activation does it
        // appear as Inputer's m_joyStick.
        pad.SetActive(false);
        JoyStickBackground stick = pad.AddComponent<JoyStickBackground>();
        (stick.thumb, stick.panel) = (new GameObject("thumb").transform, ui.AddComponent<UIPanel>());
        stick.thumb.SetParent(pad.transform, false);
        pad.SetActive(true);
        Assert.Same(stick, Inputer.Instance.m_joyStick);

        // Pressed at (0.25, 0.25), dragged off the stick to (0.5, 0.8), released there.
        EngineHost.SetMousePosition(new Vector3(730, 450, 0));
        EngineHost.SetMouseButton(0, true);
        Frames(1);
        EngineHost.SetMousePosition(new Vector3(820, 648, 0));
        Frames(1);
        EngineHost.SetMouseButton(0, false);
        Frames(2);
        LuaTable[] moves = Calls("MainPlayer.MoveOffset").ToArray();
        // Press and drag give two MoveOffset calls whose second arguments are 0.125 and 0.89; the
        // drag's first argument is the camera-rotated stick direction.
        Assert.Equal(new[] { 0.125, 0.89 }, Array.ConvertAll(moves, m => Math.Round((double)m[3], 5)));
        Vector3 dir = (CMainCamera.instance.GetCameraRotation() * new Vector3(0.5f, 0, 0.8f)).normalized;
        Assert.Equal(dir.x, (double)((LuaTable)moves[1][2])["x"], 5);
        Assert.Equal(dir.z, (double)((LuaTable)moves[1][2])["z"], 5);
        Assert.Single(Calls("MainPlayer.MoveStop"));

        // Map 1 blocks x 1.33..2.67, z 2..2.67. A blocked move stops short; one stopped at once slides
        // along the edge, to the side the offset leans to.
        Assert.InRange(MainPlayerController.Instance.GetMoveDest(Vector3.forward, 2).z, 1.5f, 2f);
        man.Position = new Vector3(2, 0, 1.9f);
        // Standing at z 1.9 against the block, an offset leaning right slides to x 3 and one
        // leaning left to x 1, z unchanged.
        AssertNear(new Vector3(3, 0, 1.9f), MainPlayerController.Instance.GetMoveDest(new Vector3(0.3f, 0, 1), 1));
        AssertNear(new Vector3(1, 0, 1.9f), MainPlayerController.Instance.GetMoveDest(new Vector3(-0.3f, 0, 1), 1));

        MainPlayerController.Instance.SetMainPlayer(null);
        // Its scene holds the camera prefab; in the started game it removes itself.
        GameObject editor = new GameObject("editor");
        editor.AddComponent<EdiotorPlayer>().m_cam = ResourcesManager.Instance.LoadGameObject("other/MainCamera").GetComponent<CMainCamera>();
        Frames(1);
        // Unity's == reports a destroyed object as null, so this checks the editor object removed
        // itself.
        Assert.True(editor == null);
        Inputer.Instance.m_joyStick = null;
        EngineHost.SetMousePosition(Vector3.zero);
        Object.Destroy(ui);
        Objects.DestoryObj(97L);
    }

    [Fact]
    public void J34_BuildMode_TheCameraFollowsAHelper_ATapAsksLuaForTheSpot_AuxLineOutlinesRedCells()
    {
        CMainCamera cam = CMainCamera.instance;
        Action restore = KeepCamera(cam);
        GameObject player = new GameObject("player"), ground = new GameObject("ground"), uiCamera = new GameObject("uiCamera");
        player.transform.position = new Vector3(20, 0, 20);
        (cam.target, cam.baseOffset, cam.smoothing) = (player, new Vector3(0, 10, -10), 30);
        cam.transform.rotation = Quaternion.Euler(37, 0, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        ground.transform.position = new Vector3(22, -0.5f, 22);
        uiCamera.AddComponent<UICamera>();
        // The build panel creates a helper 5 above the player, takes the camera's target and
        // pitches it to 45 degrees.
        BuildMap build = Object.Instantiate(ResourcesManager.Instance.LoadGameObject("models/test/buildpanel")).GetComponent<BuildMap>();

        GameObject helper = build.mapTarget;
        Assert.Equal(("mapPlayer", "helpPlayer"), (helper.name, helper.tag));
        AssertNear(new Vector3(20, 5, 20), helper.transform.position);
        Assert.Same(helper, cam.target);
        Assert.Equal(45f, cam.transform.eulerAngles.x, 3);
        // Helper (20, 5, 20) + offset (0, 10, -10) + focus (0, -1, 0) puts the camera at (20, 14,
        // 10); at 45 degrees, 14 down reaches z 24.
        Frames(1);
        // The camera is at (20,14,10), pitched 45 degrees: the screen centre looks at (20,0,24).
        Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        EngineHost.SetMousePosition(centre);
        Touch(TouchPhase.Began);
        Touch(TouchPhase.Ended);
        // A tap hands Lua's DealWithClick the ground it hit and stores the hit point in tarpos.
        Assert.Same(ground, Assert.Single(Calls("BuildPanel.DealWithClick"))[2]);
        AssertNear(new Vector3(20, 0, 24), build.tarpos);
        build.TryGetSuitable();
        Assert.Same(ground, Assert.Single(Calls("BuildPanel.AutoBuild"))[2]);

        build.gameObject.SetActive(false);
        // Deactivating the panel clears the target and puts back the 37 degree pitch.
        Assert.Null(cam.target);
        Assert.Equal(37f, cam.transform.eulerAngles.x, 3);

        constrainMap map = new GameObject("map").AddComponent<constrainMap>();
        map.transform.localPosition = new Vector3(0, 20000, 5);
        Assert.True(CGamePathFinder.LoadMapData(1));
        AuxLine aux = new GameObject("aux").AddComponent<AuxLine>();
        Frames(31);
        AssertNear(new Vector3(0, 10000, 0), map.transform.localPosition);
        // Map 1's red cells 14 and 15 (row 2, columns 2 and 3) get a square outline each.
        Mesh red = (Mesh)typeof(AuxLine).GetField("custommeshr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aux);
        // Two square outlines of four vertices each give 8.
        Assert.Equal(8, red.vertices.Length);
        AssertNear(new Vector3(4 / 3f, 0, 8 / 3f), red.vertices[0]);

        EngineHost.SetMousePosition(Vector3.zero);
        restore();
        foreach (GameObject go in new[] { player, ground, uiCamera, build.gameObject, helper, map.gameObject, aux.gameObject })
        {
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// The touch lasts one frame; clearing touches afterwards keeps later frames from seeing it.
    /// </summary>
    static void Touch(TouchPhase phase)
    {
        EngineHost.SetTouches(new UnityEngine.Touch { phase = phase });
        Frames(1);
        EngineHost.SetTouches();
    }
}
