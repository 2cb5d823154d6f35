// Syzer: the zapper on the left (its tap split is measured from its own height, so it stands at
// y = 0: taps below 1.8 under it zap, taps above turn the bolts), the basket and the snack's resting
// spot in the middle below the swipe line (y = 0), the yeti with its mouth and request bubble on the
// right, a swipe reader, and the in-game HUD whose opening tutorial starts the round.
using UnityEngine;

public static partial class Scenes
{
    static void BuildSyzer()
    {
        Kit.MainCamera();
        MidGameEffect midGame = BuildHud(true);
        Kit.Add<SwipeGesture>(Kit.Make("SwipeGesture"));

        // The beam's "Blue"/"Red" play BlueBeam/RedBeam and go back to idle at the clip's end.
        RuntimeAnimatorController beamStates = new RuntimeAnimatorController();
        beamStates.AddState("Idle", null);
        beamStates.AddState("BlueBeam", new AnimationClip("BlueBeam", 0.5f));
        beamStates.AddState("RedBeam", new AnimationClip("RedBeam", 0.5f));
        beamStates.AddTrigger("Blue", "BlueBeam");
        beamStates.AddTrigger("Red", "RedBeam");
        beamStates.SetNextState("BlueBeam", "Idle");
        beamStates.SetNextState("RedBeam", "Idle");

        GameObject syzer = Kit.Make("Syzer", -5.5f, 0f, 0f);
        Kit.Renderer(syzer, 3f, 6f);
        Kit.Box(syzer, 3f, 6f);
        GameObject bolts = Kit.Make("SyzerBolts", 0f, 1.5f, 0f, syzer.transform);
        bolts.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
        Kit.Renderer(bolts, 2f, 0.5f, 1);
        GameObject flare = Kit.Make("TipFlare", 1f, 0f, -0.1f, bolts.transform);
        Kit.Renderer(flare, 0.5f, 0.5f, 2);
        GameObject beam = Kit.Make("Beam", 1.5f, 1.5f, 0f, syzer.transform);
        beam.AddComponent<Animator>().runtimeAnimatorController = beamStates;
        GameObject ground = Kit.Make("GroundParticles", 0f, -3f, 0f, syzer.transform);
        ground.AddComponent<ParticleSystem>();
        GenericWishFace syzerFace = Kit.WishFace(syzer.transform, 0f, 0f, 6);

        // The snack rests at its holder's origin (the manager puts it back there after a win).
        GameObject holder = Kit.Make("SnackSpot", -1f, -2f, 0f);
        GameObject snack = Kit.Make("Snack", 0f, 0f, -1f, holder.transform);
        SpriteRenderer snackRenderer = Kit.Renderer(snack, 1.6f, 1.6f, 5);
        Kit.Box(snack, 1.6f, 1.6f);
        GameObject shadow = Kit.Make("SnackShadow", 0f, -0.8f, 0.1f, snack.transform);
        SpriteRenderer shadowRenderer = Kit.Renderer(shadow, 1.6f, 0.4f, 4);
        GameObject snackPoint = Kit.Make("SnackPoint", 0f, 0f, 0f, snack.transform);
        SyzerSnack snackScript = Kit.Add<SyzerSnack>(snack, "_Renderer", snackRenderer, "_Shadow", shadowRenderer);

        GameObject basket = Kit.Make("Basket", -2f, -4f, 0f);
        Kit.Renderer(basket, 2f, 1.2f, 3);
        Kit.Box(basket, 2f, 1.2f);
        GameObject basketParticles = Kit.Make("BasketParticles", 0f, 0.5f, 0f, basket.transform);
        basketParticles.AddComponent<ParticleSystem>();
        SyzerBasket basketScript = Kit.Add<SyzerBasket>(basket, "_PartSys", basketParticles, "_SnackScript", snackScript);

        GameObject yeti = Kit.Make("Yeti", 5f, -0.5f, 0f);
        Kit.Renderer(yeti, 3.5f, 5f);
        GameObject mouth = Kit.Make("YetiMouth", -0.5f, 0.5f, -0.1f, yeti.transform);
        GameObject request = Kit.Make("RequestBubble", -2f, 3f, -0.1f, yeti.transform);
        SpriteRenderer requestRenderer = request.AddComponent<SpriteRenderer>();
        SyzerYeti yetiScript = Kit.Add<SyzerYeti>(yeti, "_YetiFace", Kit.WishFace(yeti.transform, -0.3f, 1.2f, 6), "_RequestRenderer", requestRenderer);

        SyzerCharacter syzerScript = Kit.Add<SyzerCharacter>(syzer,
            "_GroundPart", ground, "_TipFlare", flare, "_BeamAnim", beam, "_SyzerFace", syzerFace,
            "_Snack", snack, "_SnackScript", snackScript, "_SyzerBolts", bolts.transform);

        Kit.Add<SyzerGameManager>(Kit.Make("SyzerGameManager"),
            "_Syzer", syzer, "_SyzerScript", syzerScript,
            "_Snack", snack, "_SnackPoint", snackPoint, "_SnackScript", snackScript,
            "_Yeti", yeti, "_YetiMouth", mouth, "_YetiScript", yetiScript,
            "_Basket", basket, "_BasketScript", basketScript,
            "_MidGameEffect", midGame);
    }
}
