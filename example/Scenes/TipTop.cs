// TipTop: the master piece walks in from the left to its stack spot and throws out pieces when
// tapped; they land on the floor ("TipTopFloor") or meet the screen's "Boundary" walls. Characters
// stand on the right (inactive until their round), with eye zones over the stacking area. The
// height check waits far above the screen until the first character moves it to its top; its
// trigger reaches from that line upward, so any stacked piece at or above the line counts.
using UnityEngine;

public static partial class Scenes
{
    const float TipTopFloorTop = -4.5f;

    static void BuildTipTop()
    {
        Kit.MainCamera();
        MidGameEffect midGame = BuildHud();

        // Floor and walls sit behind everything the child touches.
        GameObject floor = Kit.Make("Floor", 0f, TipTopFloorTop - 0.5f, 5f, null, "TipTopFloor");
        Kit.Box(floor, 20f, 1f);
        Kit.Box(Kit.Make("WallLeft", -9.4f, 0f, 5f, null, "Boundary"), 1f, 12f);
        Kit.Box(Kit.Make("WallRight", 9.4f, 0f, 5f, null, "Boundary"), 1f, 12f);
        Kit.Box(Kit.Make("Ceiling", 0f, 5.5f, 5f, null, "Boundary"), 20f, 1f);

        // The stack: its spot for the master, and the master (off screen on the left at first).
        GameObject stackGo = Kit.Make("TipTopStack");
        Transform stackLocation = Kit.Make("StackLocation", -6f, TipTopFloorTop + 0.4f, 0f, stackGo.transform).transform;
        Kit.Add<TipTopStack>(stackGo, "StackLocation", stackLocation, "_Floor", floor);
        BuildTipTopPiece(stackGo.transform);

        // The height line: a kinematic trigger out of reach until the first character sets it.
        GameObject height = Kit.Make("TipTopHeightCheck", 0f, 20f, 3f);
        Kit.Body(height, true, 0f);
        BoxCollider2D band = Kit.Box(height, 18f, 2f, true);
        band.offset = new Vector2(0f, 1f);
        GameObject dotted = Kit.Make("DottedLine", 0f, 0f, 0f, height.transform);
        Kit.Renderer(dotted, 16f, 0.1f);
        TipTopHeightCheck heightCheck = Kit.Add<TipTopHeightCheck>(height, "_DottedLine", dotted);

        TipTopCharacter[] characters =
        {
            BuildTipTopCharacter("TipTopCharacterA", 2.6f),
            BuildTipTopCharacter("TipTopCharacterB", 3.2f),
        };

        Kit.Add<TipTopGameFlow>(Kit.Make("TipTopGameFlow"),
            "_CharsToMatch", characters, "_StartingChar", 0,
            "_DesiredHeight", heightCheck, "_Stack", stackGo);
    }

    /// <summary>The master piece: kinematic, with the three orientation boxes of a thrown piece (off)
    /// and its own box (on), a sprite child, particles, an Animator with TipTopWave, and the small
    /// centre trigger that the height line and eye zones look for. Thrown pieces are its clones.</summary>
    static void BuildTipTopPiece(Transform stack)
    {
        GameObject piece = Kit.Make("MasterTipTop", -11f, TipTopFloorTop + 0.4f, 0f, stack, "TipTop");
        BoxCollider2D horizontal = Kit.Box(piece, 1.6f, 0.8f);
        BoxCollider2D vertical = Kit.Box(piece, 0.8f, 1.6f);
        BoxCollider2D rotated = Kit.Box(piece, 1.2f, 1.2f);
        horizontal.enabled = vertical.enabled = rotated.enabled = false;
        BoxCollider2D master = Kit.Box(piece, 1.6f, 0.8f);
        // No friction in the plain physics: a little drag lets a sliding piece come to rest.
        Rigidbody2D body = Kit.Body(piece, true);
        body.drag = 3f;

        GameObject sprite = Kit.Make("Sprite", 0f, 0f, 0f, piece.transform);
        Kit.Renderer(sprite, 1.6f, 0.8f, 1);
        AnimationClip wave = new AnimationClip("TipTopWave", 1f);
        RuntimeAnimatorController states = new RuntimeAnimatorController();
        states.AddState("Idle", null);
        states.AddState("TipTopWobble", new AnimationClip("TipTopWobble", 0.5f));
        states.AddState("TipTopWave", wave);
        states.SetNextState("TipTopWobble", "Idle");
        states.AddBool("ShouldWave", true, "TipTopWave");
        states.AddBool("ShouldWave", false, "Idle", "TipTopWave");
        sprite.AddComponent<Animator>().runtimeAnimatorController = states;

        GameObject particles = Kit.Make("Particles", 0f, 0f, 0f, piece.transform);
        particles.AddComponent<ParticleSystem>();
        GameObject heightCollider = Kit.Make("HeightCheckCollider", 0f, 0f, 0.5f, piece.transform, "TipTopHeightCheckCollider");
        Kit.Box(heightCollider, 0.2f, 0.2f, true);

        Kit.Add<TipTop>(piece,
            "_MasterTipTop", true, "_Particles", particles,
            "_HorizontalCollider", horizontal, "_VerticalCollider", vertical,
            "_RotatedCollider", rotated, "_MasterCollider", master,
            "_SpriteRenderer", sprite, "_Body", body,
            "_SpawnSFX", Kit.Clips("TipTopSpawn", 2, 0.3f));
    }

    /// <summary>A character standing on the floor at the right, inactive: "WalkIn" ends with
    /// FinishedWalkIn and "ReachedHeight" with FinishedWalkOut. Its MID and UP eye zones reach
    /// left over the stacking area.</summary>
    static TipTopCharacter BuildTipTopCharacter(string name, float tall)
    {
        GameObject go = Kit.Make(name, 6f, TipTopFloorTop + tall * 0.5f, 2f);
        GameObject sprite = Kit.Make("Sprite", 0f, 0f, 0f, go.transform);
        Kit.Renderer(sprite, 1.5f, tall);
        GameObject top = Kit.Make("Top", 0f, tall * 0.5f, 0f, go.transform);
        SpriteRenderer[] eyes = new SpriteRenderer[3];
        string[] eyeNames = { "EyesDown", "EyesMid", "EyesUp" };
        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i] = Kit.Renderer(Kit.Make(eyeNames[i], 0f, tall * 0.3f + 0.05f * i, -0.1f, go.transform), 0.6f, 0.2f);
        }

        // Zones: MID over the middle third of its height, UP from there to above its top.
        GameObject mid = Kit.Make("EyeCheckMid", -6f, 0f, 1f, go.transform);
        Kit.Box(mid, 12f, tall / 3f, true);
        Kit.Add<TipTopCharacterEyeCheck>(mid, "_EyeLevel", TipTopCharacter.EyeLevel.MID);
        GameObject up = Kit.Make("EyeCheckUp", -6f, tall / 3f + 0.5f, 1f, go.transform);
        Kit.Box(up, 12f, tall / 3f + 1f, true);
        Kit.Add<TipTopCharacterEyeCheck>(up, "_EyeLevel", TipTopCharacter.EyeLevel.UP);

        AnimationClip walkIn = new AnimationClip("WalkIn", 1.5f);
        walkIn.AddEvent(new AnimationEvent { time = walkIn.length, functionName = "FinishedWalkIn" });
        AnimationClip reached = new AnimationClip("ReachedHeight", 1.5f);
        reached.AddEvent(new AnimationEvent { time = reached.length, functionName = "FinishedWalkOut" });
        RuntimeAnimatorController states = new RuntimeAnimatorController();
        states.AddState("Idle", null);
        states.AddState("WalkIn", walkIn);
        states.AddState("ReachedHeight", reached);
        states.AddTrigger("WalkIn", "WalkIn");
        states.AddTrigger("ReachedHeight", "ReachedHeight");
        states.SetNextState("WalkIn", "Idle");
        go.AddComponent<Animator>().runtimeAnimatorController = states;

        TipTopCharacter character = Kit.Add<TipTopCharacter>(go,
            "_StopSpot", go.transform, "_Sprite", sprite, "_Top", top,
            "_UsingSeparateEyeHeights", true,
            "_DownEyes", eyes[0], "_MidEyes", eyes[1], "_UpEyes", eyes[2]);
        go.SetActive(false);
        return character;
    }
}
