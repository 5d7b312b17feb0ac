/*
 * Ticks CGame_TimerMgr's singleton by hand with chosen deltas. Events fire in time order, velocity
 * scales elapsed time, loop 0 keeps a timer alive, and ended timers leave t_Query only at
 * EndLateTick.
 */
using System.Collections.Generic;
using Xunit;

public class TimerTests
{
    private class Mark : TimerEvent
    {
        private readonly string m_name;
        private readonly List<string> m_fired;
        public Mark(float time, string name, List<string> fired) : base(time) { m_name = name; m_fired = fired; }
        public override void OnTime() { m_fired.Add(m_name); }
    }

    [Fact]
    public void EventsFireInTimeOrder_AllThatFallDueInATick_AndTheEndedTimerGoesAtEndLateTick()
    {
        List<string> fired = new List<string>();
        CGame_TimerMgr mgr = CGame_TimerMgr.Instance;
        // Events are added out of order (0.5, 0.2, 0.5); the first 0.3 s tick passes only the 0.2
        // event.
        int id = mgr.AddNewTimer(1f, new TimerEvent[] { new Mark(0.5f, "c", fired), new Mark(0.2f, "a", fired), new Mark(0.5f, "d", fired) });

        mgr.Tick(0.3f);
        Assert.Equal(new[] { "a" }, fired);
        // A long frame past the end: both events still due fire before the timer ends.
        mgr.Tick(1f);
        // The two 0.5 s events fire in the order they were added, c before d.
        Assert.Equal(new[] { "a", "c", "d" }, fired);

        Assert.True(mgr.t_Query.ContainsKey(id));
        mgr.EndLateTick(0f);
        Assert.False(mgr.t_Query.ContainsKey(id));
    }

    [Fact]
    public void VelocityScalesTimeAndLoopZeroNeverEnds()
    {
        List<string> fired = new List<string>();
        CGame_TimerMgr mgr = CGame_TimerMgr.Instance;
        // Velocity 2 doubles elapsed time: a 0.1 s tick counts as 0.2, which reaches event "a".
        int fast = mgr.AddNewTimer(1f, new TimerEvent[] { new Mark(0.2f, "a", fired) }, 2f);
        int endless = mgr.AddNewTimer(0.1f, null, 1f, 0);

        mgr.Tick(0.1f);
        Assert.Equal(new[] { "a" }, fired);
        mgr.Tick(1f);
        mgr.EndLateTick(0f);
        Assert.False(mgr.t_Query.ContainsKey(fast));
        Assert.True(mgr.t_Query.ContainsKey(endless));
        // Removed by hand so the shared singleton carries no endless timer into other tests.
        mgr.RemoveTimer(endless);
        mgr.EndLateTick(0f);
    }
}
