using System;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class NotificationInfo
    {
        public string Title;
        public string Message;
        public NotificationTime Time;
    }

    public class NotificationTime
    {
        public int Hour = -1;
        public int Minute = -1;
        public int Second = -1;
        public int AddSecond;
        
        /// <summary>
        /// 转换日期格式
        /// </summary>
        /// <returns></returns>
        public DateTime ToDateTime()
        {
            if (this.AddSecond != 0)
            {
                return DateTime.Now.AddSeconds(AddSecond);
            }
            if (Hour == -1)
            {
                Hour = DateTime.Now.Hour;
            }

            if (Minute == -1)
            {
                Minute = 0;
            }

            if (Second == -1)
            {
                Second = 0;
            }
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Hour, Minute, Second);
        }

        /// <summary>
        /// 转换成时间戳
        /// </summary>
        /// <returns></returns>
        public long ToTimeMillis()
        {
            var date = this.ToDateTime();
            var dateTime = new DateTimeOffset(date); //待转换为时间戳的时间
            Debug.LogError(dateTime.ToUnixTimeMilliseconds().ToString() +"   dateTime===");
            return dateTime.ToUnixTimeMilliseconds();//得到13位时间戳
        }
    }

    public class NotificationModule : BaseModule
    {
        List<NotificationInfo> RepeatDayMessage = new List<NotificationInfo>();

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
#if UNITY_IOS
            NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Sound | NotificationType.Badge);
#endif
            Clean();
            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {
        }

        public void Ready()
        {
            AddRepeat(new NotificationInfo()
            {
                Title = LocalizedUtil.T("GamePush_Title"),
                Message = LocalizedUtil.T("GamePush_Specify_1"),
                Time = new NotificationTime()
                {
                    Hour = 12,
                    Minute = 0,
                }
            });

            AddRepeat(new NotificationInfo()
            {
                Title =LocalizedUtil.T("GamePush_Title"),
                Message = LocalizedUtil.T("GamePush_Specify_2"),
                Time = new NotificationTime()
                {
                    Hour = 19,
                    Minute = 0,
                }
            });
            AddRepeat(new NotificationInfo()
            {
                Title = LocalizedUtil.T("GamePush_Title"),
                Message = LocalizedUtil.T("GamePush_Specify_3"),
                Time = new NotificationTime()
                {
                    Hour = 21,
                    Minute = 0,
                }
            });
        }

        public void TestPush(DateTime time)
        {
            AddRepeat(new NotificationInfo()
            {
                Title = LocalizedUtil.T("GamePush_Title"),
                Message = LocalizedUtil.T("GamePush_Specify_3"),
                Time = new NotificationTime()
                {
                    Hour = time.Hour,
                    Minute = time.Minute + 1,
                }
            });
        }

        public void Destroy()
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        public void Send(NotificationInfo info)
        {
            Schedule(info.Title, info.Message, info.Time);
        }

        public void AddRepeat(NotificationInfo info)
        {
            if (!RepeatDayMessage.Contains(info))
            {
                RepeatDayMessage.Add(info);
            }
        }

        public void Register()
        {
            Debug.Log(">>>Notification<<< Register: " + RepeatDayMessage.Count);
            if (RepeatDayMessage.Count > 0)
            {
                foreach (var info in RepeatDayMessage)
                {
                    Schedule(info.Title, info.Message, info.Time, true);
                }
            }
        }

        public void Clean()
        {
#if UNITY_IPHONE
            NotificationServices.PresentLocalNotificationNow(new LocalNotification { applicationIconBadgeNumber = -1 });
            NotificationServices.CancelAllLocalNotifications();
            NotificationServices.ClearLocalNotifications();
#endif
        }

        void Schedule(string title, string message, NotificationTime time, bool isRepeatDay = false)
        {
#if UNITY_IPHONE
            Debug.Log(">>>Notificaion<<<< Schedule title: " + title + " | message: " + message);
            var notification = new LocalNotification();
            notification.fireDate = time.ToDateTime();
            notification.alertTitle = title;
            notification.alertBody = message;
            notification.applicationIconBadgeNumber = 1;
            notification.hasAction = true;
            if (isRepeatDay)
            {
                notification.repeatCalendar = CalendarIdentifier.GregorianCalendar;
                notification.repeatInterval = CalendarUnit.Day;
            }

            notification.soundName = LocalNotification.defaultSoundName;
            NotificationServices.ScheduleLocalNotification(notification);
#endif
        }
    }
}
