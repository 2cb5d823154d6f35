// Whoosh: Whoosh stands at the bottom middle facing right; its "WhooshWind" trigger (a kinematic
// body) runs out from it to the screen edge and up past the clouds. Dark clouds (a prefab kept under
// an inactive holder, plus two big scene clouds, inactive at first) fly in when Glum swoops by. The
// moss-covered characters wait inactive; each walks in along a path (a parent whose children are the
// points: off screen, then toward its spot near the screen edge). The darkness overlay, a faded
// background and the rainbow (with its BobbingItem) start clear.
using UnityEngine;

public static partial class Scenes
{
    static void BuildWhoosh()
    {
        Kit.MainCamera();
        // The flow comes before the HUD in the scene: its Start reads the MidGameEffect after starting
        // its set-up, which must wait for TopHUD's Start (the tutorial's init).
        GameObject flow = Kit.Make("WhooshGameFlow");
        BuildHud();

        SpriteRenderer gloom = Kit.Renderer(Kit.Make("GloomyBackground", 0f, 0f, 8f), 18f, 10f);
        gloom.color = new Color(1f, 1f, 1f, 0f);
        SpriteRenderer darkness = Kit.Renderer(Kit.Make("DarknessOverlay", 0f, 0f, -2f), 18f, 10f, 10);
        darkness.color = new Color(0f, 0f, 0f, 0f);
        GameObject rainbowGo = Kit.Make("Rainbow", 0f, 0f, 6f);
        SpriteRenderer rainbow = Kit.Renderer(rainbowGo, 8f, 4f);
        rainbow.color = new Color(1f, 1f, 1f, 0f);
        Kit.Add<BobbingItem>(rainbowGo, "_BobOnAwake", false, "_MinDist", 0.1f, "_MaxDist", 0.2f);

        // Glum waits off screen on the left; its ray is a particle system.
        GameObject glum = Kit.Make("GloomyGlum", -20f, 3f, 1f);
        Kit.Renderer(glum, 1.5f, 1f);
        Kit.Make("Ray", 0f, 0f, 0f, glum.transform).AddComponent<ParticleSystem>();
        Kit.Add<GloomyGlum>(glum, "_Renderer", glum);

        // Whoosh faces right at start; its wind covers x 0..10 and y -4.5..7 in front of it.
        GameObject whooshGo = Kit.Make("Whoosh", 0f, -3.2f, 0f);
        Kit.Renderer(whooshGo, 1.5f, 1.5f, 5);
        GameObject wind = Kit.Make("Wind", 5f, 4.45f, 0f, whooshGo.transform, "WhooshWind");
        Kit.Box(wind, 10f, 11.5f, true);
        Kit.Body(wind, true, 0f);
        Whoosh whoosh = Kit.Add<Whoosh>(whooshGo, "_Wind", wind);

        // Clouds: the prefab under an inactive holder, and the two big clouds the scene places.
        GameObject prefabs = Kit.Make("WhooshPrefabs");
        prefabs.SetActive(false);
        WhooshClouds cloudPrefab = WhooshCloud("DarkCloud", 0f, 0f, prefabs.transform);
        WhooshClouds[] bigClouds = { WhooshCloud("BigCloudLeft", -6f, 3.5f, null), WhooshCloud("BigCloudRight", 6f, 3.5f, null) };
        foreach (WhooshClouds c in bigClouds) c.gameObject.SetActive(false);

        Transform[] backPaths = { WhooshPath("BackPathLeft", -1f, -1.2f, 7.8f), WhooshPath("BackPathRight", 1f, -1.2f, 7.8f) };
        Transform[] frontPaths = { WhooshPath("FrontPathLeft", -1f, -3.3f, 6.8f), WhooshPath("FrontPathRight", 1f, -3.3f, 6.8f) };
        MossCoveredCharacter[] back = { MossCharacter("MossyBackA", 2), MossCharacter("MossyBackB", 2) };
        MossCoveredCharacter[] front = { MossCharacter("MossyFront", 2) };

        Kit.Add<WhooshGameFlow>(flow,
            "_DarkCloudPrefab", cloudPrefab.gameObject, "_NonGeneratedClouds", bigClouds,
            "_DarknessOverlay", darkness, "_RenderersToFade", new[] { gloom }, "_Rainbow", rainbow,
            "_BackPaths", backPaths, "_FrontPaths", frontPaths,
            "_BackMossCharacters", back, "_FrontMossCharacters", front,
            "_Whoosh", whoosh, "_Glum", glum);
    }

    static WhooshClouds WhooshCloud(string name, float x, float y, Transform parent)
    {
        GameObject cloud = Kit.Make(name, x, y, 2f, parent);
        Kit.Renderer(cloud, 4.4f, 2f, 8);
        Kit.Box(cloud, 4.4f, 2f, true);
        return Kit.Add<WhooshClouds>(cloud);
    }

    /// <summary>A path on one side (side -1 left, 1 right): its points go from off screen to the spot
    /// at the given distance from the middle.</summary>
    static Transform WhooshPath(string name, float side, float y, float spot)
    {
        Transform path = Kit.Make(name).transform;
        Kit.Make("Start", side * 11f, y, 0f, path);
        Kit.Make("Edge", side * 9.8f, y, 0f, path);
        Kit.Make("Spot", side * spot, y, 0f, path);
        return path;
    }

    /// <summary>A character (inactive until its round): its sprite and solid box on the root, a
    /// kinematic body, the Boundary at its middle, and stages of moss pieces (dynamic bodies, each
    /// with its sprite) over its front.</summary>
    static MossCoveredCharacter MossCharacter(string name, int stages)
    {
        GameObject go = Kit.Make(name, -15f, -1.2f, 0f);
        Kit.Renderer(go, 1.6f, 2.4f, 3);
        Kit.Box(go, 1.6f, 2.4f);
        Kit.Body(go, true);
        Transform boundary = Kit.Make("Boundary", 0f, 0f, 0f, go.transform).transform;
        go.AddComponent<Animator>();

        Moss[] moss = new Moss[stages];
        for (int s = 0; s < stages; s++)
        {
            GameObject stage = Kit.Make("Moss" + s, 0f, 0f, -0.1f - 0.1f * s, go.transform);
            for (int p = 0; p < 3; p++)
            {
                GameObject piece = Kit.Make("MossPiece" + p, -0.5f + 0.5f * p, 0.8f - 0.6f * s, 0f, stage.transform);
                Kit.Renderer(piece, 0.5f, 0.5f, 4 + s);
                Kit.Body(piece, false, 0f);
                piece.AddComponent<MossPiece>();
            }
            moss[s] = stage.AddComponent<Moss>();
        }

        MossCoveredCharacter character = Kit.Add<MossCoveredCharacter>(go,
            "_MossStages", moss, "_Body", go, "_Collider", go, "_Boundary", boundary,
            "_Animator", go, "_SadToHappyClip", new AnimationClip("SadToHappy", 1f),
            "_ThanksSFX", Kit.Clips("Thanks", 2));
        return character;
    }
}
