// Stand-in for Unity's UnityEngine.Pool.ObjectPool<T>, UnityEngine.Profiling.Profiler and the local
// notification calls of UnityEngine.iOS (engine host, not rebuilt). Notifications have no device here:
// they are kept in a list and logged, never shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    /// <summary>A stack of released items; Get reuses one or makes a new one with createFunc.</summary>
    public class ObjectPool<T> : IDisposable where T : class
    {
        readonly Stack<T> m_Stack = new Stack<T>();
        readonly Func<T> m_Create;
        readonly Action<T> m_OnGet, m_OnRelease, m_OnDestroy;
        readonly bool m_CollectionCheck;
        readonly int m_MaxSize;

        /// <summary>
        /// maxSize is not checked, so zero or a negative value makes every Release hand the item to
        /// actionOnDestroy, where Unity throws ArgumentException for maxSize of 0 or less;
        /// defaultCapacity is ignored.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException("createFunc");
            m_Create = createFunc; m_OnGet = actionOnGet; m_OnRelease = actionOnRelease; m_OnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck; m_MaxSize = maxSize;
        }


        public T Get()
        {
            T item;
            if (m_Stack.Count == 0) item = m_Create();
            else item = m_Stack.Pop();
            if (m_OnGet != null) m_OnGet(item);
            return item;
        }

        public void Release(T element)
        {
            if (m_CollectionCheck && m_Stack.Count > 0 && m_Stack.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            if (m_OnRelease != null) m_OnRelease(element);
            if (m_Stack.Count < m_MaxSize) m_Stack.Push(element);
            else if (m_OnDestroy != null) m_OnDestroy(element);
        }

        public void Clear()
        {
            if (m_OnDestroy != null) foreach (T item in m_Stack) m_OnDestroy(item);
            m_Stack.Clear();
        }

        public void Dispose() { Clear(); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// BeginSample and EndSample record nothing here, whereas Unity marks a named sample in the
        /// Profiler (in the editor and development builds).
        /// </summary>
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.iOS
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }
    public enum CalendarIdentifier { GregorianCalendar = 0 }
    public enum CalendarUnit { Era = 2, Year = 4, Month = 8, Day = 16, Hour = 32, Minute = 64, Second = 128, Week = 256 }

    public sealed class LocalNotification
    {
        public static string defaultSoundName { get { return "default"; } }
        public DateTime fireDate { get; set; }
        public string alertTitle { get; set; }
        public string alertBody { get; set; }
        public int applicationIconBadgeNumber { get; set; }
        public bool hasAction { get; set; }
        public CalendarIdentifier repeatCalendar { get; set; }
        public CalendarUnit repeatInterval { get; set; }
        public string soundName { get; set; }
    }

    public static class NotificationServices
    {
        public static void RegisterForNotifications(NotificationType notificationTypes) { }
        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            Debug.Log("Local notification scheduled: " + notification.alertTitle + " at " + notification.fireDate);
        }
        public static void PresentLocalNotificationNow(LocalNotification notification) { }
        public static void CancelAllLocalNotifications() { }
        public static void ClearLocalNotifications() { }
    }
}
