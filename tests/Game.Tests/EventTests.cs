/*
 * Exercises the two event systems and shows how each behaves when listeners are added, removed or
 * fail. GlobalEventDispatcher keeps one listener table for dispatches with data and another for
 * dispatches without, indexed by the GlobalEvents value. GameEventManager keys each handler by a
 * command and a name. Log output is captured by subscribing to EngineHost.LogReceived around the
 * call under test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventTests
{
    [Fact]
    public void GlobalEventsRunListenersInAddOrderPerForm()
    {
        GlobalEventDispatcher dispatcher = new GlobalEventDispatcher();
        List<string> heard = new List<string>();
        GlobalEventDispatcher.CommonEvent first = data => heard.Add("1:" + data);
        dispatcher.addEventListener(GlobalEvents.e_LoadScene, first);
        dispatcher.addEventListener(GlobalEvents.e_LoadScene, data => heard.Add("2:" + data));

        // True here means at least one listener ran, as the false results for events with no
        // listeners show.
        Assert.True(dispatcher.dispatchEvent(GlobalEvents.e_LoadScene, "x"));
        Assert.Equal(new[] { "1:x", "2:x" }, heard);
        // The parameterless form has its own table.
        Assert.False(dispatcher.dispatchEvent(GlobalEvents.e_LoadScene));
        Assert.False(dispatcher.dispatchEvent(GlobalEvents.e_LoadSceneFinished, "x"));

        dispatcher.removeEventListener(GlobalEvents.e_LoadScene, first);
        dispatcher.dispatchEvent(GlobalEvents.e_LoadScene, "y");
        Assert.Equal(new[] { "1:x", "2:x", "2:y" }, heard);

        List<string> logs = new List<string>();
        Action<LogType, string> onLog = (type, text) => logs.Add(text);
        EngineHost.LogReceived += onLog;
        dispatcher.removeEventListener(GlobalEvents.e_LoadSceneFinished, first);
        EngineHost.LogReceived -= onLog;
        // Removing from an event that never had a listener logs this message and does not throw.
        Assert.Equal(new[] { "没有这个事件定义:e_LoadSceneFinished" }, logs);

        // A value past the defined events indexes outside the table and throws rather than
        // returning false.
        Assert.Throws<IndexOutOfRangeException>(() => dispatcher.dispatchEvent((GlobalEvents)3));
    }

    [Fact]
    public void GameEventsReplaceByNameAndAThrowingHandlerStopsTheChain()
    {
        GameEventManager events = new GameEventManager();
        List<string> heard = new List<string>();
        events.RegisterEvent("cmd", "a", objs => heard.Add("a1"));
        events.RegisterEvent("cmd", "b", objs => { throw new InvalidOperationException(); });
        events.RegisterEvent("cmd", "c", objs => heard.Add("c"));
        // Registering "a" again replaces its handler in the slot "a" already had, so a2 still runs
        // first.
        events.RegisterEvent("cmd", "a", objs => heard.Add("a2:" + objs[0]));

        List<string> logs = new List<string>();
        Action<LogType, string> onLog = (type, text) => logs.Add(text);
        EngineHost.LogReceived += onLog;
        events.SendNotification("cmd", 5);
        EngineHost.LogReceived -= onLog;
        // b throws, so c never runs: one failing handler ends the whole notification.
        Assert.Equal(new[] { "a2:5" }, heard);
        // The logged text joins the command, the parameter count and the parameters.
        Assert.Equal("!!!!!Error: Game event handle error:cmdobjsCount:1 5", logs[0]);

        events.RemoveHandler("cmd", "b");
        events.SendNotification("cmd", 6);
        // With b gone, the chain reaches c again, and a's replacement still comes first.
        Assert.Equal(new[] { "a2:5", "a2:6", "c" }, heard);

        // The test expects no handler to run after this, so removing with an empty name drops
        // every handler left under the command.
        events.RemoveHandler("cmd", "");
        events.SendNotification("cmd", 7);
        Assert.Equal(3, heard.Count);
    }
}
