/*
 * Instantiates the game pool prefab in Awake; this class never destroys it.
 */
using UnityEngine;
public class SceneTestTool : MonoBehaviour
{
    private GameObject ObjPoolGame;
    public GameObject PrefabGamePool;

	public void Awake()
	{
		ObjPoolGame = Instantiate(PrefabGamePool);
	}
}
