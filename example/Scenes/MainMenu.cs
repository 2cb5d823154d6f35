// MainMenu: True on the left, a sleeping wish per game resting on the floor to his right (walls and
// a ceiling keep them on screen whichever way the tilt turns gravity), the menu physics, and the
// screen transition bars that cover the loads (they stay across scenes).
using UnityEngine;

public static partial class Scenes
{
    static void BuildMainMenu()
    {
        Kit.MainCamera();
        Kit.Box(Kit.Make("Floor", 0f, -5.5f, 5f), 20f, 1f);
        Kit.Box(Kit.Make("Ceiling", 0f, 5.5f, 5f), 20f, 1f);
        Kit.Box(Kit.Make("WallLeft", -9.4f, 0f, 5f), 1f, 12f);
        Kit.Box(Kit.Make("WallRight", 9.4f, 0f, 5f), 1f, 12f);
        Kit.Add<MainMenuPhysics>(Kit.Make("MainMenuPhysics"));

        // True faces right at first; "Turn" turns him round either way.
        RuntimeAnimatorController trueStates = new RuntimeAnimatorController();
        trueStates.AddState("TrueMenuFaceRight", null);
        trueStates.AddState("TrueMenuTurnLeft", new AnimationClip("TrueMenuTurnLeft", 0.4f));
        trueStates.AddState("TrueMenuFaceLeft", null);
        trueStates.AddState("TrueMenuTurnRight", new AnimationClip("TrueMenuTurnRight", 0.4f));
        trueStates.AddTrigger("Turn", "TrueMenuTurnLeft", "TrueMenuFaceRight");
        trueStates.SetNextState("TrueMenuTurnLeft", "TrueMenuFaceLeft");
        trueStates.AddTrigger("Turn", "TrueMenuTurnRight", "TrueMenuFaceLeft");
        trueStates.SetNextState("TrueMenuTurnRight", "TrueMenuFaceRight");

        GameObject trueGo = Kit.Make("True", -6.5f, -3f, 0f);
        Kit.Box(trueGo, 2f, 4f);
        trueGo.AddComponent<Animator>().runtimeAnimatorController = trueStates;
        GameObject mouthLeft = Kit.Make("MouthLeft", -0.3f, 0.8f, -0.1f, trueGo.transform);
        mouthLeft.AddComponent<Animator>();
        GameObject mouthRight = Kit.Make("MouthRight", 0.3f, 0.8f, -0.1f, trueGo.transform);
        mouthRight.AddComponent<Animator>();
        Kit.Add<MenuTrue>(trueGo,
            "_TrueAnim", trueGo,
            "_MouthLeft", mouthLeft, "_MouthLeftAnim", mouthLeft,
            "_MouthRight", mouthRight, "_MouthRightAnim", mouthRight,
            "_TrueVoice", new[] { Kit.Clip("MenuGreeting", 3f), Kit.Clip("MenuHint", 2f) },
            "_Giggles", Kit.Clips("Giggle", 1));

        // Each eye rests where its padding puts it (the script sets world positions) and leans a
        // little toward the pointer.
        GameObject eyeLeft = Kit.Make("EyeLeft", -0.3f, 1.3f, -0.1f, trueGo.transform);
        GameObject eyeRight = Kit.Make("EyeRight", 0.3f, 1.3f, -0.1f, trueGo.transform);
        Kit.Add<TrueEyeController>(trueGo,
            "_Eyes", new[] { eyeLeft, eyeRight },
            "_HPadding", new[] { eyeLeft.transform.position.x, eyeRight.transform.position.x },
            "_VPadding", new[] { eyeLeft.transform.position.y, eyeRight.transform.position.y },
            "_HMaxDis", new[] { 0.03f, 0.03f },
            "_VMaxDis", new[] { 0.03f, 0.03f });

        // A sleeping wish per game; its awake wish waits inside, behind it and at scale 0.
        float x = -3.5f;
        for (LoadToScene.SceneName scene = LoadToScene.SceneName.Whompit; scene <= LoadToScene.SceneName.CuBiggly; scene++, x += 1.8f)
        {
            GameObject dormant = Kit.Make("Dormant" + scene, x, -4.4f, 0f);
            Kit.Box(dormant, 1.2f, 1.2f);
            Kit.Body(dormant, false);
            GameObject body = Kit.Make("Body", 0f, 0f, 0f, dormant.transform);
            Kit.Renderer(body, 1.2f, 1.2f);
            body.AddComponent<Animator>();
            GameObject face = Kit.Make("Face", 0f, 0f, -0.1f, dormant.transform);
            face.AddComponent<Animator>();
            Kit.Add<DormantWishFace>(face, "_FaceScript", Kit.Add<GenericWishFace>(face, "_MouthAnim", face));
            GameObject sparkle = Kit.Make("Sparkle", 0f, 0f, 0f, dormant.transform);
            sparkle.AddComponent<ParticleSystem>();
            GameObject idle = Kit.Make("IdleSparkle", 0f, 0f, 0f, dormant.transform);
            idle.AddComponent<ParticleSystem>();

            GameObject wish = Kit.Make("Wish" + scene, 0f, 0f, 0.1f, dormant.transform);
            wish.transform.localScale = Vector3.zero;
            Kit.Box(wish, 1.2f, 1.2f);
            wish.AddComponent<ParticleSystem>();
            Kit.Add<MenuWish>(wish, "_Scene", scene, "_SceneName", scene.ToString(), "_SelectPart", wish);

            Kit.Add<DormantWish>(dormant,
                "_ParticleSystem", sparkle, "_IdleParticles", idle,
                "_Renderer", body, "_DormantWishBody", body, "_Collider", dormant,
                "_Wish", wish, "_WishScript", wish,
                "_SurprisedNoises", Kit.Clips("Surprised", 2));
        }

        // The bars wait off to the left (x = -1763) and sweep across to cover a load.
        GameObject transition = Kit.Make("ScreenTransition");
        GameObject[] bars = new GameObject[4];
        for (int i = 0; i < bars.Length; i++)
        {
            bars[i] = Kit.Make("Bar" + i, -1763f, 405f - 270f * i, 0f, transition.transform);
            bars[i].AddComponent<RectTransform>();
        }
        Kit.Add<ScreenTransition>(transition, "_Bars", bars);
    }
}
