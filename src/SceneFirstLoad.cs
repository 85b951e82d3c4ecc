/*
 * Runs the first loading scene: it marks the scene type, applies one-time startup settings, and
 * after three seconds moves to the lobby.
 */
using System.Collections;
using UnityEngine;

public class SceneFirstLoad : SceneClass
{
    private void Start()
    {
        // 처음 로딩 화면
		MonoSingleton<SceneControlManager>.Inst.CurrentSceneType = SceneType.FirstLoad;

		SetFirst();

		StartCoroutine(ShowTitle());
    }

	private void SetFirst()
	{
		Application.targetFrameRate = GlobalSetting.FPS;

		GlobalSetting.LoadConfigData();
		// The date key below is written only while it reads 0, which keeps the first launch's UTC
		// timestamp.
		FFCrossPromotion.Inst.LoadData();

		// appsFlyer Event에서 사용하기 위해 저장하는 값
		if (PlayerPrefsX.GetInt(AppEventManager.Inst.KEY_W_Date, 0) == 0)
			PlayerPrefsX.SetInt(AppEventManager.Inst.KEY_W_Date, Utils.ConvertToTimestamp(System.DateTime.UtcNow));
	}

	IEnumerator ShowTitle()
    {
        yield return new WaitForSeconds(3f);
        MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
        // The flag is set before Login, so the automatic login runs only on the first Android
        // launch while the flag stays stored, even if the login fails.
        if (Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("FirstGoogleLogin", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstGoogleLogin", 1);
            GPGSManager.Inst.Login();
        }
	}
}
