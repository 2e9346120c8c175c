/*
 * Loads the hot-fix assembly and AOT metadata at startup, preferring copies downloaded to
 * persistentDataPath. StartLoad sets paths, creates folders and fetches the online MD5 list,
 * retrying up to ten times. A 404 loads everything from the bundled streaming-assets backup; any
 * other repeated failure loads what is already on disk. Otherwise CheckLocalMd5 compares the
 * online list with the saved one, and DownLoadAssembly fetches changed files and saves the new
 * list. LoadLocalAssembly then loads each listed file, falling back to the backup file by file,
 * and WaitLoad pushes loadHotFixProgress up to 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AliyunOSS;
using HybridCLR;
using UnityEngine;
using UnityEngine.Networking;

namespace GameClient
{
    /// <summary>
    /// 热更新通用流程
    /// </summary>
    public class HotUpdate : MonoBehaviour
    {
        /// <summary>
        /// Shows downloaded and total file counts, for example "(2/5)", refreshed after each
        /// download attempt.
        /// </summary>
        public string loadHotFixProgressString = "";
        
        private static HotUpdate _ins;
        public static HotUpdate Ins => _ins;
        /// <summary>
        /// The first instance becomes Ins and survives scene loads; later instances leave Ins
        /// unchanged.
        /// </summary>
        protected virtual void Awake()
        {
            if (_ins == null)
            {
                _ins = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears Ins, so destroying a duplicate does not drop the
            // live one.
            if (_ins == this)
            {
                _ins = null;
            }
        }
        
        /// <summary>
        /// Static, so a second StartLoad, even from another instance, skips all file work and only
        /// waits on progress.
        /// </summary>
        public static bool IsHotFixLoaded;
        /// <summary>
        /// Percent from 0 to 100; downloads set it in proportion to finished files, and WaitLoad
        /// plus the last step of DownLoadMd5 bring it to 100.
        /// </summary>
        [NonSerialized]
        public float loadHotFixProgress = 0f;
        public Assembly hotFixAssembly;
        /// <summary>
        /// Each MD5 list entry is a name and hash pair parsed by GetMd5List; the update list holds
        /// file names with the .dll.bytes suffix added.
        /// </summary>
        private List<KeyValuePair<string, string>> _localDllList = new List<KeyValuePair<string, string>>();
        private List<KeyValuePair<string, string>> _onlineDllList = new List<KeyValuePair<string, string>>();
        private List<string> _needUpdateDllList = new List<string>();


        private string CurrentPlatform;
        private string OnlineMD5Path;
        private string OnlineHotFixAssemblyFilePath;
        private string AotDllDirName;

        // Path相关
        private string LocalMD5Path;
        private string LocalHotFixDirPath;
        private string LocalAotDllDirPath;
        private string _backupDirPath;

        public IEnumerator StartLoad()
        {
            // Once loaded, later calls only wait; no hashes are compared and nothing is downloaded
            // again.
            if (IsHotFixLoaded)
            {
                yield return WaitLoad();
                yield break;
            }

            // Init must run first because the download and load steps use the paths and folders it
            // sets up.
            Init();
            yield return DownLoadMd5();
        }

        private void Init()
        {
            // Paths are set before the folder checks below, which depend on them.
            InitPathWithPlatform();

            // 创建文件夹
            if (!Directory.Exists(LocalHotFixDirPath))
            {
                Directory.CreateDirectory(LocalHotFixDirPath);
            }
            
            if (!Directory.Exists(LocalAotDllDirPath))
            {
                Directory.CreateDirectory(LocalAotDllDirPath);
            }
        }

        private void InitPathWithPlatform()
        {
            _ = Client.Ins.Config.Version;
            CurrentPlatform = "IOS";
            
            LocalHotFixDirPath = Application.persistentDataPath + $"/HotFix/";
            _backupDirPath = $"file://{Application.streamingAssetsPath}/HotFix/{CurrentPlatform}/";
        
            // Online URLs depend on the server type and the client version; see GenerateHotFixUrl.
            OnlineMD5Path = GenerateHotFixUrl("HotFixMd5.txt");
            OnlineHotFixAssemblyFilePath = GenerateHotFixUrl("HotFix.dll.bytes");
            AotDllDirName = "AOT";
            LocalMD5Path = LocalHotFixDirPath + "HotFixMd5.txt";
            // AOT files sit in an AOT subfolder of the hot-fix folder, both on disk and online.
            LocalAotDllDirPath = LocalHotFixDirPath + AotDllDirName + "/";
        }

        /// <summary>
        /// Stays true when all ten attempts fail, which sends the flow to the local assembly
        /// instead.
        /// </summary>
        public bool DownLoadError;
        private int ErrorCount;
        private IEnumerator DownLoadMd5()
        {
            // 下载MD5Path路径下的文件
            int retryMax = 10; // 最大重试下载次数
            // Each failed attempt waits one second, so a full failure takes about ten seconds plus
            // request time.
            for (int retry = 0; retry < retryMax; retry++)
            {
                UnityWebRequest q = UnityWebRequest.Get(OnlineMD5Path);
                yield return q.SendWebRequest();

                // 下载失败，重试
                if (CheckDownLoadError(q))
                {
                    DownLoadError = true;
                    // A 404 stops retrying at once and loads only from the bundled backup,
                    // ignoring any downloaded copies on disk.
                    if (q.responseCode == 404) // 当使用崩溃后补丁的时候，线上地址是没有MD5文件的，要适配
                    {
                        Debug.LogError("热更新MD5文件路径无效，下载失败！加载备份程序集");
                        yield return LoadBackupAssembly();
                        yield return WaitLoad();
                        yield break;
                    }
                    yield return new WaitForSeconds(1); // 等待1秒再重试
                    continue;
                }
                
                // 下载成功
                DownLoadedMd5 = q.downloadHandler.text;
                Debug.Log("MD5下载成功");
                // The downloaded text is kept for CheckLocalMd5 and is written to disk only after
                // every file downloads.
                DownLoadError = false;
                break;
            }

            // Falls back to what is on disk, or the backup file by file, without comparing hashes.
            if (DownLoadError)
            {
                Debug.LogError("下载热更新失败,使用本地程序集");
                yield return LoadLocalAssembly();
                yield return WaitLoad();
                yield break;
            }
            
            // 判断需要更新的dll
            if (CheckLocalMd5())
            {
                // Downloads happen only when CheckLocalMd5 reports a change; either way, loading
                // below reads from disk with backup fallback.
                yield return DownLoadAssembly();
            }
            // 从本地加载需要执行的dll
            yield return LoadLocalAssembly();
            yield return WaitLoad();
            // WaitLoad can overshoot, for example from 35 it stops at 105, so the value is pinned
            // to 100 here.
            loadHotFixProgress = 100f;
            yield return null;
        }

        private string DownLoadedMd5;
        private bool CheckLocalMd5()
        {
            // Decides what to download. With no saved list every online entry is queued. With a
            // saved list, identical text means nothing to do; otherwise entries are matched by
            // name and queued when the hash differs or the name is new. Entries that exist only in
            // the saved list are not removed.
            bool needUpdate = false;
            // 1.根据MD5文件内容解析
            _onlineDllList = GetMd5List(DownLoadedMd5);
            
            // 2.如果本地MD5文件不存在,则直接全部更新
            if (!File.Exists(LocalMD5Path))
            {
                Debug.Log("本地MD5文件不存在，全部需要更新");
                needUpdate = true;
                foreach (var dllInfo in _onlineDllList)
                {
                    _needUpdateDllList.Add(dllInfo.Key + ".dll.bytes");
                }
            }
            else
            {
                // 3.本地有MD5文件,进行MD5比较
                Debug.Log("本地MD5文件存在，比较线上MD5");
                var localMd5 = File.ReadAllText(LocalMD5Path);
                // This compares the whole text, so even a change in line endings counts as an
                // update.
                needUpdate = !localMd5.Equals(DownLoadedMd5);
                if (needUpdate)
                {
                    _localDllList = GetMd5List(localMd5);
                    // An empty parse, such as a blank or single-line file, is treated as broken
                    // and every online entry is queued.
                    if (_localDllList.Count > 0)
                    {
                        // For online A:1, B:2, C:3 and saved A:1, B:9, the queue becomes
                        // B.dll.bytes and C.dll.bytes.
                        for (int i = 0; i < _onlineDllList.Count; i++)
                        {
                            bool sameDll = false;
                            for (int j = 0; j < _localDllList.Count; j++)
                            {
                                var localDllInfo = _localDllList[j];
                                var onlineDllInfo = _onlineDllList[i];
                                if (localDllInfo.Key == onlineDllInfo.Key)
                                {
                                    sameDll = true;
                                    if (localDllInfo.Value != onlineDllInfo.Value)
                                    {
                                        _needUpdateDllList.Add(onlineDllInfo.Key + ".dll.bytes");
                                    }

                                    break;
                                }
                            }

                            if (!sameDll)
                            {
                                _needUpdateDllList.Add(_onlineDllList[i].Key + ".dll.bytes");
                            }
                        }
                    }
                    else
                    {
                        // 本地错误
                        foreach (var dllInfo in _onlineDllList)
                        {
                            _needUpdateDllList.Add(dllInfo.Key + ".dll.bytes");
                        }
                    }
                }
            }

            string dllname = "";
            foreach (var v in _needUpdateDllList)
            {
                dllname += v + " ";
            }

            Debug.Log("需要更新的dll名称：" + dllname);

            // Returns true whenever the texts differ, even if no entry ended up queued.
            return needUpdate;
        }

        /// <summary>
        /// Loads every entry of the saved MD5 list, or of the bundled list if none is saved. Each
        /// file comes from disk if present and from the backup URL otherwise, always through the
        /// shared _assemblyData buffer.
        /// </summary>
        private IEnumerator LoadLocalAssembly()
        {
            Debug.Log("开始加载程序集");
            // 1.获取本地MD5文件内容
            Debug.Log("读取PersistentDataPath下的MD5文件");
            string localMd5;
            if (File.Exists(LocalMD5Path))
            {
                // 从PersistentDataPath读取MD5文件
                localMd5 = File.ReadAllText(LocalMD5Path);
            }
            else
            {
                Debug.Log("PersistentDataPath下不存在MD5文件，读取备份MD5文件");
                //  从备份路径读取MD5文件
                UnityWebRequest qBackup = UnityWebRequest.Get(_backupDirPath + "HotFixMd5.txt");
                yield return qBackup.SendWebRequest();
                localMd5 = qBackup.downloadHandler.text;
            }
            Debug.Log("MD5内容：" + localMd5);

            // 2.加载热更程序集
            var dllList = GetMd5List(localMd5);

            Debug.Log("根据MD5文件依次加载程序集");
            foreach (var dllInfo in dllList)
            {
                // HotFix
                if (dllInfo.Key.Contains("HotFix"))
                {
                    // Any name containing "HotFix" is loaded as code with Assembly.Load and all
                    // others as AOT metadata; if several names match, hotFixAssembly ends up as
                    // the last one loaded.
                    Debug.Log("加载HotFix.dll");
                    // 1.get assembly data
                    var localDllPathS = LocalHotFixDirPath + dllInfo.Key + ".dll.bytes";
                    Debug.Log("从PersistentDataPath读取HotFix.dll数据，路径：" + localDllPathS);
                    if (File.Exists(localDllPathS))
                    {
                        GetDownloadedAssembly(localDllPathS);
                    }
                    else
                    {
                        Debug.Log("PersistentDataPath下不存在HotFix.dll，读取备份文件");
                        // A missing disk copy is read from the bundled backup, so a file whose
                        // download failed still loads.
                        yield return GetBackupAssembly(_backupDirPath + dllInfo.Key + ".dll.bytes");
                    }
                    Debug.Log("加载HotFix.dll数据到内存：" + _assemblyData);
                    // 2.加载内存
                    hotFixAssembly = Assembly.Load(_assemblyData);
                }
                // AOT元数据
                else
                {
                    var localDllPathS = LocalAotDllDirPath + dllInfo.Key + ".dll.bytes";
                    Debug.Log($"加载AOT：" + localDllPathS);
                    if (File.Exists(localDllPathS))
                    {
                        GetDownloadedAssembly(localDllPathS);
                    }
                    else
                    {
                        Debug.Log("加载备份AOT");
                        yield return GetBackupAssembly(_backupDirPath + AotDllDirName + $"/{dllInfo.Key}.dll.bytes");
                    }
                    // The returned code is only logged, so a failed metadata load does not stop
                    // the loop.
                    LoadImageErrorCode err = RuntimeApi.LoadMetadataForAOTAssembly(_assemblyData, HomologousImageMode.SuperSet);
                    Debug.Log($"LoadMetadataForAOTAssembly:{dllInfo.Key}. ret:{err}");
                }
            }
            // Set after the loop even when some metadata loads reported errors.
            IsHotFixLoaded = true;
            yield return null;
        }

        private void GetDownloadedAssembly(string path)
        {
            // Reads synchronously into the shared buffer, which the caller hands to the loader
            // next.
            _assemblyData = File.ReadAllBytes(path);
        }

        /// <summary>
        /// Shared buffer: every GetDownloadedAssembly or GetBackupAssembly call overwrites it, so
        /// each result must be used before the next read.
        /// </summary>
        private byte[] _assemblyData;
        private IEnumerator GetBackupAssembly(string path)
        {
            UnityWebRequest qLocal = UnityWebRequest.Get(path);
            yield return qLocal.SendWebRequest();
            _assemblyData = qLocal.downloadHandler.data;
        }
        
        
        // 如果网络请求不到MD5文件,则需要加载备份工程中的文件
        private IEnumerator LoadBackupAssembly()
        {
            // 1. 备份了该版本的MD5文件
            UnityWebRequest qBackup = UnityWebRequest.Get(_backupDirPath + "HotFixMd5.txt");
            yield return qBackup.SendWebRequest();
            var localMd5 = qBackup.downloadHandler.text;
            
            // 2.加载热更程序集
            var dllList = GetMd5List(localMd5);
            // Same split as LoadLocalAssembly, but every file comes from streaming assets and disk
            // copies are never read.
            foreach (var dllInfo in dllList)
            {
                // HotFix
                if (dllInfo.Key.Contains("HotFix"))
                {
                    yield return GetBackupAssembly(_backupDirPath + dllInfo.Key + ".dll.bytes");
                    hotFixAssembly = Assembly.Load(_assemblyData);
                }
                // AOT元数据
                else
                {
                    yield return GetBackupAssembly(_backupDirPath + AotDllDirName + $"/{dllInfo.Key}.dll.bytes");
                    LoadImageErrorCode err = RuntimeApi.LoadMetadataForAOTAssembly(_assemblyData, HomologousImageMode.SuperSet);
                    Debug.Log($"LoadMetadataForAOTAssembly:{dllInfo.Key}. ret:{err}");
                }
            }
            IsHotFixLoaded = true;
            yield return null;
        }
        
        /// <summary>
        /// Downloads each queued file, HotFix names to the hot-fix folder and the rest to the AOT
        /// folder. The new MD5 text is saved only when no file used up its retries, so a partial
        /// update is compared and retried on the next start.
        /// </summary>
        private IEnumerator DownLoadAssembly()
        {
            Debug.Log("开始下载程序集");
            int downloadedCount = 0;
            bool partFailed = false;
            foreach (var partDownloadUrl in _needUpdateDllList)
            {
                string downloadPath;
                string localFilePath;
                if (partDownloadUrl.Contains("HotFix"))
                {
                    downloadPath = GenerateHotFixUrl(partDownloadUrl);
                    localFilePath = LocalHotFixDirPath + partDownloadUrl;
                }
                else
                {
                    downloadPath = GenerateHotFixUrl($"{AotDllDirName}/{partDownloadUrl}");
                    localFilePath = LocalAotDllDirPath + partDownloadUrl;
                }

                // The old copy is removed first, so a file whose download fails stays missing and
                // loading uses the backup for it.
                if (File.Exists(localFilePath))
                {
                    File.Delete(localFilePath);
                }

                yield return PartDownload(downloadPath, localFilePath);
                // Counted even when every retry failed, so the count tracks attempted files, not
                // successful ones.
                downloadedCount++;
            }
            
            // 更新本地MD5值
            if (partFailed)
            {
                Debug.LogError("程序集下载失败，不写入MD5文件");
                yield break;
            }
            if (!File.Exists(LocalMD5Path))
            {
                File.Create(LocalMD5Path).Dispose();
            }

            // WriteAllText creates or overwrites the file; the saved text becomes the base for the
            // next comparison.
            File.WriteAllText(LocalMD5Path, DownLoadedMd5);
            
            Debug.Log("写入MD5文件");
            yield return null;

            // 重试10次下载,每次间隔一秒
            IEnumerator PartDownload(string downloadPath, string localFilePath)
            {
                int retryMax = 10;
                int retry = 0;
                UnityWebRequest _q = null;
                for (; retry < retryMax; retry++)
                {
                    _q = UnityWebRequest.Get(downloadPath);
                    yield return _q.SendWebRequest();

                    // Uses the count of files finished before this one: with 4 files and 1 done,
                    // progress reads 25.
                    loadHotFixProgress = 100f / _needUpdateDllList.Count * downloadedCount;
                    loadHotFixProgressString = $"({downloadedCount}/{_needUpdateDllList.Count})";
                    
                    if (CheckDownLoadError(_q))
                    {
                        yield return new WaitForSeconds(1);
                        _q = null;
                        continue;
                    }
                    
                    Debug.Log("下载程序集成功");
                    File.Create(localFilePath).Dispose();
                    File.WriteAllBytes(localFilePath, _q.downloadHandler.data);
                    Debug.Log("写入本地路径：" + localFilePath);
                    break;
                }
                // retry reaches retryMax only when no attempt broke out, meaning all ten attempts
                // failed.
                if (retry == retryMax)
                {
                    partFailed = true;
                }
            }
        }

        /// <summary>
        /// A request fails on a connection, protocol or data-processing result. Otherwise, when a
        /// numeric Content-Length header is present, the body length must match it; a missing or
        /// unparsable header counts as success.
        /// </summary>
        private bool CheckDownLoadError(UnityWebRequest q)
        {
            bool error = false;
            // 检查网络错误或HTTP错误
            if (q.result == UnityWebRequest.Result.ConnectionError ||
                q.result == UnityWebRequest.Result.ProtocolError ||
                q.result == UnityWebRequest.Result.DataProcessingError)
            {
                Debug.LogError($"下载失败, 错误信息: {q.error}");
                return true;
            }
            
            // 检查服务器返回的文件长度是否正确
            string expectedLengthString = q.GetResponseHeader("Content-Length");
            // For example, a header of 2048 with 1900 bytes received marks the download as failed
            // and triggers a retry.
            if (!string.IsNullOrEmpty(expectedLengthString) && long.TryParse(expectedLengthString, out long expectedLength))
            {
                // 比较下载的数据长度与预期长度
                if (q.downloadHandler.data.Length != expectedLength)
                {
                    Debug.Log("下载文件长度不一致，下载失败");
                    error = true;
                }
                else
                {
                    // 下载成功且长度正确
                    error = false;
                }
            }

            return error;
        }

        /// <summary>
        /// Adds 10 per frame until progress reaches 100, taking ten frames from 0; it returns at
        /// once if progress is already 100 or more.
        /// </summary>
        private IEnumerator WaitLoad()
        {
            // 等待完成
            while (loadHotFixProgress < 100f)
            {
                loadHotFixProgress += 10;
                yield return null;
            }
        }

        private string GenerateHotFixUrl(string fileName)
        {
            // The AliyunOSS server type builds the URL with OSSClient; any other type joins
            // MinIORoot, the version, "HotFix/<platform>/" and the file name, so "AOT/X.dll.bytes"
            // lands in the AOT subfolder.
            string path = fileName;
            switch (ClientConfig.currenrServer)
            {
                case ClientConfig.ABServerType.AliyunOSS:
                    path = OSSClient.GetFileUrl(Client.Ins.Config.Version, $"HotFix/{CurrentPlatform}", fileName);
                    break;
                case ClientConfig.ABServerType.MinIO:
                default:
                    path = ClientConfig.MinIORoot + Client.Ins.Config.Version + $"HotFix/{CurrentPlatform}/" + fileName;
                    break;
            }
            return path;
        }
        
        private List<KeyValuePair<string, string>> GetMd5List(string fileInfo)
        {
            // CRLF is turned into LF before splitting; each line must be name:hash with exactly
            // one colon, and all other lines are skipped.
            fileInfo = fileInfo.Replace("\r\n", "\n");
            string[] md5files = fileInfo.Split('\n');
            var dllList = new List<KeyValuePair<string, string>>();
            if (md5files.Length <= 1)
            {
                // Text with no line break gives an empty list, so a single entry without a
                // trailing newline parses as empty.
                return dllList; // 为空
            }
            foreach (var line in md5files)
            {
                var spl = line.Split(':');
                if (spl.Length == 2)
                {
                    dllList.Add(new KeyValuePair<string,string>(spl[0], spl[1]));
                }
            }
            return dllList;
        }
    }
}
