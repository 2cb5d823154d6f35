// The in-game HUD every game scene holds: the TopHUD canvas with its back button and True's tutorial
// bubble, the FX canvas and camera of the back button's sparkles, the mid-game balloon effect with its
// 3D tap collider, and the SessionTimer. The canvases are scaled so that the screen's 1080 pixels of
// height span the main camera's view (ortho size 5: 10 world units).
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    const float PixelScale = 10f / 1080f;

    /// <summary>Builds the HUD into the scene being built; returns its MidGameEffect (for scripts
    /// that take it as a field).</summary>
    public static MidGameEffect BuildHud(bool autoPlayTutorial = false)
    {
        // The back button's sparkles sit on their own canvas, seen by the FX camera.
        GameObject fxCamera = Kit.Make("FX Camera", 0f, 0f, -10f);
        fxCamera.AddComponent<Camera>().depth = 1f;
        GameObject fxCanvas = Kit.Make("FX Canvas");
        fxCanvas.AddComponent<Canvas>();
        fxCanvas.transform.localScale = Vector3.one * PixelScale;
        GameObject backParticles = Kit.Make("BackButtonParticles", 0f, 0f, 0f, fxCanvas.transform);
        backParticles.AddComponent<ParticleSystem>();

        // The HUD canvas: back button top left, True's bubble top right, its talk spot nearer the middle.
        GameObject canvas = Kit.Make("TopHUD", 0f, 0f, -5f);
        canvas.AddComponent<Canvas>();
        canvas.transform.localScale = Vector3.one * PixelScale;
        RectTransform back = UiRect("BackButton", -860f, 440f, 200f, 200f, canvas.transform);
        back.gameObject.AddComponent<Image>();
        Button backButton = back.gameObject.AddComponent<Button>();

        RectTransform talkPos = UiRect("TalkPos", 500f, 150f, 200f, 200f, canvas.transform);
        RectTransform bubble = UiRect("TutorialButton", 860f, 440f, 200f, 200f, canvas.transform);
        bubble.gameObject.AddComponent<Image>();
        Button tutorialButton = bubble.gameObject.AddComponent<Button>();
        RectTransform bubbleImage = UiRect("Bubble", -60f, 60f, 150f, 150f, bubble);
        bubbleImage.gameObject.AddComponent<Image>();
        // The bubble's "Pop" clip ends with Popped, sent to the Tutorial on the Animator's object.
        AnimationClip pop = new AnimationClip("Pop", 0.4f);
        pop.AddEvent(new AnimationEvent { time = pop.length, functionName = "Popped" });
        RuntimeAnimatorController bubbleStates = new RuntimeAnimatorController();
        bubbleStates.AddState("Idle", null);
        bubbleStates.AddState("Pop", pop);
        bubbleStates.AddTrigger("Pop", "Pop");
        bubbleStates.SetNextState("Pop", "Idle");
        bubble.gameObject.AddComponent<Animator>().runtimeAnimatorController = bubbleStates;
        Tutorial tutorial = Kit.Add<Tutorial>(bubble.gameObject,
            "_TalkPos", talkPos, "_BubbleImage", bubbleImage.gameObject, "_BubbleAnimator", bubble.gameObject,
            "_TapHints", Kit.Clips("TapHint", 3, 2f));

        TopHUD hud = Kit.Add<TopHUD>(canvas,
            "_AutoPlayTutorial", autoPlayTutorial, "_Tutorial", tutorial,
            "_BackButtonParticles", backParticles, "_FXCamera", fxCamera, "_BackButtonRT", back);
        backButton.onClick.AddListener(hud.ClickedWishingTree);
        tutorialButton.onClick.AddListener(hud.ClickedTutorial);

        // The balloon effect: a confetti system and a burst of balloons that pop when a tap's
        // collider (moved there by the effect, on for one frame) covers them.
        GameObject effect = Kit.Make("MidGameEffect", 0f, 0f, -1f);
        Kit.Make("Confetti", 0f, 2f, 0f, effect.transform).AddComponent<ParticleSystem>();
        GameObject tap = Kit.Make("TapCollider", 0f, 0f, -1f);
        SphereCollider tapCollider = tap.AddComponent<SphereCollider>();
        tapCollider.radius = 0.3f;
        tapCollider.enabled = false;
        GameObject balloons = Kit.Make("Balloons", 0f, 0f, 0f, effect.transform);
        ParticleSystem balloonSystem = balloons.AddComponent<ParticleSystem>();
        balloonSystem.emission.SetBursts(new[] { new ParticleSystem.Burst(0f, 5) });
        balloonSystem.trigger.SetCollider(0, tapCollider);
        // The pop sprite is a prefab: kept under an inactive holder, its clones are active.
        GameObject prefabs = Kit.Make("Prefabs");
        prefabs.SetActive(false);
        GameObject popSprite = Kit.Make("BalloonPopSprite", 0f, 0f, 0f, prefabs.transform);
        popSprite.AddComponent<SpriteRenderer>();
        Kit.Add<BalloonPop>(balloons, "_BalloonPopPrefab", popSprite);
        MidGameEffect midGame = Kit.Add<MidGameEffect>(effect, "_TapCollider", tapCollider);

        Kit.Add<SessionTimer>(Kit.Make("SessionTimer"), "_Scene", GameSceneBeingBuilt());
        return midGame;
    }

    static RectTransform UiRect(string name, float x, float y, float width, float height, Transform parent)
    {
        RectTransform rt = Kit.Make(name, x, y, 0f, parent).AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    /// <summary>The game scene being loaded: the one game scene among the loaded scenes (IntroScene
    /// if there is none).</summary>
    static LoadToScene.SceneName GameSceneBeingBuilt()
    {
        for (LoadToScene.SceneName scene = LoadToScene.SceneName.Whompit; scene <= LoadToScene.SceneName.CuBiggly; scene++)
        {
            if (SceneManager.GetSceneByName(scene.ToString()).IsValid()) return scene;
        }
        return LoadToScene.SceneName.IntroScene;
    }
}
