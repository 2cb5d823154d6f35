// Intro and main menu: the intro plays through to the menu, and a woken wish opens its game through
// the loading scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void IntroReachesMainMenu()
    {
        Play.Start("IntroScene");

        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu", 30f));
        // True's line inside the tree is only queued once the fly-by's zoom has happened.
        Assert.True(Play.Logged("Queued - TrueIntroVoice3"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EyesHoldStillWhileThePointerDoes()
    {
        Play.Start("MainMenu");
        Host.Run(4f);
        Transform eye = GameObject.Find("EyeLeft").transform;
        Vector3 origin = eye.position;

        Host.SetPointer(new Vector2(5f, 3f));
        Host.SetButton(true);
        Host.Run(0.5f);
        Assert.Equal(origin.x + 0.03f * (5f - origin.x), eye.position.x, 4);
        Assert.Equal(origin.y + 0.03f * (3f - origin.y), eye.position.y, 4);
        Host.SetButton(false);
    }

    [Fact]
    public void AwakeWishLoadsItsScene()
    {
        Play.Start("MainMenu");
        Host.Run(4f);
        Vector2 dormant = GameObject.Find("DormantWhompit").transform.position;
        MenuWish wish = GameObject.Find("WishWhompit").GetComponent<MenuWish>();

        Host.Tap(dormant + new Vector2(0f, 2f));
        Host.Run(1f);
        Assert.False(wish.IsActive);

        Host.Tap(dormant);
        Host.Run(1f);
        Assert.True(wish.IsActive);

        Host.Tap(wish.transform.position);
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "Whompit" && !SceneManager.GetSceneByName("LoadingScene").IsValid(), 10f));
        Assert.True(Play.Logged("analytics: Opened Scene {SceneName=Whompit}"));
        Assert.Empty(Host.Errors);
    }
}
