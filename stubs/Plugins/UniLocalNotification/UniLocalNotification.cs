// Stand-in for the UniLocalNotification local-notification plug-in: nothing is shown on a device; it logs
// what was asked and keeps the scheduled notifications in memory (Scheduled).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UniLocalNotification
{
    public class Notification
    {
        public Enum id;
        public int delaySeconds;
        public string message;
        public string title;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void Initialize()
    {
        Debug.Log("[UniLocalNotification] Initialize");
    }

    public static void Register(int delaySeconds, string message, string title, Enum id)
    {
        Debug.Log(string.Format("[UniLocalNotification] Register {0} in {1} s: {2} {3}", id, delaySeconds, title, message));
        Scheduled.Add(new Notification { id = id, delaySeconds = delaySeconds, message = message, title = title });
    }

    public static void Cancel(Enum id)
    {
        Debug.Log("[UniLocalNotification] Cancel " + id);
        Scheduled.RemoveAll(n => n.id.Equals(id));
    }
}
