/*
 * Acts as the client's persistent root object: it creates and owns an ordered list of modules,
 * initializes them from a JSON config table once the hot update has finished, and then gives each
 * module its saved state by data type (main game data, home data, the current sub-island stage,
 * and shared sub-island data) from either a local cache file or the server. Loading and saving
 * both go through each module's JSON key, so a module without a key is skipped by both. Four pairs
 * of local and server timestamp dictionaries, keyed by module key, decide the direction of sync. A
 * local stamp behind the server's triggers a download, and a local stamp ahead of it (or zero on
 * both sides) triggers a periodic upload, after which one side is copied onto the other so they
 * match. Create must come before Init, and InitInfo starts the save-data load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using XPlugin.Security;
using GameClient.SubItem;

namespace GameClient
{
    /// <summary>
    /// A single Client lives on a GameObject that survives scene loads; the static Ins points to
    /// the most recently created one until that one is destroyed.
    /// </summary>
    public class Client : MonoBehaviour
    {
        /// <summary>
        /// Path prefix for the config table loaded in StartInit; it is combined with "Data" and the
        /// ".json" extension.
        /// </summary>
        private const string cDataPathRoot = "Assets/_Client/sources/";
        /// <summary>
        /// Set by Create and cleared in OnDestroy only if it still points to the instance being
        /// destroyed.
        /// </summary>
        public static Client Ins { get; private set; }
        /// <summary>
        /// Becomes true once GameData modules have received their saved state through LoadInitJson
        /// or LoadInitProtobuf; CheckUploadData and the pause handler both wait for it.
        /// </summary>
        public bool Inited { get; protected set; }
        /// <summary>
        /// Same as Inited, but set when HomeData modules have been loaded.
        /// </summary>
        public bool InitedHome { get; protected set; }
        /// <summary>
        /// Set at the end of StartInit after every module has run InitData against the config table
        /// and then Ready; SetInitedValue can also change it directly.
        /// </summary>
        public bool LoadingInited { get; protected set; }
        /// <summary>
        /// These static shortcuts return false while no Client exists instead of failing on a null
        /// Ins.
        /// </summary>
        public static bool IsInited => Ins != null && Ins.Inited;
        public static bool IsLoadingInited => Ins != null && Ins.LoadingInited;

        #region 基础设施
        public static bool IsReload;  //重新加载
        public static bool IsLogin;  //已经登录了
        public static bool IsTestBuy; //是否在购买中
        #endregion

        /// <summary>
        /// Set in StartInit from whether the SaveData cache file exists at that moment; nothing in
        /// this class refreshes it later.
        /// </summary>
        public bool HaveLocalData;
        public bool UseLocalSubData;
        /// <summary>
        /// Holds the most recent exception caught by TrySaveData or DeleteData. StartInit clears it
        /// before loading and passes it to onDone; a failure recorded after that is kept here but
        /// not reported by this class.
        /// </summary>
        private Exception exception;

        #region 系统模块
        public ClientConfig Config;
        public NewNetWorkModule NewNetWork;
        public NativeModule Native;
        public EventModule Event;
        public AdsModule Ads;
        public IconModule Icon;
        public AnalytcsModule Analytcs;
        public LoginModule Login;
        public IAPModule IAP;
        public NotificationModule Notification;
        public WordFilterModule WordFilter;
        #endregion

        #region 数据模块
        public GameModule Game;
        public ItemModule Item;
        public BagModule Bag;
        public ExperienceModule Experience;
        public PlayerModule Player;
        public GuideModule Guide;
        public SpriteMapModule SpriteMap;
        public AchievementModule Achievement;
        public MergeForestGameModule MergeForest;
        public WorkerModule Worker;
        public RewardModule Reward;
        public TerrainBuildingModule TerrainBuilding;
        public OrderModule Order;
        public BookModule Book;
        public BoxModule Box;
        public BuildModule Build;
        public TaskModule Tasks;
        public ShopModule Shop;
        public MapLockCondModule MapLockCond;
        public MineralDepMoudle MineralDep;
        public PhysicalModule Physical;
        public FloaterModule Flotage;
        public HomeModel Home;
        public HomeStarDesignModule HomeStarDesign;
        public HomeCallForIdeasModules HomeCallForIdeas;
        public FriendModule Friend;
        public InventionModule SweetInvention;
        public DialogQueueModule DialogQueue;
        // 活动
        public ActivityModule Activity;
        //排行榜
        public PassCardModule PassCardModule;
        //主岛界面
        public SubIslandModule SubIsland;
        //副岛界面
        public SubPlayerModule SubPlayer;
        public SubItemModule SubItem ;//子活动的数据模块的实体在子活动的文件夹中
        //最佳故事
        public SubStoryModule SubStory;
        //体力管理
        public SubStaminaModule SubStamina;
        //子系统的任务
        public SubTaskModule SubTask;
        //子系统的背包
        public SubBagModule SubBag;
        //子系统的额外商店
        public global::SubItem.SubExShopItemModule SubExShopItem;
        //世界之树
        public TheTreeOfWorldModule WorldTree;
        //子系统的新手引导
        public SubGuideModule SubGuide;
        // 热更数据
        public ModUpdate Update; 
        //选择关卡
        public global::SubItem.SubChooseLevelModule SubChooseLevel;
        public MailModule Mail;
        //区域开发
        public FlagModule Flag;
        public SubFishingModule SubFishing;
        public VIPModule VIP;
        public DiscountGift.DiscountGiftModule DiscountGift;
        // 内置分包
        public CustomBundleModule CustomBundle;
        // 功能解锁
        public FeatureManualModule FeatureManual;
        public Guild.GuildModule Guild;
        #endregion
        /// <summary>
        /// Every module in creation order; InitData, Ready, loading, saving, upload collection and
        /// OnDestroy's cleanup all walk this list in that order.
        /// </summary>
        private readonly List<BaseModule> modList = new List<BaseModule>();
        private bool _isDelete;
        /// <summary>
        /// When true, TrySaveData writes nothing, which blocks every local save that goes through
        /// it; InitInfo sets it back to false.
        /// </summary>
        public bool NotSave;
        /// <summary>
        /// SNS account data from the last bind attempt, kept so ConfrimBindAccount can send the
        /// same data back to the server.
        /// </summary>
        private JObject _snsData;
        /// <summary>
        /// Startup load progress in points: GameData adds 50, and HomeData and the shared
        /// sub-island data add 25 each. Reaching 100 runs the post-load steps in LoadTileScene.
        /// </summary>
        public int TileSceneProgress;
        /// <summary>
        /// Sub-island entry progress; each of the two halves of LoadSubIslandData adds 50, so 100
        /// means both the shared data and the stage map are in place.
        /// </summary>
        public int LoadSubDataProgress;

        /// <summary>
        /// Records for each data type whether its modules hold loaded state. Saving, stamping and
        /// uploading for a type are skipped until its entry is true, and LeaveSubIsland sets the
        /// SubIsland entry back to false.
        /// </summary>
        public Dictionary<EDataType, bool> moduleInitedDic = new Dictionary<EDataType, bool>();

        /// <summary>
        /// Builds the persistent GameObject and attaches the component. Unity runs Awake during
        /// AddComponent, so Config is loaded and the upload timer is registered before this method
        /// returns.
        /// </summary>
        public static Client Create()
        {
            var s = new GameObject("Client");
            DontDestroyOnLoad(s);
            Ins = s.AddComponent<Client>();
            return Ins;
        }

        /// <summary>
        /// Lets outside code override LoadingInited without running initialization again.
        /// </summary>
        public void SetInitedValue(bool isInit)
        {
            LoadingInited = isInit;
        }

        /// <summary>
        /// Creates a module and records it in modList. MonoBehaviour modules become components on
        /// this GameObject and share its lifetime; any other module is a plain object built with
        /// its parameterless constructor. The call order in AddModules therefore sets the order of
        /// modList.
        /// </summary>
        protected void AddModule<T>(out T mod) where T : class, BaseModule, new()
        {
            var type = typeof(T);
            if (type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                mod = gameObject.AddComponent(type) as T;
            }
            else
            {
                mod = new T();
            }
            modList.Add(mod);
        }

        /// <summary>
        /// Variant for a concrete type known only at runtime. The instance is cast with "as T", so
        /// a type that cannot be assigned to T leaves mod null, and that null is still added to
        /// modList.
        /// </summary>
        protected void AddModule<T>(out T mod, Type type) where T : class, BaseModule
        {
            if (type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                mod = gameObject.AddComponent(type) as T;
            }
            else
            {
                mod = Activator.CreateInstance(type) as T;
            }
            modList.Add(mod);
        }

        /// <summary>
        /// Resets the startup progress counter and starts the loading coroutine. The guard checks
        /// Inited, which is set by the save-data load, not by the coroutine this method starts.
        /// </summary>
        public void Init(Action<Exception> onDone)
        {
            Debug.Log("客户端开始初始化");
            TileSceneProgress = 0;
            if (Inited)
            {
                return;
            }
            StartCoroutine(StartInit(onDone));
        }

        /// <summary>
        /// Waits for the hot update, creates all modules, and initializes them against the config
        /// table. A failed hot-update download is only reported as a stat event; loading continues
        /// afterwards.
        /// </summary>
        IEnumerator StartInit(Action<Exception> onDone = null)
        {
            // 等待热更完成
            // 热更完成前。不能开启加载流程，资源路径会变。
            yield return HotUpdate.Ins.StartLoad();

            // 模块添加
            AddModules();
            // Waits one frame after the modules are created before it reads files or the config
            // table.
            yield return null;
            if (HotUpdate.Ins.DownLoadError)
            {
                StatEvent.Load_Online_Hotfix_Failed.Trigger();
            }
            exception = null;

            // 是否存在本地文件
            HaveLocalData = CacheFile.IsFileExist(EFileType.SaveData.ToString());

            #region 加载游戏配置表
            // Reads the config table as a text asset and parses it into a JsonLiteDB that every
            // module reads in InitData. If the load returns null, txt1.text throws and the
            // coroutine ends without calling onDone.
            var txt1 = Util.GALTAVIOUtil.Load<TextAsset>(cDataPathRoot + "Data", ".json");
            var json1 = JObject.Parse(txt1.text);
            var db = new JsonLiteDB();
            db.Load(json1);
            #endregion

            // 加载本地数据
            modList.ForEachAsync((mod, fin) =>
            {
                // Each module receives the shared config DB and an empty JObject and must call fin
                // when it is done. The second lambda runs once ForEachAsync calls its completion
                // callback.
                mod.InitData(db, new JObject(), fin);
            }, () =>
            {
                // Ready runs for the modules only after the InitData pass has completed, so one
                // module's Ready can rely on the config data of the others.
                foreach (var mod in modList)
                {
                    mod.Ready();
                }
                if (exception == null)
                {
                    Debug.Log("[客户端]初始化完成");
                }
                else
                {
                    Debug.LogException(exception);
                }
                // LoadingInited is set even when an exception was recorded, so callers need to
                // check the exception passed to onDone.
                LoadingInited = true;
                onDone?.Invoke(exception);
            });
        }

        /// <summary>
        /// Gives each module of the given type its own sub-object of a saved JSON blob, chosen by
        /// the module's key. For example, a GameData module keyed "lv" receives json["lv"]. Modules
        /// without a key get nothing, and a key missing from the blob gives the module whatever
        /// OptObject returns for a missing value.
        /// </summary>
        public void LoadInitJson(JObject json, EDataType dataType = EDataType.GameData)
        {
            foreach (var mod in modList)
            {
                if (mod.GetDataType() == dataType)
                {
                    var key = mod.ToJsonKey();
                    if (key != null && key != "")
                        mod.InitJson(json[key].OptObject());
                }
            }
            // Only GameData and HomeData have dedicated flags, but every type, including SubIsland
            // and SubIslandRim, is marked in moduleInitedDic.
            if (dataType == EDataType.GameData)
                Inited = true;
            if (dataType == EDataType.HomeData)
                InitedHome = true;

            moduleInitedDic[dataType] = true;
        }

        /// <summary>
        /// Protobuf counterpart of LoadInitJson. Each module's entry in pb.Datas is a compressed
        /// byte string that is decompressed before InitProtobuf. A module with no entry is called
        /// with null, so its InitProtobuf has to handle the missing case.
        /// </summary>
        public void LoadInitProtobuf(Auth.PbData pb, EDataType dataType = EDataType.GameData) 
        {
            foreach (var mod in modList)
            {
                if (mod.GetDataType() == dataType)
                {
                    var key = mod.ToJsonKey();
                    if (!string.IsNullOrEmpty(key))
                    {
                        pb.Datas.TryGetValue(key, out var data);
                        if (data != null)
                        {
                            // Entries are compressed per module, as CheckUploadData builds them,
                            // on top of the whole-payload compression that the Get methods already
                            // undo.
                            data = Google.Protobuf.ByteString.CopyFrom(Utils.DecompressBytes(data.ToByteArray()));
                        }
                        Debug.Log($"加载模块 {key} pb数据：{data}");
                        mod.InitProtobuf(data);
                    }
                }
            }
            if (dataType == EDataType.GameData)
                Inited = true;
            if (dataType == EDataType.HomeData)
                InitedHome = true;

            moduleInitedDic[dataType] = true;
        }



        /// <summary>
        /// Tears the running game down and boots it again from InitialScene. Unity defers Destroy
        /// to the end of the frame, so Ins and its modules can still be used by the cleanup calls
        /// that follow the loop.
        /// </summary>
        public void RestartGame() {
            for (int i = 0; i < SceneManager.sceneCount; i++) {
                var gos = SceneManager.GetSceneAt(i).GetRootGameObjects();
                foreach (var go in gos) {
                    Destroy(go);
                }
            }
            Ins.Update.RemoveAllAssetBundle();
            Ins.Event.RemoveAll();
            ActivityModule.RemoverAllActivity();
            DestoryResidentModule();
            // Destroying the Client triggers OnDestroy, which destroys every module and clears
            // Ins, so a new Client has to be created before Init is called again.
            Destroy();
            SceneManager.LoadScene("InitialScene");
        }
        /// <summary>
        /// Deletes every file directly inside CacheFile.RootDir by passing its bare file name to
        /// CacheFile.DeleteFile; subdirectories are not touched because GetFiles lists only the top
        /// level here.
        /// </summary>
        public void DeleteLocalData()
        {
            List<string> list = new List<string>();
            foreach (var f in System.IO.Directory.GetFiles(CacheFile.RootDir))
            {
                var n = new System.IO.FileInfo(f).Name;
                list.Add(n);
            }
            foreach (var s in list)
            {
                CacheFile.DeleteFile(s);
            }
        }

        private void DestoryResidentModule() {//全局界面模块，置于关卡之下
            global::Game.CanvasNode.Ins.OnDestroyNode();
            global::Game.ManagerNode.Ins.OnDestroyNode();
            global::Game.UtilityNode.Ins.OnDestroyNode();
        }

        /// <summary>
        /// Public wrapper that destroys the Client's GameObject; OnDestroy then handles the module
        /// cleanup.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Runs once per Client before Init. CheckUploadData is registered with an interval of 120
        /// and does nothing until game data is loaded.
        /// </summary>
        private void Awake()
        {
            Config = ClientConfig.Load();
            Application.backgroundLoadingPriority = ThreadPriority.High;
            Utility.Ins.AddUpdateTimer(120f, CheckUploadData);
        }

        /// <summary>
        /// Each module's Destroy runs before Ins is cleared, so modules can still reach Client.Ins
        /// during their cleanup.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var mod in modList)
            {
                mod.Destroy();
            }
            if (Ins == this)
            {
                Ins = null;
            }
            Utility.Ins.RemoveUpdateTimer(10f, CheckUploadData);
        }

        /// <summary>
        /// Ignored until game data is loaded, because it uses the analytics, notification and
        /// player modules. On resume, analytics restarts, notifications are cleaned and
        /// OnResumeFromBackground is called on Player._strength; on pause, analytics ends and
        /// notifications are registered.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!IsInited)
            {
                return;
            }
            if (!pause)
            {
                Analytcs.OnStart();
                Notification.Clean();
                Player._strength.OnResumeFromBackground();
            }
            else
            {
                Analytcs.OnEnd();
                Notification.Register();
            }
        }

        private JObject _serverJson = new JObject();


        //客户端和服务器时间的同步

        //上次游戏上传时间(服务器)
        public readonly Dictionary<string, long> GameServerUploadTime = new Dictionary<string, long> { };

        //上次游戏上传时间(本地客户端)
        public readonly Dictionary<string, long> GameLocalUploadTime = new Dictionary<string, long> { };

        //上次家园上传时间(服务器)
        public readonly Dictionary<string, long> HomeServerUploadTime = new Dictionary<string, long> { };

        //上次家园上传时间(本地)
        public readonly Dictionary<string, long> HomeLocalUploadTime = new Dictionary<string, long> { };

        //上次副岛上传时间(服务器)
        public readonly Dictionary<string, long> SubLandServerUploadTime = new Dictionary<string, long> { };

        //上次副岛上传时间(本地)
        public readonly Dictionary<string, long> SubLandLocalUploadTime = new Dictionary<string, long> { };

        //上次副岛公用上传时间(服务器)
        public readonly Dictionary<string, long> SubLandInsideServerUploadTime = new Dictionary<string, long> { };

        //上次副岛公用上传时间(本地)
        public readonly Dictionary<string, long> SubLandInsideLocalUploadTime = new Dictionary<string, long> { };

        /// <summary>
        /// Entry point after login: player and VIP info come from the login JSON, saving is enabled
        /// again, and the save-data load starts.
        /// </summary>
        public void InitInfo(JObject json)
        {
            Player.InitInfo(json);
            VIP.InitInfo(json);
            NotSave = false;
            InitGameData();//每次登录，都需要初始化游戏数据
        }

        /// <summary>
        /// Returns the call-for-ideas module whenever a HomeCallForIdeasManager instance exists,
        /// and the star-design module otherwise. Both sit behind the same interface, so callers
        /// don't need to check which mode is active.
        /// </summary>
        public IHomeStarDesignModule HomeDesign
        {
            get
            {
                if (global::Game.HomeCallForIdeasManager.Ins != null)
                    return HomeCallForIdeas;
                return HomeStarDesign;
            }
        }

        /// <summary>
        /// Creates every module in a fixed order. Because modList keeps this order, a module listed
        /// earlier is visited before the later ones by every loop over modList.
        /// </summary>
        private void AddModules()
        {
            AddModule(out VIP);
            AddModule(out Native);
            AddModule(out Event);
            AddModule(out Ads);
            AddModule(out Analytcs);
            AddModule(out Icon);
            AddModule(out Flag);
            //Tasks统计东西
            AddModule(out Item);
            AddModule(out Login);
            AddModule(out IAP);
            AddModule(out Notification);
            AddModule(out WordFilter);
            AddModule(out Player);
            AddModule(out Experience);
            AddModule(out Bag);
            AddModule(out Guide);
            AddModule(out SpriteMap);
            AddModule(out MergeForest);
            AddModule(out Worker);
            AddModule(out Reward);
            AddModule(out TerrainBuilding);
            AddModule(out Order);
            AddModule(out Book);
            AddModule(out Box);
            AddModule(out Build);
            AddModule(out Tasks);
            AddModule(out MapLockCond);
            AddModule(out MineralDep);
            AddModule(out Physical);
            AddModule(out Flotage);
            AddModule(out Home);
            AddModule(out HomeStarDesign);
            AddModule(out HomeCallForIdeas);
            AddModule(out Friend);
            AddModule(out DialogQueue);
            AddModule(out Activity);
            AddModule(out PassCardModule);
            AddModule(out Game); //在AdsModule 、NativeModule之后创建
            AddModule(out Shop);
            AddModule(out SweetInvention);
            AddModule(out NewNetWork);
            AddModule(out SubItem);
            AddModule(out SubIsland);
            AddModule(out SubPlayer);
            AddModule(out SubStory);
            AddModule(out SubStamina);
            AddModule(out SubTask);
            AddModule(out SubBag);
            AddModule(out SubExShopItem);
            AddModule(out WorldTree);
            AddModule(out SubGuide);
            AddModule(out SubChooseLevel);
            AddModule(out Mail);
            AddModule(out SubFishing);
            AddModule(out DiscountGift);
            AddModule(out CustomBundle);
            AddModule(out FeatureManual);
            AddModule(out Guild);
        }

        public void SetGmDelete()
        {
            _isDelete = true;
        }

        /// <summary>
        /// fromApplicationPauseOrQuit only matters for GameData: it returns a dragged item to its
        /// old position before the save file is written.
        /// </summary>
        public void SaveLocalGameData(bool fromApplicationPauseOrQuit = false)
        {
            SaveLocalData(EDataType.GameData, fromApplicationPauseOrQuit);
        }

        public void SaveLocalHomeData()
        {
            SaveLocalData(EDataType.HomeData);
        }

        /// <summary>
        /// Collects the JSON value of every keyed module of the type and writes it to that type's
        /// cache file. Nothing is written until the type is marked loaded, so modules that never
        /// received saved state cannot overwrite an existing file.
        /// </summary>
        public void SaveLocalData(EDataType dataType, bool fromApplicationPauseOrQuit = false)
        {
            if (!(moduleInitedDic.ContainsKey(dataType) && moduleInitedDic[dataType]))
            {
                return;
            }
            var gameDateInit = moduleInitedDic.ContainsKey(EDataType.GameData) && moduleInitedDic[EDataType.GameData];
            // Shared sub-island data is also held back until main game data is loaded.
            if (dataType == EDataType.SubIslandRim && !gameDateInit)
                return;

            JObject json = new JObject();

            foreach (var mod in modList)
            {
                if (mod.GetDataType() == dataType)
                {
                    if (!string.IsNullOrEmpty(mod.ToJsonKey()))
                    {
                        var res = mod.ToJsonValue();
                        // A module whose ToJsonValue returns null is left out of the file, so on
                        // the next load that module's key is missing from the blob.
                        if (res != null)
                        {
                            json.Add(mod.ToJsonKey(), res);
                        }
                    }
                }
            }
            if (dataType == EDataType.GameData)
            {
                // DraggingItem is read from GameManager.Ins, so this branch needs the game manager
                // to exist whenever the flag is set.
                if (fromApplicationPauseOrQuit && global::Game.GameManager.Ins.DraggingItem != null)
                {
                    global::Game.GameManager.Ins.DraggingItem.BackToOldPos();
                }
                TrySaveData(EFileType.SaveData.ToString(), json);
            }
            if (dataType == EDataType.HomeData)
            {
                TrySaveData(EFileType.HomeData.ToString(), json);
            }

            // Stage maps are stored one file per stage, with the stage number appended to the file
            // name; for example, stage 3 writes SubIslandMap3. A stage of 0 or below writes
            // nothing.
            if (dataType == EDataType.SubIsland && Ins.SubIsland.CurrentStage > 0) 
            {
                TrySaveData(EFileType.SubIslandMap.ToString() + SubIsland.CurrentStage, json);
            }

            if (dataType == EDataType.SubIslandRim)
            {
                TrySaveData(EFileType.SaveDataSub.ToString(), json);
            }
        }

        public void SaveDataSub() {
            SaveLocalData(EDataType.SubIsland);
            SaveLocalData(EDataType.SubIslandRim);
        }

        /// <summary>
        /// Returns "{}" when the file cannot be read, so callers can parse the result as an empty
        /// object without a null check.
        /// </summary>
        public string TryGetFileData(string key)
        {
            string text;
            if (!CacheFile.Read(key, out text))
            {
                text = "{}";
            }
            return text;
        }

        /// <summary>
        /// Write failures are caught and kept in the exception field instead of being thrown, so a
        /// failed save does not interrupt its caller.
        /// </summary>
        public void TrySaveData(string key, JObject json)
        {
            if (NotSave)
            {
                return;
            }
            try
            {
                CacheFile.Save(key, json.ToString(), true);
            }
            catch (Exception e)
            {
                exception = e;
            }
        }

        /// <summary>
        /// Deletes a cache file if it exists; like TrySaveData, it stores any exception instead of
        /// throwing it.
        /// </summary>
        public void DeleteData(string key)
        {
            try
            {
                if (CacheFile.IsFileExist(key))
                {
                    CacheFile.DeleteFile(key);
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
        }

        public void QuickLogin()
        {
            OnClickVisitorLogin();
        }

        /// <summary>
        /// Logs out of the native SNS session first, then starts the bind flow for the named
        /// provider. Any type other than the three listed only logs out.
        /// </summary>
        public void BindAccount(string type)
        {
            Native.Logout();
            if (type == "Google")
            {
                OnGoogleBind();
            }
            else if (type == "Facebook")
            {
                OnFaceBookBind();
            }
            else if (type == "AppleId")
            {
                OnAppleBind();
            }
        }

        /// <summary>
        /// Each provider handler connects through the native layer, drops data that CheckSNSData
        /// rejects, tags valid data with the platform type string the server expects, and passes it
        /// to the private BindAccount.
        /// </summary>
        public void OnAppleBind()
        {
            Native.ConnectSNS("AppleId", (ret) =>
            {
                if (Native.CheckSNSData(ret))
                {
                    ret["type"] = "appstore";
                    BindAccount(ret);
                }
            });
        }

        public void OnGoogleBind()
        {
            Native.ConnectSNS("Google", (ret) =>
            {
                if (Native.CheckSNSData(ret))
                {
                    ret["type"] = "googleplay";
                    BindAccount(ret);
                }
            });
        }

        public void OnFaceBookBind()
        {
            Native.ConnectSNS("Facebook", (ret) =>
            {
                if (Native.CheckSNSData(ret))
                {
                    ret["type"] = "facebook";
                    BindAccount(ret);
                }
            });
        }

        /// <summary>
        /// Sends the SNS data to the server and acts on the returned state code. On success it
        /// stores the bind data and fires the bind event with true. On BindError it logs the error,
        /// stores the returned bind infos and fires the event with false. On BindTip it opens a
        /// dialog with the returned data. A missing state is read as Success, and a failed request
        /// does nothing.
        /// </summary>
        private void BindAccount(JObject data)
        {
            // Kept so that ConfrimBindAccount can send this same data again together with the
            // player's choice.
            _snsData = data;
            JObject json = new JObject();
            json.Add("data", data);
            NewNetWork.Req("User.bindAccount", json, false, (HttpResp ret) =>
            {
                //检查数据， 
                if (ret.Success)
                {
                    JObject o = ret.Ret.OptObject();
                    var s = o["state"].OptEnum(ENetECode.Success);
                    switch (s)
                    {
                        case ENetECode.Success: //success
                            Player.Me.SetBindData(data);
                            PlayerModule.EventOnBindAccount.Trigger(true);
                            break;
                        case ENetECode.BindError: //请求出错
                            Debug.LogError("Calsalor bindAccount error: " + o["msg"].OptString());
                            Player.Me.BindInfos = o["data"].OptArray();
                            PlayerModule.EventOnBindAccount.Trigger(false);
                            break;
                        case ENetECode.BindTip: //弹出提示
                            {
                                var data1 = o["data"].OptObject();
                                UI.ChoiceDataDialog.Show(data1); //选择老数据，发送那服务器
                            }
                            break;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Sends the stored SNS data with the player's choice. On success, the bind data and bind
        /// event are applied only when the current data is chosen, and act runs in both cases; a
        /// failed request does not call act.
        /// </summary>
        public void ConfrimBindAccount(bool useCurData, Action act)
        {
            JObject json = new JObject();
            json.Add("data", _snsData);
            json.Add("useCur", useCurData);
            NewNetWork.Req("User.confirmBindAccount", json, false, (HttpResp ret) =>
            {
                //检查数据， 
                if (ret.Success)
                {
                    if (useCurData)
                    {
                        //这里用新数据，老数据被替换
                        Player.Me.SetBindData(_snsData);
                        PlayerModule.EventOnBindAccount.Trigger(useCurData);
                    }
                    act();
                }
            }, true);
        }

        /// <summary>
        /// Visitor login: sets the login ID to "visitor", turns SNS mode off in Config, and calls
        /// LoginGame(false).
        /// </summary>
        public void OnClickVisitorLogin()
        {
            Login.LoginID = "visitor";
            Config.IsConnectSNS = false;
            NewNetWork.LoginGame(false);
        }


        #region 游戏资源数据更新

        /// <summary>
        /// Reads local stamps from disk and fetches server stamps, then decides for each data type
        /// whether to load its save from the cache file or download it. The callback ignores its
        /// result, so if the stamp fetch fails the server dictionaries keep whatever they held
        /// before.
        /// </summary>
        private void InitGameData()
        {
            ReadLocalUploadTime();

            GetServerDataTime(ret =>
            {
                // The UseLocalData preference makes every type load from its cache file, and the
                // whole startup progress of 100 is added in one step.
                var LocalUseLocalSubData = PlayerPrefsAES.GetBool("UseLocalData", false);
                var TryGetFileData1 = TryGetFileData(EFileType.SaveData.ToString());
                var TryGetFileData2 = TryGetFileData(EFileType.HomeData.ToString());
                var TryGetFileData3 = TryGetFileData(EFileType.SaveDataSub.ToString());

                if (LocalUseLocalSubData)//用副岛本地配置调试时
                {
                    Debug.Log("加载本地数据");
                    LoadInitJson(JObject.OptParse(TryGetFileData1), EDataType.GameData);
                    LoadInitJson(JObject.OptParse(TryGetFileData2), EDataType.HomeData);
                    LoadInitJson(JObject.OptParse(TryGetFileData3), EDataType.SubIslandRim);
                    LoadTileScene(100);
                }
                else
                {
                    Debug.Log("判断加载服务器数据");
                    TileSceneProgress = 0;
                    // GameData is downloaded when no cache file exists, or on a new device when
                    // some module's server stamp is ahead of its local one; otherwise the cache is
                    // used. Example: local 100 and server 150 downloads on a new device, while the
                    // same stamps on a known device load locally.
                    if (!CacheFile.IsFileExist(EFileType.SaveData.ToString()) || (Player.IsNewDevice && CheckDownloadData(EDataType.GameData)))
                    {
                        Debug.Log("加载服务器数据 GameData");
                        GetStorageData(data =>
                        {
                            // A failed download stops here: the 50 progress points are never
                            // added, LoadTileScene's post-load steps do not run, and GameData
                            // stays unmarked, so saving and uploading for it are skipped.
                            if (data == null)
                            {
                                return;
                            }
                            LoadInitProtobuf(data, EDataType.GameData);
                            // The downloaded state is written to the cache, and local stamps are
                            // set to the server's, so the next CheckDownloadData and
                            // CheckUploadData see no difference for these modules.
                            SaveLocalData(EDataType.GameData);

                            Debug.Log("服务器数据加载完成，保存本地数据，更新本地数据时间");
                            UpdateLocalTimeToServer(EDataType.GameData);

                            LoadTileScene(50);
                        });
                    }
                    else
                    {
                        Debug.Log("加载本地数据 GameData");
                        LoadInitJson(JObject.OptParse(TryGetFileData1), EDataType.GameData);
                        LoadTileScene(50);
                    }

                    // HomeData follows the same rule as GameData but adds 25 progress points.
                    if (!CacheFile.IsFileExist(EFileType.HomeData.ToString()) || (Player.IsNewDevice && CheckDownloadData(EDataType.HomeData)))
                    {
                        Debug.Log("加载服务器数据 HomeData");
                        GetHomeData(data =>
                        {
                            if (data == null)
                            {
                                return;
                            }
                            LoadInitProtobuf(data, EDataType.HomeData);


                            Debug.Log("服务器数据加载完成，保存本地数据，更新本地数据时间");
                            //更新本地数据时间
                            SaveLocalData(EDataType.HomeData);
                            UpdateLocalTimeToServer(EDataType.HomeData);

                            LoadTileScene(25);
                        });
                    }
                    else
                    {
                        Debug.Log("加载本地数据 HomeData");
                        LoadInitJson(JObject.OptParse(TryGetFileData2), EDataType.HomeData);
                        LoadTileScene(25);
                    }

                    // Shared sub-island data skips the new-device check: it is downloaded whenever
                    // the file is missing or any server stamp is ahead of the local one.
                    if (!CacheFile.IsFileExist(EFileType.SaveDataSub.ToString()) || CheckDownloadData(EDataType.SubIslandRim))
                    {
                        Debug.Log("加载服务器数据 SaveDataSub");
                        GetSubLandInsideData(data =>
                        {
                            // There is no null check here, but GetSubLandInsideData calls back
                            // only on success, and always with a non-null PbData.
                            LoadInitProtobuf(data, EDataType.SubIslandRim);
                            SaveLocalData(EDataType.SubIslandRim);

                            Debug.Log("服务器数据加载完成，保存本地数据，更新本地数据时间");
                            //更新本地数据时间
                            UpdateLocalTimeToServer(EDataType.SubIslandRim);

                            LoadTileScene(25);
                        });
                    }
                    else
                    {
                        Debug.Log("加载本地数据 SaveDataSub");
                        LoadInitJson(JObject.OptParse(TryGetFileData3), EDataType.SubIslandRim);
                        LoadTileScene(25);
                    }
                }
            });
        }
        /// <summary>
        /// Adds to the startup progress and runs the post-load steps once the sum reaches 100, for
        /// example 50 for GameData plus 25 and 25 for the other two. Init and InitGameData reset
        /// the sum to 0.
        /// </summary>
        private void LoadTileScene(int progress) {
            TileSceneProgress += progress;
            if (TileSceneProgress < 100) return;

            Worker.InitWokers();
            Experience.CheckLevelUp();
            Tasks.CheckNewbieTaskModuleState();
        }

        /// <summary>
        /// 和LoadSubIslandData搭配使用
        /// </summary>
        public void LeaveSubIsland()
        {
            // Clears the stage modules and marks SubIsland as not loaded, which stops
            // SaveLocalData and CheckUploadData from writing or uploading the cleared state.
            foreach (var mod in modList)
            {
                if (mod.GetDataType() == EDataType.SubIsland)
                {
                    mod.Clear();
                }
            }
            moduleInitedDic[EDataType.SubIsland] = false;
        }

        /// <summary>
        /// 加载副岛数据
        /// </summary>
        /// <param name="stage"></param>
        public void LoadSubIslandData(int stage)
        {
            // Loads sub-island state in two halves that each add 50 to LoadSubDataProgress. The
            // shared data is loaded once and then kept; the stage map is reloaded only when stage
            // differs from SubIsland.CurrentStage.
            LoadSubDataProgress = 0;

            StatEvent.SubIsland_Enter.Trigger("subisland_enter_day", Ins.Game.playedDateReal);

            // As in InitGameData, the UseLocalData preference makes both halves read from cache
            // files.
            bool LocalUseLocalSubData = PlayerPrefsAES.GetBool("UseLocalData", false);

            if (!(moduleInitedDic.ContainsKey(EDataType.SubIslandRim) && moduleInitedDic[EDataType.SubIslandRim]))
            {
                var TryGetFileData3 = TryGetFileData(EFileType.SaveDataSub.ToString());
                if (LocalUseLocalSubData)
                {
                    Debug.Log("加载本地数据 SaveDataSub");
                    LoadInitJson(JObject.OptParse(TryGetFileData3), EDataType.SubIslandRim);
                    LoadSubislandProgress(50);
                }
                else
                {
                    // Same rule as at startup: download when the file is missing or when any
                    // server stamp is ahead of the local one.
                    if (!CacheFile.IsFileExist(EFileType.SaveDataSub.ToString()) || CheckDownloadData(EDataType.SubIslandRim))
                    {
                        Debug.Log("加载服务器数据 SaveDataSub");
                        GetSubLandInsideData(data =>
                        {
                            LoadInitProtobuf(data, EDataType.SubIslandRim);
                            SaveLocalData(EDataType.SubIslandRim);

                            Debug.Log("服务器数据加载完成，保存本地数据，更新本地数据时间");
                            //更新本地数据时间
                            UpdateLocalTimeToServer(EDataType.SubIslandRim);
                            LoadSubislandProgress(50);
                        });
                    }
                    else
                    {
                        Debug.Log("加载本地数据 SaveDataSub");
                        LoadInitJson(JObject.OptParse(TryGetFileData3), EDataType.SubIslandRim);
                        LoadSubislandProgress(50);
                    }
                }
            }
            else
            {
                Debug.Log("已加载数据不重复加载");
                LoadSubislandProgress(50);
            }

            // CurrentStage changes before the data arrives; SaveLocalData, SetSubLandData and
            // SetServerDataTime use it to pick the file name, the server tag and the stamp group.
            if (stage != SubIsland.CurrentStage)
            {
                Ins.SubPlayer.LastEnterStage = stage;//主要作用于回到主岛用来判定回到的节点

                SubIsland.CurrentStage = stage;
                // Only the cache file decides the source here: a missing map is downloaded, and an
                // existing one is loaded locally without comparing stamps.
                bool exist = CacheFile.IsFileExist(EFileType.SubIslandMap.ToString() + stage);
                var TryGetFileData4 = TryGetFileData(EFileType.SubIslandMap.ToString() + stage);
                if (LocalUseLocalSubData)
                {
                    Debug.Log("加载本地数据 SubIslandMap");
                    LoadInitJson(JObject.OptParse(TryGetFileData4), EDataType.SubIsland);
                    LoadSubislandProgress(50);
                }
                else
                {
                    if (!exist)
                    {
                        //当本地不存在，表示需要重新下载数据
                        //从服务器下载副岛的关卡数据
                        GetSubLandData(stage, data =>
                        {
                            // GetSubLandData calls back only on success, so a failed request
                            // leaves this half without its 50 progress points.
                            LoadInitProtobuf(data, EDataType.SubIsland);

                            Debug.Log("服务器数据加载完成，保存本地数据，更新本地数据时间");
                            LoadSubislandProgress(50);
                            //保存写在本地
                            SaveLocalData(EDataType.SubIsland);
                            //更新本地数据时间
                            UpdateLocalTimeToServer(EDataType.SubIsland);
                        });
                    }
                    else
                    {
                        Debug.Log("加载本地数据 SubIslandMap");
                        LoadInitJson(JObject.OptParse(TryGetFileData4), EDataType.SubIsland);
                        LoadSubislandProgress(50);
                    }
                }
            }
            else
            {
                Debug.Log("已加载数据不重复加载");
                LoadSubislandProgress(50);
            }
        }

        private void LoadSubislandProgress(int progress) {
            LoadSubDataProgress += progress;
        }




        /// <summary>
        /// Downloads the main-island save: the whole response body is decompressed and merged into
        /// a PbData. An empty body gives an empty PbData, and a failed request calls back with
        /// null.
        /// </summary>
        public void GetStorageData(Action<Auth.PbData> act)
        {
            NewNetWork.ReqBytes("Storage.getStorageData", null, false, ret =>
            {
                if (ret.Success)
                {
                    var pbData = new Auth.PbData();
                    if(ret.Data != null)
                    {
                        pbData.MergeFrom(Utils.DecompressBytes(ret.Data));
                    }
                    act?.Invoke(pbData);
                }
                else
                {
                    Debug.LogError("获取主导数据失败！！！");
                    act?.Invoke(null);
                }
            });
        }

        /// <summary>
        /// Uploads a PbData that is compressed as a whole; onDone receives the request's success
        /// flag.
        /// </summary>
        public void SetStorageData(Auth.PbData data, System.Action<bool> onDone = null)
        {
            NewNetWork.ReqBytes("Storage.saveStorageData", Utils.Compress(data.ToByteArray()), false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("上传主岛数据完成");
                }
                else
                {
                    Debug.LogError("上传主岛数据失败！！！");
                }
                onDone?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Same flow as GetStorageData, for home data.
        /// </summary>
        public void GetHomeData(Action<Auth.PbData> act)
        {
            NewNetWork.ReqBytes("Storage.getHomeData", null, false, ret =>
            {
                if (ret.Success)
                {
                    var pbData = new Auth.PbData();
                    if (ret.Data != null)
                    {
                        pbData.MergeFrom(Utils.DecompressBytes(ret.Data));
                    }
                    act?.Invoke(pbData);
                }
                else
                {
                    Debug.LogError("获取家园数据失败！！！");
                    act?.Invoke(null);
                }
            });
        }

        public void SetHomeData(Auth.PbData data, System.Action<bool> onDone)
        {
            NewNetWork.ReqBytes("Storage.setHomeData", Utils.Compress(data.ToByteArray()), false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("上传家园数据完成");
                }
                else
                {
                    Debug.LogError("上传家园数据失败！！！");
                }
                onDone?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Requests one stage's map, with the stage passed as "tag" in the JSON body; on failure
        /// act is not called.
        /// </summary>
        public void GetSubLandData(int tag, Action<Auth.PbData> act)
        {
            JObject json = new JObject();
            json["tag"] = tag;
            NewNetWork.Req("Storage.getSubIslandData", json, false, ret =>
            {
                if (ret.Success)
                {
                    var pbData = new Auth.PbData();
                    if (ret.Data != null)
                    {
                        pbData.MergeFrom(Utils.DecompressBytes(ret.Data));
                    }
                    act(pbData);
                }
                else
                {
                    Debug.LogError("获取副岛关卡数据失败！！！");
                }
            });
        }

        /// <summary>
        /// The stage tag is appended to the route; for example, tag 3 posts to
        /// Storage.setSubIslandData/3.
        /// </summary>
        public void SetSubLandData(int tag, Auth.PbData data, Action<bool> onDone)
        {
            NewNetWork.ReqBytes("Storage.setSubIslandData/" + tag, Utils.Compress(data.ToByteArray()), false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("上传副岛关卡数据完成");
                }
                else
                {
                    Debug.LogError("上传副岛关卡数据失败！！！");
                }
                onDone?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Downloads the shared sub-island data; act is called only on success.
        /// </summary>
        public void GetSubLandInsideData(Action<Auth.PbData> act)
        {
            NewNetWork.ReqBytes("Storage.getViceIslandData", null, false, ret =>
            {
                if (ret.Success)
                {
                    var pbData = new Auth.PbData();
                    if (ret.Data != null)
                    {
                        pbData.MergeFrom(Utils.DecompressBytes(ret.Data));
                    }
                    act(pbData);
                }
                else
                {
                    Debug.LogError("获取副岛共用数据失败");
                }
            });
        }

        public void SetSubLandInsideData(Auth.PbData data, Action<bool> onDone)
        {
            NewNetWork.ReqBytes("Storage.setViceIslandData", Utils.Compress(data.ToByteArray()), false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("上传副岛公用数据完成");
                }
                else
                {
                    Debug.LogError("上传副岛公用数据失败！！！");
                }
                onDone?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Fetches the server's per-module stamps and merges them into the four server
        /// dictionaries. Missing groups or values are read as empty or 0, and keys absent from the
        /// response keep their old values.
        /// </summary>
        public void GetServerDataTime(Action<bool> onDone = null)
        {
            Ins.NewNetWork.Req("Storage.getUploadTime", null, false, ret =>
            {
                if (ret.Success)
                {
                    var json = ret.Ret.OptObject(new JObject());

                    var gameTimeJson = json["Game"].OptObject(new JObject());
                    foreach (var prop in gameTimeJson)
                    {
                        GameServerUploadTime[prop.Name] = prop.OptLong(0);
                    }

                    var homeTimeJson = json["Home"].OptObject(new JObject());
                    foreach (var prop in homeTimeJson)
                    {
                        HomeServerUploadTime[prop.Name] = prop.OptLong(0);
                    }

                    // Sub-island stamps are grouped by stage, so only the group for the current
                    // stage is read, e.g. SubIsland["3"] when CurrentStage is 3.
                    var subLandTimeJson = json["SubIsland"].OptObject(new JObject())[SubIsland.CurrentStage.ToString()].OptObject(new JObject());
                    foreach (var prop in subLandTimeJson)
                    {
                        SubLandServerUploadTime[prop.Name] = prop.OptLong(0);
                    }

                    var subIslandInsideTimeJson = json["ViceIsland"].OptObject(new JObject());
                    foreach (var prop in subIslandInsideTimeJson)
                    {
                        SubLandInsideServerUploadTime[prop.Name] = prop.OptLong(0);
                    }

                    onDone?.Invoke(true);
                }
                else
                {
                    Debug.LogError("获取服务器时间失败");
                    onDone?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Sends the local stamps of one data type to the server. On success it copies them into
        /// the matching server dictionary, so the next upload check sees the two sides as equal.
        /// </summary>
        public void SetServerDataTime(EDataType dataType, Action<bool> onDone = null)
        {
            JObject json = new JObject();
            if (dataType == EDataType.GameData)
            {
                var gameTimeJson = new JObject();
                foreach (var key in GameLocalUploadTime)
                {
                    gameTimeJson.Add(key.Key, key.Value);
                }
                json["Game"] = gameTimeJson;
            }
            if (dataType == EDataType.HomeData)
            {
                var homeTimeJson = new JObject();
                foreach (var key in HomeLocalUploadTime)
                {
                    homeTimeJson.Add(key.Key, key.Value);
                }
                json["Home"] = homeTimeJson;
            }
            // Nothing is added for SubIsland while no stage is active (CurrentStage is -1), so the
            // request then carries an empty object.
            if (dataType == EDataType.SubIsland && SubIsland.CurrentStage != -1)
            {
                var subLandTimeJson = new JObject();
                foreach (var key in SubLandLocalUploadTime)
                {
                    subLandTimeJson.Add(key.Key, key.Value);
                }
                // This local variable shadows the SubIsland field, which is why the next line uses
                // this.SubIsland.
                var SubIsland = new JObject();
                SubIsland.Add(this.SubIsland.CurrentStage.ToString(), subLandTimeJson);
                json["SubIsland"] = SubIsland;
            }
            if (dataType == EDataType.SubIslandRim)
            {
                var subLandInsideTimeJson = new JObject();
                foreach (var key in SubLandInsideLocalUploadTime)
                {
                    subLandInsideTimeJson.Add(key.Key, key.Value);
                }
                json["ViceIsland"] = subLandInsideTimeJson;
            }

            Ins.NewNetWork.Req("Storage.setUploadTime", json, false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("上传本地时间到服务器完成");
                    UpdateServerTimeToSLocal(dataType);
                    onDone?.Invoke(true);
                }
                else
                {
                    Debug.LogError("上传本地时间到服务器失败！！！");
                    onDone?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Loads the four local stamp files written by the SetAndSave and UpdateLocalTime methods.
        /// An empty or missing file leaves its dictionary unchanged.
        /// </summary>
        public void ReadLocalUploadTime()
        {
            CacheFile.Read("LocalGameTime", out var gameJson);
            if (!string.IsNullOrEmpty(gameJson))
            {
                var json = JObject.Parse(gameJson);
                foreach (var prop in json)
                {
                    GameLocalUploadTime[prop.Name] = prop.OptLong(0);
                }
            }

            CacheFile.Read("LocalHomeTime", out var homeJson);
            if (!string.IsNullOrEmpty(homeJson))
            {
                var json = JObject.Parse(homeJson);
                foreach (var prop in json)
                {
                    HomeLocalUploadTime[prop.Name] = prop.OptLong(0);
                }
            }

            CacheFile.Read("LocalSubIslandTime", out var subIslandJson);
            if (!string.IsNullOrEmpty(subIslandJson))
            {
                var json = JObject.Parse(subIslandJson);
                foreach (var prop in json)
                {
                    SubLandLocalUploadTime[prop.Name] = prop.OptLong(0);
                }
            }

            CacheFile.Read("LocalSubIslandInsideTime", out var subIslandInsideJson);
            if (!string.IsNullOrEmpty(subIslandInsideJson))
            {
                var json = JObject.Parse(subIslandInsideJson);
                foreach (var prop in json)
                {
                    SubLandInsideLocalUploadTime[prop.Name] = prop.OptLong(0);
                }
            }
        }

        /// <summary>
        /// Stamps one module with the current stamp in its type's local dictionary and rewrites
        /// that type's whole stamp file. It is skipped for modules without a key, for types not yet
        /// loaded, and when the stored stamp already equals the current one, so repeated calls with
        /// the same stamp value do not rewrite the file.
        /// </summary>
        public void SetAndSaveLocalUploadTime(BaseModule mod)
        {
            if (string.IsNullOrEmpty(mod.ToJsonKey()))
            {
                return;
            }
            if (!(moduleInitedDic.ContainsKey(mod.GetDataType()) && moduleInitedDic[mod.GetDataType()]))
            {
                return;
            }

            JObject json = new JObject();
            switch (mod.GetDataType())
            {
                case EDataType.GameData:
                    //不同再改变
                    if (GameLocalUploadTime.ContainsKey(mod.ToJsonKey()) && GameLocalUploadTime[mod.ToJsonKey()] == SUtility.Stamp_NowDateTime)
                        return;

                    GameLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;

                    json = new JObject();
                    foreach (var key in GameLocalUploadTime)
                    {
                        json[key.Key] = key.Value;   //模块面对的key={lv,WorkerMgr,....}
                    }
                    CacheFile.Save("LocalGameTime", json.ToString(), true);
                    break;
                case EDataType.HomeData:
                    if (HomeLocalUploadTime.ContainsKey(mod.ToJsonKey()) && HomeLocalUploadTime[mod.ToJsonKey()] == SUtility.Stamp_NowDateTime)
                        return;

                    HomeLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;

                    json = new JObject();
                    foreach (var key in HomeLocalUploadTime)
                    {
                        json[key.Key] = key.Value;   //模块面对的key={lv,WorkerMgr,....}
                    }
                    CacheFile.Save("LocalHomeTime", json.ToString(), true);
                    break;
                case EDataType.SubIsland:
                    if (SubLandLocalUploadTime.ContainsKey(mod.ToJsonKey()) && SubLandLocalUploadTime[mod.ToJsonKey()] == SUtility.Stamp_NowDateTime)
                        return;

                    SubLandLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;

                    json = new JObject();
                    foreach (var key in SubLandLocalUploadTime)
                    {
                        json[key.Key] = key.Value;   //模块面对的key={lv,WorkerMgr,....}
                    }
                    CacheFile.Save("LocalSubIslandTime", json.ToString(), true);
                    break;
                case EDataType.SubIslandRim:
                    if (SubLandInsideLocalUploadTime.ContainsKey(mod.ToJsonKey()) && SubLandInsideLocalUploadTime[mod.ToJsonKey()] == SUtility.Stamp_NowDateTime)
                        return;

                    SubLandInsideLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;

                    json = new JObject();
                    foreach (var key in SubLandInsideLocalUploadTime)
                    {
                        json[key.Key] = key.Value;   //模块面对的key={lv,WorkerMgr,....}
                    }
                    CacheFile.Save("LocalSubIslandInsideTime", json.ToString(), true);
                    break;
            }

            Debug.Log(mod.ToJsonKey() + " 模块本地时间已被修改");
        }

        //为方便全部更改本地时间
        public void SetAndSaveLocalUploadTime(EDataType dataType)
        {
            // Stamps every keyed module of the type with the current stamp in one pass and
            // rewrites the stamp file. Unlike the per-module overload, it does not check whether
            // the type is loaded.
            JObject json = new JObject();
            switch (dataType)
            {
                case EDataType.GameData:
                    json = new JObject();
                    foreach (var mod in modList)
                    {
                        if (mod.GetDataType() == EDataType.GameData && !string.IsNullOrEmpty(mod.ToJsonKey()))
                        {
                            GameLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;
                        }
                    }
                    foreach (var key in GameLocalUploadTime)
                    {
                        json[key.Key] = key.Value;
                    }
                    CacheFile.Save("LocalGameTime", json.ToString(), true);
                    break;
                case EDataType.HomeData:
                    json = new JObject();
                    foreach (var mod in modList)
                    {
                        if (mod.GetDataType() == EDataType.HomeData && !string.IsNullOrEmpty(mod.ToJsonKey()))
                        {
                            HomeLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;
                        }
                    }
                    foreach (var key in HomeLocalUploadTime)
                    {
                        json[key.Key] = key.Value;
                    }
                    CacheFile.Save("LocalHomeTime", json.ToString(), true);
                    break;
                case EDataType.SubIsland:
                    json = new JObject();
                    foreach (var mod in modList)
                    {
                        if (mod.GetDataType() == EDataType.SubIsland && !string.IsNullOrEmpty(mod.ToJsonKey()))
                        {
                            SubLandLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;
                        }
                    }
                    foreach (var key in SubLandLocalUploadTime)
                    {
                        json[key.Key] = key.Value;
                    }
                    CacheFile.Save("LocalSubIslandTime", json.ToString(), true);
                    break;
                case EDataType.SubIslandRim:
                    json = new JObject();
                    foreach (var mod in modList)
                    {
                        if (mod.GetDataType() == EDataType.SubIslandRim && !string.IsNullOrEmpty(mod.ToJsonKey()))
                        {
                            SubLandInsideLocalUploadTime[mod.ToJsonKey()] = SUtility.Stamp_NowDateTime;
                        }
                    }
                    foreach (var key in SubLandInsideLocalUploadTime)
                    {
                        json[key.Key] = key.Value;
                    }
                    CacheFile.Save("LocalSubIslandInsideTime", json.ToString(), true);
                    break;
            }
            Debug.Log($" {dataType} 模块本地时间已被修改");
        }

        /// <summary>
        /// Copies server stamps over the local ones for the type and saves them. For example,
        /// server lv=150 and local lv=100 give local lv=150, after which CheckDownloadData no
        /// longer flags that module; local keys the server lacks are kept.
        /// </summary>
        public void UpdateLocalTimeToServer(EDataType dataType)
        {
            //保存本地文件的时间是为了通过网络加载服务器数据后，同步本地
            JObject json = new JObject();
            if (dataType == EDataType.GameData)
            {
                foreach (var key in GameServerUploadTime)
                {
                    GameLocalUploadTime[key.Key] = key.Value;
                }
                json = new JObject();
                foreach (var key in GameLocalUploadTime)
                {
                    json[key.Key] = key.Value;
                }
                CacheFile.Save("LocalGameTime", json.ToString(), true);
            }
            if (dataType == EDataType.HomeData)
            {
                foreach (var key in HomeServerUploadTime)
                {
                    HomeLocalUploadTime[key.Key] = key.Value;
                }
                json = new JObject();
                foreach (var key in HomeLocalUploadTime)
                {
                    json[key.Key] = key.Value;
                }
                CacheFile.Save("LocalHomeTime", json.ToString(), true);
            }
            if (dataType == EDataType.SubIsland)
            {
                foreach (var key in SubLandServerUploadTime)
                {
                    SubLandLocalUploadTime[key.Key] = key.Value;
                }
                json = new JObject();
                foreach (var key in SubLandLocalUploadTime)
                {
                    json[key.Key] = key.Value;
                }
                CacheFile.Save("LocalSubIslandTime", json.ToString(), true);
            }
            if (dataType == EDataType.SubIslandRim)
            {
                foreach (var key in SubLandInsideServerUploadTime)
                {
                    SubLandInsideLocalUploadTime[key.Key] = key.Value;
                }
                json = new JObject();
                foreach (var key in SubLandInsideLocalUploadTime)
                {
                    json[key.Key] = key.Value;
                }
                CacheFile.Save("LocalSubIslandInsideTime", json.ToString(), true);
            }
            Debug.Log("本地时间已经更新成服务器时间");
        }

        /// <summary>
        /// Reverse of UpdateLocalTimeToServer, used after a successful upload. It changes memory
        /// only: the server dictionaries are never saved to disk and are refilled by
        /// GetServerDataTime.
        /// </summary>
        public void UpdateServerTimeToSLocal(EDataType dataType)
        {
            if (dataType == EDataType.GameData)
            {
                foreach (var key in GameLocalUploadTime)
                {
                    GameServerUploadTime[key.Key] = key.Value;
                }
            }
            if (dataType == EDataType.HomeData)
            {
                foreach (var key in HomeLocalUploadTime)
                {
                    HomeServerUploadTime[key.Key] = key.Value;
                }
            }
            if (dataType == EDataType.SubIsland)
            {
                foreach (var key in SubLandLocalUploadTime)
                {
                    SubLandServerUploadTime[key.Key] = key.Value;
                }
            }
            if (dataType == EDataType.SubIslandRim)
            {
                foreach (var key in SubLandInsideLocalUploadTime)
                {
                    SubLandInsideServerUploadTime[key.Key] = key.Value;
                }
            }
            Debug.Log("服务器时间已经更新成本地时间");
        }

        /// <summary>
        /// Returns 0 for a missing key or an unlisted data type; the upload check treats 0 as never
        /// stamped.
        /// </summary>
        public long GetLocalTime(EDataType dataType, string key)
        {
            long value = 0;
            switch (dataType)
            {
                case EDataType.GameData:
                    if (GameLocalUploadTime.ContainsKey(key))
                    {
                        value = GameLocalUploadTime[key];
                    }
                    break;
                case EDataType.HomeData:
                    if (HomeLocalUploadTime.ContainsKey(key))
                    {
                        value = HomeLocalUploadTime[key];
                    }
                    break;
                case EDataType.SubIsland:
                    if (SubLandLocalUploadTime.ContainsKey(key))
                    {
                        value = SubLandLocalUploadTime[key];
                    }
                    break;
                case EDataType.SubIslandRim:
                    if (SubLandInsideLocalUploadTime.ContainsKey(key))
                    {
                        value = SubLandInsideLocalUploadTime[key];
                    }
                    break;
            }

            return value;
        }

        /// <summary>
        /// Server-side counterpart of GetLocalTime, with the same 0 default.
        /// </summary>
        public long GetServerTime(EDataType dataType, string key)
        {
            long value = 0;
            switch (dataType)
            {
                case EDataType.GameData:
                    if (GameServerUploadTime.ContainsKey(key))
                    {
                        value = GameServerUploadTime[key];
                    }
                    break;
                case EDataType.HomeData:
                    if (HomeServerUploadTime.ContainsKey(key))
                    {
                        value = HomeServerUploadTime[key];
                    }
                    break;
                case EDataType.SubIsland:
                    if (SubLandServerUploadTime.ContainsKey(key))
                    {
                        value = SubLandServerUploadTime[key];
                    }
                    break;
                case EDataType.SubIslandRim:
                    if (SubLandInsideServerUploadTime.ContainsKey(key))
                    {
                        value = SubLandInsideServerUploadTime[key];
                    }
                    break;
            }

            return value;
        }

        //检查回退: 1.10.26
        public bool CheckDownloadData(EDataType dataType)
        {
            bool CheckModule = false;
            // Returns true as soon as one module of the type has a local stamp behind its server
            // stamp. A missing stamp counts as 0, so local 0 and server 150 returns true, while
            // local 150 and server 100 returns false.
            foreach (var mod in Ins.modList)
            {
                if (mod.GetDataType() == dataType)
                {
                    long localTime = 0;
                    long serverTime = 0;
                    switch (dataType)
                    {
                        case EDataType.GameData:
                            if (GameLocalUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                localTime = GameLocalUploadTime[mod.ToJsonKey()];
                            }
                            if (GameServerUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                serverTime = GameServerUploadTime[mod.ToJsonKey()];
                            }
                            break;
                        case EDataType.HomeData:
                            if (HomeLocalUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                localTime = HomeLocalUploadTime[mod.ToJsonKey()];
                            }
                            if (HomeServerUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                serverTime = HomeServerUploadTime[mod.ToJsonKey()];
                            }
                            break;
                        case EDataType.SubIsland:
                            if (SubLandLocalUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                localTime = SubLandLocalUploadTime[mod.ToJsonKey()];
                            }
                            if (SubLandServerUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                serverTime = SubLandServerUploadTime[mod.ToJsonKey()];
                            }
                            break;
                        case EDataType.SubIslandRim:
                            if (SubLandInsideLocalUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                localTime = SubLandInsideLocalUploadTime[mod.ToJsonKey()];
                            }
                            if (SubLandInsideServerUploadTime.ContainsKey(mod.ToJsonKey()))
                            {
                                serverTime = SubLandInsideServerUploadTime[mod.ToJsonKey()];
                            }
                            break;
                    }

                    if (localTime < serverTime)
                    {
                        Debug.LogError($"模块 {mod.ToJsonKey()} 本地时间：{localTime} 小于 服务器时间：{serverTime}, 需要更新");
                        CheckModule = true;
                        // Leaves the module loop at the first stale module, so only that module is
                        // named in the log.
                        break;
                    }
                }
            }

            return CheckModule;
        }

        /// <summary>
        /// Periodic upload pass. For each loaded data type it collects modules whose local stamp is
        /// ahead of the server's, or that have no stamp on either side. It then rewrites the type's
        /// cache file, compresses each collected module's protobuf state into a PbData, and uploads
        /// it; a successful upload is followed by sending the local stamps.
        /// </summary>
        public void CheckUploadData()
        {
            if (!Inited)
                return;
            Debug.Log("检查是否需要上传本地数据");

            //对比模块本地时间和服务器时间，收集需要更新的模块
            var updateList_Game = new List<BaseModule>();
            var updateList_Home = new List<BaseModule>();
            var updateList_SubIs = new List<BaseModule>();
            var updateList_SubIsInside = new List<BaseModule>();

            // Shared sub-island uploads wait until main game data is loaded, matching the rule in
            // SaveLocalData.
            var gameDateInit = moduleInitedDic.ContainsKey(EDataType.GameData) && moduleInitedDic[EDataType.GameData];
            foreach (var mod in Ins.modList)
            {
                var _DataType = mod.GetDataType();
                var _DataTypeInit = moduleInitedDic.ContainsKey(_DataType) && moduleInitedDic[_DataType];

                if (_DataType == EDataType.GameData && _DataTypeInit && !string.IsNullOrEmpty(mod.ToJsonKey()))
                {
                    // Example: local 200 and server 150 uploads; local 150 and server 150 does
                    // not; local 0 and server 0 uploads a module that has never been synced.
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0) || (local > server))
                    {
                        updateList_Game.Add(mod);
                    }
                }
                if (_DataType == EDataType.HomeData && _DataTypeInit && !string.IsNullOrEmpty(mod.ToJsonKey()))
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0) || (local > server))
                    {
                        updateList_Home.Add(mod);
                    }
                }

                // Stage modules are checked only while a stage is active.
                if (SubIsland.CurrentStage != -1 && _DataType == EDataType.SubIsland && _DataTypeInit && !string.IsNullOrEmpty(mod.ToJsonKey()))
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0) || (local > server))
                    {
                        updateList_SubIs.Add(mod);
                    }
                }

                if (_DataType == EDataType.SubIslandRim && _DataTypeInit && !string.IsNullOrEmpty(mod.ToJsonKey()))
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0) || (local > server))
                    {
                        updateList_SubIsInside.Add(mod);
                    }
                }
            }

            if (updateList_Game.Count > 0)
            {
                Auth.PbData data = new Auth.PbData();
                //把主岛现在数据保存到本地文件，与上传到服务器保持一致
                SaveLocalData(EDataType.GameData);
                foreach (var mod in updateList_Game)
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0))
                    {
                        // A module that has never been synced is stamped now, so the stamps sent
                        // after the upload give it a non-zero value. Local and server then match,
                        // and it is not uploaded again until its stamp changes.
                        SetAndSaveLocalUploadTime(mod);
                    }
                    var v = mod.ToProtobuf();
                    if (v != null)
                    {
                        Debug.Log("--- 上传模块 " + mod.ToJsonKey() + " 数据");
                        // Each module's bytes are compressed on their own before SetStorageData
                        // compresses the whole PbData again; LoadInitProtobuf undoes this inner
                        // step.
                        data.Datas.Add(mod.ToJsonKey(), Google.Protobuf.ByteString.CopyFrom(Utils.Compress(v.ToByteArray())));
                    }
                }
                // Stamps are sent only after the data upload succeeds, so a failed upload leaves
                // the server stamps behind and the same modules are collected again on the next
                // pass.
                SetStorageData(data, ret =>
                {
                    if (ret)
                    {
                        SetServerDataTime(EDataType.GameData);
                    }
                });
            }

            if (updateList_Home.Count > 0)
            {
                SaveLocalData(EDataType.HomeData);

                Auth.PbData data = new Auth.PbData();
                foreach (var mod in updateList_Home)
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0))
                    {
                        SetAndSaveLocalUploadTime(mod);
                    }
                    var v = mod.ToProtobuf();
                    if (v != null)
                    {
                        Debug.Log("--- 上传模块 " + mod.ToJsonKey() + " 数据");
                        data.Datas.Add(mod.ToJsonKey(), Google.Protobuf.ByteString.CopyFrom(Utils.Compress(v.ToByteArray())));
                    }
                }

                // Home data is uploaded only when at least one module produced protobuf data.
                if (data.Datas.Count > 0)
                {
                    SetHomeData(data, ret =>
                    {
                        if (ret)
                        {
                            SetServerDataTime(EDataType.HomeData);
                        }
                    });
                }
            }

            if (updateList_SubIs.Count > 0)
            {
                SaveLocalData(EDataType.SubIsland);

                Auth.PbData data = new Auth.PbData();
                foreach (var mod in updateList_SubIs)
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0))
                    {
                        SetAndSaveLocalUploadTime(mod);
                    }
                    var v = mod.ToProtobuf();
                    if (v != null)
                    {
                        Debug.Log("--- 上传模块 " + mod.ToJsonKey() + " 数据");
                        data.Datas.Add(mod.ToJsonKey(), Google.Protobuf.ByteString.CopyFrom(Utils.Compress(v.ToByteArray())));
                    }
                }
                // Stage data goes to the current stage's tag, and SetServerDataTime groups the
                // stamps under the same stage.
                SetSubLandData(SubIsland.CurrentStage, data, ret =>
                {
                    if (ret)
                    {
                        SetServerDataTime(EDataType.SubIsland);
                    }
                });
            }

            if (updateList_SubIsInside.Count > 0 && gameDateInit)
            {
                SaveLocalData(EDataType.SubIslandRim);

                Auth.PbData data = new Auth.PbData();
                foreach (var mod in updateList_SubIsInside)
                {
                    long local = GetLocalTime(mod.GetDataType(), mod.ToJsonKey());
                    long server = GetServerTime(mod.GetDataType(), mod.ToJsonKey());
                    //如果都是0表示两边都没有且都需要添加
                    if ((local == 0 && server == 0))
                    {
                        SetAndSaveLocalUploadTime(mod);
                    }
                    var v = mod.ToProtobuf();
                    if (v != null)
                    {
                        Debug.Log("--- 上传模块 " + mod.ToJsonKey() + " 数据");
                        data.Datas.Add(mod.ToJsonKey(), Google.Protobuf.ByteString.CopyFrom(Utils.Compress(v.ToByteArray())));
                    }
                }
                SetSubLandInsideData(data, ret =>
                {
                    if (ret)
                    {
                        SetServerDataTime(EDataType.SubIslandRim);
                    }
                });
            }
        }

        #endregion


    }

}
