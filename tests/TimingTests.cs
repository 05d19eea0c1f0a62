/*
 * Checks timers, a pulser and an edge detector against the engine clock, which Engine.Step
 * advances by a given time. Timer follows scaled time, while RealTimer keeps running when the time
 * scale is 0.
 */
using UnityEngine;
using Xunit;

public class TimingTests : WorldTest
{
    [Fact]
    public void TimerFiresAfterItsIntervalAndAutoStartRefills()
    {
        // Passing true starts the timer at once. After 0.05 s it has not fired, and at 0.11 s in
        // total it fires and stops.
        Timer timer = new Timer(0.1f, true, "t");
        Engine.Step(0.05f);
        Assert.False(timer.Tick());
        Engine.Step(0.06f);
        Assert.True(timer.Tick());
        Assert.False(timer.IsRunning);

        // With AutoStart, firing reloads the full 0.1 s and the timer keeps running.
        timer.AutoStart = true;
        timer.Start();
        Engine.Step(0.11f);
        Assert.True(timer.Tick());
        Assert.True(timer.IsRunning);
        Assert.Equal(0.1f, timer.Value);
    }

    [Fact]
    public void TimerPauseKeepsTheRemainingTimeAndStopDoesNot()
    {
        Timer timer = new Timer(1f, true, "t");
        Engine.Step(0.4f);
        timer.Tick();
        // Pausing after 0.4 s of a 1 s timer keeps the 0.6 s that remain for the next Start.
        timer.Pause();
        timer.Start();
        Assert.Equal(0.6f, timer.Value, 3);

        // Stop discards the remainder, so Start reloads the full second, also when a pause came
        // before it.
        timer.Stop();
        timer.Start();
        Assert.Equal(1f, timer.Value);

        Engine.Step(0.4f);
        timer.Tick();
        timer.Pause();
        timer.Stop();
        timer.Start();
        Assert.Equal(1f, timer.Value);
    }

    [Fact]
    public void ZeroTimeScaleStopsTimerButNotRealTimer()
    {
        Engine.Step(0.2f);
        Timer timer = new Timer(0.1f, true, "t");
        RealTimer real = new RealTimer(0.1f, false, "r");
        real.Start();
        RealTimer started = new RealTimer(0.1f, true, "s");
        Assert.False(started.Tick());
        // Scaled time stops here, so the Timer does not fire. Both RealTimers fire: one was
        // started explicitly and one started on construction.
        Time.timeScale = 0f;
        Engine.Step(0.2f);
        Assert.False(timer.Tick());
        Assert.True(real.Tick());
        Assert.True(started.Tick());
        Assert.False(real.IsRunning);
    }

    [Fact]
    public void PulserIsHighThenLowForEachCycleAndStopsAfterItsCount()
    {
        // Over 20 steps of 0.1 s, the output is high in 6 of them. The pulser stops after 2
        // pulses.
        Pulser pulser = new Pulser(0.25f, 0.33f, 2);
        pulser.Start();
        int high = 0;
        int low = 0;
        for (int i = 0; i < 20; i++)
        {
            Engine.Step(0.1f);
            if (pulser.Output()) high++; else low++;
        }
        Assert.Equal(6, high);
        Assert.False(pulser.IsRunning);
        Assert.Equal(2, pulser.CurrentPulseCount);
    }

    [Fact]
    public void EdgeIsTrueOnlyOnARise()
    {
        SBKREdge edge = new SBKREdge();
        // The first true counts as a rise, and a repeated true does not. A new rise needs a false
        // in between.
        Assert.True(edge.IsRised(true));
        Assert.False(edge.IsRised(true));
        Assert.False(edge.IsRised(false));
        Assert.True(edge.IsRised(true));
    }
}
