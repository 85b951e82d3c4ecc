/*
 * Posts session logs to a game log server: a "first" open log once the advertising ID request
 * settles, a "resume" log when the app returns after more than 30 minutes paused, and a payment
 * log per purchase through SendInAppLog. Each request serializes a body object with JsonUtility
 * and sends it as the single form field reqData. The advertising ID is kept in a static field so
 * that the static payment log can read it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so that JsonUtility writes these fields when they are nested inside a request body.
/// </summary>
[Serializable]
public class NetReqCommon
{
    public string platform = "android";
    public string project = "pt";
    /// <summary>
    /// Overwritten with SystemInfo.deviceUniqueIdentifier before every send.
    /// </summary>
    public string deviceId = "test";
    public string adId = string.Empty;
    public string byEvent = string.Empty;

    public NetReqCommon() { }
}

[Serializable]
public class NetReqInAppLogData
{
    public string price = string.Empty;
    public string order_id = string.Empty;
    public string receipt = string.Empty;
    public NetReqInAppLogData() { }
}


[Serializable]
public class NetReqBody
{
    public NetReqCommon COMMON = new NetReqCommon();
    public NetReqBody() { }
}

public class NetReqBodyInAppLog{
    public NetReqCommon COMMON = new NetReqCommon();
    public NetReqInAppLogData DATA = new NetReqInAppLogData();
}

public class GameServerLogManager : MonoBehaviour
{
    public static readonly string Url = "https://gamelog.example/log_ng/";
    /// <summary>
    /// Null until the advertising ID callback runs, so logs built earlier are sent without it.
    /// </summary>
    public static string AdvertisingID;

    /// <summary>
    /// Starts at component creation, so a resume with no recorded pause measures from that moment.
    /// </summary>
    System.DateTime lastSessionTime = System.DateTime.Now;

    void Start()
    {
        Application.AdvertisingIdentifierCallback callback =
            (string advertisingId, bool trackingEnabled, string error) =>
        {
            Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
            AdvertisingID = advertisingId;

            //Send 1st Open Log
            StartCoroutine(connectGameServer(true));
        };
        // The advertising ID arrives asynchronously, so the open log waits for it; a platform
        // without one never calls back and sends the open log at once.
        if (!Application.RequestAdvertisingIdentifierAsync(callback))
            StartCoroutine(connectGameServer(true));

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID"); // your app ID in iTunes
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            // 앱 복귀시
            // 30분 이상 경과하였을 경우 로그 전달
            if((DateTime.Now - lastSessionTime).TotalMinutes > 30f)
            {
                StartCoroutine(connectGameServer(false));
            }
        }
        else
        {
            lastSessionTime = System.DateTime.Now;
        }
    }

    IEnumerator connectGameServer(bool isAppStart)
    {
        NetReqBody reqBody = new NetReqBody();
        // byEvent tells the server which trigger produced this log.
        reqBody.COMMON.byEvent = isAppStart ? "first" : "resume";
        reqBody.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
        reqBody.COMMON.adId = GameServerLogManager.AdvertisingID;

        Debug.Log(JsonUtility.ToJson(reqBody));

        WWWForm form = new WWWForm();
        form.AddField("reqData", JsonUtility.ToJson(reqBody));
        WWW www = new WWW(Url, form);

        yield return www;
        // Success needs no handling; only an error is logged.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }


    public static void SendInAppLog(string order_id, string price, string receipt)
    {
        NetReqBodyInAppLog reqBody = new NetReqBodyInAppLog();
        reqBody.COMMON.byEvent = string.Empty;
        reqBody.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
        reqBody.COMMON.adId = GameServerLogManager.AdvertisingID;

        reqBody.DATA.price = price;
        reqBody.DATA.order_id = order_id;
        reqBody.DATA.receipt = receipt;

        WWWForm form = new WWWForm();
        form.AddField("reqData", JsonUtility.ToJson(reqBody));

        Debug.Log(JsonUtility.ToJson(reqBody));
        
        // Starts the request without a coroutine, so no response is read here.
        WWW www = new WWW(GameServerLogManager.Url + "payment", form);
    }

}
