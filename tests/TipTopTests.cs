// TipTop: a round runs from the master's first throw to the character leaving and the next one
// coming (the height counts once a piece has held still at the line), and a piece counts as stacked
// only when it rests on a stacked piece (or the floor).
using System.Linq;
using UnityEngine;
using Xunit;

public class TipTopTests
{
    static TipTop[] Pieces()
    {
        return Object.FindObjectsOfType<TipTop>().Where(p => !p.MasterTipTop).ToArray();
    }

    /// <summary>Presses at a point and moves the pointer to another over the time, still held.</summary>
    static void PressAndMove(Vector2 from, Vector2 to, float seconds)
    {
        Host.SetPointer(from);
        Host.SetButton(true);
        Host.Step(Host.FrameLength);
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Host.FrameLength));
        for (int f = 1; f <= frames; f++)
        {
            Host.SetPointer(Vector2.Lerp(from, to, (float)f / frames));
            Host.Step(Host.FrameLength);
        }
    }

    static void Release()
    {
        Host.SetButton(false);
        Host.Step(Host.FrameLength);
    }

    static TipTop StartAndThrow(int pieces)
    {
        Play.Start("TipTop");
        Assert.True(Play.Until(() => Play.Logged("I walked in"), 8f));
        TipTop master = GameObject.Find("MasterTipTop").GetComponent<TipTop>();
        for (int i = 0; i < pieces; i++)
        {
            Host.Tap(master.transform.position);
            Host.Run(0.5f);
        }
        Host.Run(2f);
        return master;
    }

    [Fact]
    public void RoundRunsFromSpawningToTheCharacterLeaving()
    {
        TipTop master = StartAndThrow(6);
        TipTopGameFlow flow = Play.Find<TipTopGameFlow>();
        TipTopCharacter[] characters = Kit.Get<TipTopCharacter[]>(flow, "_CharsToMatch");
        Assert.Equal(-6f, master.transform.position.x, 2);
        Assert.Equal(6, Pieces().Length);
        Assert.All(Pieces(), p => Assert.True(p.IsStacked));
        // The height line went to the first character's top.
        Assert.Equal(characters[0].Top, Play.Find<TipTopHeightCheck>().transform.position.y, 3);

        // The child stacks pieces at x = 2, one on another, until the stack reaches the line; it
        // counts once the top piece has held still there for the check time.
        float touchedAt = -1f, reachedAt = -1f;
        Host.Output = l => { if (touchedAt < 0f && l.Contains("_ReachedSFX")) touchedAt = Time.time; };
        Play.Find<TipTopHeightCheck>().OnWasReached += () => reachedAt = Time.time;
        for (int i = 0; i < 6 && !Play.Logged("YOU DID IT"); i++)
        {
            TipTop piece = Pieces().Where(p => p.transform.position.x < 0f).OrderByDescending(p => p.transform.position.y).First();
            PressAndMove(piece.transform.position, new Vector2(piece.transform.position.x, 1f), 0.2f);
            PressAndMove(new Vector2(piece.transform.position.x, 1f), new Vector2(2f, 1f), 0.3f);
            Release();
            Host.Run(1.5f);
        }
        Assert.True(Play.Logged("YOU DID IT"));
        Assert.InRange(reachedAt - touchedAt, 0.45f, 0.6f);
        Assert.Equal(-1, Kit.Get<SpriteRenderer>(characters[0], "_DownEyes").sortingOrder);

        // Input is blocked while the character jumps and walks out: a tap on a piece does nothing.
        TipTop top = Pieces().OrderByDescending(p => p.transform.position.y).First();
        Vector3 before = top.transform.position;
        Host.Tap(before);
        Host.Run(0.5f);
        Assert.Equal(before, top.transform.position);
        Assert.True(top.gameObject.activeSelf);

        Assert.True(Play.Until(() => !characters[0].gameObject.activeSelf, 3f));
        Assert.Equal(1, Kit.Get<int>(flow, "_RoundsWon"));
        // Three seconds without a touch send the pieces back; the empty stack brings the other character.
        Assert.True(Play.Until(() => Pieces().Length == 0, 6f));
        Assert.True(Play.Until(() => characters[1].gameObject.activeSelf, 3f));
        Assert.True(Play.Until(() => Host.Lines.Count(l => l.Contains("I walked in")) == 2, 4f));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PieceCountsAsStackedOnlyOnAStackedPiece()
    {
        StartAndThrow(2);
        TipTop lower = Pieces()[0], upper = Pieces()[1];

        // The upper piece is let go high above x = 2, then the lower one is lifted under it and held.
        PressAndMove(upper.transform.position, new Vector2(2f, 3f), 0.3f);
        Release();
        PressAndMove(lower.transform.position, new Vector2(2f, -2.5f), 0.2f);
        Host.Run(1.5f);
        Assert.True(lower.IsDragging);
        Assert.False(lower.IsStacked);
        Assert.True(upper.transform.position.y > lower.transform.position.y);
        Assert.False(upper.IsStacked);

        // Let go, the lower piece lands on the floor and counts; the one resting on it now counts too.
        Release();
        Host.Run(1.5f);
        Assert.True(lower.IsStacked);
        Assert.True(upper.transform.position.y > lower.transform.position.y);
        Assert.True(upper.IsStacked);
        Assert.Empty(Host.Errors);
    }
}
