// Whompit: the ice line at y = -0.5 with five ice pieces (triggers, meeting with a little overlap)
// from it down to the bottom edge, the landing collider (off until a fall) along the line, Whompit
// on the middle piece with a fist on each side and its shadow, four stars waiting above the screen
// over the seams between pieces (each holds its boundary, splash, crack, lasso and a face that
// follows Whompit), the crack effect, the zoom on the main camera, and the in-game HUD whose
// opening tutorial comes first.
// Depth: Whompit (z -1) in front of stars above water (0.5), in front of the ice (1) and of stars
// under water (2), so a press on Whompit always reaches it.
using UnityEngine;

public static partial class Scenes
{
    const float WhompitIceY = -0.5f;

    static void BuildWhompit()
    {
        Camera cam = Kit.MainCamera();
        Kit.Add<CameraSmashZoomEffect>(cam.gameObject, "_TargetOrtho", 4.8f);
        BuildHud(true);

        GameObject iceHeight = Kit.Make("IceHeight", 0f, WhompitIceY, 0f);
        GameObject balk = Kit.Make("IceBalk", 0f, WhompitIceY, 1.1f);
        SpriteRenderer balkRenderer = Kit.Renderer(balk, 17.8f, 0.3f);
        GameObject landing = Kit.Make("LandingHeight", 0f, WhompitIceY, 0f, null, "IceLandingHeight");
        BoxCollider2D landingCollider = Kit.Box(landing, 17.8f, 0.2f);
        landingCollider.enabled = false;

        // Whompit: a 2x2 body whose bottom sits 1.3 below the ice line; its box is a trigger on a
        // kinematic body with gravity (the fall makes it dynamic and solid).
        GameObject whompit = Kit.Make("Whompit", 0f, -1.8f, -1f, null, "Whompit");
        SpriteRenderer body = Kit.Renderer(whompit, 2f, 2f, 10);
        Kit.Box(whompit, 2f, 2f, true);
        Kit.Body(whompit, true, 2f);
        GameObject shadow = Kit.Make("Shadow", 0f, -1f, 0.1f, whompit.transform);
        Kit.Renderer(shadow, 2f, 0.5f, 9);
        Kit.Add<WhompitShadow>(shadow);
        WhompitFist left = WhompitFistAt(whompit.transform, "LeftFist", -0.8f);
        WhompitFist right = WhompitFistAt(whompit.transform, "RightFist", 0.8f);
        GenericWishFace face = Kit.WishFace(whompit.transform, 0f, 0.3f, 12);
        Whompit whompitScript = Kit.Add<Whompit>(whompit,
            "_BodySprite", body, "_SpriteRenderer", body,
            "_LeftFist", left, "_RightFist", right, "_WhompitFace", face,
            "_MinScale", 0.8f, "_MaxScale", 1.2f);

        // Five pieces 3.8 wide, 3.56 apart (so shrunk broken pieces still meet under the stars at the
        // seams); the left one hides the blob.
        for (int i = 0; i < 5; i++)
        {
            GameObject piece = Kit.Make("Ice" + i, -7.12f + 3.56f * i, WhompitIceY - 2.25f, 1f);
            Kit.Renderer(piece, 3.8f, 4.5f, 1);
            Kit.Box(piece, 3.8f, 4.5f, true);
            Kit.Add<BobbingItem>(piece, "_MinDist", 0.02f, "_MaxDist", 0.05f);
            Kit.Add<IceSection>(piece, "_CanBreak", true, "_Whompit", whompitScript);
            if (i == 0)
            {
                GameObject blob = Kit.Make("WhompitBlob", -0.5f, 0.5f, -0.3f, piece.transform);
                Kit.Renderer(blob, 1f, 1f, 2);
                Kit.Box(blob, 1f, 1f, true);
                blob.AddComponent<Animator>();
                Kit.Add<WhompitBlob>(blob);
            }
        }

        // The stars wait above the screen over the four seams; they drop to just under the ice line.
        GameObject flow = Kit.Make("WhompitGameFlow");
        for (int i = 0; i < 4; i++)
        {
            WhompitStar(flow.transform, i, -5.34f + 3.56f * i, whompit.transform);
        }
        Kit.Add<WhompitGameFlow>(flow,
            "_IceHeight", iceHeight.transform, "_LandingHeight", landingCollider,
            "_IceBalkRenderer", balkRenderer, "_Whompit", whompitScript);

        GameObject cracks = Kit.Make("CrackEffects", 0f, 0f, 0.9f);
        Kit.Renderer(cracks, 2f, 1f, 3);
        Kit.Make("CrackParticles", 0f, 0f, 0f, cracks.transform).AddComponent<ParticleSystem>();
        Kit.Make("IceShards", 0f, 0f, 0f, cracks.transform).AddComponent<ParticleSystem>();
        Kit.Add<CrackEffects>(cracks);
    }

    /// <summary>A fist resting below Whompit's middle, with its four smash heights (one per level)
    /// above it as siblings, so their local heights are in the fist's own parent space.</summary>
    static WhompitFist WhompitFistAt(Transform whompit, string name, float x)
    {
        GameObject fist = Kit.Make(name, x, -0.7f, -0.1f, whompit);
        Kit.Renderer(fist, 0.7f, 0.7f, 11);
        Kit.Circle(fist, 0.35f, true);
        Transform[] heights = new Transform[4];
        for (int level = 0; level < heights.Length; level++)
        {
            heights[level] = Kit.Make(name + "Height" + (level + 1), x, -0.2f + 0.5f * level, 0f, whompit).transform;
        }
        return Kit.Add<WhompitFist>(fist, "_SmashHeights", heights);
    }

    /// <summary>A star above the screen at x: its Whompit trigger on itself (the star and the space
    /// above it, where Whompit is behind the star), its round and tap
    /// shapes on a "WhompitStar" child (the lasso's mark), a solid boundary near its middle that
    /// holds Whompit up (off until Whompit comes behind it), splash, crack and lasso, and a face
    /// that leans toward Whompit.</summary>
    static void WhompitStar(Transform flow, int index, float x, Transform whompit)
    {
        GameObject star = Kit.Make("Star" + index, x, 7f, 2f, flow);
        SpriteRenderer starRenderer = Kit.Renderer(star, 1.6f, 1.6f, 4);
        BoxCollider2D whompitCollider = Kit.Box(star, 1.2f, 2.4f, true);
        whompitCollider.offset = new Vector2(0f, 0.6f);
        GameObject shape = Kit.Make("StarShape", 0f, 0f, 0f, star.transform, "WhompitStar");
        CircleCollider2D round = Kit.Circle(shape, 0.8f, true);
        PolygonCollider2D tap = shape.AddComponent<PolygonCollider2D>();
        tap.points = new[] { new Vector2(-0.7f, -0.7f), new Vector2(0.7f, -0.7f), new Vector2(0.7f, 0.7f), new Vector2(-0.7f, 0.7f) };
        tap.isTrigger = true;

        GameObject bottom = Kit.Make("Bottom", 0f, -0.8f, 0f, star.transform);
        GameObject boundary = Kit.Make("Boundary", 0f, 0.3f, 0f, star.transform, "WhompitStarBoundary");
        Kit.Box(boundary, 1.6f, 0.2f);
        boundary.SetActive(false);
        GameObject splash = Kit.Make("Splash", 0f, -0.5f, 0f, star.transform);
        splash.AddComponent<ParticleSystem>();
        splash.SetActive(false);
        GameObject crack = Kit.Make("Crack", 0f, 0f, -0.05f, star.transform);
        SpriteRenderer crackRenderer = Kit.Renderer(crack, 1.6f, 1.6f, 5);
        crackRenderer.color = new Color(1f, 1f, 1f, 0f);
        GameObject lasso = Kit.Make("Lasso", 0f, 3f, 0f, star.transform);
        SpriteRenderer lassoRenderer = Kit.Renderer(lasso, 0.5f, 3f, 6);
        Kit.Box(lasso, 0.5f, 0.5f, true).offset = new Vector2(0f, -1.25f);
        Kit.Body(lasso, true, 0f);
        Kit.Add<Lasso>(lasso);
        lasso.SetActive(false);

        GenericWishFace face = Kit.WishFace(star.transform, 0f, 0f, 12);
        Kit.Add<FaceTracker>(face.gameObject, "_Target", whompit,
            "_MinX", Kit.Make("FaceMinX", -0.15f, 0f, 0f, star.transform).transform,
            "_MaxX", Kit.Make("FaceMaxX", 0.15f, 0f, 0f, star.transform).transform,
            "_MinY", Kit.Make("FaceMinY", 0f, -0.15f, 0f, star.transform).transform,
            "_MaxY", Kit.Make("FaceMaxY", 0f, 0.15f, 0f, star.transform).transform);
        SpriteRenderer[] eyes = Kit.Get<SpriteRenderer[]>(face, "_EyesRenderer");

        StarDropInfo drop = star.AddComponent<StarDropInfo>();
        drop.dropPos = WhompitIceY - 0.3f;
        drop.tweenToZ = 0.5f;
        drop.flipped = index % 2 == 1;
        Kit.Add<BobbingItem>(star, "_BobOnAwake", false, "_MinDist", 0.05f, "_MaxDist", 0.1f);
        Kit.Add<Star>(star,
            "_Collider", round, "_WhompitCollider", whompitCollider, "_TapCollider", tap,
            "_Bottom", bottom.transform, "_Lasso", lassoRenderer, "_SpriteRenderer", starRenderer,
            "_LeftEye", eyes[0], "_RightEye", eyes[1], "_Mouth", Kit.Get<SpriteRenderer>(face, "_MouthRenderer"),
            "_SpriteLayerOnIce", 2, "_SpriteLayerOnWhompit", 12,
            "_Splash", splash, "_WhompitBoundary", boundary.transform, "_CrackFX", crackRenderer);
    }
}
