using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes: hides the current scene, loads the scene named after the SceneType, then shows
/// the new scene. The Loading effect keeps the loading modal up until the new scene is in place.
/// </summary>
public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    public SceneType CurrentSceneType { get; set; }
    public SceneType OldSceneType { get; private set; }
    public SceneClass CurrentScene { get; private set; }
    public bool IsLoadingScene { get; private set; }

    public void LoadScene(SceneType sceneType, SceneChangeEffect effect = SceneChangeEffect.None, Color color = default(Color))
    {
        StartCoroutine(ProcessLoadScene(sceneType, effect));
    }

    IEnumerator ProcessLoadScene(SceneType sceneType, SceneChangeEffect effect)
    {
        IsLoadingScene = true;

        if (effect == SceneChangeEffect.Loading)
        {
            MonoSingleton<UIManager>.Inst.ShowLoading();
        }

        SceneClass prevScene = CurrentScene ? CurrentScene : FindObjectOfType<SceneClass>();
        if (prevScene)
        {
            prevScene.OnSceneHideStart();
            prevScene.OnSceneHideEnd();
        }

        OldSceneType = CurrentSceneType;
        CurrentSceneType = sceneType;
        SceneManager.LoadScene(sceneType.ToString());

        // The scene is built at the end of this frame.
        yield return null;

        CurrentScene = FindObjectOfType<SceneClass>();

        if (effect == SceneChangeEffect.Loading)
        {
            MonoSingleton<UIManager>.Inst.HideLoading();
        }

        IsLoadingScene = false;

        if (CurrentScene)
        {
            yield return StartCoroutine(CurrentScene.OnSceneShow());
        }
    }
}
