// IntroScene: outside the tree (camera at x = 39) the logo rises and leaves, True flies in, speaks
// and flies out, the fly-by's clip ends with the event that zooms the camera into the tree; inside
// (camera at 0, 0) True walks and speaks and the wishes arrive, then the game goes to MainMenu.
using UnityEngine;

public static partial class Scenes
{
    static void BuildIntroScene()
    {
        Kit.MainCamera(5f, 39f, 0f);
        Kit.Add<PersistentAnalyticsTracking>(Kit.Make("AnalyticsTracking"));

        // The logo and the clouds hang in the container until the camera goes inside.
        GameObject container = Kit.Make("CameraContainer", 39f, 0f, 0f);
        GameObject clouds = Kit.Make("CloudBackground", 0f, 0f, 20f, container.transform);
        GameObject logo = Kit.Make("Logo", 0f, 0f, 1f, container.transform);
        SpriteRenderer banner = Kit.Renderer(Kit.Make("Banner", 0f, -1f, 0f, logo.transform), 6f, 2f);
        GameObject logoWish = Kit.Make("LogoWish", 0f, 0f, 0f, logo.transform);
        GameObject[] rainbow = new GameObject[3];
        for (int i = 0; i < rainbow.Length; i++)
        {
            rainbow[i] = Kit.Make("Rainbow" + i, 0f, 1f, 0f, logo.transform);
            rainbow[i].transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        }
        LogoController logoController = Kit.Add<LogoController>(logo, "_Rainbow", rainbow, "_Wish", logoWish);

        // The tree outside fades in, part by part.
        SpriteRenderer[] tree = new SpriteRenderer[3];
        for (int i = 0; i < tree.Length; i++)
        {
            tree[i] = Kit.Renderer(Kit.Make("Tree" + i, 39f, -1f, 10f + i), 8f, 8f);
            tree[i].color = new Color(1f, 1f, 1f, 0f);
        }

        GameObject flyIn = Kit.Make("TrueFlyIn", 39f, -1f, -5f);
        flyIn.AddComponent<Animator>();
        flyIn.SetActive(false);

        // The fly-by's "Begin" plays a clip whose end calls ZoomCamera on its FlyByController.
        AnimationClip flyByClip = new AnimationClip("TrueFlyBy", 2.5f);
        flyByClip.AddEvent(new AnimationEvent { time = flyByClip.length, functionName = "ZoomCamera" });
        RuntimeAnimatorController flyByStates = new RuntimeAnimatorController();
        flyByStates.AddState("Idle", null);
        flyByStates.AddState("TrueFlyBy", flyByClip);
        flyByStates.AddTrigger("Begin", "TrueFlyBy");
        GameObject flyBy = Kit.Make("TrueFlyBy", 39f, 0f, -5f);
        flyBy.AddComponent<Animator>().runtimeAnimatorController = flyByStates;
        FlyByController flyByController = Kit.Add<FlyByController>(flyBy);
        flyBy.SetActive(false);

        // Inside the tree: True walking, and the wishes' places (each starts off screen).
        GameObject walking = Kit.Make("TrueWalking", -4f, -2f, 0f);
        walking.AddComponent<Animator>();
        GameObject mouth = Kit.Make("TrueMouth", 0f, 0.5f, -0.1f, walking.transform);
        mouth.AddComponent<Animator>();
        Vector2[] places = { new Vector2(-1f, 1f), new Vector2(1.5f, 1.5f), new Vector2(3f, -0.5f), new Vector2(0.5f, -1.5f) };
        GameObject[] wishes = new GameObject[places.Length];
        for (int i = 0; i < wishes.Length; i++)
        {
            wishes[i] = Kit.Make("IntroWish" + i, places[i].x, places[i].y, 0f);
            wishes[i].AddComponent<ParticleSystem>();
            Kit.Add<IntroWish>(wishes[i], "_SparkleEffect", wishes[i]);
        }

        IntroSceneController intro = Kit.Add<IntroSceneController>(Kit.Make("IntroSceneController"),
            "_PlayIntro", true,
            "_TrueVoice", Kit.Clips("TrueIntroVoice", 4, 1.5f),
            "_CameraContainer", container,
            "_CloudBackground", clouds,
            "_Logo", logo,
            "_Banner", banner,
            "_LogoController", logoController,
            "_TreeRenderers", tree,
            "_TrueFlyIn", flyIn,
            "_TrueFlyInAnim", flyIn,
            "_TrueFlyBy", flyBy,
            "_TrueFlyByAnim", flyBy,
            "_Wishes", wishes,
            "_TrueWalking", walking,
            "_TrueMouth", mouth,
            "_TrueMouthAnim", mouth);
        Kit.Set(flyByController, "_Intro", intro);
    }
}
