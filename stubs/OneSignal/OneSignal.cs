// Stand-in for the OneSignal Unity SDK: registers the device with the push service and posts notifications to it.
// ONESIGNAL_URL is the push service's address (stubs/cms serves it), http://127.0.0.1:5080 by default.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public static OSInFocusDisplayOption inFocusDisplayType;
    static string userid;
    static bool subscribed;
    static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    public class UnityBuilder
    {
        /// <summary>
        /// The handler is dropped in this stub and never called, unlike the OneSignal SDK, which
        /// calls it when the user opens a notification.
        /// </summary>
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            return this;
        }

        // registers the device: the push service gives it its player id
        public void EndInit()
        {
            post("players", new Dictionary<string, object>(), response => userid = response["id"].ToString(), response => Debug.Log("OneSignal: " + json(response)));
        }
    }

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder();
    }

    public static void SetSubscription(bool enable)
    {
        subscribed = enable;
    }

    // an observer attached after the device registered still hears of its player id
    public static event SubscriptionObservable subscriptionObserver
    {
        // The handler is not kept: it is called at once only if a player id is already known, and
        // never on later changes, unlike the OneSignal SDK, which calls observers whenever the
        // subscription changes.
        add
        {
            if (userid != null)
            {
                value(new OSSubscriptionStateChanges { to = new OSSubscriptionState { userId = userid, subscribed = subscribed } });
            }
        }
        remove
        {
        }
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        post("notifications", data, response => onSuccess(response), response => onFailure(response));
    }

    static string json(object o) => OneSignalPush.MiniJSON.Json.Serialize(o);

    static void post(string path, object body, Action<Dictionary<string, object>> success, Action<Dictionary<string, object>> failure)
    {
        Dictionary<string, object> response;
        bool ok = false;
        try
        {
            string url = (Environment.GetEnvironmentVariable("ONESIGNAL_URL") ?? "http://127.0.0.1:5080") + "/" + path;
            HttpResponseMessage r = client.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json(body), Encoding.UTF8, "application/json") });
            ok = r.IsSuccessStatusCode;
            response = JsonSerializer.Deserialize<Dictionary<string, object>>(r.Content.ReadAsStream());
        }
        catch (Exception e)
        {
            response = new Dictionary<string, object> { ["error"] = e.Message };
        }
        if (ok)
        {
            success(response);
        }
        else
        {
            failure(response);
        }
    }
}

public class OSNotificationOpenedResult
{
}

public class OSSubscriptionState
{
    public string userId;
    public bool subscribed;
}

public class OSSubscriptionStateChanges
{
    public OSSubscriptionState to;
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }
    }
}
