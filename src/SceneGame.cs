/*
 * Gives the game scene its own pool object, created from a prefab in Awake and destroyed when
 * hiding ends. Showing the scene logs a funnel step and hides the banner.
 */
using System.Collections;
using UnityEngine;
public class SceneGame : SceneClass
{
	private GameObject ObjPoolGame;
	public GameObject PrefabGamePool;

	public override void Awake()
	{
		base.Awake();
		ObjPoolGame = Instantiate(PrefabGamePool); // 다른 Scene 에서는 다른 PoolGame을 사용한다.
	}

	public override IEnumerator OnSceneShow()
	{
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._04EnteredFirstGamePlayScreen);
		AdNetworkManager.Inst.HideBanner();
		return base.OnSceneShow();
	}

	public override void OnSceneHideEnd()
	{
		if (ObjPoolGame)
		{
			Destroy(ObjPoolGame);
		}
	}
}
