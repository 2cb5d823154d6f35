/*
 * Sends every scene change through a loading scene. The static LoadScene stores the target scene
 * and opens the loading scene. A component in that scene then loads the target additively in a
 * coroutine, allows it to activate once it is ready and the minimum view time has passed, and
 * finally unloads the loading scene. Enum names are passed to the scene manager as scene names, so
 * they must match the names of the scenes in the build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Analytics;

public class LoadToScene : MonoBehaviour
{
    public enum SceneName
    {
        IntroScene,
        MainMenu,
        LoadingScene,
        Whompit,
        WoGlo,
        Elongy,
        TipTop,
        Syzer,
        Whoosh,
        CuBiggly,
    }

    static SceneName SceneToLoad = SceneName.IntroScene;   

    /// <summary>
    /// Static so the flag survives the scene change, and Start does not begin a second load while
    /// one is already running.
    /// </summary>
    static bool _IsLoading = false;

    public static bool IsLoading { get { return _IsLoading; } }

    public static void LoadScene(SceneName sceneToLoad) 
    {
        SceneToLoad = sceneToLoad;

        SceneManager.LoadScene(SceneName.LoadingScene.ToString());
    }

    //This is a hack I use to get the logo to display! I will refine in the future,
    //but for now it's not too bad.
    float _MinLoadTime = 0.0f; //Minimum time to view loading screen
    
    void Start()
    {
        if(!_IsLoading)
        {
            StartCoroutine(LoadLevel());
        }
    }

    IEnumerator LoadLevel()
    {
        Debug.Log("LoadToScene->LoadLevel");

        _IsLoading = true;

        float duration = 0.0f;

        // Unity treats a yielded float as a one-frame wait, so this waits a single frame, not 0.1
        // seconds.
        yield return Time.time + 0.1f; //Saftey Net

        AsyncOperation async = SceneManager.LoadSceneAsync(SceneToLoad.ToString(), LoadSceneMode.Additive);

        //Analytics Track
        Analytics.CustomEvent("Opened Scene", new Dictionary<string, object>
            {
                { "SceneName", SceneToLoad.ToString() },
            });

        // With activation held back, progress stops at 0.9 and isDone stays false until activation
        // is allowed.
        async.allowSceneActivation = false;

        while(!async.isDone || duration < _MinLoadTime)
        {
            if(duration < _MinLoadTime)
            {
                duration += Time.deltaTime;
            }
            else if(duration >= _MinLoadTime)
            {
                // Once the minimum time has passed, the load is allowed to finish, which lets
                // isDone become true and ends the loop. With a minimum time of 0, this happens as
                // soon as progress reaches 0.9.
                if(async.progress >= 0.9f)
                {
                    async.allowSceneActivation = true;
                }
            }
            yield return null;
        }

        _IsLoading = false;

        // The target scene was loaded additively, so it stays loaded after the loading scene is
        // removed.
        SceneManager.UnloadSceneAsync(SceneName.LoadingScene.ToString());
    }
}
