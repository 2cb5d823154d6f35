// WoGlo: a cave wider than the screen. The ground ("Boundary") runs under all of it; nooks
// (HidingSpots) sit in the walls above it, each dweller's hiding point a unit below its nook; an exit
// trigger ("WoGloExitCollider") waits on each side past the dwellers' landing band. WoGlo, the glow
// the child moves, carries its light as a child trigger ("WoGloLight"); the camera follows it
// sideways, and three background layers scroll behind.
using UnityEngine;

public static partial class Scenes
{
    const int DwellerLayer = 8;

    static void BuildWoGlo()
    {
        Camera cam = Kit.MainCamera();
        BuildHud();

        // The ground has Unity's default friction, so a found dweller stays where it lands.
        Kit.Box(Kit.Make("Ground", 0f, -4.5f, 5f, null, "Boundary"), 50f, 1f).sharedMaterial = new PhysicsMaterial2D();
        GameObject leftExit = Kit.Make("ExitLeft", -10.5f, 0f, 5f, null, "WoGloExitCollider");
        Kit.Box(leftExit, 1f, 12f, true);
        GameObject rightExit = Kit.Make("ExitRight", 10.5f, 0f, 5f, null, "WoGloExitCollider");
        Kit.Box(rightExit, 1f, 12f, true);

        for (int i = 0; i < 3; i++)
        {
            GameObject layer = Kit.Make("Parallax" + i, 0f, 1f, 20f - 4f * i);
            Kit.Renderer(layer, 24f, 10f, -10 + i);
            Kit.Add<ParallaxItem>(layer, "_Level", (ParallaxLevel)i);
        }

        // Nooks: the spot is where a dweller pops out, HidePos a unit lower; a spot mirrored in x
        // makes its dweller face left.
        Vector2[] nooks = { new Vector2(-6.5f, -0.5f), new Vector2(-3.5f, 2f), new Vector2(0f, -1.5f), new Vector2(3f, 1.5f), new Vector2(6.5f, 0f) };
        for (int i = 0; i < nooks.Length; i++)
        {
            GameObject nook = Kit.Make("Nook" + i, nooks[i].x, nooks[i].y, 2f);
            nook.transform.localScale = new Vector3(i % 2 == 0 ? 1f : -1f, 1f, 1f);
            Kit.Add<HidingSpot>(nook, "HidePos", new Vector3(nooks[i].x, nooks[i].y - 1f, 2f));
        }

        // The dwellers wait out of sight until WoGlo hides them: a light trigger and a solid body
        // (on once found) on a kinematic body that the hop makes dynamic. They share a layer that
        // does not collide with itself (the project's 2D layer collision matrix), so a dweller led
        // out walks through the others.
        Physics2D.IgnoreLayerCollision(DwellerLayer, DwellerLayer);
        for (int i = 0; i < 4; i++)
        {
            GameObject dweller = Kit.Make("CaveDweller" + i, 0f, -8f, 2f);
            dweller.layer = DwellerLayer;
            SpriteRenderer body = Kit.Renderer(dweller, 1f, 1f);
            GameObject eyes = Kit.Make("Eyes", 0f, 0.2f, -0.01f, dweller.transform);
            Kit.Renderer(eyes, 0.6f, 0.2f);
            GameObject lids = Kit.Make("Eyelids", 0f, 0.2f, -0.02f, dweller.transform);
            Kit.Renderer(lids, 0.6f, 0.2f);
            BoxCollider2D light = Kit.Box(dweller, 1f, 1f, true);
            BoxCollider2D main = Kit.Box(dweller, 1f, 1f);
            Kit.Body(dweller, true);
            dweller.AddComponent<Animator>();
            Kit.Add<CaveDweller>(dweller,
                "_LightCollider", light, "_MainBodyCollider", main,
                "_BodySprite", body, "_EyesSprite", eyes, "_EyelidsSprite", lids, "_Animator", dweller,
                "_HidingSFX", Kit.Clips("Hiding", 2), "_ExitSFX", Kit.Clips("Exit", 2), "_FoundSFX", Kit.Clips("Found", 2));
        }

        GameObject woGlo = Kit.Make("WoGlo", 0f, 1f, -1f);
        Kit.Renderer(woGlo, 0.8f, 0.8f, 10);
        Kit.Circle(Kit.Make("Light", 0f, 0f, 0f, woGlo.transform, "WoGloLight"), 1f, true);
        Kit.Add<WoGlo>(woGlo, "_LeftExit", leftExit.transform, "_RightExit", rightExit.transform);

        Kit.Add<CameraMovement>(cam.gameObject, "_Target", woGlo.transform, "_MinX", -2f, "_MaxX", 2f, "_MovementY", false);
    }
}
