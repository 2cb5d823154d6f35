// CuBiggly: a good round (CuBiggly under the visitor's bulb: ride up, crystals leave, a round counted,
// new colours), CuBiggly slid by a tap onto the visitor's bulb showing its colour, a miss (belly-flop,
// walk out, same colours next round), and the colour choice.
using System.Linq;
using UnityEngine;
using Xunit;

public class CuBigglyTests
{
    static Lightbulb[] Bulbs()
    {
        return Object.FindObjectsOfType<Lightbulb>().OrderBy(b => b.transform.position.x).ToArray();
    }

    /// <summary>The bulb coloured like the visitor (the one it jumps to), once a round has begun.</summary>
    static Lightbulb Wanted(CuBigglyCharacter character)
    {
        return Bulbs().FirstOrDefault(b => b.MyCrystal != null && b.MyColor == character.Color);
    }

    static Color[] BulbColors() { return Bulbs().Select(b => b.MyColor).ToArray(); }

    [Fact]
    public void GoodRoundRidesUpAndChangesColours()
    {
        Play.Start("CuBiggly", 3);
        CuBigglyCharacter character = Play.Find<CuBigglyCharacter>();
        CuBiggly cubiggly = Play.Find<CuBiggly>();
        bool? exit = null;
        character.OnExitedScene += good => exit = good;

        Assert.True(Play.Until(() => Wanted(character) != null, 3f));
        Lightbulb wanted = Wanted(character);
        Color[] before = BulbColors();
        Host.Tap(wanted.Tap.transform.position);
        Host.Run(1f);
        Assert.Equal(wanted.transform.position.x, cubiggly.transform.position.x, 2);

        Assert.True(Play.Until(() => character.transform.parent == wanted.MyCrystal.transform, 12f));
        Assert.True(Play.Logged("I landed on Cubiggly!"));
        Assert.True(wanted.MyCrystal.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(wanted.MyCrystal.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Crystal_ROTATE"));

        Assert.True(Play.Until(() => exit != null, 6f));
        Assert.True(exit.Value);
        Assert.Null(character.transform.parent);
        Assert.True(Play.Until(() => Bulbs().All(b => b.MyCrystal.transform.position.y >= 7f), 1f));
        Assert.Equal(1, Kit.Get<int>(Play.Find<MidGameEffect>(), "_RoundCount"));

        Assert.True(Play.Until(() => !BulbColors().SequenceEqual(before), 3f));
        Assert.NotNull(Wanted(character));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TapSlidesCuBigglyOntoTheWantedBulbFromAnother()
    {
        Play.Start("CuBiggly", 3);
        CuBigglyCharacter character = Play.Find<CuBigglyCharacter>();
        CuBiggly cubiggly = Play.Find<CuBiggly>();

        // CuBiggly is dragged under another bulb, then a tap slides it back under the wanted one:
        // it rests on that bulb and shows the visitor's colour.
        Assert.True(Play.Until(() => Wanted(character) != null, 3f));
        Lightbulb wanted = Wanted(character);
        Lightbulb other = Bulbs().First(b => b != wanted);
        Commands.Run("press @CuBiggly");
        Commands.Run("drag " + other.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " -3.3 0.5");
        Commands.Run("release");
        Host.Run(1f);
        Assert.Equal(other.transform.position.x, cubiggly.transform.position.x, 2);
        Assert.False(cubiggly.CheckColor(character.Color));
        Host.Tap(wanted.Tap.transform.position);
        Host.Run(1f);
        Assert.Equal(wanted.transform.position.x, cubiggly.transform.position.x, 2);
        Assert.True(cubiggly.CheckColor(character.Color));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MissWalksOutAndKeepsColours()
    {
        Play.Start("CuBiggly", 3);
        CuBigglyCharacter character = Play.Find<CuBigglyCharacter>();
        CuBiggly cubiggly = Play.Find<CuBiggly>();
        bool? exit = null;
        character.OnExitedScene += good => exit = good;

        Assert.True(Play.Until(() => Wanted(character) != null, 3f));
        Lightbulb wanted = Wanted(character);
        Color[] before = BulbColors();
        Color color = character.Color;
        // CuBiggly goes to a bulb the visitor does not want.
        Lightbulb other = Bulbs().First(b => b != wanted);
        Host.Tap(other.Tap.transform.position);
        Host.Run(1f);
        Assert.NotEqual(wanted.transform.position.x, cubiggly.transform.position.x, 1);

        Assert.True(Play.Until(() => exit != null, 15f));
        Assert.False(exit.Value);
        Assert.True(Play.Logged("Hit something: GrizmoBellyFlopZone"));
        Assert.True(Play.Logged("Should change color: False"));
        Assert.Equal(0, Kit.Get<int>(Play.Find<MidGameEffect>(), "_RoundCount"));
        // Walked back out where it came in.
        Assert.True(Mathf.Abs(character.transform.position.x) > 9f);

        // The next round starts at once: the same visitor colour and bulb, the same bulb colours.
        Host.Run(0.5f);
        Assert.Equal(color, character.Color);
        Assert.Same(wanted, Wanted(character));
        Assert.Equal(before, BulbColors());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ColourChoiceKeepsEveryBulbDifferent()
    {
        for (int seed = 1; seed <= 20; seed++)
        {
            Play.Start("CuBiggly", seed);
            CuBigglyCharacter character = Play.Find<CuBigglyCharacter>();
            CuBigglyGameFlow flow = Play.Find<CuBigglyGameFlow>();
            Color red = flow.Colors[Kit.Get<int>(flow, "_RedIndex")];
            Color green = flow.Colors[Kit.Get<int>(flow, "_GreenIndex")];
            Assert.True(Play.Until(() => Wanted(character) != null, 3f));

            Color[] colors = BulbColors();
            Assert.Equal(colors.Length, colors.Distinct().Count());
            Assert.False(colors.Contains(red) && colors.Contains(green));
            Assert.Single(colors, c => c == character.Color);
            foreach (Lightbulb bulb in Bulbs())
            {
                Assert.Equal(bulb.MyColor, bulb.MyCrystal.GetComponent<SpriteRenderer>().color);
            }
        }
        Assert.Empty(Host.Errors);
    }
}
