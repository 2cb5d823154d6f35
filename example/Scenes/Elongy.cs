// Elongy: the idle Elongy in the middle of the screen (its start sprite bobs over its face), its
// cheeks at its sides and a stick point near each side of the screen; below it the container with two
// guards, between two "GuardBlock" walls; the camera's zoom levels widen the view and keep its bottom
// where it was. The face (Elongy's child, beside the cheeks) takes the child's taps and drags.
using UnityEngine;

public static partial class Scenes
{
    static void BuildElongy()
    {
        Camera cam = Kit.MainCamera();
        Kit.Add<ElongyCamera>(cam.gameObject,
            "_MaxZoomOut", 7f, "_MaxZoomIn", 5f,
            "_ZoomInLevels", new[] { 5f, 6f, 7f }, "_LevelYPositions", new[] { 0f, 1f, 2f },
            "_MaxY", 2f, "_MinY", 0f);
        BuildHud();

        // The container walks between the walls; its trigger meets them (its side is the wall's x sign).
        Kit.Box(Kit.Make("GuardBlockLeft", -5.5f, -3.5f, 5f, null, "GuardBlock"), 1f, 3f);
        Kit.Box(Kit.Make("GuardBlockRight", 5.5f, -3.5f, 5f, null, "GuardBlock"), 1f, 3f);

        RuntimeAnimatorController guardStates = new RuntimeAnimatorController();
        guardStates.AddState("GuardIdle", null);
        guardStates.AddState("GuardWalk", new AnimationClip("GuardWalk", 0.5f));
        guardStates.AddBool("IsWalking", true, "GuardWalk", "GuardIdle");
        guardStates.AddBool("IsWalking", false, "GuardIdle", "GuardWalk");

        GameObject container = Kit.Make("ElongyContainer", 0f, -3.5f, 5f);
        Kit.Box(container, 3f, 2f, true);
        Kit.Body(container, true, 0f);
        for (int i = 0; i < 2; i++)
        {
            GameObject guard = Kit.Make("Guard" + i, i == 0 ? -1f : 1f, 0f, 0f, container.transform);
            Kit.Renderer(guard, 1f, 2f);
            guard.AddComponent<Animator>().runtimeAnimatorController = guardStates;
            GameObject pivot = Kit.Make("ArmPivot", 0f, 0.5f, -0.1f, guard.transform);
            GameObject arm = Kit.Make("Arm", 0f, 0.5f, 0f, pivot.transform);
            SpriteRenderer armRenderer = Kit.Renderer(arm, 0.3f, 1f, 1);
            Kit.Add<Guard>(guard, "_Arm", armRenderer, "_ArmPivot", pivot.transform);
        }
        ElongyContainer containerScript = Kit.Add<ElongyContainer>(container);

        // Elongy: the line (off until the stretch) runs cheek to face to cheek in Elongy's space.
        GameObject elongy = Kit.Make("Elongy", 0f, 1f, 0f);
        LineRenderer line = elongy.AddComponent<LineRenderer>();
        line.startWidth = line.endWidth = 0.5f;
        line.enabled = false;
        GameObject leftCheek = Kit.Make("LeftCheek", -0.6f, 0f, 0f, elongy.transform);
        Kit.Renderer(leftCheek, 0.5f, 0.5f, 2);
        GameObject rightCheek = Kit.Make("RightCheek", 0.6f, 0f, 0f, elongy.transform);
        Kit.Renderer(rightCheek, 0.5f, 0.5f, 2);
        GameObject leftStick = Kit.Make("LeftStickPoint", -8f, 0f, 0f, elongy.transform);
        GameObject rightStick = Kit.Make("RightStickPoint", 8f, 0f, 0f, elongy.transform);
        GameObject startSprite = Kit.Make("ElongyStart", 0f, 0f, -0.5f, elongy.transform);
        SpriteRenderer startRenderer = Kit.Renderer(startSprite, 1.5f, 1.5f, 3);
        startRenderer.material = Kit.Material("ElongyStartMaterial");

        GameObject face = Kit.Make("ElongyFace", 0f, 0f, -1f, elongy.transform);
        Kit.Renderer(face, 0.8f, 0.8f, 4);
        Kit.Circle(face, 0.8f);
        ElongyFace faceScript = Kit.Add<ElongyFace>(face,
            "_Container", containerScript, "_Camera", cam.gameObject);
        Elongy elongyScript = Kit.Add<Elongy>(elongy,
            "_LeftCheek", leftCheek.transform, "_RightCheek", rightCheek.transform,
            "_LeftStickPoint", leftStick.transform, "_RightStickPoint", rightStick.transform,
            "_Face", faceScript, "_ElongyStartSprite", startRenderer);
        Kit.Set(faceScript, "_Elongy", elongyScript); // each names the other
    }
}
