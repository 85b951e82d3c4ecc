using UnityEngine;

/// <summary>
/// Inst is the live instance: the one set in Awake, else one found in the loaded scenes, else a
/// new GameObject carrying T. A scene-bound singleton is found anew once its scene is unloaded.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Inst
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        instance = this as T;
    }
}
