using System.Collections;
using UnityEngine;

public enum SceneType
{
    FirstLoad,
    Lobby,
    Game,
    TestTool
}

public enum SceneChangeEffect
{
    None,
    Loading
}

/// <summary>
/// Base of the scene scripts; SceneControlManager calls the hide methods on the scene it leaves and
/// OnSceneShow on the scene it loads.
/// </summary>
public class SceneClass : MonoBehaviour
{
    public virtual void Awake()
    {
    }

    public virtual IEnumerator OnSceneShow()
    {
        yield break;
    }

    public virtual void OnSceneHideStart()
    {
    }

    public virtual void OnSceneHideEnd()
    {
    }
}
