// CuBiggly: three light bulbs on the floor (left to right), each shining up a pipe to a crystal that
// waits above the screen; CuBiggly, the block the child slides along the bulbs; the jumping visitor
// (Grizmo) with its start and end points off either side; a belly-flop zone just above the floor.
// The floor top is y = -4.3: bulbs' target points sit on it and the visitor walks on it. The walk-in
// ends (x = ±8) lie beyond CuBiggly's elastic overshoot when a tap slides it to an end bulb, and the
// belly-flop zone stops short of the visitor's rise from them.
using UnityEngine;

public static partial class Scenes
{
    static void BuildCuBiggly()
    {
        Kit.MainCamera();
        BuildHud();

        // The visitor: its box a trigger on a kinematic body (it is moved by tweens and meets the
        // bulbs, CuBiggly, the pipes and the belly-flop zone). "Landed" ends with MakeAppropriateExit.
        AnimationClip landed = new AnimationClip("Landed", 0.8f);
        landed.AddEvent(new AnimationEvent { time = landed.length, functionName = "MakeAppropriateExit" });
        RuntimeAnimatorController grizmoStates = new RuntimeAnimatorController();
        grizmoStates.AddState("Idle", null);
        grizmoStates.AddState("BellyFlop", new AnimationClip("BellyFlop", 0.3f));
        grizmoStates.AddState("Landed", landed);
        grizmoStates.AddTrigger("BellyFlopStart", "BellyFlop");
        grizmoStates.AddTrigger("Landed", "Landed");
        grizmoStates.SetNextState("Landed", "Idle");

        GameObject grizmo = Kit.Make("Grizmo", -10.5f, -3.7f, -1f);
        SpriteRenderer grizmoRenderer = Kit.Renderer(grizmo, 1f, 1.2f, 5);
        Kit.Box(grizmo, 1f, 1.2f, true);
        Kit.Body(grizmo, true, 0f);
        grizmo.AddComponent<Animator>().runtimeAnimatorController = grizmoStates;
        GameObject shadow = Kit.Make("Shadow", 0f, -0.6f, 0.1f, grizmo.transform);
        Kit.Renderer(shadow, 1f, 0.3f, 4);
        GameObject superJump = Kit.Make("SuperJumpParticles", 0f, -0.6f, 0f, grizmo.transform);
        superJump.AddComponent<ParticleSystem>();
        CuBigglyCharacter character = Kit.Add<CuBigglyCharacter>(grizmo,
            "_JumpZ", -1f, "_Shadow", shadow.transform, "_SpriteRenderer", grizmoRenderer,
            "_SuperJumpParticles", new[] { superJump },
            "_GrizJumpSFX", Kit.Clips("GrizJump", 2));

        // Bulbs: the base renderer and a "Lightbulb" trigger where CuBiggly slides; the tap area at
        // the foot, in front; the cone up the pipe; the target point on the floor.
        float[] xs = { -3.5f, 0f, 3.5f };
        GameObject[] bulbs = new GameObject[xs.Length];
        GameObject[] crystals = new GameObject[xs.Length];
        for (int i = 0; i < xs.Length; i++)
        {
            bulbs[i] = Kit.Make("Lightbulb" + i, xs[i], -4f, 1f, null, "Lightbulb");
            Kit.Renderer(bulbs[i], 1.2f, 0.6f, 1);
            Kit.Box(bulbs[i], 0.4f, 1f, true);
            GameObject tap = Kit.Make("BulbTap" + i, 0f, -0.6f, -1.5f, bulbs[i].transform);
            Kit.Box(tap, 1.2f, 0.6f, true);
            Kit.Add<LightbulbTap>(tap);
            GameObject cone = Kit.Make("Cone", 0f, 3.5f, 0.5f, bulbs[i].transform);
            Kit.Renderer(cone, 1.5f, 6f, 0);
            GameObject target = Kit.Make("TargetPos", 0f, -0.3f, 0f, bulbs[i].transform);
            Kit.Add<Lightbulb>(bulbs[i], "_ConeRenderer", cone, "_TargetPos", target.transform);

            // The crystal hangs at the pipe's end: its renderer is the pipe the flow colours. It waits
            // above the screen (_UpY) and drops to _DownY; a tap pushes its light body.
            AnimationClip rotate = new AnimationClip("Crystal_ROTATE", 1f);
            RuntimeAnimatorController crystalStates = new RuntimeAnimatorController();
            crystalStates.AddState("Crystal_IDLE", null);
            crystalStates.AddState("Crystal_ROTATE", rotate);
            crystalStates.AddTrigger("WasHit", "Crystal_ROTATE");
            crystalStates.AddTrigger("WasReset", "Crystal_IDLE");

            crystals[i] = Kit.Make("Crystal" + i, xs[i], 7f, 0.5f);
            Kit.Renderer(crystals[i], 1f, 1f, 3);
            Kit.Box(crystals[i], 1f, 1f, true);
            Rigidbody2D crystalBody = Kit.Body(crystals[i], false, 0f);
            crystalBody.mass = 0.05f;
            crystalBody.drag = 3f;
            crystals[i].AddComponent<Animator>().runtimeAnimatorController = crystalStates;
            Kit.Make("Sparkle", 0f, 0f, -0.1f, crystals[i].transform).AddComponent<ParticleSystem>();
            Kit.Make("Spotlight", 0f, 0f, -1f, crystals[i].transform).AddComponent<Light>().intensity = 2f;
            GameObject glow = Kit.Make("Glow", 0f, 0f, 0.1f, crystals[i].transform);
            Kit.Renderer(glow, 1.5f, 1.5f, 2);
            Kit.Add<Crystal>(crystals[i], "_UpY", 7f, "_DownY", 3.3f, "_LightRenderer", glow);

            // The pipe's trigger on the rise under the resting crystal (it ends the ride up).
            GameObject pipe = Kit.Make("Pipe" + i, xs[i], 2.05f, 2f, null, "Pipe");
            Kit.Box(pipe, 1f, 1.5f, true);
        }

        // Just above the walking height, across the bulbs: a visitor falling through it belly-flops.
        Kit.Box(Kit.Make("BellyFlopZone", 0f, -2.9f, 2f, null, "GrizmoBellyFlopZone"), 9f, 0.2f, true);

        // CuBiggly: a 2x2 block standing on the floor at the middle bulb, solid on a kinematic body,
        // its face following the visitor inside four markers.
        GameObject cubiggly = Kit.Make("CuBiggly", 0f, -3.3f, 0f, null, "CuBiggly");
        Kit.Renderer(cubiggly, 2f, 2f, 4);
        Kit.Box(cubiggly, 2f, 2f);
        Kit.Body(cubiggly, true, 0f);
        GenericWishFace wishFace = Kit.WishFace(cubiggly.transform, 0f, 0.2f, 6);
        GameObject face = wishFace.gameObject;
        Kit.Add<FaceTracker>(face, "_Target", grizmo.transform,
            "_MinX", Kit.Make("FaceMinX", -0.3f, 0.2f, 0f, cubiggly.transform).transform,
            "_MaxX", Kit.Make("FaceMaxX", 0.3f, 0.2f, 0f, cubiggly.transform).transform,
            "_MinY", Kit.Make("FaceMinY", 0f, 0f, 0f, cubiggly.transform).transform,
            "_MaxY", Kit.Make("FaceMaxY", 0f, 0.4f, 0f, cubiggly.transform).transform,
            "_TrackSpeed", 1f);

        GameObject flowGo = Kit.Make("CuBigglyGameFlow");
        CuBigglyGameFlow flow = Kit.Add<CuBigglyGameFlow>(flowGo,
            "Colors", new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta },
            "_RedIndex", 0, "_GreenIndex", 1,
            "_Character", character, "_Lightbulbs", bulbs, "_Pipes", crystals,
            "_LeftStart", Kit.Make("LeftStart", -10.5f, -3.7f, -1f).transform,
            "_LeftEnd", Kit.Make("LeftEnd", -8f, -3.7f, -1f).transform,
            "_RightStart", Kit.Make("RightStart", 10.5f, -3.7f, -1f).transform,
            "_RightEnd", Kit.Make("RightEnd", 8f, -3.7f, -1f).transform);

        Kit.Add<CuBiggly>(cubiggly, "_GameControl", flow, "_CubigglyFace", wishFace, "_MoveSFX", Kit.Clips("Move", 2));
    }
}
