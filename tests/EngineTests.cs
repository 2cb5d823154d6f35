// The stand-in runs the game's own components: Awake/Start/Update, a tween and a coroutine.
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void SmallSceneRunsTheScriptsTweensAndCoroutines()
    {
        Play.Start("IntroScene");
        Host.RegisterScene("Smoke", () =>
        {
            Kit.Begin();
            Kit.MainCamera();
            GameObject face = Kit.Make("Face");
            Transform left = Kit.Make("LeftLid", -1f, 0f, 0f, face.transform).transform;
            Transform right = Kit.Make("RightLid", 1f, 0f, 0f, face.transform).transform;
            Kit.Add<EyeBlink>(face, "_LeftEyelid", left, "_RightEyelid", right);
            GameObject glow = Kit.Make("Glow");
            Kit.Make("Light", 0f, 0f, 0f, glow.transform).AddComponent<Light>();
            Kit.Add<Colorizer>(glow, "TintColor", Color.red);
            Kit.End();
        });
        Host.LoadScene("Smoke");

        Transform lid = GameObject.Find("LeftLid").transform;
        // The left lid starts the scene with a y scale of zero, before any frame has run.
        Assert.Equal(0f, lid.localScale.y);
        // One frame lets the colorizer on the parent push its red tint into the child light.
        Host.Step(Host.FrameLength);
        Assert.Equal(Color.red, Object.FindObjectOfType<Light>().color);

        // The blink has up to eight seconds to open the lid past half scale, then one second to
        // close it fully again, so the tween is checked in both directions.
        Assert.True(Play.Until(() => lid.localScale.y > 0.5f, 8f));
        Assert.True(Play.Until(() => lid.localScale.y == 0f, 1f));
        Assert.Empty(Host.Errors);
    }
}
