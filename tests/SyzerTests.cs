// Syzer: the snack zapped to the yeti's size wins the round, a wrong size is refused and tossed back,
// and a zap past the size limit turns the bolts instead.
using UnityEngine;
using Xunit;

public class SyzerTests
{
    static readonly Vector2 SyzerLow = new Vector2(-5.5f, -2.6f);

    /// <summary>Loads the scene and waits through the opening bubble, the basket and the Syzer's
    /// demonstration until the snack is the child's.</summary>
    static SyzerGameManager StartPlaying()
    {
        Play.Start("Syzer");
        SyzerGameManager manager = Play.Find<SyzerGameManager>();
        Assert.True(Play.Until(() => manager.SnackScript.IsActive, 15f));
        Assert.True(Play.Logged("Playing audio clip: _BeamSFX"));
        Assert.Equal(1, manager.SnackScript.Size);
        return manager;
    }

    static void Zap()
    {
        Host.Tap(SyzerLow);
        Host.Run(1f);
    }

    static void FeedYeti()
    {
        Commands.Run("press @Snack");
        Commands.Run("drag @YetiMouth 0.5");
        Commands.Run("release");
    }

    [Fact]
    public void RightSizeWinsTheRound()
    {
        SyzerGameManager manager = StartPlaying();
        int request = manager.YetiScript.RequestSize;
        for (int size = 1; size < request; size++) Zap();
        Assert.Equal(request, manager.SnackScript.Size);

        FeedYeti();
        Assert.True(Play.Until(() => Play.Logged("Game Won!"), 1f));
        Assert.False(manager.SnackScript.Renderer.enabled);
        Assert.True(Play.Until(() => Play.Logged("Game Reset!"), 3f));
        // The basket opens again and the next snack comes out at size 1.
        Assert.True(Play.Until(() => manager.SnackScript.IsActive, 3f));
        Assert.True(manager.SnackScript.Renderer.enabled);
        Assert.Equal(1, manager.SnackScript.Size);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WrongSizeIsTossedBack()
    {
        SyzerGameManager manager = StartPlaying();
        Vector3 spot = manager.Snack.transform.position;

        FeedYeti();
        Assert.True(Play.Until(() => Play.Logged("Game Lost!"), 1f));
        Assert.True(manager.SnackScript.IsTossed);
        Assert.True(Play.Until(() => manager.SnackScript.IsActive, 2f));
        Assert.True(Vector3.Distance(spot, manager.Snack.transform.position) < 0.01f);
        Assert.False(Play.Logged("Game Won!"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZapPastTheLimitTurnsTheBolts()
    {
        SyzerGameManager manager = StartPlaying();
        Transform bolts = manager.Syzer.transform.Find("SyzerBolts");
        Zap();
        Zap();
        Assert.Equal(3, manager.SnackScript.Size);
        float angle = bolts.eulerAngles.z;

        Zap();
        Assert.Equal(3, manager.SnackScript.Size);
        Assert.Equal(180f, Mathf.Abs(Mathf.DeltaAngle(angle, bolts.eulerAngles.z)), 1);
        // Turned, the next zap shrinks the snack.
        Zap();
        Assert.Equal(2, manager.SnackScript.Size);
        Assert.Empty(Host.Errors);
    }
}
