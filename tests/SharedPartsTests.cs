// Audio, analytics and the shared parts, through their public calls as the scenes use them.
using System.Linq;
using UnityEngine;
using Xunit;

public class SharedPartsTests
{
    /// <summary>
    /// Reads a private source field of the manager by name.
    /// </summary>
    static AudioSource Source(string field) { return Kit.Get<AudioSource>(AudioManager.Instance, field); }

    [Fact]
    public void MusicCrossFadesBetweenItsTwoSources()
    {
        Play.Start("Audio", () => Kit.MainCamera());
        AudioManager.Instance.PlayMusic(Kit.Clip("First", 30f));
        Host.Run(1f);
        // 0.4 seconds into the change both sources must play, so the fade overlaps them.
        AudioManager.Instance.PlayMusic(Kit.Clip("Second", 30f));
        Host.Run(0.4f);
        Assert.True(Source("_MusicSourceOne").isPlaying && Source("_MusicSourceTwo").isPlaying);

        // After a full second the sources have swapped: the old track is stopped on source two and
        // the new one plays on source one at full volume.
        Host.Run(0.6f);
        Assert.Equal("First", Source("_MusicSourceTwo").clip.name);
        Assert.False(Source("_MusicSourceTwo").isPlaying);
        Assert.Equal("Second", Source("_MusicSourceOne").clip.name);
        Assert.Equal(1f, Source("_MusicSourceOne").volume, 3);

        // A second change within the fade time: the first fade-out must not stop the new track.
        AudioManager.Instance.PlayMusic(Kit.Clip("Third", 30f));
        Host.Run(0.2f);
        AudioManager.Instance.PlayMusic(Kit.Clip("Fourth", 30f));
        // Fourth follows Third by 0.2 seconds, inside the fade; after 1.5 seconds only Fourth may
        // still play.
        Host.Run(1.5f);
        Assert.Equal("Fourth", Source("_MusicSourceOne").clip.name);
        Assert.True(Source("_MusicSourceOne").isPlaying);
        Assert.Equal(1f, Source("_MusicSourceOne").volume, 3);
        Assert.False(Source("_MusicSourceTwo").isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void VolumesAndStartTimesHoldForEverySource()
    {
        Play.Start("Audio", () => Kit.MainCamera());
        // Expected volumes are the first argument times another: 0.5 × 1 = 0.5 for dialogue, 0.5 ×
        // 0.6 = 0.3 for music and 0.5 × 0.8 = 0.4 for effects.
        AudioManager.Instance.SetVolume(0.5f, 0.8f, 0.6f, 1f);
        Assert.Equal(0.5f, Source("_DialogueSource").volume, 3);
        Assert.Equal(0.3f, Source("_MusicSourceTwo").volume, 3);
        AudioManager.Instance.PlayMusic(Kit.Clip("Music", 30f));
        // A fade-in must end at the set 0.3, not at full volume.
        Host.Run(1f);
        Assert.Equal(0.3f, Source("_MusicSourceTwo").volume, 3);

        // Sources fill in order, so the next three calls land on indices 0, 1 and 2.
        AudioSource[] pool = Kit.Get<AudioSource[]>(AudioManager.Instance, "_SFXSoruces");
        AudioClip faded = Kit.Clip("Faded", 5f);
        AudioManager.Instance.PlaySFX(faded);
        // A float offset is in seconds, while the int overload is in milliseconds, so 700 gives
        // 0.7.
        AudioManager.Instance.PlaySFX(Kit.Clip("Seconds", 5f), 2.5f);
        AudioManager.Instance.PlaySFX(Kit.Clip("Millis", 2f), 700);
        Assert.Equal(0.4f, pool[0].volume, 3);
        Assert.Equal(2.5f, pool[1].time, 3);
        Assert.Equal(0.7f, pool[2].time, 3);

        // Source 0 is reused after the fade, and its volume must be back at 0.4, not left at the
        // faded level.
        AudioManager.Instance.FadeSFX(faded);
        Host.Run(0.5f);
        AudioManager.Instance.PlaySFX(Kit.Clip("After", 1f), () => { });
        Assert.Equal("After", pool[0].clip.name);
        Assert.Equal(0.4f, pool[0].volume, 3);
    }

    [Fact]
    public void DialogueQueuePlaysClipAfterClipThenCallsBack()
    {
        Play.Start("Audio", () => Kit.MainCamera());
        int calls = 0;
        AudioManager.Instance.QueueDialogue(Kit.Clip("LineOne", 1f), Kit.Clip("LineTwo", 1f));
        AudioManager.Instance.StartDialogue(() => calls++);
        Host.Run(0.5f);
        // Pausing half a second in freezes the queue: two seconds later the first line is still
        // loaded and no callback has run.
        AudioManager.Instance.PauseAll();
        Host.Run(2f);
        Assert.Equal("LineOne", Source("_DialogueSource").clip.name);
        Assert.Equal(0, calls);

        AudioManager.Instance.ResumeAll();
        // This second covers the last half of the first line and the first half of the second
        // line.
        Host.Run(1f);
        Assert.Equal("LineTwo", Source("_DialogueSource").clip.name);
        Assert.Equal(0, calls);

        // The second line ends halfway through this run, firing the callback exactly once.
        Host.Run(1f);
        Assert.Equal(1, calls);
        Assert.False(AudioManager.Instance.DialogueIsPlaying());
    }

    [Fact]
    public void SfxPoolTakesTheFirstSourceWhenFullAndSingleSfxDoesNotStack()
    {
        Play.Start("Audio", () => Kit.MainCamera());
        // Eleven clips go to ten sources, so the eleventh replaces the clip on source 0.
        AudioClip[] clips = Kit.Clips("Sfx", 11, 5f);
        foreach (AudioClip clip in clips) AudioManager.Instance.PlaySFX(clip);
        AudioSource[] pool = Kit.Get<AudioSource[]>(AudioManager.Instance, "_SFXSoruces");
        Assert.Equal("Sfx10", pool[0].clip.name);
        Assert.Equal("Sfx9", pool[9].clip.name);

        // Six seconds lets every five-second effect end, freeing the pool.
        Host.Run(6f);
        AudioClip pop = Kit.Clip("Pop", 2f);
        AudioManager.Instance.PlaySingleSFX(pop);
        // A repeat of the same single clip must not start a second source.
        AudioManager.Instance.PlaySingleSFX(pop);
        Assert.Equal(1, pool.Count(s => s.isPlaying && s.clip == pop));
        Assert.True(AudioManager.Instance.CheckForSFX(pop));
        AudioManager.Instance.StopSFX(pop);
        Assert.False(AudioManager.Instance.CheckForSFX(pop));
    }

    [Fact]
    public void SmashZoomShakesAroundWhereTheCameraStands()
    {
        Camera cam = null;
        // The camera rests at size 5 and position (3, 2), the state checked below, and the effect
        // targets size 4.8.
        Play.Start("Zoom", () => { cam = Kit.MainCamera(5f, 3f, 2f); Kit.Add<CameraSmashZoomEffect>(cam.gameObject, "_TargetOrtho", 4.8f); });
        cam.GetComponent<CameraSmashZoomEffect>().SmashZoom();
        Host.Run(0.2f);
        // Mid-shake the camera must stay within half a unit of its rest spot.
        Assert.True(Vector2.Distance(cam.transform.position, new Vector2(3f, 2f)) < 0.5f);
        Assert.True(Play.Until(() => cam.orthographicSize >= 5f, 2f));
        // One more frame after the zoom-out must restore the exact position, z of -10 included.
        Host.Step(Host.FrameLength);
        Assert.Equal(new Vector3(3f, 2f, -10f), cam.transform.position);
    }

    [Fact]
    public void SessionDurationLeavesOutTimePaused()
    {
        Play.Start("Whompit", () => { Kit.MainCamera(); Kit.Add<SessionTimer>(Kit.Make("Timer"), "_Scene", LoadToScene.SceneName.Whompit); });
        Host.Run(0.1f);
        // The sleep is wall-clock time while the game is paused; time=0 in the log shows that
        // stretch is left out.
        Host.SetPaused(true);
        System.Threading.Thread.Sleep(1300);
        Host.SetPaused(false);
        Host.LoadScene("LoadingScene");
        Assert.True(Play.Logged("analytics: Duration Per Wish {Wish=Whompit, time=0}"));
    }

    [Fact]
    public void SparklePoolHandsOutAFreeSparkleAndTakesItBackWhenStopped()
    {
        Play.Start("Sparkles", () =>
        {
            Kit.MainCamera();
            GameObject prefabs = Kit.Make("Prefabs");
            GameObject sparkle = Kit.Make("Sparkle", 0f, 0f, 0f, prefabs.transform);
            ParticleSystem ps = sparkle.AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = ps.main;
            main.loop = false;
            main.duration = 1f;
            sparkle.AddComponent<SparklyParticle>();
            // With the parent inactive, FindObjectsOfType does not count the template, so 100 is
            // the number of pool copies.
            prefabs.SetActive(false);
            Kit.Add<ParticlePool>(Kit.Make("Pool"), "_ParticleObject", sparkle);
        });
        // After one frame the pool must hold its 100 copies.
        Host.Step(Host.FrameLength);
        Assert.Equal(100, Object.FindObjectsOfType<SparklyParticle>().Length);

        GameObject part = ParticlePool.Instance.GetPart(new Vector3(2f, 3f, 0f));
        SparklyParticle script = part.GetComponent<SparklyParticle>();
        Assert.True(script.InUse && script.Particle.isPlaying);
        Assert.Equal(new Vector3(2f, 3f, 0f), part.transform.position);

        // The one-second, non-looping sparkle is handed back when it stops and parked at (-10,
        // -10, -1).
        Assert.True(Play.Until(() => !script.InUse, 2f));
        Assert.Equal(new Vector3(-10f, -10f, -1f), part.transform.position);
        // 101 requests against 100 free copies make the pool add one.
        for (int i = 0; i < 101; i++) ParticlePool.Instance.GetPart(Vector3.zero);
        Assert.Equal(101, Object.FindObjectsOfType<SparklyParticle>().Length);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LittleHelperCleansAMessZoneRound()
    {
        LittleHelper helper = null;
        MessZone zone = null;
        HelperTool tool = null;
        Play.Start("Helper", () =>
        {
            Kit.MainCamera();
            GameObject spotObject = Kit.Make("Spot", 1f, -2f);
            Kit.Renderer(spotObject);
            DirtySpot spot = Kit.Add<DirtySpot>(spotObject,
                "_PossibleBlobs", new[] { Kit.Sprite("BlobA"), Kit.Sprite("BlobB") },
                "_PossibleColors", new[] { Color.red, Color.blue },
                "_FadingSpotRenderer", Kit.Renderer(Kit.Make("Fading", 0f, 0f, 0f, spotObject.transform)));
            // The spot starts inactive and must be active once the helper can clean.
            spotObject.SetActive(false);
            GameObject zoneObject = Kit.Make("Zone", 0f, -2f);
            zone = Kit.Add<MessZone>(zoneObject, "_MessySpots", new[] { spot }, "_Renderer", Kit.Renderer(zoneObject, 6f, 2f));

            GameObject root = Kit.Make("LittleHelper", 0f, 8f);
            Kit.Body(root, true, 0f);
            GameObject body = Kit.Make("HelperBody", 0f, 0f, 0f, root.transform);
            Kit.Box(body, 1f, 2f);
            Animator animator = body.AddComponent<Animator>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.AddState("Idle", new AnimationClip("LittleHelper_IDLE", 1f));
            controller.AddState("Clean", new AnimationClip("LittleHelper_CLEAN", 1.5f));
            controller.AddTrigger("CaughtTool", "Clean");
            controller.AddTrigger("Restart", "Idle");
            animator.runtimeAnimatorController = controller;
            GameObject toolPos = Kit.Make("ToolPos", 0.5f, 0f, 0f, body.transform);
            // The tool position sits under the body, which sits under the root, so a tool placed
            // there has the root as its great-grandparent.
            helper = Kit.Add<LittleHelper>(root, "_HelperObject", body.transform, "_ToolPos", toolPos.transform, "_Renderer", Kit.Renderer(body, 1f, 2f));
            tool = Kit.Add<HelperTool>(Kit.Make("Tool", -6f, -4f));
        });
        Host.Step(Host.FrameLength);

        DirtySpot mess = zone.ChooseRandomSpot();
        Assert.True(zone.HasMess);
        helper.BringDown(mess);
        Assert.True(Play.Until(() => helper.CanClean, 2.5f));
        Assert.True(mess.gameObject.activeSelf);

        // A tap before any tool is assigned must log this message.
        Host.Tap(helper.transform.position);
        Assert.True(Play.Logged("MAKE A NEW MESS!"));

        helper.AssignTool(tool);
        Assert.Equal(helper.transform, tool.transform.parent.parent.parent);
        helper.StartClean();
        // This is just over the 1.5-second clean clip, by which time the spot's alpha must be
        // zero.
        Host.Run(1.6f);
        Assert.Equal(0f, mess.GetComponent<SpriteRenderer>().color.a, 3);
        helper.FinishedClean();
        Assert.False(mess.gameObject.activeSelf);

        bool cleaned = false;
        zone.OnCleaned += z => cleaned = true;
        // On exit the zone must report cleaned within 2.5 seconds, and the tool must return,
        // unparented, to (-6, -4).
        helper.DoExit();
        Assert.True(Play.Until(() => cleaned, 2.5f));
        Assert.False(zone.HasMess || helper.InUse);
        Assert.Null(tool.transform.parent);
        Assert.Equal(new Vector3(-6f, -4f, 0f), tool.transform.position);
        Assert.Empty(Host.Errors);
    }
}
