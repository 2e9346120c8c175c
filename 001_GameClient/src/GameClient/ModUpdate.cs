using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using AliyunOSS;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;


namespace GameClient{
    /// <summary>
    /// 分包管理器
    /// </summary>
    public class ModUpdate : MonoBehaviour, BaseModule{
        // 游戏ab包在平台下存储路径
        private string PlatformPath = null;
        private string CurrentMD5Path = null;
        private string CurrentPlatform = null;
        // 本地MD5 具体路径
        private FileInfo LocalMD5FileInfo;
        // 是否开始从服务器下载MD5
        private bool isStartDownloadMD5 = false;
        // ab包名列表
        private static int[] sceneIndexToABKeys = new[]{0,217,228,130,132,164};
        public static string[] abKeys = new[]{"main1","island1","homestar","hotfix","comic","home1","main2_home2","localize_data"};
        private readonly List<string> downLoadList = new List<string>();
        private Dictionary<string, string> OnlineMD5Dic = new Dictionary<string, string>();

        public Dictionary<string, string> LocalMD5Dic = new Dictionary<string, string>();
        public List<WebRequestInfo> RequestList = new List<WebRequestInfo>();
        // 当前AssetBundle具体路径面板
        public Dictionary<string , AssetBundle> LocalAbDic = new Dictionary<string, AssetBundle>();
        // 当前AssetBundle下载字典
        public Dictionary<int, AssetBundle> AbDic = new Dictionary<int, AssetBundle>();

        public bool isUpdateIniting = false;
        // 下载进度
        public float DownloadProgress{ get; private set; }

        private const string AndroidMD5Path = "AndroidMD5.txt";
        private const string WindowMD5Path = "WindowsMD5.txt";
        private const string IOSMD5Path = "IOSMD5.txt";
        private void Awake(){
            switchedServer = false;
            this.isUpdateIniting = true;
            InitPathWithPlatform();
            InitMd5FileInfo();
       
            DownLoadMd5();
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
     
           
        }

        private const int cFailedRetryCount = 5;
        private int retry = 0;
        private bool switchedServer = false;
     
        /// <summary>
        /// 加载本地AB包到AB字典
        /// </summary>
        private void SetLocalAbDic()
        {
            string path = Application.streamingAssetsPath + "/" + GetPlatFormName();
        }

        public AssetBundle GetLocalAb(int abIndex)
        {
            LocalAbDic.TryGetValue(abKeys[abIndex], out AssetBundle ab);
            return ab;
        }
        
        /// <summary>
        /// 异步加载本地AB包
        /// </summary>
        private IEnumerator LoadLocalAb(string path, string fileName)
        {
            using (UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(path))
            {
                yield return uwr.SendWebRequest();
                if (uwr.result == UnityWebRequest.Result.ConnectionError ||
                    uwr.result == UnityWebRequest.Result.DataProcessingError ||
                    uwr.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.Log("从本地AB文件读取内容失败："+uwr.error);
                }
                else{
                    // 获取资源包
                    Debug.Log("读取AB文件："+uwr.url);
                    var ab = DownloadHandlerAssetBundle.GetContent(uwr);
                }

                yield return uwr;
            }
        }

        /// <summary>
        /// 下载首包所需ab包
        /// </summary>
        public void DownloadFirstAb()
        {
            List<string> strings = new List<string>(){"localize_data", "hotfix", "main1"};

            CheckLocalAB(strings);
        }
        
        public void OnDownloadedABFailed(){
            Debug.Log(">>>分包Log<<<下载资源包服务器出错，尝试进行重新下载...");
            Singleton<Utility>.Ins.Delay(() => {
                StartCoroutine(StartDownLoadABOneByOne());
            }, 1f);
        }

        /// <summary>
        /// 初始化平台路径
        /// </summary>
        private void InitPathWithPlatform(){
            var version = Client.Ins.Config.Version;
#if UNITY_EDITOR || UNITY_82
            CurrentPlatform = "IOS";
            PlatformPath = "IOS/";
            CurrentMD5Path = GenerateDownloadUrl(IOSMD5Path);
#else
            switch (Application.platform) {
                case RuntimePlatform.IPhonePlayer:
                    CurrentPlatform = "IOS";
                    PlatformPath = "IOS/";
                    CurrentMD5Path = GenerateDownloadUrl(IOSMD5Path);
                    break;
                case RuntimePlatform.Android:
                    CurrentPlatform = "Android";
                    PlatformPath = "Android/";
                    CurrentMD5Path = GenerateDownloadUrl(AndroidMD5Path);
                    break;
                case RuntimePlatform.WindowsPlayer:
                    CurrentPlatform = "Windows";
                    PlatformPath = "Windows/";
                    CurrentMD5Path = GenerateDownloadUrl(WindowMD5Path);
                    break;
                default:
                    CurrentPlatform = "IOS";
                    PlatformPath = "IOS/";
                    CurrentMD5Path = GenerateDownloadUrl(IOSMD5Path);
                    break;
            }
#endif
        }

        /// <summary>
        /// 初始化MD5引用信息
        /// </summary>
        private void InitMd5FileInfo(){
            //路径面板和MD5文件信息
            DirectoryInfo directoryInfo =
                new DirectoryInfo(Application.persistentDataPath + "//" + CurrentPlatform);
            if (!directoryInfo.Exists){
                Debug.Log(">>>分包Log<<< 首次登录，初始化分包文件目录结构。");
                directoryInfo.Create();
            }

            FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "//" + CurrentPlatform + "//" +
                                             CurrentPlatform + "MD5.txt");
            if (!fileInfo.Exists){
                fileInfo.Create().Close();
            }
            LocalMD5FileInfo = fileInfo;
            if (LocalMD5FileInfo.Exists){
                StreamReader reader = LocalMD5FileInfo.OpenText();
                string text = reader.ReadToEnd();
                Debug.Log("MD5 File info: " + text);
                //将读取到的MD5文件内容按行分割存储到本机MD5字典中
                string[] tempArray = Regex.Split(text, "\n");
                for (int i = 0; i < tempArray.Length; i++){
                    if (tempArray[i].Length >= 1){
                        string[] tempArray1 = Regex.Split(tempArray[i], ":");
                        if (tempArray1.Length>1){
                            LocalMD5Dic.Add(tempArray1[0], tempArray1[1]);
                        }
                    }
                }
                reader.Close();
            }else{
                InitMd5FileInfo();
            }
        }

        /// <summary>
        /// 延迟下载MD5
        /// </summary>
        public void DownLoadMd5(){
            if (OnlineMD5Dic.Count> 0) return;
            if (!Utility.IsNetWorkReachable()) {
                isStartDownloadMD5 = false;
                return;
            }

            isStartDownloadMD5 = true;
            StartCoroutine(DownloadMD5(CurrentMD5Path));
        }

        private IEnumerator DownloadMD5(string md5Path)
        {
            // 考虑到网络延迟 每帧都要渲染UI的等待判断逻辑 使用WaitForUpdate是出于性能和准确的考虑
            WaitForUpdate frame = new WaitForUpdate();
            using (UnityWebRequest uwr = UnityWebRequest.Get(md5Path)){
                yield return uwr.SendWebRequest();
                // 检查是否出错
                if (uwr.result == UnityWebRequest.Result.ConnectionError ||
                    uwr.result == UnityWebRequest.Result.DataProcessingError ||
                    uwr.result == UnityWebRequest.Result.ProtocolError){
                    Debug.Log(">>>分包Log<<<下载MD5出错：" + uwr.error);
                    isUpdateIniting = false;
                    isStartDownloadMD5 = false;
                    DownloadFirstAb();
                    yield break;
                }
                while (!uwr.isDone){
                    yield return frame;
                }
                Debug.Log(">>>分包Log<<<完成MD5下载，开始初始化.");
                string OnlineMD5 = uwr.downloadHandler.text;
                InitOnlineMd5Dic(OnlineMD5);
                isStartDownloadMD5 = false;
                
                isUpdateIniting = false;
                DownloadFirstAb();
            }
        }

        private void InitOnlineMd5Dic(string onlineMD5){
            //将云端MD5字典初始化
            string[] md5Array = Regex.Split(onlineMD5, "\n");
            for (int i = 0; i < md5Array.Length; i++){
                if (md5Array[i].Length >= 1){
                    string[] tempArray2 = Regex.Split(md5Array[i], ":");
                    if (tempArray2.Length > 1){
                        if (OnlineMD5Dic.ContainsKey(tempArray2[0])){
                            OnlineMD5Dic[tempArray2[0]] = tempArray2[1];
                        }else{
                            OnlineMD5Dic.Add(tempArray2[0], tempArray2[1]);
                        }
                    }
                }
            }
            // 得到本地cache的线上MD5后
            CheckOnlineMd5();
        }


        private string GenerateDownloadUrl(string fileName){
            var version = Client.Ins.Config.Version;
            var url = fileName;
            switch (ClientConfig.currenrServer) {
                case ClientConfig.ABServerType.MinIO:
                default:
                    url = ClientConfig.MinIORoot + $"{version}/" + PlatformPath + fileName;
                    break;
                case ClientConfig.ABServerType.AliyunOSS:
                    url = OSSClient.GetFileUrl(version, CurrentPlatform, fileName);
                    break;
            }
            return url;
        }



        /// <summary>
        /// 判断ab包在两边MD5文件里的情况
        /// </summary>
        /// <param name="abIndex"></param>
        public void CheckLocalMd5(int abIndex){
            string key = abKeys[abIndex];
            FileInfo localFileInfo = new FileInfo(Application.persistentDataPath + "//" + CurrentPlatform + "//" + key);
            //判断是否本地已经有某个ab包
            if (localFileInfo.Exists){
                if (LocalMD5Dic.ContainsKey(key)){ // 在本地MD5 cache中存在
                    if (localFileInfo.Length == 0){//判断ab包是否为空
                        localFileInfo.Delete();
                        //删除记录
                        LocalMD5Dic.Remove(key);
                        WriteMd5();
                    }
                } else{ // 本地cache中没有该ab包 可能本地缓存被删除 检查沙盒路径
                    if (localFileInfo.Length == 0){
                        localFileInfo.Delete();
                        return;
                    }
                    localFileInfo.Delete();
                }
            } else if (LocalMD5Dic.ContainsKey(key)){
                LocalMD5Dic.Remove(key);
                WriteMd5();
            }
        }


        /// <summary>
        /// 判断本地MD5与服务器MD5的版本，更新版本
        /// </summary>
        private void CheckOnlineMd5(){
            //删除本机与服务器版本不同的ab包
            if (LocalMD5Dic.Count > 0 && OnlineMD5Dic.Count > 0){
                //接收需要删除的字段
                List<string> transList = new List<string>();
                foreach (KeyValuePair<string, string> kv in LocalMD5Dic){
                    if (OnlineMD5Dic.ContainsKey(kv.Key)){
                        if (kv.Value != OnlineMD5Dic[kv.Key]){
                            string key = kv.Key;
                            new FileInfo(Application.persistentDataPath + "//" + CurrentPlatform + "//" + key)
                                    .Delete();
                            transList.Add(key);
                        }
                    }
                }
                if (transList.Count > 0){
                    foreach (string s in transList){
                        LocalMD5Dic.Remove(s);
                    }
                    //写入文件
                    WriteMd5();
                }
            }
            Debug.Log(">>>分包Log<<<完成本地和在线MD5初始化及检查。");
        }
        
        public List<string> GetDownloadABNamesBySceneIndex(int sceneIndex){
            string s = "";
            int a = sceneIndexToABKeys[sceneIndex];
            List<string> list = new List<string>();
            for (int i = 0; i < abKeys.Length; i++)
            {
                if (CheckBinaryBoolFromInt(a, i))
                {
                    list.Add(abKeys[i]);
                    s = s + abKeys[i] + " ";
                }
            }
            return list;
        }
        /// <summary>
        /// 检查场景加载需要的ab包资源是否准备完成
        /// </summary>
        /// <param name="sceneIndex"></param>
        public bool CheckABDicReadyWithCurrentScene(int sceneIndex){
            for (int i = 0; i < abKeys.Length; i++)
            {
                if (GetDownloadABNamesBySceneIndex(sceneIndex).Contains(abKeys[i]) &&
                    GetAssetBundleFromDic(i) == null){
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// 正在下载的ab包是不是本场景的构成ab包
        /// </summary>
        /// <param name="sceneIndex"></param>
        public bool CheckIsDownloadingCurrentAB(int sceneIndex){
            var v = GetDownloadABNamesBySceneIndex(sceneIndex);
            if (v == null)
                return false;
            return v.Contains(RequestList[0].AssetBundleName);
        }

        public bool CheckRequestList(string abName){
            return RequestList.FindIndex(obj => obj.AssetBundleName == abName) >= 0;
        }

        /// <summary>
        /// 检查当前是否还存在指定ab包
        /// </summary>
        /// <param name="abNames"></param>
        public void CheckLocalAB(List<string> abNames){
            Debug.Log("CheckLocalAB: "+abNames[0]);
            if (isUpdateIniting){
                Debug.Log(">>> 分包Log <<<暂停CheckLocalAB, Update还在初始化");
                return;
            }
            foreach (string key in abNames){
                if (!downLoadList.Contains(key)){
                    FileInfo localFileInfo =
                        new FileInfo(Application.persistentDataPath + "//" + CurrentPlatform + "//" + key);
                    if (localFileInfo.Exists){
                        if (LocalMD5Dic.ContainsKey(key)){
                            // 检查已存在的ab包
                            Debug.Log(">>>分包Log<<<检验MD5版本文件"+key+ ", 本地："+LocalMD5Dic[key] + " \n线上: "+OnlineMD5Dic.ContainsKey(key));
                            if (localFileInfo.Length == 0){
                                localFileInfo.Delete();
                                LocalMD5Dic.Remove(key);
                                if (!downLoadList.Contains(key))
                                    downLoadList.Add(key);
                            }else if (!OnlineMD5Dic.ContainsKey(key) || LocalMD5Dic[key] != OnlineMD5Dic[key]){
                                localFileInfo.Delete();
                                LocalMD5Dic.Remove(key);
                                if (!downLoadList.Contains(key))
                                    downLoadList.Add(key);
                            }
                        } else{// 检查 LocalMD5Dic，补全缺失的ab包MD5内容
                            if (localFileInfo.Length == 0){
                                localFileInfo.Delete();
                                if (!downLoadList.Contains(key))
                                    downLoadList.Add(key);
                            }else if (OnlineMD5Dic.ContainsKey(key)) {
                                LocalMD5Dic.Add(key, OnlineMD5Dic[key]);
                                WriteMd5();
                            }
                        }
                    } else{// 检查缺失的ab包，加入下载列表
                        if (LocalMD5Dic.ContainsKey(key)){
                            LocalMD5Dic.Remove(key);
                        }
                        if (!downLoadList.Contains(key))
                            downLoadList.Add(key);
                    }
                }
            }
            if (downLoadList.Count > 0){
                DownLoadAB(downLoadList);
            }
        }

        /// <summary>
        /// 下载ab包
        /// </summary>
        public void DownLoadAB(List<string> abNames){
            for (int i = 0; i < abNames.Count; i++) {
                var abName = abNames[i];
                if (!RequestList.Exists((request)=>request.AssetBundleName == abName)) {
                    WebRequestInfo info = new WebRequestInfo();
                    info.AssetBundleName = abName;
                    info.State = WebRequestState.Wait;
                    RequestList.Add(info);
                }
            }

            if (RequestList.Count == 0) return;
            if (RequestList[0].State == WebRequestState.DownLoading) return;
            if (RequestList[0].State == WebRequestState.Complete) {
                downLoadList.Remove(RequestList[0].AssetBundleName);
                RequestList.RemoveAt(0);
                if (RequestList.Count == 0) return;
            }

            StartCoroutine(StartDownLoadABOneByOne());
        }

        /// <summary>
        /// 一个一个下载AB文件
        /// </summary>
        private IEnumerator StartDownLoadABOneByOne()
        {
            WebRequestInfo curRequest = RequestList[0];
            if (RequestList[0].State == WebRequestState.Complete){
                downLoadList.Remove(RequestList[0].AssetBundleName);
                RequestList.RemoveAt(0);
                if (RequestList.Count == 0) yield break;
            }
            curRequest = RequestList[0];
            if (curRequest.State == WebRequestState.Wait)
            { 
                curRequest.State = WebRequestState.DownLoading;
                WaitForUpdate frame = new WaitForUpdate();
                //下载
                string path = GenerateDownloadUrl(curRequest.AssetBundleName);
                Debug.Log(">>>分包Log<<<开始下载ab包"+  curRequest.AssetBundleName + "___path: "+ path);
                using (UnityWebRequest uwr = UnityWebRequest.Get(path)){
                    curRequest.Uwr = uwr;
                    curRequest.Url = path;
                    Debug.Log("curRequest.Url: " + path);
                    uwr.SendWebRequest();
                    string abName = curRequest.AssetBundleName;
                    while (!uwr.isDone){
                        DownloadProgress = uwr.downloadProgress;
                        yield return frame;
                    }

                    Debug.Log(">>>分包Log<<< uwr.error: " + uwr.error + " uwr.result: " + uwr.result);
                    // 检查是否出错
                    if (uwr.result == UnityWebRequest.Result.ConnectionError ||
                        uwr.result == UnityWebRequest.Result.DataProcessingError ||
                        uwr.result == UnityWebRequest.Result.ProtocolError) {
                        Debug.Log(">>>分包Log<<<下载AB包："+ abName + "出错："+uwr.error + " timeout: " + uwr.timeout + "  result: "+ uwr.result);
                        curRequest.State = WebRequestState.Wait;
                        CommonTip.Show(LocalizedUtil.T("CommonTip_NetworkFail"), false);
                        OnDownloadedABFailed();
                        yield break;
                    }

                    Debug.Log(">>>分包Log<<<Downloaded : " + abName);
                    long num = long.Parse(uwr.GetResponseHeader("Content-Length"));
                    //检查大小
                    if (uwr.downloadHandler.data.Length < num)
                    {
                        Debug.Log(">>>分包Log<<<AB包："+ abName + "不完整，重新下载");
                        uwr.Dispose();
                        curRequest.State = WebRequestState.Wait;
                        StartCoroutine(StartDownLoadABOneByOne());
                        OnDownloadedABFailed();
                        
                        CommonTip.Show(LocalizedUtil.T("CommonTip_NetworkFail"), false);
                        DownloadProgress = 0;
                        yield break;
                    }

                    curRequest.State = WebRequestState.Complete;
                    byte[] abBytes = uwr.downloadHandler.data;
                    if (OnlineMD5Dic.Count == 0 && !isStartDownloadMD5)
                    {
                        DownLoadMd5();
                    }

                    while (OnlineMD5Dic.Count == 0 && isStartDownloadMD5)
                        yield return frame;
                    CreateAssetBundleFile(Application.persistentDataPath + "//" + CurrentPlatform, abName, abBytes, CurrentPlatform, (success) =>
                        {
                            if (success){
                                WriteMd5();
                                Debug.Log(">>>分包Log<<<" + abName + " Download finish");
                                CheckLocalAB(downLoadList);
                            }else {
                                DownloadProgress = 0;
                                uwr.Dispose();
                                curRequest.State = WebRequestState.Wait;
                                StartCoroutine(StartDownLoadABOneByOne());
                            }
                        });
                }
            }
        }

        /// <summary>
        /// 把MD5传递到localAb文件夹里
        /// </summary>
        public void CreateAssetBundleFile(string path, string name, byte[] data, string platform, Action<bool> onDone = null){
            
            //校验内容与线上MD5一致
            string expectedMD5 = OnlineMD5Dic[name];
            if (!MatchesMd5(data, expectedMD5)){
                Debug.Log("已下载AB包："+name+"MD5不一致，重新下载");
                onDone?.Invoke(false);
                return;
            }

            //创建文件
            FileInfo localFile = new FileInfo(path + "//" + name);
            if (localFile.Exists){
                localFile.Delete();
            }
            FileStream fileStream = localFile.Create();
            //写入字节
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
            fileStream.Dispose();

            //更新主字典MD5
            if (!LocalMD5Dic.ContainsKey(name))
            {
                LocalMD5Dic.Add(name, OnlineMD5Dic[name]);
            }
            else
            {
                LocalMD5Dic[name] = OnlineMD5Dic[name];
            }
            List<string>  arrayStringAssets = new List<string>(abKeys);
            SetAssetBundleDic(arrayStringAssets.FindIndex(obj => obj == name));
            localFile = new FileInfo(path + "//" + name);
            if (!localFile.Exists){
                Debug.Log("已下载AB包："+name+"损坏，重新下载");
                onDone?.Invoke(false);
                return;
            }
            
            onDone?.Invoke(true);
        }

        /// <summary>
        /// 写好LocalMD5Dic后 调用SetDic
        /// </summary>
        public void SetAssetBundleDic(int abIndex, FileInfo file = null){
            string platFormName = GetPlatFormName();
            Debug.Log("  临时字典是否包含指定ab包 " + AbDic.ContainsKey(abIndex));
            if (!AbDic.ContainsKey(abIndex)){

                AssetBundle ab;
                string path = Application.persistentDataPath + "//" + platFormName + "//" + abKeys[abIndex];
                file ??= new FileInfo(path);

                if (file.Exists){
                    try{
                        string path1 = Application.persistentDataPath + "/" + platFormName + "/" + abKeys[abIndex];
                        AssetBundle ab1 = null;
                        foreach (var assetBundle in AssetBundle.GetAllLoadedAssetBundles()){
                            if (assetBundle.name.Equals(Path.GetFileNameWithoutExtension(path1))){
                                ab1 = assetBundle;
                                break;
                            }
                        }

                        if (ab1 != null){
                            ab = ab1;
                        } else{
                            ab = AssetBundle.LoadFromFile(path1);
                        }
                    }
                    catch (Exception e){
                        Console.WriteLine(e);
                        ab = null;
                    }
                } else{
                    ab = null;
                }

                if (ab == null){
                    Client.Ins.Update.DeleteAssetBundleFile(abIndex, path);
                    Debug.Log("AB包可能损坏无法加载,删除缓存AB包");
                    return;
                }

                AbDic.Add(abIndex, ab);
                Debug.Log(">>>分包Log<<<读取到的ab包 " + ab + " abDic Count: "+ AbDic.Count);
            }
        }

        public AssetBundle GetAssetBundleFromDic(int abIndex){
            AssetBundle ab;
            if (!AbDic.ContainsKey(abIndex)){
                string platFormName = GetPlatFormName();
                string path = Application.persistentDataPath + "//" + platFormName + "//" + abKeys[abIndex];
                try{
                    FileInfo file = new FileInfo(path);
                    Debug.Log("   文件是否存在 " + file.Exists + "  key "+ abKeys[abIndex]);
                    // 文件存在 并且不为空
                    if (file.Exists && file.Length > 0) {
                        Debug.Log("  开始保存");
                        SetAssetBundleDic(abIndex, file);
                    } else {//文件不存在或为空
                        return null;
                    }
                }
                catch (Exception e){
                    Console.WriteLine(e);
                    return null;
                }
            }

            AbDic.TryGetValue(abIndex, out ab);
            
            return ab;
        }

        public void RemoveAssetBundle(int abIndex)
        {
            if (AbDic.ContainsKey(abIndex))
            {
                AbDic[abIndex].Unload(true);
                AbDic.Remove(abIndex);
            }
        }

        public void RemoveOtherAssetBundle(int sceneIndex){
            int a = sceneIndexToABKeys[sceneIndex];
            for (int index = 0; index < abKeys.Length; index++)
            {
                if (!CheckBinaryBoolFromInt(a, index))
                    Client.Ins.Update.RemoveAssetBundle(index);
            }
        }

        public void RemoveAllAssetBundle(){
            foreach (AssetBundle value in AbDic.Values) {
                value.Unload(true);
            }
            AbDic.Clear();
        }

        public void DeleteAssetBundleFile(int abIndex, string path){
            string key = abKeys[abIndex];
            FileInfo file = new FileInfo(path);
            if (file.Exists){
                file.Delete();
                if (LocalMD5Dic.ContainsKey(key)){
                    LocalMD5Dic.Remove(key);
                    WriteMd5();
                }
            }
        }

        private static bool MatchesMd5(byte[] data, string expected){
            if (data == null || expected == null) return false;
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()){
                byte[] hash = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash){
                    sb.Append(b.ToString("x2"));
                }
                return string.Equals(sb.ToString(), expected.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        private void WriteMd5(){
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, string> kv in LocalMD5Dic){
                s.Append(kv.Key).Append(":").Append(kv.Value).Append("\n");
            }

            File.WriteAllText(LocalMD5FileInfo.FullName, s.ToString());
        }
        
        
        public static bool CheckBinaryBoolFromInt(int tgt, int index){
            return (tgt & (1 << index)) == (1 << index);
        }

        public string GetPlatFormName(){
            return CurrentPlatform;
        }

        #region BaseModule 接口

        public void Ready()
        {
       
        }

        public void Destroy()
        {
          
        }

        public string ToJsonKey()
        {
            return null;
        }

        public void InitJson(JObject json)
        {
            
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public EDataType GetDataType()
        {
            return EDataType.Unknow;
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

        #endregion
       
        public class WebRequestInfo
        {
            public string AssetBundleName;
            public string Url;
            public UnityWebRequest Uwr;
            public UnityWebRequest huwr;
            public WebRequestState State;
        }

        public enum WebRequestState
        {
            Wait,
            DownLoading,
            Complete
        }
    }
}
