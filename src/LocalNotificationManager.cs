using Assets.SimpleAndroidNotifications;
using System;
using UnityEngine;

public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
    public LocalNotificationManager() { }


    // Use this for initialization
    void Start()
    {
        Init_Notification();
    }

    void Init_Notification()
    {
    }

    string GetNotiString()
    {
        // The upper bound is exclusive, so rand is 0 or 1 and each message is picked about half
        // the time.
        int rand = UnityEngine.Random.Range(0, 2);

        string str = string.Empty;

        switch (rand)
        {
            case 0:
                str = LocalizingStringManager.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_1");
                break;
            case 1:
                str = LocalizingStringManager.Inst.GetLangValue("LOCAL_PUSH_48H_OR_72H_2");
                break;
        }
        return str;
    }

    void SetNotification()
    {
        // Comeback reminders, 48 and 72 hours after leaving.
        string title = LocalizingStringManager.Inst.GetLangValue("APP_NAME");
        ScheduleNotification(0, title, title, GetNotiString(), 48 * 60 * 60);
        ScheduleNotification(1, title, title, GetNotiString(), 72 * 60 * 60);
    }


    void ScheduleNotification(int id, string ticker, string title, string body, int second)
    {
        // Each call gets a random Id, so schedules never replace each other. CancelAllNotification
        // is how earlier ones are removed.
        var notificationParams = new NotificationParams
        {
            Id = UnityEngine.Random.Range(0, int.MaxValue),
            Delay = System.TimeSpan.FromSeconds(second),
            Title = title,
            Message = body,
            Ticker = ticker,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Bell,
            SmallIconColor = new Color(0, 0.5f, 0),
            LargeIcon = "app_icon"

            // You can specify a custom drawable asset that will be used as the notification's icon by passing asset's name to the LargeIcon parameter.
            // You must put that asset into the 'Plugins/Android/res/drawable' folder (create one if it doesn't exists).
        };

        NotificationManager.SendCustom(notificationParams);
    }

    void CancelAllNotification()
    {
        NotificationManager.CancelAll();
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // Losing focus replaces any earlier schedule with a fresh one. Regaining focus cancels
        // everything, so nothing fires during play.
        if (focusStatus == false)
        {
            CancelAllNotification();
            SetNotification();
        }
        else
        {
            CancelAllNotification();
        }

    }

    void OnApplicationQuit()
    {
        // Quitting schedules the same way as losing focus.
        CancelAllNotification();
        SetNotification();
    }

}
