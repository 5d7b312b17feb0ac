using System;
using System.Collections.Generic;
using System.IO;
using Game3DAbout;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The 3D world in the started game. The test models (tests' Data/Resources) go into its Resources
/// folder, where its loaders find them; anim sets are registered as Lua would; the Lua functions
/// the C# calls are wrapped to record their arguments in Calls.
/// </summary>
[Collection(StartedGame.Name)]
public partial class WorldTests
{
    const string Man = "models/test/man", Wolf = "models/test/wolf", Box = "models/test/box", Sword = "models/test/sword";
    const int Set = 901, NoClips = 902;
    const string Hooks = @"for _, n in ipairs({ 'RoleManager.OnRole3DReady', 'MiniMapManger.OnModel3DReady', 'MainPlayer.MoveOffset',
        'MainPlayer.MoveStop', 'BuildPanel.DealWithClick', 'BuildPanel.AutoBuild' }) do
        local m, f = n:match('(%w+)%.(%w+)')
        local old = _G[m][f]
        _G[m][f] = function(...) Calls[#Calls + 1] = table.pack(n, ...) return old(...) end
    end";
    static readonly C3DObjectManager Objects = C3DObjectManager.Instance;
    static bool s_ready;

    public WorldTests()
    {
        StartedGame.Ensure();
        if (!s_ready)
        {
            s_ready = true;
            string from = Path.Combine(AppContext.BaseDirectory, "Data", "Resources");
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(EngineHost.ResourcesPath, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
            AnimDB.RegAnimationSet(Set, 1);
            AnimDB.RegAnimationSet(NoClips, 1);
            Array.ForEach(new[] { "man_stand", "man_run", "attack01" }, clip => AnimDB.AddAnimation2Set(Set, clip));
            AnimDB.Reg(1, StateAnimNames.stand, "stand");
            AnimDB.Reg(1, StateAnimNames.run, "run");
            LuaClient.Instance.Lua.DoString(Hooks);
        }
        LuaClient.Instance.Lua.DoString("Calls = {}");
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.Step(Program.FrameTime);
        }
    }

    // The arguments (from [2]) of each call made to the wrapped Lua function since the test began.
    static List<LuaTable> Calls(string name)
    {
        var found = new List<LuaTable>();
        LuaTable calls = LuaClient.Instance.Lua.GetTable("Calls");
        for (int i = 1; calls[i] is LuaTable call; i++)
        {
            if ((string)call[1] == name)
            {
                found.Add(call);
            }
        }
        return found;
    }

    // A player, loaded; the clips load after its first state, so a stand state replays idle.
    static C3DCharacter NewMan(long id, Vector3 pos)
    {
        C3DCharacter man = Objects.CreateCharacter(id, (int)ObjectType.e_Player, Man, pos, 0, true, Set);
        Frames(5);
        man.StandState = CharStandState.e_standing;
        return man;
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual);
    }

    // The exceptions the game logged while run ran.
    static List<string> Thrown(Action run)
    {
        var thrown = new List<string>();
        Action<LogType, string> onLog = (type, text) => { if (type == LogType.Exception) thrown.Add(text); };
        EngineHost.LogReceived += onLog;
        run();
        EngineHost.LogReceived -= onLog;
        return thrown;
    }

    [Fact]
    public void J27_ObjectManager_CreatesFindsAndDestroysEachKind()
    {
        C3DDynamicObject dyn = Objects.CreateDynamicObject(81, (int)ObjectType.e_DynamicObj, Box, new Vector3(1, 0, 2), 90, true);
        Assert.Null(Objects.CreateDynamicObject(81, (int)ObjectType.e_DynamicObj, Box, Vector3.zero, 0, true));
        Entity[] all = { dyn, Objects.CreateBuilding(82, Box, Vector3.zero, 0, true), Objects.CreatePickupObj(83, Box, Vector3.zero, 0, true),
            Objects.CreateDeadBox(84, Box, Vector3.zero, 0, true), Objects.CreateCharacter(85, (int)ObjectType.e_character, Wolf, Vector3.zero, 0, false, NoClips),
            Objects.CreateWeapon(Sword), Objects.CreateBackpack(Sword), Objects.CreateUIModel(Box) };
        Frames(7);
        Assert.All(all, e => Assert.True(e.isReady && e.gameObject.activeInHierarchy));
        AssertNear(new Vector3(1, 0, 2), dyn.gameObject.transform.position);
        Assert.Equal(90f, dyn.gameObject.transform.eulerAngles.y, 3);
        Assert.Equal(all[..5], new Entity[] { Objects.GetObj(81), Objects.GetBuilding(82), all[2], Objects.GetDeadBox(84), Objects.GetChar(85) });
        // The scene objects, the NPC too though asked not visitable; no weapon, backpack or UI model.
        Assert.Equal(5, Objects.VisableListVisiter.Count);

        Array.ForEach(new long[] { 81, 82, 85 }, Objects.DestoryObj);
        Objects.DestoryPickupObj(83);
        Objects.DestoryDeadBox(84);
        Objects.DestoryObj(Objects.CreateDeadBox(86, Box, Vector3.zero, 0, true));
        Array.ForEach(all[5..], Objects.DestoryObj);
        Frames(1);
        Assert.All(all, e => Assert.Null(e.gameObject));
        Assert.Null(Objects.GetObj(81) ?? Objects.GetDeadBox(84) ?? Objects.GetDeadBox(86) ?? (Entity)Objects.GetChar(85));
    }

    [Fact]
    public void J27_ObjectManager_BuildsWhatIsAskedForDuringASceneLoadOnce()
    {
        // As the game does before a scene: its objects and pools are released.
        Action restore = KeepCamera(CMainCamera.instance);
        GameSceneManager.instance.ClearScene();
        GameSceneManager.instance.LoadScene("town", null);
        C3DCharacter man = Objects.CreateCharacter(98, (int)ObjectType.e_Player, Man, Vector3.zero, 0, true, Set);
        C3DDynamicObject box = Objects.CreateDeadBox(99, Box, Vector3.zero, 0, true);
        MainPlayerController.Instance.SetMainPlayer(man);
        Assert.Null(box.gameObject);
        Frames(5);
        Assert.True(man.isReady && box.isReady);
        // The next scene, with nothing asked for while it loads, builds nothing again.
        GameSceneManager.instance.LoadScene("town", null);
        Frames(5);
        Assert.Single(Calls("MiniMapManger.OnModel3DReady"), c => c[2] == box);
        GameSceneManager.instance.ClearScene();
        CMiniMapCamera.instance.target = null;
        restore();
    }

    [Fact]
    public void J28_Character_MovesAndAnimatesByState_AndTellsLua()
    {
        C3DCharacter man = NewMan(91, new Vector3(1, 0, 2));
        Animation anim = man.gameObject.GetComponent<Animation>();
        Assert.Equal(true, Assert.Single(Calls("RoleManager.OnRole3DReady"), c => c[2] == man)[3]);
        Assert.Single(Calls("MiniMapManger.OnModel3DReady"), c => c[2] == man);
        Assert.True(anim.IsPlaying("man_stand"));

        man.MoveTo(new Vector3(10, 0, 2), 6);
        Frames(3);
        AssertNear(new Vector3(1.6f, 0, 2), man.gameObject.transform.position);
        // Run speed 6 over the base run speed 4.
        Assert.True(anim.IsPlaying("man_run") && anim["man_run"].speed == 1.5f);
        // A paused frame moves nothing and the move goes on.
        EngineHost.Step(0f);
        Assert.True(man.isMoving);
        AssertNear(new Vector3(1.6f, 0, 2), man.Position);

        // Reaches (2,0,2) on the second frame, snaps there, faces 180 and goes idle.
        man.StopMoveTo(new Vector3(2, 0, 2), 6, 180);
        Frames(3);
        AssertNear(new Vector3(2, 0, 2), man.Position);
        Assert.Equal(180f, man.gameObject.transform.eulerAngles.y, 3);
        Assert.True(anim.IsPlaying("man_stand") && !man.isMoving);

        // An action that runs out in a state with no animation of its own leaves the body free.
        man.ToState(CharStates.e_control);
        man.PlayAnimation("attack01", 0.1f);
        Assert.Empty(Thrown(() => Frames(32)));
        Objects.DestoryObj(91L);
    }

    [Fact]
    public void J29_Outfit_PartsMergeIntoOneMesh_WeaponsBindToTheirMount_MonstersDropLimbs()
    {
        C3DCharacter man = NewMan(92, Vector3.zero);
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        man.HoldWeapon(Sword, "weapon", 2);
        Frames(3);
        Assert.Equal("feet_legs_man_coat_hair_combine", man.gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
        Assert.True(man.HasPart(1 << (int)CharEquip.e_Torso) && !man.HasPart(1 << (int)CharEquip.e_Hair));
        Transform mount = man.gameObject.transform.Find("bip/weapon");
        Assert.Equal(("sword(Clone)", 2), (mount.GetChild(0).name, man.GetAnimGroup()));
        Assert.Same(mount.GetChild(0), man.GetMountPoint("sword", 1));

        C3DCharacter wolf = Objects.CreateCharacter(94, (int)ObjectType.e_CombineMonster, Wolf, new Vector3(3, 0, 3), 0, true, NoClips);
        Frames(5);
        wolf.DropPart((int)CharPart.e_head, true);
        Frames(1);
        Assert.Equal("pelvis_torso_legR_legL_armR_armL_combine", wolf.gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
        GameObject limb = GameObject.Find("head(Clone)");
        AssertNear(new Vector3(3, 0, 3), limb.transform.position);
        UnityEngine.Object.Destroy(limb);
        Array.ForEach(new long[] { 92, 94 }, Objects.DestoryObj);
    }

    [Fact]
    public void J29_Outfit_ChangesMadeBeforeThePartsArriveLeaveNoPartBehind()
    {
        C3DCharacter man = NewMan(90, Vector3.zero);
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        Frames(3);
        // The coat twice on the torso, and on the legs while a hood still loads for them.
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        man.PutOnEquip((int)CharEquip.e_Leg, "models/test/equip", "hood");
        man.PutOnEquip((int)CharEquip.e_Leg, "models/test/equip", "coat");
        Frames(3);
        SkinnedMeshRenderer merged = man.gameObject.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("feet_man_coat_man_coat_hair_combine", merged.sharedMesh.name);
        Assert.Equal(2, Array.FindAll(man.gameObject.GetComponentsInChildren<Transform>(true), t => t.name == "man_coat(Clone)").Length);
        // A cape taken off while it still loads stays off.
        man.PutOnEquip((int)CharEquip.e_Feet, "models/test/equip", "cape");
        man.PutOffEquip((int)CharEquip.e_Feet);
        man.PutOffEquip((int)CharEquip.e_Leg);
        Frames(3);
        Assert.Equal("feet_legs_man_coat_hair_combine", merged.sharedMesh.name);
        Assert.Null(man.gameObject.transform.Find("man_cape(Clone)"));
        Objects.DestoryObj(90L);
    }

    [Fact]
    public void J29_Outfit_AModelWithoutHair_TakesWhatWasAskedForWhileItLoaded()
    {
        C3DCharacter man = Objects.CreateCharacter(93, (int)ObjectType.e_Player, "models/test/bald/man", Vector3.zero, 0, true, NoClips);
        Assert.Null(man.gameObject);
        // Effects at its root or at a mount play unmounted meanwhile.
        Assert.True(man.PlayGfx("gfx/hit", "", 0, Vector3.zero, Vector3.zero, 1, 0.05f, false) > 0);
        Assert.True(man.PlayGfx("gfx/hit", "weapon", 0, Vector3.zero, Vector3.zero, 1, 0.05f, false) > 0);
        // A weapon and a backpack taken off again before then are not put on.
        man.HoldWeapon(Sword, "weapon", 2);
        man.PutBackPackOn(Sword, "weapon");
        man.UnloadWeapon();
        man.TakeBackPackOff();
        Frames(5);
        Assert.Equal(0, man.gameObject.transform.Find("bip/weapon").childCount);

        // A coat on the torso merges with the parts it has, and its UI copy shows it.
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        Frames(3);
        SkinnedMeshRenderer merged = man.gameObject.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("feet_legs_man_coat_combine", merged.sharedMesh.name);
        C3DUIModel ui = Objects.CreateUIModel(man);
        Transform model = ui.gameObject.transform.GetChild(0);
        Func<int> uiCoats = () => Array.FindAll(model.GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name == "man_coat(Clone)").Length;
        Frames(2);
        Assert.Equal(1, uiCoats());
        // So does a coat on the head, where it has no part.
        man.PutOnEquip((int)CharEquip.e_Hair, "models/test/equip", "coat");
        ui.PutOnEquip((int)CharEquip.e_Hair, "models/test/equip", "coat");
        Assert.Empty(Thrown(() => Frames(3)));
        Assert.Equal("feet_legs_man_coat_man_coat_combine", merged.sharedMesh.name);
        Assert.Equal(2, uiCoats());
        Objects.DestoryObj(ui);
        Objects.DestoryObj(93L);
    }

    [Fact]
    public void J30_AnimSet_PlaysItsClipThenItsGfxAndSoundOnTheTimer()
    {
        C3DCharacter man = NewMan(95, new Vector3(1, 0, 1));
        Assert.True(man.PlayAnimSet("attack", 0.1f) > 0);
        Assert.True(man.gameObject.GetComponent<Animation>().IsPlaying("attack01"));
        Frames(8);
        // The data pool's events at 0.2 s: "gfx/hit" for 1 s at POS (0,1,0), no mount; "sound/hit".
        GameObject hit = GameObject.Find("hit(Clone)");
        AssertNear(Vector3.up, hit.transform.position);
        Frames(4);
        AudioSource sound = GameObject.Find("Sound3DPlayer(Clone)").GetComponent<AudioSource>();
        Assert.True(sound.isPlaying && sound.clip.name == "hit");
        Frames(31);
        Assert.False(hit.activeSelf);

        // A looping set stopped in the frame its timer ends does not play again.
        int loop = man.PlayAnimSet("attack", 0.1f, true);
        Frames(30);
        man.StopAnimSet(loop);
        EngineHost.Step(0.5f);
        Frames(10);
        Assert.Null(GameObject.Find("hit(Clone)"));
        Objects.DestoryObj(95L);
    }

    [Fact]
    public void J31_UIModel_CopiesAPlayersOutfitOnTheUIModelLayer_AndFallsBackToIdle()
    {
        C3DCharacter man = NewMan(96, Vector3.zero);
        man.PutOnEquip((int)CharEquip.e_Torso, "models/test/equip", "coat");
        man.HoldWeapon(Sword, "weapon", 2);
        Frames(3);
        C3DUIModel ui = Objects.CreateUIModel(man);
        Transform model = ui.gameObject.transform.GetChild(0);
        Animation anim = model.GetComponent<Animation>();
        Frames(2);
        Assert.True(model.GetComponentInChildren<AudioListener>() == null && model.Find("HeadText") == null);
        Assert.Equal(LayerMask.NameToLayer("UIModel"), model.Find("bip/weapon/sword(Clone)").gameObject.layer);
        Assert.True(model.Find("man_coat(Clone)").gameObject.activeSelf);
        Assert.False(model.Find("torso").gameObject.activeSelf);
        Assert.Equal(2, ui.animPlayer.WeaponAnimGroup);
        Assert.True(anim.IsPlaying("man_stand"));
        anim.Stop("man_stand");
        Frames(1);
        Assert.True(anim.IsPlaying("man_stand"));
        Objects.DestoryObj(ui);
        Objects.DestoryObj(96L);
    }
}
