using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameLib;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;

public class BundleManager : SingletonWithMono<BundleManager>
{
  #region DELEGATE
  public delegate void OnComplete();
  public delegate void OnProgressByRatio(float value);
  public delegate void OnCompleteBytes(byte[] pResult);
  public delegate void OnCompleteCaching(string pBundleName, AssetBundle pBundle);
  #endregion

  #region INTERNAL CLASS
  public class FileBundleCheckSum
  {
    public string path;
    public string hash;
    public int size;
  }
  public class DownloadBundleInfo
  {
    public string BundleName;
    public string BundleHash;
  }
  #endregion
  #region ENUM
  public enum Audio
  {
    UI_SOUND,
    BGM
  }

  public enum FILEERROR
  {
    ERROR_STORAGE_INSUFFICIENT = 0x00,
    ERROR_STORAGE_AUTHORITY_LACK = 0x01,
    ERROR_STORAGE_EXCEPTION = 0x02,
  }
  #endregion


  public bool useBundle = false;
  [HideInInspector]
  public bool isLoadComplete = false;
  [HideInInspector]
  public bool isDownComplete = false;

  float downloading_processing = 0;

  public Action SetTextureListener;

  public Action SetTableListener;

  public Action<float, int, int> SetProgressListenner;

  List<DownloadBundleInfo> needRequestUpdateFromServerBundle;

  // Bundle을 다운 로드 완료 후 List에 추가
  Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
  // Audio만 따로 들고갈 list
  Dictionary<string, AssetBundle> loadedAudioBundles = new Dictionary<string, AssetBundle>();

  // Hash값 가격 Local에서 확인
  // Hash값 가격을 서버에서 받아옴.
  Dictionary<string, string> localBundleHash = null;

  // Server에서 파일리스트와 hash, 파일크기 가져옴, 
  Dictionary<string, FileBundleCheckSum> bundleCheckSum = null;

  public string _BASE_URL = string.Empty;
  public string _BASE_JSON_PATH = string.Empty;

  static string MAINFEST
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get
    {
#if UNITY_EDITOR || UNITY_ANDROID 
      return "Android";
#else
    return "iOS";
#endif
    }
  }

  public int LoadDownTextureBundleAmount()
  {
    if (loadedBundles != null && loadedBundles.ContainsKey("down_texture.ad"))
    {
      if (loadedBundles["down_texture.ad"] != null)
      {
        return loadedBundles["down_texture.ad"].GetAllAssetNames().Length;
      }
    }

    return 0;
  }

  public bool AssetExists(string value)
  {
    foreach (KeyValuePair<string, AssetBundle> bundle in loadedBundles)
    {
      if (bundle.Value == null)
      {
        continue;
      }

      if (bundle.Value.Contains(value))
      {
        return true;
      }
    }

    return false;
  }

  public T LoadAsset<T>(string value) where T : UnityEngine.Object
  {
    foreach (KeyValuePair<string, AssetBundle> bundle in loadedBundles)
    {
      AssetBundle _bundle = bundle.Value;
      if (_bundle == null || _bundle.Contains(value) == false)
      {
        continue;
      }

      return _bundle.LoadAsset<T>(value);
    }

    return null;
  }

  public AssetBundleRequest LoadPackageAssetAsync(string pKey)
  {
    if (loadedBundles.ContainsKey(pKey) == true && loadedBundles[pKey] != null)
    {
      return loadedBundles[pKey].LoadAllAssetsAsync<GameObject>();
    }

    return null;
  }

  public AssetBundleRequest LoadAssetAsync<T>(string pValue) where T : UnityEngine.Object
  {
    foreach (KeyValuePair<string, AssetBundle> bundle in loadedBundles)
    {
      AssetBundle _bundle = bundle.Value;
      if (_bundle == null || _bundle.Contains(pValue) == false)
      {
        continue;
      }

      return _bundle.LoadAssetAsync<T>(pValue);
    }
    return null;
  }

  public AudioClip LoadAudioAsset(string pValue)
  {
    foreach (KeyValuePair<string, AssetBundle> bundle in loadedAudioBundles)
    {
      AssetBundle _bundle = bundle.Value;
      if (_bundle == null || _bundle.Contains(pValue) == false)
      {
        continue;
      }

      return _bundle.LoadAsset<AudioClip>(pValue);
    }
    return null;
  }

  public AssetBundleRequest LoadAudioAssetAsync(string pValue)
  {
    foreach (KeyValuePair<string, AssetBundle> bundle in loadedAudioBundles)
    {
      AssetBundle _bundle = bundle.Value;
      if (_bundle == null || _bundle.Contains(pValue) == false)
      {
        continue;
      }

      return _bundle.LoadAssetAsync<AudioClip>(pValue);
    }

    return null;
  }

  public void UnLoadAudioAssets(string pUnloadAsset)
  {
    string _unloadKey = string.Format("bm_{0}.ad", pUnloadAsset);
    if (!loadedAudioBundles.ContainsKey(_unloadKey)) return;


    AssetBundle _unloadBundle = loadedAudioBundles[_unloadKey];
    _unloadBundle.Unload(true);
    _unloadBundle = null;

    loadedAudioBundles.Remove(_unloadKey);

  }

  public void UnLoadAssets(Dictionary<string, AssetBundle> pDic)
  {
    if (pDic == null || pDic.Count == 0)
    {
      return;
    }

    var pEnumBundles = pDic.GetEnumerator();
    while (pEnumBundles.MoveNext())
    {
      KeyValuePair<string, AssetBundle> assets = pEnumBundles.Current;
      if (assets.Value != null)
      {
        assets.Value.Unload(true);
      }
    }

    pDic.Clear();
  }
  
  public void ClearALL()
  {
    UnLoadAssets(loadedAudioBundles);
    UnLoadAssets(loadedBundles);

    isLoadComplete = false;
    isDownComplete = false;
  }
  
  public void AllocateBasePath(string pBaseUrl, string pJsonPath)
  {
    _BASE_URL = pBaseUrl;
    _BASE_JSON_PATH = pJsonPath;
  }
  
  public IEnumerator Ready()
  {
    useBundle = true;
    
    string _error = string.Empty;
    
    string _url = _BASE_URL+_BASE_JSON_PATH;
    
    WebNet _webNet = new WebNet(_url, this);
    while (!_webNet.isDone)
    {
      yield return null;
    }    
    
    _error = _webNet.error;
    
    if(string.IsNullOrEmpty(_error))
    {
      // 완료 비교 대상 컬랙션을 [] 키 값과 체크썸을 파싱, Dictionary 에 바인딩, 후에 로컬 파일과 비교
      bundleCheckSum = NJson.Decode<FileBundleCheckSum[]>(_webNet.text).ToDictionary(c => c.path, c => c);

      _webNet.Dispose();
      _webNet = null;
    }
    
    if(string.IsNullOrEmpty(_error) == false)
    {
      ShowErrorMsg("ERROR_NET_INSTABILITY", new Action(Connecter.Instance.CheckGateServer), Application.Quit);
    }
    else
    {
      this.SetHashPreferens();
    }
  }  
  
  IEnumerator FirstDonwloadBundle(List<DownloadBundleInfo> needUpdateFromServerBundles, string pCheckBundleName, Action pListener)
  {
    int _tmpIndex = -1;
    for (int i = 0; i < needUpdateFromServerBundles.Count; i++) // 전부 다운받고 선택된 다운로드번들화 부모와 부모없는 List 순서를 바꿔준다.
    {
      if (string.Compare(needUpdateFromServerBundles[i].BundleName, pCheckBundleName) == 0)
      {
        _tmpIndex = i;
        break;
      }
    }
    if (_tmpIndex > -1)
    {
      string _bundleName = needUpdateFromServerBundles[_tmpIndex].BundleName;
      string _bundleHash = needUpdateFromServerBundles[_tmpIndex].BundleHash;
      needUpdateFromServerBundles.RemoveAt(_tmpIndex);

      needUpdateFromServerBundles.Insert(0, new DownloadBundleInfo { BundleName = _bundleName, BundleHash = _bundleHash });
      yield break;
    }

    yield return StartCoroutine
    (
      this.CachingBundle(pCheckBundleName, null, (string pCompleteName, AssetBundle pLoadedBundle) =>
      {
        loadedBundles.Add(pCompleteName, pLoadedBundle);
      }
      )
    );

    if (pListener != null) pListener();
  }
  
  public IEnumerator BeginUpdateFromServer(System.Action<float, int, int> pOnProgressByNum = null, OnComplete pOnCompleted = null)
  {
    int MAX_POOL = 0;
    int POOL = MAX_POOL;
    int TOTAL_COMPLETE = 0;
    int TOTAL = 0;
    float TOTAL_SIZE = 0;

    SetProgressListenner = pOnProgressByNum;

    // 여기서 로컬에 파일을 제거 해야한다.
    this.removeFile();

    needRequestUpdateFromServerBundle = GetNeedRequestServerBundles();

    yield return StartCoroutine(FirstDonwloadBundle(needRequestUpdateFromServerBundle, "down_texture.ad", SetTextureListener));

    TOTAL = needRequestUpdateFromServerBundle.Count;
    TOTAL_SIZE = this.GetBundleTotalSize();

    yield return null;

    #region 다운로드 설정
    TOTAL_COMPLETE = 0;
    POOL = 0;
    MAX_POOL = 1;
    int cur_maxPool = MAX_POOL;
    MAX_POOL = Mathf.Max(1, Application.targetFrameRate / 6);
    Application.lowMemory += System.GC.Collect;
    Application.lowMemory +=
    () =>
    {
      MAX_POOL = Mathf.Max(MAX_POOL - 1, 1);
    };

    #endregion

    #region 실제 다운로드 준비
    downloading_processing = 0;

    FileHelper.AppAllocateFileDirCreate();

    string _key = string.Empty;
    string _hash = string.Empty;
    float _size = 0;
    for (int i = 0; i < TOTAL; i++)
    {
      while (POOL >= cur_maxPool)
      {
        yield return null;
      }

      _key = needRequestUpdateFromServerBundle[i].BundleName;
      _hash = needRequestUpdateFromServerBundle[i].BundleHash;
      _size = bundleCheckSum.ContainsKey(_key) ? bundleCheckSum[_key].size : 0;

      POOL++;
      this.StartCoroutine
      (
        this.DownLoadBundle
        (
          _key, _size, _hash,
          () =>
          {
            POOL--;
            cur_maxPool = Mathf.Min(cur_maxPool++, MAX_POOL);
            TOTAL_COMPLETE++;
            PlayerPrefsSerializer.Serialize("BundleManager", localBundleHash);
            if (SetProgressListenner != null) SetProgressListenner(downloading_processing / TOTAL_SIZE, TOTAL_COMPLETE, TOTAL);
          },
          () =>
          {
            if (SetProgressListenner != null) SetProgressListenner(downloading_processing / TOTAL_SIZE, TOTAL_COMPLETE, TOTAL);
          }
        )
      );
    }

    while (TOTAL_COMPLETE != TOTAL)
    {
      yield return null;
    }

    PlayerPrefsSerializer.Serialize("BundleManager", localBundleHash);
    yield return StartCoroutine(this.RequestCaching());
    #endregion

    if (needRequestUpdateFromServerBundle != null)
    {
      needRequestUpdateFromServerBundle.Clear();
    }
    isLoadComplete = true;

    if (pOnCompleted != null) pOnCompleted();
  }

  public void RequestCachingFile(System.Action pEndAction)
  {
    if (pEndAction != null) pEndAction();
  }

  public IEnumerator RequestCaching(System.Action pEndAction = null)
  {
    List<string> requestCachingList = localBundleHash.Keys.ToList();

    // 제외 하고 싶은 bundle명은 startsWith로 비교하여 제거한다
    requestCachingList.RemoveAll
    (
      (string fillter) =>
      {
        return fillter.StartsWith("bm_") || fillter.StartsWith("uisound");
      }
    );

    // 이번 버전에서는 바운드 카테고리로 변경되면서 제거 후 로딩 시킨다.
    requestCachingList.Remove("down_texture.ad");

    foreach (string _completeString in requestCachingList)
    {
      StartCoroutine
     (
        CachingBundle(_completeString, null, (string pCompleteName, AssetBundle pLoadedBundle) =>
        {
          loadedBundles.Add(pCompleteName, pLoadedBundle);
          requestCachingList.Remove(pCompleteName);
        }
       )
     );
    }

    while (requestCachingList.Count > 0)
    {
      yield return null;
    }

    yield return StartCoroutine(ResourceManager.LoadAnimationLoader()); // 메인뷰 Prefab에서 쓰이는 Ani들 로딩 완료

    if (pEndAction != null) pEndAction();
  }

  void removeFile()
  {
    List<FileInfo> _localFiles = FileHelper.GetFiles(FileHelper.AppAllocatePath());

    string[] bundles = localBundleHash.Keys.ToArray();
    for (int i = 0; i < bundles.Length; i++)
    {
      _localFiles.RemoveAll(bundleFile => bundleFile.Name.Equals(bundles[i]));
    }

    _localFiles.RemoveAll(file => file.Name.EndsWith(".ad") == false);

    for (int i = 0; i < _localFiles.Count; i++)
    {
      FileHelper.RemoveFile(_localFiles[i].FullName);
    }

  }

  IEnumerator DownCheckCaching(string pDownBundle, string pCheckingBundle, Action pListener)
  {
    if (pDownBundle.Equals(pCheckingBundle) == false)
    {
      yield break;
    }

    yield return StartCoroutine
    (
      this.CachingBundle(pCheckingBundle, null, (string pCompleteName, AssetBundle pLoadedBundle) =>
      {
        this.loadedBundles.Add(pCompleteName, pLoadedBundle);
      }
      )
    );

    if (pListener != null) pListener();
  }

  IEnumerator DownLoadBundle(
    string pBundleName,
    float pFileSize,
    string bundleHash,
    System.Action pEndAction,
    System.Action pOnProgressByNum = null)
  {
    string _basePath = string.Empty;
    WWW _webNet = null;

    float _prevProcess = 0;

    bool isWritable = false;

    _basePath = GetDownBasePath(pBundleName);

    _webNet = new WWW(_basePath);
    _prevProcess = 0;

    while (_webNet.isDone == false)
    {
      downloading_processing -= _prevProcess;
      _prevProcess = _webNet.progress * pFileSize;
      downloading_processing += _prevProcess;

      if (pOnProgressByNum != null) pOnProgressByNum();

      yield return null;
    }

    downloading_processing -= _prevProcess;
    downloading_processing += pFileSize;

    if (string.IsNullOrEmpty(_webNet.error) == false)
    {
      Debug.LogErrorFormat("###### DownLoadBundle Error@@@!!! : {0} Path : {1}", _webNet.error, _webNet.url);
      this.ShowError(pBundleName, pFileSize, bundleHash, pEndAction, pOnProgressByNum);
      yield break;
    }

    bool isOccurError = false;
    bool isEnd = false;

    isWritable = this.WriteLocalFile(pBundleName, _webNet.bytes, pFileSize, bundleHash, (BundleManager.FILEERROR pTask) =>
     {
        isOccurError = true;
        ShowErrorMsg(pTask.ToString(), () =>
        {
         Caching.CleanCache();
         Application.Quit();
        }, null);
     }, 
     pOnProgressByNum, pEndAction, () =>
     {
        isEnd = true;
     });

    while (isEnd == false)
    {
      yield return null;
    }

    if (pOnProgressByNum != null) pOnProgressByNum();

    if (isOccurError || isWritable == false)
    {
      this.ShowError(pBundleName, pFileSize, bundleHash, pEndAction, pOnProgressByNum);
      yield break;
    }

    yield return StartCoroutine
    (
      this.DownCheckCaching(pBundleName, "down_texture.ad", SetTextureListener)
    );

    _webNet.Dispose();
    _webNet = null;


    if (pEndAction != null) pEndAction();
  }

  void ShowError(string pBundleName, float pFileSize, string bundleHash, System.Action pEndAction, System.Action pOnProgressByNum = null)
  {
    downloading_processing -= pFileSize;

    ShowErrorMsg("ERROR_NET_INSTABILITY", () =>
     {
       this.StartCoroutine(this.DownLoadBundle(pBundleName, pFileSize, bundleHash, pEndAction, pOnProgressByNum));
     }, Application.Quit);
  }

  bool WriteLocalFile(
    string pBundleName,
    byte[] pBytes,
    float pFileSize,
    string bundleHash,
    System.Action<FILEERROR> pOnError,
    System.Action pOnProgressByNum,
    System.Action pEndAction,
    System.Action pEndCallback
    ) 
  {
    string computeHash = bundleHash;

    string path = FileHelper.AppAllocatePath(pBundleName);

    try
    {
      FileStream fsSource =
        new FileStream(path,
        FileMode.Create);

      fsSource.BeginWrite(pBytes, 0, pBytes.Length,
          (IAsyncResult result) =>
          {
            bool isWritten = true;
            try
            {
              fsSource.EndWrite(result);
              fsSource.Close();
            }
            catch (Exception)
            {
              isWritten = false;
              fsSource.Dispose();
            }
            if (!isWritten)
            {
              //Async 중 오류
              ShowError(pBundleName, pFileSize, bundleHash, pEndAction, pOnProgressByNum);
            }
            else
            {
              this.localBundleHash.AddCheck(pBundleName, computeHash);
              if (pEndCallback != null) pEndCallback();
            }
          }, fsSource);

    }
    catch (IOException)
    {
      if (pOnError != null) pOnError(FILEERROR.ERROR_STORAGE_INSUFFICIENT);
      return false;
    }
    catch (UnauthorizedAccessException)
    {
      if (pOnError != null) pOnError(FILEERROR.ERROR_STORAGE_AUTHORITY_LACK);
      return false;
    }
    catch (Exception)
    {
      if (pOnError != null) pOnError(FILEERROR.ERROR_STORAGE_EXCEPTION);
      return false;
    }

    return true;
  }

  IEnumerator CachingBundle(string pBundleName, OnProgressByRatio onProgress = null, OnCompleteCaching pCallbackComplete = null)
  {
    yield return WaitSecond.EndOfFrame;
    
    string _basePath = FileHelper.AppAllocatePath(pBundleName);
    AssetBundleCreateRequest _req = AssetBundle.LoadFromFileAsync(_basePath);
    
    if (onProgress != null)
    {
      while (_req.isDone == false)
      {
        onProgress(_req.progress);
        yield return null;
      }
    }
    else
    {
      yield return _req;
    }

    if (pCallbackComplete != null) pCallbackComplete(pBundleName, _req.assetBundle);
  }

  public IEnumerator BeginCachingMusic(Audio pType, string musicbundle, System.Action onComplete = null, OnProgressByRatio onProgress = null)
  {
    string cachingKey = string.Format(pType == Audio.BGM ? GetBGMFileKey(musicbundle) : "{0}.ad", musicbundle);
    if (loadedAudioBundles.ContainsKey(cachingKey) == false)
    {
      yield return StartCoroutine
        (
       this.CachingBundle(cachingKey, onProgress, (string pComplete, AssetBundle pLoadedBundle) =>
        {
          this.loadedAudioBundles.Add(cachingKey, pLoadedBundle);
        })
        );
    }

    if (onComplete != null) onComplete();
  }

   /// 리소스 테이블에 BGM의 songname, artist 값 가져와서 새로운 list 생성 후 캐싱 키 리턴
  /// 리턴 값은 빈 string 또는 bm_BGM file_name
  /// <param name="pCachingKey">musicbundle 값</param>
  public static string GetBGMFileKey(string pCachingKey, List<MusicTextParam> pList = null, string pBaseKey = "bm_{0}.ad")
  {
    if(pList == null)
      pList = GameLib.NetTable.GetMusicTextList();
    
    MusicTextParam selectedParam = null;
    for (int i = 0; i < pList.Count; i++)
    {
      if (pList[i].key.Equals(pCachingKey))
      {
        selectedParam = pList[i];
        break;
      }
    }
    if (selectedParam == null) return string.Empty; // NetTable에서 가져온 MusicText리스트 중에 선택이 없다면.
    if (selectedParam.artist.Equals("오디션")) return string.Format(pBaseKey, "audition");

    string originSongName = selectedParam.songname.Replace("(Fast)", string.Empty);
    originSongName = originSongName.Replace("(Slow)", string.Empty);

    List<MusicTextParam> matchingResults = new List<MusicTextParam>();
    for (int i = 0; i < pList.Count; i++)
    {
      if (pList[i].songname.Contains(originSongName) && pList[i].artist.Contains(selectedParam.artist))
      {
        matchingResults.Add(pList[i]);
      }
    }

    if (matchingResults.Count == 0) return string.Empty;

    return string.Format(pBaseKey, matchingResults[0].key);
  }

  /// <summary>
  /// Download 받아야하는 Bundle 리스트 업, NeedRequestUpdateFromServerBundle에 캐싱된 리스트를 리턴
  /// </summary>
  public List<DownloadBundleInfo> GetNeedRequestServerBundles()
  {
    if (needRequestUpdateFromServerBundle == null)
    {
      needRequestUpdateFromServerBundle = new List<DownloadBundleInfo>();

      if (bundleCheckSum != null)
      {
        KeyValuePair<string, FileBundleCheckSum>[] pArray = bundleCheckSum.ToArray();
        for (int i = 0; i < pArray.Length; i++)
        {
          string _bundleName = pArray[i].Key;
          if (IsBundleFileInFolder(_bundleName) == false)
          {
            Debug.LogErrorFormat("###### Bundle name outside bundle folder : {0}", _bundleName);
            continue;
          }

          if (localBundleHash.ContainsKey(_bundleName) == false)
          {
            needRequestUpdateFromServerBundle.Add(new DownloadBundleInfo { BundleName = _bundleName, BundleHash = pArray[i].Value.hash });
          }
          else
          {
            string _hash = pArray[i].Value.hash;

            if (localBundleHash[_bundleName].Equals(_hash) == false)
            {
              needRequestUpdateFromServerBundle.Add(new DownloadBundleInfo { BundleName = _bundleName, BundleHash = pArray[i].Value.hash });
              continue;
            }

            string tmpPath = FileHelper.AppAllocatePath(_bundleName);
            bool isNeedDown = File.Exists(tmpPath);
            if (isNeedDown == false)
            {
              needRequestUpdateFromServerBundle.Add(new DownloadBundleInfo { BundleName = _bundleName, BundleHash = pArray[i].Value.hash });
            }
          } // local and server Bundle compare
        }
      }

    }

    return needRequestUpdateFromServerBundle;
  }

  bool IsBundleFileInFolder(string pBundleName)
  {
    if (string.IsNullOrEmpty(pBundleName)) return false;

    try
    {
      string _folder = Path.GetFullPath(FileHelper.AppAllocatePath());
      string _file = Path.GetFullPath(FileHelper.AppAllocatePath(pBundleName));
      if (_folder.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
      {
        _folder += Path.DirectorySeparatorChar;
      }
      return _file.StartsWith(_folder, StringComparison.Ordinal);
    }
    catch (Exception)
    {
      return false;
    }
  }

  public bool IsNeedUpdateBundle()
  {
    return (GetNeedRequestServerBundles().Count > 0);
  }

  public float GetBundleTotalSize()
  {
    List<DownloadBundleInfo> targetList = GetNeedRequestServerBundles();

    float _totalSize = 0;
    for (int i = 0; i < targetList.Count; i++)
    {
      DownloadBundleInfo _targetBundle = targetList[i];
      if (bundleCheckSum.ContainsKey(_targetBundle.BundleName) == false) continue; // 이걸 넣어 줘야 오디션 version 102에서 static version 101로 롤백할 때 Error 안 뜸.
      _totalSize += bundleCheckSum[_targetBundle.BundleName].size;
    }
    return _totalSize;
  }

  void SetHashPreferens()
  {
    localBundleHash = PlayerPrefsSerializer.DeSerialize<Dictionary<string, string>>("BundleManager");
    localBundleHash = localBundleHash != null ? localBundleHash : new Dictionary<string, string>();
  }

  public bool isLoadBundleHash()
  {
    return (localBundleHash != null);
  }

  public void EnforceCachingCleanHash()
  {
    PlayerPrefsSerializer.Clear("BundleManager");
  }

  void ShowErrorMsg(string pMsg, Action pCallbackOk, Action pCallbackCancle = null)
  {
    if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
    {
      SingletonWithMono<NPluginController>.Instance.btnMovieExit.onClick.Invoke();
    }
    UISceneController.Instance.AlertBox
    (
      new AlertBox.AlertParam
      (
        AlertBox.AlertType.SELECTABLE,
        new Vector2(800, 450),
        GameLib.NetTable.GetSystemTxt(pMsg),
        32,
        "message_btn_confirm",
        "message_btn_cancel",
        string.Empty,
        string.Empty
      ),
      (AlertBox.UserSelect pResult) =>
      {
        switch (pResult)
        {
          case AlertBox.UserSelect.SELECT:
            pCallbackOk();
            break;
          default:
            if (pCallbackCancle != null)
              pCallbackCancle();
            break;
        }
      }
    );
  }

  /// <summary>
  /// 서버의 다운로드 주소 생성
  /// </summary>
  string GetDownBasePath(string pAddLastStr)
  {
    string _assetServerPath = string.Empty;
    _assetServerPath = BuildConfiguration.ASSETSERVER_PATH_SERVER(_BASE_URL);

    return _assetServerPath + pAddLastStr;
  }
}
