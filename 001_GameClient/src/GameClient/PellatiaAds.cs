/*
 * Fetches in-house ads from an ad platform over HTTP, decides by weekday and hour whether ads may
 * show, and loads each ad's picture and a QR code of its link. PellatiaAds posts the app id and
 * device id through RequestAPI, which unwraps the platform's code, msg and data reply, and it
 * keeps the latest ad as AdInfo. PellatiaAdInfo loads its image, cached under a per-ad path, and
 * claims the ad's reward through the same request helper. AdShowTime turns the AdHideTime config
 * into the days and hours during which IsShow reports false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using XPlugin;
using XPlugin.Data.Json;
using XPlugin.QR;
using static XPlugin.Data.Json.JObject;
using XPlugin.Update;
namespace GameClient
{
    /// <summary>
    /// 轻广告获取
    /// </summary>
    public class AdShowTime
    {
        //SunDay=0,Monday=1,Tuesday=2,Wednesday=3,Thursday=4,Friday=5,Saturday=6
        public DateTime StartDate;
        public DateTime EndDate;

        public int StartDay;
        public int EndDay;

        public int StartHour;
        public int EndHour;

        public bool IsSatShow;
        public bool IsSunShow;


        private List<int> weekDays;
        private List<int> allWeekDays;

        /// <summary>
        /// Expects [[startDay, endDay], [startHour, endHour]], with days numbered 0 for Sunday
        /// through 6 for Saturday as in DayOfWeek. StartDate, EndDate and the weekend flags are not
        /// set here.
        /// </summary>
        public AdShowTime(JArray jArray)
        {
            StartDay = jArray[0].OptArray()[0].AsInt();
            EndDay = jArray[0].OptArray()[1].AsInt();
            StartHour = jArray[1].OptArray()[0].AsInt();
            EndHour = jArray[1].OptArray()[1].AsInt();

            weekDays = new List<int>();        
            // This Monday-first order decides where a day range wraps in GetWeekDays.
            allWeekDays = new List<int> { 1, 2, 3, 4, 5, 6, 0 };
        }

        /// <summary>
        /// Recomputes the day list on every read. It returns false only when today is in the range
        /// and the hour is at least StartHour and below EndHour. For example, hours 9 and 18 hide
        /// ads from 09:00 to 17:59, and a StartHour not below EndHour never hides them.
        /// </summary>
        public bool IsShow
        {
            get
            {
                GetWeekDays(StartDay, EndDay);
                if (weekDays.Contains((int)DateTime.Now.DayOfWeek))
                {
                    if (DateTime.Now.Hour >= StartHour && DateTime.Now.Hour< EndHour)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Ranges run forward through Monday to Sunday and wrap when the end comes first. For
        /// example, start 5 (Friday) and end 1 (Monday) are indexes 4 and 0, which gives {1, 5, 6,
        /// 0}. Start 0 and end 1 also wrap, giving {1, 0}.
        /// </summary>
        private void GetWeekDays(int startDay, int endDay)
        {
            weekDays.Clear();
         
            int startIndex = allWeekDays.IndexOf(startDay);
            int endIndex = allWeekDays.IndexOf(endDay);
            if (endIndex < startIndex)
            {
                for (int i = 0; i <= endIndex; i++)
                {
                    weekDays.Add(allWeekDays[i]);
                }
                for (int i = startIndex; i < allWeekDays.Count; i++)
                {
                    weekDays.Add(allWeekDays[i]);
                }
            }
            else
            {
                for (int i = startIndex; i <= endIndex; i++)
                {
                    weekDays.Add(allWeekDays[i]);
                }
            }
        }
    }

    public class PellatiaAdInfo : IToJson
    {
        /// <summary>
        /// 广告Id
        /// </summary>
        public int ID;
        /// <summary>
        /// 当前广告类型
        /// </summary>
        public PellatiaAdType ADType;
        /// <summary>
        /// 指向的地址
        /// </summary>
        public string ADUrl;
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUrl;
        public bool IsRewarded;

        public Texture2D ADTexture;
        public Texture2D QRCodeTexture;

        private string texturePath;
        /// <summary>
        /// The id, type, url and img keys are read with As calls, while rewarded defaults to false.
        /// texturePath gives each ad id its own cache file under persistentDataPath/ADImages.
        /// </summary>
        public PellatiaAdInfo(JObject json)
        {
            ID = json["id"].AsInt();
            ADType = json["type"].AsEnum<PellatiaAdType>();
            ADUrl = json["url"].AsString();
            ImageUrl = json["img"].AsString();
            IsRewarded = json["rewarded"].OptBool(false);
            texturePath = $"{Application.persistentDataPath}/ADImages/{ID}";
        }

        /// <summary>
        /// Writes the type as its int value under the constructor's keys, so the constructor can
        /// parse the output back.
        /// </summary>
        public JObject ToJson()
        {
            return new JObject
            {
                {"id",ID },
                {"type",(int)ADType },
                {"url",ADUrl },
                {"img",ImageUrl },
                {"rewarded",IsRewarded },
            };
        }
        private const string BASE_URL = "https://open.adplatform.example";

        /// <summary>
        /// 领取奖励
        /// </summary>
        /// <param name="onDone"></param>
        public void GetReward(Action<bool> onDone = null)
        {
            var form = new WWWForm();
            form.AddField("app_id", Client.Ins.Config.PellatiaAppID);
            form.AddField("udid", Client.Ins.Native.GetDeviceID());
            form.AddField("adv_id", ID);

            var url = $"{BASE_URL}/api/Adv/get_adv_reward";
            PellatiaAds.RequestAPI(form, url, (bool ret, JToken data, string error) =>
            {
                if (ret)
                {
                    // Set on any successful response, even when "reward" is false. ShowPellatiaAd
                    // will then fetch a new ad.
                    IsRewarded = true;
                    onDone?.Invoke(data["reward"].AsBool());
                }
                else
                {
                    global::CommonTip.Show(error, false);
                    onDone?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// 获取广告图片
        /// </summary>
        /// <param name="onDone"></param>
        public void LoadADTextureAysnc(Action onDone = null)
        {
            // Returns early, still calling onDone, when a texture is already loaded or there is no
            // image URL.
            if (ADTexture != null || string.IsNullOrEmpty(ImageUrl))
            {
                onDone?.Invoke();
                return;
            }

            UResources.LoadAssetAsync(texturePath, ImageUrl, (WWW www) =>
            {
                SetPic(www);
                onDone?.Invoke();
            });
        }

        public void LoadADTexture()
        {
            // Uses the same early return as the async loader.
            if (ADTexture != null || string.IsNullOrEmpty(ImageUrl))
            {
                return;
            }
            var texture = UResources.LoadAsset(texturePath, ImageUrl);
            SetPic(texture);
        }

        private void SetPic(WWW www)
        {
            // On success it stores the texture, builds the QR code and saves the download to
            // texturePath. On failure it only logs, leaving ADTexture null so a later load tries
            // again.
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                ADTexture = www.texture;
                MergeQRCode();
                UResources.SaveAsset(texturePath, ImageUrl, www);
            }
            else
            {
                Debug.LogError($"Download Texture Fail! Error:{www.error}");
            }
        }
        /// <summary>
        /// 合并二维码
        /// </summary>
        private void MergeQRCode()
        {
            // Only encodes ADUrl as a separate black-on-white QR texture; ADTexture itself is not
            // changed. It runs only when a picture has loaded and there is a URL.
            if (string.IsNullOrEmpty(ADUrl) || ADTexture == null)
            {
                return;
            }
            QRCodeTexture = QRGenerator.EncodeString(ADUrl, Color.black, Color.white);
        }
    }
    public class PellatiaAds
    {
        private const string BASE_URL = "https://open.adplatform.example";
        public PellatiaAdInfo AdInfo;
        private AdShowTime ShowTime;

        public bool IsShow
        {
            get
            {
                // Builds a fresh AdShowTime from config on each read. With no AdHideTime config,
                // ads are always allowed.
                if (Client.Ins.Config.AdHideTime == null || Client.Ins.Config.AdHideTime.IsNone)
                {
                    return true;
                }
                ShowTime = new AdShowTime(Client.Ins.Config.AdHideTime);
                return ShowTime.IsShow;
            }
        }
        public void Init()
        {
            // Until this request answers successfully, AdInfo stays null.
            GetAd(null);
        }
        /// <summary>
        /// 请求广告
        /// </summary>
        /// <param name="onDone"></param>
        public void GetAd(Action<bool, PellatiaAdInfo, string> onDone = null)
        {
            // On success AdInfo is replaced by the new ad before onDone runs. On failure the
            // previous AdInfo is kept and onDone gets null.
            var form = new WWWForm();
            form.AddField("app_id", Client.Ins.Config.PellatiaAppID);
            form.AddField("udid", Client.Ins.Native.GetDeviceID());
            var url = $"{BASE_URL}/api/Adv/get_adv";

            RequestAPI(form, url, (bool ret, JToken data, string error) =>
            {
                if (ret)
                {
                    AdInfo = new PellatiaAdInfo(data.AsObject());
                    onDone?.Invoke(true, AdInfo, error);
                }
                else
                {
                    onDone?.Invoke(false, null, error);
                }
            });
        }

        /// <summary>
        /// Posts the form and, when it completes, reports false with a message for a transport
        /// error, an unparsable body or a code other than 1; a bad code uses the platform's msg
        /// text. Code 1 reports true with the data field. Exceptions in the handler are logged and
        /// reported as a failure carrying their message.
        /// </summary>
        public static void RequestAPI(WWWForm form, string url, Action<bool, JToken, string> onDone)
        {
            UnityWebRequest req = UnityWebRequest.Post(url, form);
            req.SendWebRequest().completed += (AsyncOperation op) =>
            {
                try
                {
                    if (req.error == null)
                    {
                        JObject json = JObject.OptParse(req.downloadHandler.text);
                        if (json == null)
                            onDone(false, null, "返回值为空");
                        else if (json["code"].AsInt() != 1)
                            onDone(false, null, json["msg"].AsString());
                        else
                            onDone(true, json["data"], string.Empty);
                    }
                    else
                    {
                        Debug.LogError(req.error);
                        onDone(false, null, req.error);
                    }
                }
                catch (Exception e) { onDone?.Invoke(false, null, e.Message); Debug.LogException(e); }
            };
        }
    }
}
