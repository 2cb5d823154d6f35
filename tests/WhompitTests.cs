// Whompit: a round from the stars dropping in to the stars drifting away, the fists' smash level
// following the drag speed (a smash hits at the level it came down from), and a star holding up
// Whompit's landing point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WhompitTests
{
    /// <summary>Loads the scene and waits for the opening tutorial, the stars' drop and the ice's
    /// reform (the stars can shake from then on); returns the stars of the round.</summary>
    static Star[] StartRound()
    {
        Play.Start("Whompit");
        Star[] stars = Play.Find<WhompitGameFlow>().GetComponentsInChildren<Star>(true);
        Assert.True(Play.Until(() => stars.Any(s => s.CanShake), 15f));
        return stars.Where(s => s.gameObject.activeSelf).ToArray();
    }

    /// <summary>Drags Whompit up to (x, 2) and lets go: it falls to its landing point.</summary>
    static void Whomp(Whompit whompit, string x)
    {
        Commands.Run("press @Whompit");
        Commands.Run("drag " + x + " 2 0.5");
        Commands.Run("release");
        Assert.True(whompit.Airborne);
        Assert.True(Play.Until(() => !whompit.Airborne, 3f));
    }

    [Fact]
    public void RoundRunsFromStarsDroppingToStarsDriftingAway()
    {
        Play.Start("Whompit");
        Star[] stars = Play.Find<WhompitGameFlow>().GetComponentsInChildren<Star>(true);
        int dropped = 0, drifted = 0;
        foreach (Star s in stars)
        {
            s.OnDroppedIn += _ => dropped++;
            s.OnDriftedAway += _ => drifted++;
        }
        Whompit whompit = Play.Find<Whompit>();
        MidGameEffect effect = Play.Find<MidGameEffect>();

        Assert.True(Play.Until(() => stars.Any(s => s.CanShake), 15f));
        int first = stars.Count(s => s.gameObject.activeSelf);
        Assert.InRange(first, 1, 4);
        Assert.Equal(first, dropped);

        // Four of the five pieces broken end the round.
        foreach (string x in new[] { "-7", "-3.5", "3.5", "7" }) Whomp(whompit, x);
        Assert.Equal(4, Host.Lines.Count(l => l.Contains("log: WHOMP")));
        Assert.True(Play.Logged("Playing audio clip: _AllIceBroken"));
        Assert.All(stars, s => Assert.False(s.CanShake));

        Assert.True(Play.Until(() => drifted == first, 20f));
        Assert.Equal(1, Kit.Get<int>(effect, "_RoundCount"));
        Assert.Equal(0f, whompit.transform.position.x, 2);
        Assert.All(Object.FindObjectsOfType<IceSection>(), i => Assert.Equal(0f, i.GetComponent<SpriteRenderer>().color.a));

        // The next round drops a different number of stars.
        Assert.True(Play.Until(() => dropped > first && stars.Any(s => s.CanShake), 15f));
        Assert.NotEqual(first, stars.Count(s => s.gameObject.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SmashLevelFollowsDragSpeed()
    {
        StartRound();
        Whompit whompit = Play.Find<Whompit>();
        WhompitFist[] fists = { whompit.LeftFist, whompit.RightFist };
        IceSection middle = GameObject.Find("Ice2").GetComponent<IceSection>();

        // A drag that stays put and a release on the ice only stop the fists.
        Commands.Run("press @Whompit");
        Host.Run(0.5f);
        Commands.Run("release");
        Assert.False(whompit.Airborne);
        Assert.All(fists, f => Assert.True(f.HighEnough && f.CurrentSmashLevel == WhompitFist.SmashLevel.LEVEL1));

        // Up and down on the middle piece: the height each fist climbs back to is its next smash.
        List<WhompitFist.SmashLevel> slow = DragUpAndDown(0.03f, 10f, fists);
        List<WhompitFist.SmashLevel> fast = DragUpAndDown(0.3f, 12f, fists);
        Commands.Run("release");

        Assert.NotEmpty(slow);
        Assert.All(slow, l => Assert.Equal(WhompitFist.SmashLevel.LEVEL1, l));
        Assert.Contains(WhompitFist.SmashLevel.LEVEL4, fast);
        Assert.True(middle.IsBrokenOff || Kit.Get<int>(middle, "_Health") < 12);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Holds the button and moves the pointer between y -2 and -3.5 under Whompit at the
    /// given distance a frame; returns the levels the fists climbed back to.</summary>
    static List<WhompitFist.SmashLevel> DragUpAndDown(float perFrame, float seconds, WhompitFist[] fists)
    {
        List<WhompitFist.SmashLevel> levels = new List<WhompitFist.SmashLevel>();
        bool[] high = fists.Select(f => f.HighEnough).ToArray();
        Vector2 p = Play.Find<Whompit>().transform.position;
        float step = -perFrame;
        Host.SetButton(true);
        for (float end = Time.time + seconds; Time.time < end;)
        {
            if (p.y + step < -3.5f || p.y + step > -2f) step = -step;
            p.y += step;
            Host.SetPointer(p);
            Host.Step(Host.FrameLength);
            for (int i = 0; i < fists.Length; i++)
            {
                if (fists[i].HighEnough && !high[i]) levels.Add(fists[i].CurrentSmashLevel);
                high[i] = fists[i].HighEnough;
            }
        }
        return levels;
    }

    [Fact]
    public void StarHoldsUpTheLandingPoint()
    {
        Star[] stars = StartRound();
        Whompit whompit = Play.Find<Whompit>();
        Star star = stars.OrderBy(s => Mathf.Abs(s.transform.position.x)).First();
        Transform boundary = Kit.Get<Transform>(star, "_WhompitBoundary");
        string x = star.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture);

        // Moved along the ice behind the star, Whompit climbs onto it.
        Commands.Run("press @Whompit");
        Commands.Run("drag " + x + " -1.2 0.5");
        Assert.Equal(1, whompit.BehindStarCount);
        Assert.True(boundary.gameObject.activeSelf);

        // Let go above the ice line while still behind it: the landing point is the star's
        // boundary, not the mirrored height below the ice line.
        Commands.Run("drag " + x + " 0.7 0.3");
        float mirrored = -0.5f - (whompit.transform.position.y + 0.5f);
        Commands.Run("release");
        Assert.True(whompit.Airborne);
        Assert.Equal(boundary.position.y, whompit.LandingPoint, 3);
        Assert.True(whompit.LandingPoint > mirrored + 1f);

        Assert.True(Play.Until(() => !whompit.Airborne, 3f));
        Assert.True(Play.Logged("log: WHOMP"));
        float bottom = whompit.GetComponent<Collider2D>().bounds.min.y;
        Assert.InRange(bottom, boundary.position.y - 0.05f, boundary.position.y + 0.2f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SmashHitsWithTheLevelItCameDownFrom()
    {
        StartRound();
        Whompit whompit = Play.Find<Whompit>();
        WhompitFist left = whompit.LeftFist;
        IceSection[] ice = Object.FindObjectsOfType<IceSection>();
        int Health() { return ice.Sum(i => Kit.Get<int>(i, "_Health")); }

        // Taken down onto the ice and let go, then pressed again and held still: the left fist hits
        // at once at the first level.
        Commands.Run("press @Whompit");
        Commands.Run("drag " + whompit.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " -2.75 0.5");
        Commands.Run("release");
        int before = Health();
        Commands.Run("press @Whompit");
        Host.Run(0.2f);
        int firstLevelDamage = before - Health();
        Assert.True(firstLevelDamage > 0);

        // While the left fist comes down from that level again, a quick shake picks the top level
        // for its next climb; the smash itself still hits at the first level.
        Assert.True(Play.Until(() => left.HighEnough, 5f));
        Assert.True(Play.Until(() => !left.HighEnough, 5f));
        Vector2 p = whompit.transform.position;
        Host.SetPointer(p + new Vector2(0f, -0.4f));
        Host.Step(Host.FrameLength);
        Host.SetPointer(p);
        Host.Step(Host.FrameLength);
        Assert.Equal(WhompitFist.SmashLevel.LEVEL1, left.CurrentSmashLevel);
        before = Health();
        Assert.True(Play.Until(() => left.CurrentSmashLevel == WhompitFist.SmashLevel.LEVEL4, 5f));
        Assert.Equal(firstLevelDamage, before - Health());
        Commands.Run("release");
        Assert.Empty(Host.Errors);
    }
}
