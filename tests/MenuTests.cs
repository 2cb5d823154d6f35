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
