// Elongy: a tap stretches Elongy across the screen and frees its face; dragging the face walks the
// container and its guards after it until a GuardBlock wall stops them; letting go snaps Elongy back,
// returns the container to the centre, zooms the camera to its next level and counts a round.
using UnityEngine;
using Xunit;

public class ElongyTests
{
    static Elongy _Elongy;
    static ElongyContainer _Container;
    static ElongyCamera _Camera;

    static void StartScene()
    {
        Play.Start("Elongy");
        _Elongy = Play.Find<Elongy>();
        _Container = Play.Find<ElongyContainer>();
        _Camera = Play.Find<ElongyCamera>();
        Assert.True(Play.Until(() => TopHUD.TutorialInit, 1f));
    }

    static Vector2 Face { get { return _Elongy.Face.transform.position; } }

    /// <summary>Moves the held pointer to a point over the given time, a frame at a time.</summary>
    static void DragTo(Vector2 to, float seconds)
    {
        Vector2 from = Face;
        int frames = Mathf.RoundToInt(seconds / Host.FrameLength);
        for (int f = 1; f <= frames; f++)
        {
            Host.SetPointer(Vector2.Lerp(from, to, (float)f / frames));
            Host.Step(Host.FrameLength);
        }
    }

    static bool GuardsWalking()
    {
        foreach (Guard guard in _Container.GetComponentsInChildren<Guard>())
        {
            if (!guard.GetComponent<Animator>().GetBool("IsWalking")) return false;
        }
        return true;
    }

    [Fact]
    public void StretchDragAndReleaseFinishesALevel()
    {
        StartScene();
        int stretches = 0;
        _Elongy.OnStretched += () => stretches++;
        MidGameEffect effect = Play.Find<MidGameEffect>();

        Host.Tap(Face);
        Host.Tap(Face);
        Assert.True(Play.Until(() => stretches > 0, 3f));
        Host.Run(1f);
        Assert.Equal(1, stretches);
        Assert.True(_Elongy.IsStretched);
        Assert.True(_Elongy.GetComponent<LineRenderer>().enabled);
        Guard guard = _Container.GetComponentInChildren<Guard>();
        Assert.Equal(1f, Kit.Get<SpriteRenderer>(guard, "_Arm").color.a, 2);

        Host.SetPointer(Face);
        Host.SetButton(true);
        Host.Step(Host.FrameLength);
        DragTo(new Vector2(2.5f, 1.5f), 0.5f);
        Assert.Equal(2.5f, Face.x, 2);
        // The container steps 0.1 a frame after the face; still behind it, its guards walk.
        Assert.InRange(_Container.transform.position.x, 1f, 2.2f);
        Assert.True(GuardsWalking());

        Host.SetButton(false);
        Host.Step(Host.FrameLength);
        Assert.False(_Elongy.IsStretched);
        // The level is finished, and its round counted, when the camera has reached the next level.
        Assert.Equal(0, Kit.Get<int>(effect, "_RoundCount"));
        Host.Run(1f);
        Assert.Equal(0f, _Container.transform.position.x, 3);
        Assert.False(GuardsWalking());
        Assert.Equal(1, _Camera.CurrentZoomLevel);
        Assert.True(Play.Until(() => _Camera.ThisCamera.orthographicSize >= 6f, 3f));
        Host.Step(Host.FrameLength);
        Assert.Equal(1, Kit.Get<int>(effect, "_RoundCount"));

        // The next tap starts the next stretch; the second level's end plays the round effect.
        Host.Tap(Face);
        Assert.True(Play.Until(() => stretches == 2, 3f));
        Host.Tap(Face);
        Assert.True(Play.Until(() => effect.IsPlaying, 3f));
        Assert.Equal(2, _Camera.CurrentZoomLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WallsStopTheContainer()
    {
        StartScene();
        Host.Tap(Face);
        Assert.True(Play.Until(() => !Kit.Get<bool>(_Elongy.Face, "_BlockInput"), 3f));

        Host.SetPointer(Face);
        Host.SetButton(true);
        Host.Step(Host.FrameLength);
        DragTo(new Vector2(8f, 1f), 2f);
        Host.Run(1f);
        // The right wall's inner edge is at 5; the container (3 wide) stops at it.
        Assert.False(_Container.CanMoveRight);
        float stopped = _Container.transform.position.x;
        Assert.InRange(stopped, 3f, 3.6f);
        Assert.False(GuardsWalking());

        DragTo(new Vector2(-8f, 1f), 3f);
        Host.Run(1f);
        Assert.True(_Container.CanMoveRight);
        Assert.False(_Container.CanMoveLeft);
        Assert.InRange(_Container.transform.position.x, -3.6f, -3f);

        Host.SetButton(false);
        Host.Run(1f);
        Assert.Equal(0f, _Container.transform.position.x, 3);
        Assert.True(_Container.CanMoveLeft && _Container.CanMoveRight);
        Assert.Empty(Host.Errors);
    }
}
