/*
 * Notification callback data: an integer ID and a data string.
 */
using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}
