// The in-game HUD: the opening tutorial pauses the game until its bubble closes, the back button
// leaves for the menu behind the bars, and balloons pop under taps.
// They run in the Syzer scene, whose HUD plays the opening tutorial by itself.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    /// <summary>Loads the game scene directly, as the editor would (no screen transition).</summary>
    static void StartHudScene() { Play.Start("Syzer"); }

    [Fact]
    public void OpeningTutorialPausesUntilItsBubbleCloses()
    {
        StartHudScene();
        int pauses = 0, unpauses = 0;
        TopHUD.OnPause += () => pauses++;
        TopHUD.OnUnPause += () => unpauses++;
        Button bubble = GameObject.Find("TutorialButton").GetComponent<Button>();

        Assert.True(Play.Until(() => TopHUD.TutorialInit, 1f));
        Assert.True(TopHUD.IsPaused);
        Assert.True(Play.Until(() => Play.Logged("Playing audio clip: _OpeningClip"), 1f));

        Assert.True(Play.Until(() => !TopHUD.IsPaused, 5f));
        Assert.Equal(1, pauses);
        Assert.Equal(1, unpauses);
        // The pop's end event (Popped) brings the bubble back, so it can be opened again.
        Assert.True(Play.Until(() => bubble.enabled, 3f));
        Host.ClickButton("TutorialButton");
        Assert.True(TopHUD.IsPaused);
        Assert.True(Play.Logged("analytics: Activated True Bubble"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BackButtonReturnsToMenu()
    {
        // ScreenTransition lives in the menu: start there and open the game through the bars.
        Play.Start("MainMenu");
        ScreenTransition.Instance.Activate(LoadToScene.SceneName.Syzer);
        Assert.True(Play.Until(() => TopHUD.TutorialInit, 10f));
        Assert.True(Play.Until(() => !TopHUD.IsPaused, 5f));

        Host.ClickButton("BackButton");
        Assert.True(TopHUD.IsPaused);
        Assert.True(Play.Logged("Go back to the Wishing Tree!"));
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu", 10f));
        Assert.True(Play.Logged("analytics: Duration Per Wish {Wish=Syzer"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BalloonsPopUnderTaps()
    {
        StartHudScene();
        Host.Run(0.5f);
        MidGameEffect effect = Play.Find<MidGameEffect>();
        Button back = GameObject.Find("BackButton").GetComponent<Button>();
        ParticleSystem balloons = GameObject.Find("Balloons").GetComponent<ParticleSystem>();

        Assert.False(effect.AddRound());
        Assert.True(effect.AddRound());
        Assert.False(back.enabled);
        Host.Step(Host.FrameLength);
        ParticleSystem.Particle[] live = new ParticleSystem.Particle[10];
        int count = balloons.GetParticles(live);
        Assert.Equal(5, count);

        Host.Tap(live[0].position);
        Assert.Equal(count - 1, balloons.particleCount);
        Assert.NotNull(GameObject.Find("BalloonPopSprite(Clone)"));
        for (int i = 0; i < 10 && balloons.particleCount > 0; i++)
        {
            balloons.GetParticles(live);
            Host.Tap(live[0].position);
        }
        Assert.True(Play.Logged("Wow, you got them all..."));

        Assert.True(Play.Until(() => !effect.IsPlaying, 4f));
        Assert.True(back.enabled);
        Assert.Empty(Host.Errors);
    }
}
