/*
 * Holds the timing for floating ad bubbles and stars: a refresh deadline, a first-of-day flag, a
 * miss counter from 0 to 3 that drives the video chance, star counts and the last create time.
 * Every property setter also calls Client.Ins.SetAndSaveLocalUploadTime with Client.Ins.Flotage,
 * which the TodayColorfulStarGotCount field does not. State is restored from JSON or protobuf, and
 * EventOnTomorrow resets the daily values.
 */
using System;
using System.Collections.Generic;
using Auth;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class FloaterModule : BaseModule
    {
        /// <summary>
        /// The chance in percent of a video bubble, indexed by GeneratedNumber. GeneratedNumber has
        /// to stay within 0 to 3.
        /// </summary>
        private int[] VideoProbability = new[] { 0, 50, 75, 100 };
        bool firstCreate = true;
        private long refreshTime;
        private int generatedNumber;
        private int _commonStarGotCount;// 当日已获取普通星星数量
        private int _colorfulStarGotCount;// 当日已获取彩虹星星数量
        public int TodayColorfulStarGotCount=0;//当日点击彩虹星星次数
        private long createTime;


        public long RefreshTime { get => refreshTime; set { refreshTime = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }
        public bool FirstCreate { get => firstCreate; set { firstCreate = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }
        public int GeneratedNumber { get => generatedNumber; set { generatedNumber = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }
        public int CommonStarGotCount { get => _commonStarGotCount; set { _commonStarGotCount = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }
        public int ColorfulStarGotCount { get => _colorfulStarGotCount; set { _colorfulStarGotCount = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }
        public long CreateTime { get => createTime; set { createTime = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Flotage); } }

        /// <summary>
        /// 广告气泡列表
        /// </summary>
        public List<FlotageData> FlotagesList = new List<FlotageData>();
        
        /// <summary>
        /// The daily reset handler is registered after the table is loaded.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["AdsFlotage"].GetReader();
            while (reader.Read())
            {
                var data = new FlotageData(reader);
                FlotagesList.Add(data);
            }
            cb?.Invoke();
            
            GameModule.EventOnTomorrow.Register(OnRefreshInfo);
        }

        public void InitJson(JObject json)
        {
            RefreshTime = json["RefreshTime"].OptLong();
            // When First is missing it defaults to 1, so a fresh save begins with a first create.
            FirstCreate = json["First"].OptInt(1) != 0;
            CreateTime = json["CreateTime"].OptLong();
            GeneratedNumber = json["CreateNum"].OptInt();
            ColorfulStarGotCount = json["DecNum"].OptInt();
            TodayColorfulStarGotCount = json["TodayColorNum"].OptInt();
            CommonStarGotCount = json["CommonStarNum"].OptInt();
            // A counter of 4 or more is reset to 0 so it can index VideoProbability.
            if (GeneratedNumber >= 4) GeneratedNumber = 0;
            // A deadline that has passed is replaced by now plus CreateNewItemTime.
            if (RefreshTime <= DateTime.Now.ToTimeStamp())
            {
                GetRefreshTime();
            }
        }

        public void Ready()
        {

        }

        public void Destroy()
        {

        }

        public EDataType GetDataType() => EDataType.GameData;

        public string ToJsonKey()
        {
            return "FlyGoodsTime";
        }

        public JObject ToJsonValue()
        {
            var json = new JObject()
            {
                { "RefreshTime", RefreshTime },
                { "First", FirstCreate ? 1 : 0 },
                { "CreateNum", GeneratedNumber },
                { "CreateTime", CreateTime },
                { "DecNum", ColorfulStarGotCount },
                {"TodayColorNum",TodayColorfulStarGotCount },
                { "CommonStarNum", CommonStarGotCount }
            };
            return json;
        }

        public void InitProtobuf(ByteString msg)
        {
            // When msg is present, First starts false, so only the saved value can set it.
            PbFlyGoodsTime data = new PbFlyGoodsTime()
            {
                First = msg == null,
            };
            if (msg != null) data.MergeFrom(msg);
            RefreshTime = data.RefreshTime;
            FirstCreate = data.First;
            CreateTime = data.CreateTime;
            GeneratedNumber = data.CreateNum;
            ColorfulStarGotCount = data.DecNum;
            TodayColorfulStarGotCount = data.TodayColorNum;
            CommonStarGotCount = data.CommonStarNum;
            if (GeneratedNumber >= 4) GeneratedNumber = 0;
            if (RefreshTime <= DateTime.Now.ToTimeStamp()) GetRefreshTime();
        }

        public IMessage ToProtobuf()
        {
            return new PbFlyGoodsTime()
            {
                RefreshTime = this.RefreshTime,
                First = this.FirstCreate,
                CreateNum = this.GeneratedNumber,
                CreateTime = this.CreateTime,
                DecNum = this.ColorfulStarGotCount,
                TodayColorNum = this.TodayColorfulStarGotCount,
                CommonStarNum = CommonStarGotCount
            };
        }

        public void Clear()
        {
        }

        public void GetRefreshTime()
        {
            RefreshTime = GetRefreshNewFlyGoodsIntervalTime();
        }

        /// <summary>
        /// The time left until RefreshTime, in ToTimeStamp units. It is negative once the deadline
        /// has passed.
        /// </summary>
        public long GetCanCreateTime()
        {
            return RefreshTime - DateTime.Now.ToTimeStamp();
        }

        public long GetRefreshNewFlyGoodsIntervalTime()
        {
            return DateTime.Now.ToTimeStamp() + Client.Ins.Config.CreateNewItemTime;
        }

        /// <summary>
        /// Checks and consumes in one call. It returns true only when more than CreateNewItemTime
        /// has passed since CreateTime, the active scene is "TileScene" and no goods are currently
        /// counted. It then sets CreateTime to now, so an immediate second call returns false.
        /// </summary>
        public bool IsFloaterCanRefresh()
        {
            if (SUtility.Stamp_NowDateTime - CreateTime > Client.Ins.Config.CreateNewItemTime)
            {
                if (SceneManager.GetActiveScene().name.Equals("TileScene") && FloaterManager.CreateGoodsCount <= 0)
                {
                    CreateTime = SUtility.Stamp_NowDateTime;
                    return true;
                }
            }
            return false;
        }

        public int GetNextCreateTime()
        {
            // The interval is 300 below 20 common stars and 360 from 20 on, minus the time
            // elapsed. For example, 20 stars and 100 elapsed gives 260. The result can be
            // negative.
            return (int)((CommonStarGotCount < 20 ? 300 : 360) - (SUtility.Stamp_NowDateTime - CreateTime));
        }

        /// <summary>
        /// The first call after a reset always succeeds. After that, a roll from 0 to 99 succeeds
        /// when it is below VideoProbability[n]: n=0 never, n=1 50%, n=2 75%, n=3 always. A success
        /// resets n and a miss increments it, so at most four calls separate two successes.
        /// </summary>
        public bool GetVideoGoodsBubble()
        {
            if (FirstCreate)
            {
                FirstCreate = false;
                GeneratedNumber = 0;
                return true;
            }
            var fencplayPlayer = UnityEngine.Random.Range(0, 100);
            if (VideoProbability[GeneratedNumber] > fencplayPlayer)
            {
                GeneratedNumber = 0;
                return true;
            }
            else
            {
                SetNewGenerated();
            }

            return false;
        }

        public void SetNewGenerated()
        {
            // Wraps to 0 after 3. GetVideoGoodsBubble itself never reaches the wrap, because n=3
            // always succeeds there.
            GeneratedNumber++;
            if (GeneratedNumber >= 4)
            {
                GeneratedNumber = 0;
            }
        }

        /// <summary>
        /// The daily reset leaves ColorfulStarGotCount and CommonStarGotCount unchanged.
        /// </summary>
        private void OnRefreshInfo(ClientEvent clientEvent, object[] args)
        {
            FirstCreate = true;
            GeneratedNumber = 0;
            TodayColorfulStarGotCount = 0;
        }
        /// <summary>
        /// Returns false once 3 colorful stars have been tapped today. Otherwise it is always true
        /// while ColorfulStarGotCount is below 3, and true 25% of the time after that.
        /// </summary>
        public bool CanCreateColorfulStar()
        {
            if (TodayColorfulStarGotCount >= 3)
            {
                return false;
            }
            if (ColorfulStarGotCount < 3)//如果今天没达到3个
            {
                return true;
            }
            else
            {
                if (UnityEngine.Random.Range(0, 1f) < 0.25f)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
