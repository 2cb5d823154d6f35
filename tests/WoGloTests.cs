// WoGlo: the glow's light finds a popped-up dweller and then leads it out, past another found one
// that stays in reach; when the last one has left a round is counted and they hide again.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WoGloTests
{
    static CaveDweller[] StartCave()
    {
        Play.Start("WoGlo");
        CaveDweller[] dwellers = UnityEngine.Object.FindObjectsOfType<CaveDweller>();
        Assert.True(Play.Until(() => dwellers.All(d => Kit.Get<HidingSpot>(d, "_HidingSpot") != null), 2f));
        return dwellers;
    }

    /// <summary>Holds the pointer over the dweller (or beside it, by offsetX), frame by frame (the
    /// camera moves under it), until the condition holds; then releases.</summary>
    static bool HoldOver(CaveDweller d, Func<bool> until, float seconds, float offsetX = 0f)
    {
        Host.SetButton(true);
        bool held = Play.Until(() => { Host.SetPointer(d.transform.position + Vector3.right * offsetX); return until(); }, seconds);
        Host.SetButton(false);
        Host.Step(Host.FrameLength);
        return held;
    }

    static bool Found(CaveDweller d) { return Kit.Get<bool>(d, "_WasFound"); }

    [Fact]
    public void DwellerIsFoundAndLedOut()
    {
        CaveDweller[] dwellers = StartCave();
        WoGlo woGlo = Play.Find<WoGlo>();
        CaveDweller d = dwellers.First(c => Kit.Get<bool>(c, "_IsBlinker"));
        bool toldFound = false;
        CaveDweller exited = null;
        d.OnWasFound += c => toldFound = true;
        d.OnExitedCave += c => exited = c;

        Assert.True(HoldOver(d, () => woGlo.CurrentState == WoGlo.LightState.ON && Found(d), 3f));
        Assert.Equal(WoGlo.LightState.OFF, woGlo.CurrentState);
        // It hops out, lands and walks into the band; then WoGlo gives it the exit on its side.
        Assert.True(Play.Until(() => toldFound, 5f));
        Assert.True(d.transform.position.x >= -5f && d.transform.position.x <= 3f);
        Assert.Equal(d.transform.position.x < 0f, Kit.Get<Vector2>(d, "_Target").x < 0f);

        Assert.True(HoldOver(d, () => d.CanExit, 2f));
        Assert.True(Play.Until(() => exited == d, 10f));
        Assert.True(Play.Logged("Playing audio clip: Exit"));

        // Reset for reuse, it waves no more while it waits to hide again.
        Animator animator = d.GetComponent<Animator>();
        animator.ResetTrigger("DoWave");
        Host.Run(10f);
        Assert.DoesNotContain("DoWave", Kit.Get<System.Collections.Generic.HashSet<string>>(animator, "_Triggers"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RoundIsCountedAfterTheLastOneLeaves()
    {
        CaveDweller[] dwellers = StartCave();
        MidGameEffect effect = Play.Find<MidGameEffect>();
        var left = new System.Collections.Generic.HashSet<CaveDweller>();
        foreach (CaveDweller c in dwellers) c.OnExitedCave += x => left.Add(x);

        foreach (CaveDweller d in dwellers)
        {
            // One found on the way to another may already be leaving, or gone.
            if (left.Contains(d) || d.CanExit) continue;
            // A popper is found once it shows; then led once it waits in the band.
            Assert.True(HoldOver(d, () => Found(d), 6f));
            Assert.True(Play.Until(() => Kit.Get<bool>(d, "_CanBeLead"), 8f));
            Assert.True(HoldOver(d, () => d.CanExit, 2f));
        }
        Assert.True(Play.Until(() => left.Count == dwellers.Length, 15f));
        Assert.True(Play.Logged("All cave dwellers have left"));
        Assert.Equal(1, Kit.Get<int>(effect, "_RoundCount"));

        // They hide again, each in its own nook.
        Assert.True(Play.Until(() => dwellers.All(d => !Found(d) &&
            Vector2.Distance(d.transform.position, Kit.Get<HidingSpot>(d, "_HidingSpot").PopOutPos) < 1.1f), 1f));
        Assert.Equal(dwellers.Length, dwellers.Select(d => Kit.Get<HidingSpot>(d, "_HidingSpot")).Distinct().Count());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DwellerLedOutPastAnotherLeavesItInReach()
    {
        CaveDweller[] dwellers = StartCave();
        var left = new System.Collections.Generic.HashSet<CaveDweller>();
        foreach (CaveDweller c in dwellers) c.OnExitedCave += x => left.Add(x);

        // Two found on the left; the one nearer the middle is led out first and walks past the other.
        CaveDweller[] pair = dwellers.Where(d => Kit.Get<HidingSpot>(d, "_HidingSpot").PopOutPos.x < -1f).ToArray();
        Assert.Equal(2, pair.Length);
        foreach (CaveDweller d in pair) Assert.True(HoldOver(d, () => Found(d), 6f));
        Assert.True(Play.Until(() => pair.All(d => Kit.Get<bool>(d, "_CanBeLead")), 8f));
        CaveDweller first = pair.OrderBy(d => d.transform.position.x).Last();
        CaveDweller second = pair.First(d => d != first);
        Vector3 waiting = second.transform.position;
        // The glow goes across high above them, then down a unit past the first on the middle's
        // side, so its light never touches the other.
        Vector2 above = new Vector2(first.transform.position.x + 1f, 2f);
        Host.SetButton(true);
        Assert.True(Play.Until(() => { Host.SetPointer(above); return Vector2.Distance(Play.Find<WoGlo>().transform.position, above) < 0.1f; }, 3f));
        Assert.True(HoldOver(first, () => first.CanExit, 2f, 1f));
        Assert.False(second.CanExit);
        Assert.True(Play.Until(() => left.Contains(first), 10f));

        // The other still waits where it was, so the light reaches it and leads it out too.
        Assert.Equal(waiting.x, second.transform.position.x, 2);
        Assert.True(HoldOver(second, () => second.CanExit, 2f));
        Assert.True(Play.Until(() => left.Contains(second), 10f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PoppedDownDwellerIsNotFound()
    {
        CaveDweller[] dwellers = StartCave();
        CaveDweller d = dwellers.First(c => !Kit.Get<bool>(c, "_IsBlinker"));
        Func<int> buzzes = () => Host.Lines.Count(l => l.StartsWith("vibrate"));

        // The light sweeps over it while it is popped down: it buzzes, but it is not found.
        int hiddenBuzzes = 0;
        Host.SetButton(true);
        Play.Until(() =>
        {
            Host.SetPointer(d.transform.position);
            bool hidden = !Kit.Get<bool>(d, "_IsVisible");
            int before = buzzes();
            Host.Step(Host.FrameLength);
            if (hidden && !Kit.Get<bool>(d, "_IsVisible") && buzzes() > before)
            {
                Assert.False(Found(d));
                hiddenBuzzes++;
            }
            return hiddenBuzzes >= 5;
        }, 10f);
        Host.SetButton(false);
        Assert.True(hiddenBuzzes >= 5);
        Assert.Empty(Host.Errors);
    }
}
