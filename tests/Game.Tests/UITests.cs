/*
 * UI scripts in the shared started game. Each test builds under one root the named children a
 * script looks up, adds the script, steps the engine and checks labels, sprites, transforms or Lua
 * globals. Child finds or creates each segment of a slash path, so later calls reuse earlier
 * objects. Run steps whole frames for a span of seconds, and Lua runs a chunk as a probe
 * function's body. Dispose destroys the root and steps a frame before the next test.
 */
using System;
using System.Threading;
using Game3DAbout;
using LuaInterface;
using UnityEngine;
using Xunit;

// The UI scripts in the started game (J35-J38): prefabs built in the hierarchy each script expects.
[Collection(StartedGame.Name)]
public class UITests : IDisposable
{
    /// <summary>
    /// Every object a test builds hangs under this root, so the one Destroy in Dispose removes them
    /// all.
    /// </summary>
    readonly GameObject root = new GameObject("ui-tests");

    public UITests()
    {
        // The collection attribute groups these with the other started-game tests, so xUnit does
        // not run them in parallel with each other.
        StartedGame.Ensure();
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
        // Unity destroys objects at the end of a frame, so this step completes the removal.
        EngineHost.Step(Program.FrameTime);
    }

    static GameObject Child(GameObject parent, string path, params Type[] components)
    {
        // In Chat, Child(root, "table/chat") creates both objects; a later Child(chat, "face")
        // finds the face that "face/pic" made instead of adding another.
        foreach (string name in path.Split('/'))
        {
            Transform found = parent.transform.Find(name);
            GameObject go = found != null ? found.gameObject : new GameObject(name);
            go.transform.parent = parent.transform;
            parent = go;
        }
        foreach (Type t in components)
        {
            parent.AddComponent(t);
        }
        return parent;
    }

    static void Run(float seconds)
    {
        // Steps while the summed time is below seconds, so at least that much game time passes;
        // zero seconds steps nothing.
        for (float t = 0f; t < seconds; t += Program.FrameTime)
        {
            EngineHost.Step(Program.FrameTime);
        }
    }

    static object Lua(string chunk)
    {
        LuaState lua = LuaClient.Instance.Lua;
        // As a function body the chunk can use return; each call redefines UITestProbe, and
        // "UITests" names the chunk in Lua errors.
        lua.DoString("function UITestProbe() " + chunk + " end", "UITests");
        object[] r = lua.GetFunction("UITestProbe").Invoke();
        return r.Length > 0 ? r[0] : null;
    }

    // The UI camera as its prefab has it, under a UI root.
    internal static Camera UICam(GameObject uiRoot)
    {
        Camera cam = Child(uiRoot, "Camera", typeof(UICamera)).GetComponent<Camera>();
        cam.orthographic = true;
        return cam;
    }

    UIChatFormat Chat()
    {
        // The children are built first and UIChatFormat is added last, so it finds them all.
        GameObject chat = Child(root, "table/chat");
        Child(chat, "Label", typeof(UILabel));
        Child(chat, "Background", typeof(UISprite));
        Child(chat, "face/pic", typeof(UISprite), typeof(UISpriteAnimation));
        Child(chat, "face").SetActive(false);
        Child(chat, "emotions");
        return chat.AddComponent<UIChatFormat>();
    }

    [Fact]
    public void J35_ChatLine_EmojiCodesBecomeSpacesAndNamedSprites_LinesWrapAtASpace()
    {
        // Keys the emoji element table by its id column so the #e codes can be looked up.
        DataPoolMgr.SetKeyOfArray(DataPoolMgr.EDataPoolStore.Element, "emoji", "emoji", "id");
        UIChatFormat format = Chat();
        UILabel label = format.transform.Find("Label").GetComponent<UILabel>();
        UISprite bg = format.transform.Find("Background").GetComponent<UISprite>();
        Transform emotions = format.transform.Find("emotions");

        string text = "hi#e001";
        // Traced: "hi#e001" becomes "hi" plus four spaces, with one sprite in a child named "1" at
        // x 20 and half scale.
        format.CalculateExpressionPos(ref text);

        Assert.Equal("hi    ", label.text);
        // Widths fit 10 per character plus 60: "hi    " has 6 characters, giving 120; height is 60
        // for one line, 80 for two.
        Assert.Equal((120, 60), (bg.width, bg.height));
        Transform emoji = Assert.Single(emotions.GetComponentsInChildren<UISprite>()).transform;
        Assert.Equal(("1", "smile01", "smile"), (emoji.parent.name, emoji.GetComponent<UISprite>().spriteName, emoji.GetComponent<UISpriteAnimation>().namePrefix));
        Assert.Equal((new Vector3(20, 0, -1), Vector3.one * 0.5f), (emoji.parent.localPosition, emoji.parent.localScale));
        Assert.Equal(new Vector3(-20, -8.5f, 0), emotions.localPosition);

        // #e000 still becomes four spaces but places no sprite, and the earlier sprite goes.
        text = "aaaa bbbb cccc dddd#e000";
        format.CalculateExpressionPos(ref text);
        // The previous emoji is gone only after a frame, so this step precedes the child count
        // check.
        EngineHost.Step(Program.FrameTime);

        // The break follows the space after "cccc"; those 15 characters give the 210 width.
        Assert.Equal("aaaa bbbb cccc \ndddd    ", label.text);
        Assert.Equal((210, 80), (bg.width, bg.height));
        Assert.Equal(0, emotions.childCount);
    }

    [Fact]
    public void J35_ALineWithNoBreakAfterAWrapWrapsAtTheWidth_ColourCodesTakeNoRoom()
    {
        UIChatFormat format = Chat();
        UILabel label = format.transform.Find("Label").GetComponent<UILabel>();
        // Text without spaces breaks after the full-width comma, then at the width; a long Latin
        // word breaks at the width.
        foreach ((string text, string lines) in new[] { ("你好，我想问一下今天晚上几点开始活动", "你好，\n我想问一下今天晚上\n几点开始活动"),
            ("hello, abcdefghijklmnopqrstuvwxyz", "hello, \nabcdefghijklmnopqr\nstuvwxyz") })
        {
            string t = text;
            // A background thread joined for 10 seconds makes a layout that never ends fail with
            // the text as message instead of hanging the run.
            var layout = new Thread(() => format.CalculateExpressionPos(ref t)) { IsBackground = true };
            layout.Start();
            Assert.True(layout.Join(10000), text);
            Assert.Equal(lines, label.text);
        }

        // Colour tags take no width: "GM: restart at 5" has 16 characters, so 16 * 10 + 60 = 220.
        string gm = "[ff8800]GM[-]: restart at 5";
        format.CalculateLabel(ref gm);
        Assert.Equal(16 * 10 + 60, format.transform.Find("Background").GetComponent<UISprite>().width);
    }

    [Fact]
    public void J36_DamageNumbers_RiseAndHide_OffScreenIgnored_33rdReusesSlot0()
    {
        UICam(root);
        GameObject ui = Child(root, "UI_damage");
        // Only the template is built; the script makes the numbered slots, as damage0 exists right
        // after it is added.
        Child(ui, "Damage/damage", typeof(UILabel));
        UI_damage damage = ui.AddComponent<UI_damage>();
        Transform main = Camera.main.transform;
        // ahead is 10 units in front of the main camera; aside is also 100 to its right, off
        // screen, so its number is never shown.
        Vector3 ahead = main.position + main.rotation * new Vector3(0, 0, 10);
        Vector3 aside = main.position + main.rotation * new Vector3(100, 0, 10);
        Transform slot0 = ui.transform.Find("Damage/damage0");

        damage.HurtEvent(120, ahead, Vector3.one * 2, Vector3.one, Color.red, 0.2f);
        damage.HurtEvent(7, aside, Vector3.one * 2, Vector3.one, Color.red, 0.2f);

        UILabel label = slot0.GetComponent<UILabel>();
        Assert.Equal((true, "-120", Color.red), (slot0.gameObject.activeSelf, label.text, label.color));
        Assert.False(ui.transform.Find("Damage/damage1").gameObject.activeSelf);
        // The scale argument of 2 has settled to one by 0.25 s; by 0.75 s the label is hidden,
        // risen to about (10, 50, 0).
        Run(0.25f);
        Assert.Equal((true, Vector3.one), (slot0.gameObject.activeSelf, slot0.localScale));
        Run(0.5f);
        Assert.False(slot0.gameObject.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(10, 50, 0), slot0.localPosition) < 0.1f);

        // Slots are taken in turn: the off-screen call took none, so -2 lands in slot 1 and the
        // 33rd label, -33, wraps to slot 0.
        for (int i = 2; i <= 33; i++)
        {
            damage.HurtEvent(i, ahead, Vector3.one, Vector3.one, Color.white, 0.2f);
        }
        Assert.Equal("-33", label.text);
        Assert.Equal("-2", ui.transform.Find("Damage/damage1").GetComponent<UILabel>().text);
    }

    [Fact]
    public void J37_Tweens_FadeInRises_BubbleFadesLate_PopOvershoots_CloudTurns_NameAndFollowerTrack()
    {
        GameObject fade = Child(root, "fade", typeof(UISprite));
        fade.transform.localPosition = new Vector3(5, 0, 0);
        fade.AddComponent<UIFadeIn>();
        UISprite fadeSprite = fade.GetComponent<UISprite>();
        // Adding UIFadeIn sets alpha 0 and moves the sprite 20 down at once; within 0.2 s both
        // return.
        Assert.Equal((0f, new Vector3(5, -20, 0)), (fadeSprite.alpha, fade.transform.localPosition));
        Run(0.2f);
        Assert.Equal((1f, new Vector3(5, 0, 0)), (fadeSprite.alpha, fade.transform.localPosition));

        GameObject bubble = Child(root, "bubble", typeof(UIPanel));
        UIPanel panel = bubble.GetComponent<UIPanel>();
        bubble.AddComponent<UIBubbleFadeOut>().RePlay();
        // The bubble keeps full alpha through 9.2 s and is fully faded a second later.
        Run(9.2f);
        Assert.Equal(1f, panel.alpha);
        Run(1f);
        Assert.Equal(0f, panel.alpha);

        GameObject pop = Child(root, "pop", typeof(UISprite));
        pop.AddComponent<UIDefaultTweenExt>();
        float widest = 0f;
        for (int i = 0; i < 6; i++)
        {
            EngineHost.Step(Program.FrameTime);
            widest = Math.Max(widest, pop.transform.localScale.x);
        }
        // The scale overshoots to between 1.01 and 1.1 within six frames, then ends at exactly
        // one.
        Assert.InRange(widest, 1.01f, 1.1f);
        Assert.Equal((1f, Vector3.one), (pop.GetComponent<UISprite>().alpha, pop.transform.localScale));
        pop.SetActive(false);
        pop.SetActive(true);
        // Toggling the object off and on must not add a second TweenScale.
        Assert.Single(pop.GetComponentsInChildren<TweenScale>());

        CloudMove cloud = Child(root, "cloud").AddComponent<CloudMove>();
        cloud.speed = 30f;
        Transform name = Child(root, "name", typeof(nameText)).transform;
        Transform target = Child(root, "target").transform;
        target.position = new Vector3(1, 2, 3);
        FollowPosition follow = Child(root, "follow", typeof(FollowPosition)).GetComponent<FollowPosition>();
        (follow.target, follow.offset) = (target, Vector3.up);
        root.AddComponent<WorldMapMove>();
        float top = 0f;
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Step(Program.FrameTime);
            top = Math.Max(top, cloud.transform.localPosition.z);
        }
        // At speed 30 the cloud's z peaks near 7 within ten frames, then falls more than 1 below
        // that peak.
        Assert.InRange(top, 6.5f, 7.5f);
        Assert.True(cloud.transform.localPosition.z < top - 1f);
        Assert.Equal(Camera.main.transform.rotation, name.rotation);
        Assert.Equal(new Vector3(1, 3, 3), follow.transform.position);
        // With its target inactive the follower stops tracking, so it stays at (1, 2, 3) + up =
        // (1, 3, 3).
        target.gameObject.SetActive(false);
        target.position = Vector3.zero;
        EngineHost.Step(Program.FrameTime);
        Assert.Equal(new Vector3(1, 3, 3), follow.transform.position);
    }

    [Fact]
    public void J38_AimLocksWhenTheSpreadShrinks_AndTellsLuaOnce()
    {
        UICam(root);
        GameObject go = Child(root, "aim", typeof(UIWidget), typeof(TweenAlpha));
        for (int i = 1; i <= 4; i++)
        {
            Child(go, "root/" + i, typeof(UISprite));
        }
        AimController aim = go.AddComponent<AimController>();
        // Each callback appends its argument with two decimals, so "1.00;" means exactly one call,
        // at hit rate 1.
        Lua("aimed = '' function OnAimTest(p) aimed = aimed .. string.format('%.2f;', p) end");
        aim.SetLuaFunc(LuaClient.Instance.Lua.GetFunction("OnAimTest"));
        aim.SetWeaponData(0.2f, 0.5f, 0.2f, 0.3f, 0f);
        C3DDynamicObject target = new C3DDynamicObject();
        target.SetGameObject(Child(root, "target"));

        aim.Aim(target);
        EngineHost.Step(Program.FrameTime);
        Transform up = go.transform.Find("root/1");
        // After one frame the top sprite is 40 up and the rate is near 0.2; after 1.7 s more the
        // aim is locked.
        Assert.Equal(40f, up.localPosition.y);
        Assert.InRange(aim.GetHitRate(), 0.2f, 0.25f);
        Run(1.7f);

        Assert.Equal((1f, Color.red, true, "1.00;"),
            (aim.GetHitRate(), up.GetComponent<UISprite>().color, go.GetComponent<TweenAlpha>().enabled, (string)Lua("return aimed")));
    }

    [Fact]
    public void J38_InputEventsHandTheObjectToLua()
    {
        GameObject go = Child(root, "input", typeof(UIInput), typeof(UIInputChangeEvent), typeof(UIInputSubmitEvent));
        Lua("changed, submitted = nil, nil " +
            "function OnChangeTest(o) changed = o end function OnSubmitTest(o) submitted = o end");
        go.GetComponent<UIInputChangeEvent>().AddLuaChangeFunction(LuaClient.Instance.Lua.GetFunction("OnChangeTest"));
        go.GetComponent<UIInputSubmitEvent>().AddLuaSubmitFunction(LuaClient.Instance.Lua.GetFunction("OnSubmitTest"));
        EngineHost.Step(Program.FrameTime);

        UIInput input = go.GetComponent<UIInput>();
        input.value = "hello";
        // Setting the value fires only the change callback, handing it the input's GameObject;
        // Submit then fires the other one.
        Assert.Equal(new[] { go, null }, new[] { Lua("return changed"), Lua("return submitted") });
        input.Submit();
        Assert.Same(go, Lua("return submitted"));
    }

    [Fact]
    public void J38_IdleShowsTheTimeOutPanelOnce_AKeyResetsIt()
    {
        // The real TimeOutPanel is saved and replaced by a recorder; finally restores it and
        // releases A so later tests see neither.
        Lua("saved, shown = TimeOutPanel, '' " +
            "TimeOutPanel = { show = function(v) shown = shown .. 'show:' .. tostring(v) .. ' ' end, " +
            "Reset = function() shown = shown .. 'reset' end }");
        try
        {
            autoLeave leave = Child(root, "leave").AddComponent<autoLeave>();
            leave.timeLimit = 1;
            Run(2f);
            // With a limit of 1, two idle seconds call show(true) once; pressing A then calls
            // Reset.
            Assert.Equal("show:true ", Lua("return shown"));
            EngineHost.SetKey(KeyCode.A, true);
            Run(0.1f);
            Assert.Equal("show:true reset", Lua("return shown"));
        }
        finally
        {
            EngineHost.SetKey(KeyCode.A, false);
            Lua("TimeOutPanel = saved");
        }
    }
}
