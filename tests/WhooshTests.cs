// Whoosh: a round from Glum's fly-by to the rainbow, a plain blow taking one moss stage, a burst
// blowing a character away (it comes back and does not count as having left), a character
// cleared of its moss that walks out and counts once, and a round ended with clouds left over.
using System.Linq;
using UnityEngine;
using Xunit;

public class WhooshTests
{
    /// <summary>Starts the scene and runs until Glum has flown by and Whoosh takes input.</summary>
    static void StartAfterGlum()
    {
        Play.Start("Whoosh");
        bool flownBy = false;
        Play.Find<GloomyGlum>().OnFinishedFlyBy += () => flownBy = true;
        Assert.True(Play.Until(() => flownBy, 20f));
        Host.Step(Host.FrameLength);
    }

    static MossCoveredCharacter[] Characters() { return Object.FindObjectsOfType<MossCoveredCharacter>(); }

    static int Stage(MossCoveredCharacter c) { return Kit.Get<int>(c, "_CurrentMossStage"); }

    [Fact]
    public void RoundFromGlumToRainbow()
    {
        Play.Start("Whoosh");
        WhooshGameFlow flow = Play.Find<WhooshGameFlow>();
        SpriteRenderer darkness = Kit.Get<SpriteRenderer>(flow, "_DarknessOverlay");
        SpriteRenderer rainbow = Kit.Get<SpriteRenderer>(flow, "_Rainbow");
        MidGameEffect midGame = Play.Find<MidGameEffect>();

        // Glum is on his way: the clouds and characters come in, and a tap does nothing yet.
        Host.Run(5f);
        Host.Tap(new Vector2(-3f, 0f));
        Assert.False(Play.Logged("Whoosh blows"));
        Assert.True(Play.Until(() => Kit.Get<bool>(Play.Find<Whoosh>(), "_InputBlocked") == false, 10f));
        Assert.Equal(3, Characters().Length);
        int clouds = Object.FindObjectsOfType<WhooshClouds>().Length;
        Assert.True(clouds > 20);
        Assert.Equal(0.6f, darkness.color.a, 2);

        // A blow to each side: the clouds go, the darkness lifts, and the rainbow shows.
        Host.Tap(new Vector2(-3f, 0f));
        Host.Run(2f);
        int left = Object.FindObjectsOfType<WhooshClouds>().Length;
        Assert.InRange(left, 1, clouds - 1);
        Assert.True(darkness.color.a < 0.6f);
        Host.Tap(new Vector2(3f, 0f));
        Assert.True(Play.Until(() => Object.FindObjectsOfType<WhooshClouds>().Length == 0, 3f));
        Assert.True(Play.Until(() => rainbow.color.a > 0.99f, 5f));

        // The characters cheer up and walk out; the round is counted and the next one starts.
        Assert.True(Play.Until(() => Kit.Get<int>(midGame, "_RoundCount") == 1, 6f));
        Assert.Equal(3, Host.Lines.Count(l => l.Contains("character walked out")));
        Assert.Empty(Characters());
        Assert.True(Play.Until(() => Object.FindObjectsOfType<WhooshClouds>().Length > 0, 5f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PlainBlowTakesOneMossStage()
    {
        StartAfterGlum();
        MossCoveredCharacter nearest = Characters().OrderBy(c => Mathf.Abs(c.transform.position.x)).First();
        MossCoveredCharacter[] others = Characters().Where(c => c != nearest).ToArray();
        float side = Mathf.Sign(nearest.transform.position.x);
        Moss top = Kit.Get<Moss[]>(nearest, "_MossStages")[1];
        MossPiece[] pieces = top.GetComponentsInChildren<MossPiece>();
        Vector3 before = pieces[0].transform.position;

        Host.Tap(new Vector2(side * 3f, 0f));
        Assert.Equal(side < 0f, Play.Find<Whoosh>().FacingLeft);
        Assert.Equal(1, Stage(nearest));
        Assert.All(others, c => Assert.Equal(2, Stage(c)));

        // The top stage's pieces fly off the screen and hide; the character still has moss.
        Host.Run(0.2f);
        Assert.True((pieces[0].transform.position - before).x * side > 0f);
        Assert.True(Play.Until(() => pieces.All(p => !p.gameObject.activeSelf), 3f));
        Assert.Equal(1, Kit.Get<int>(nearest, "_TotalMossBlown"));
        Assert.False(nearest.IsFree);
        Assert.True(nearest.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BurstBlowsCharacterAway()
    {
        StartAfterGlum();
        WhooshGameFlow flow = Play.Find<WhooshGameFlow>();
        MossCoveredCharacter target = Characters().OrderBy(c => c.transform.position.x).Last();
        Vector3 spot = target.transform.position;

        // A press held past the burst time blows the character off the screen.
        Host.SetPointer(new Vector2(3f, 0f));
        Host.SetButton(true);
        Host.Run(0.7f);
        Host.SetButton(false);
        Host.Step(Host.FrameLength);
        Assert.True(Play.Logged("Whoosh bursts"));
        Assert.True(Play.Until(() => !target.gameObject.activeSelf, 3f));
        Assert.True(Play.Logged("I was blown away"));
        Assert.Equal(2, Stage(target));

        // It comes back after 1.5 s to its spot and does not count as having left.
        Host.Run(1.4f);
        Assert.False(target.gameObject.activeSelf);
        Assert.True(Play.Until(() => target.gameObject.activeSelf, 0.3f));
        Assert.True(Play.Until(() => (target.transform.position - spot).magnitude < 0.01f, 2f));
        Assert.Equal(0, Kit.Get<int>(flow, "_NumOfCharactersExited"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CharacterClearedOfMossWalksOutAndCountsOnce()
    {
        StartAfterGlum();
        MidGameEffect midGame = Play.Find<MidGameEffect>();
        // The right one stands alone on its side, so a burst there reaches only it.
        MossCoveredCharacter lone = Characters().OrderBy(c => c.transform.position.x).Last();
        float side = Mathf.Sign(lone.transform.position.x);

        // Two plain blows take both stages off: it thanks Whoosh and walks out before the clouds go,
        // and a burst at it on its way out does not blow it away.
        Host.Tap(new Vector2(side * 3f, 0f));
        Host.Run(1.5f);
        Host.Tap(new Vector2(side * 3f, 0f));
        Assert.True(Play.Until(() => lone.IsFree && !Play.Find<Whoosh>().IsExhaling, 3f));
        Host.SetPointer(new Vector2(side * 3f, 0f));
        Host.SetButton(true);
        Host.Run(0.7f);
        Host.SetButton(false);
        Assert.True(Play.Until(() => !lone.gameObject.activeSelf, 6f));
        Assert.True(Play.Logged("Whoosh bursts"));
        Assert.False(Play.Logged("I was blown away"));

        // The rest of the clouds: the other two walk out and the round is counted once.
        for (int i = 0; i < 4 && Object.FindObjectsOfType<WhooshClouds>().Length > 0; i++)
        {
            Host.Tap(new Vector2((i % 2 == 0 ? -side : side) * 3f, 0f));
            Host.Run(2.5f);
        }
        Assert.True(Play.Until(() => Kit.Get<int>(midGame, "_RoundCount") == 1, 8f));
        Host.Run(4f);
        Assert.Equal(1, Kit.Get<int>(midGame, "_RoundCount"));
        Assert.Equal(3, Host.Lines.Count(l => l.Contains("character walked out")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RoundEndedWithCloudsLeftCountsTheNextRoundsCloudsFromZero()
    {
        // On a wide screen a blow stopped at a character leaves the farthest clouds where they are.
        Play.Start("Whoosh");
        Host.SetScreen(2400, 1080);
        MidGameEffect midGame = Play.Find<MidGameEffect>();
        SpriteRenderer rainbow = Kit.Get<SpriteRenderer>(Play.Find<WhooshGameFlow>(), "_Rainbow");
        bool flownBy = false;
        Play.Find<GloomyGlum>().OnFinishedFlyBy += () => flownBy = true;
        Assert.True(Play.Until(() => flownBy, 20f));

        // Blows at the characters still mossy until all three have walked out, clouds left over.
        for (int i = 0; i < 12 && Kit.Get<int>(midGame, "_RoundCount") == 0; i++)
        {
            MossCoveredCharacter mossy = Characters().FirstOrDefault(c => !c.IsFree);
            Host.Tap(new Vector2((mossy == null ? 1f : Mathf.Sign(mossy.transform.position.x)) * 3f, 0f));
            Host.Run(1.6f);
        }
        Assert.True(Play.Until(() => Kit.Get<int>(midGame, "_RoundCount") == 1, 4f));
        Assert.NotEmpty(Object.FindObjectsOfType<WhooshClouds>());

        // The next round: a blow to one side leaves clouds, and the rainbow does not come yet.
        flownBy = false;
        Assert.True(Play.Until(() => flownBy, 20f));
        Host.Tap(new Vector2(-3f, 0f));
        Host.Run(3f);
        Assert.NotEmpty(Object.FindObjectsOfType<WhooshClouds>());
        Assert.Equal(0f, rainbow.color.a, 2);
        Assert.Empty(Host.Errors);
    }
}
