using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;

public class BgmComp : UnityEngine.EventSystems.UIBehaviour
{
    public delegate void OnChangeBgmCallBack();

    public delegate void OnNextBgmCallBack(MainUIBgmPlayer.BgmState pBgmState, string pFindKey);

    // 현재 로비 타운 bgm 변경 시 호출, 로비 타운 배경 변경
    OnChangeBgmCallBack onChangeBgmCallBack;

    // 다음 bgm을 재생해야할 때 호출
    OnNextBgmCallBack onNextBgmCallBack;

	// 랜덤 bgm 목록
	List<MusicParam> randomBgmList;

	// 원본 bgm 목록
	List<MusicParam> basicBgmList;

	AudioSource bgmSource;

    // 재생 중인 BGM clip
    AudioClip bgmClip;

	// 랜덤 bgm 재생 여부
	bool bPlayRandomBgm;

	// 현재 bgm 인덱스
	int nowIdx;

    float fadeTime;

    float fBgmVolume;

    bool bMainInit;

	bool bPrevPassShuffle;


    public void SetChangeBgmListener(OnChangeBgmCallBack callback)
    {
        onChangeBgmCallBack = callback;
    }

    public void SetNextBgmListener(OnNextBgmCallBack callback)
    {
        onNextBgmCallBack = callback;
    }

    /// <summary>
    /// 
    /// InitializeBgm 이후 플레이리스트가 초기화됐는지의 여부 
    /// 
    /// ChangeMusicList 첫 호출 시 변경됨
    /// </summary>
    public bool IsMainInit
    {
        get
        {
            return bMainInit;
        }
    }

    /// <summary>
    /// 배경 음악 컨트롤 창의 초기화를 진행한다.
    /// </summary>
    public void InitializeBgm()
    {
        // 컨트롤러 생성
        CreateBgmController();

        randomBgmList = NetTable.GetMusicParamListLevelAndBGM(1);

        // This is a separate copy of the full table, kept as the fallback source when the saved
        // playlist turns out to be empty.
        basicBgmList = new List<MusicParam>(randomBgmList);

        // Resetting this makes the next ChangeMusicList validate the saved playlist again.
        bMainInit = false;

        UpdateBgmVolume(
            // 설정에 저장된 bgm 볼륨 적용
            !GameConfiguration.IsInit()
            ? /* 설정이 초기화 되지 않았을 때 */ 1f
            : GameConfiguration.Instance.GetBgmVolume(true));
    }

    /// <summary>
    /// 
    /// 로비 bgm 리스트를 변경한다
    /// 
    /// </summary>
    /// <param name="pMoveNext">
    /// 
    /// true이면 즉시 다음 bgm으로 이동함
    /// 
    /// </param>
    public void ChangeMusicList(bool pMoveNext)
    {
        if (GameConfiguration.IsInit())
        {
            // 랜덤 재생 상태
            bool bRandomBgm = GameConfiguration.Instance.IsRandomBgm;

            // 플레이리스트
            List<string> pPlayList;

            // The saved playlist is validated only once after InitializeBgm. Later calls take the
            // configured list as it is, and keys with no table entry are skipped below.
            if (
              // 메인 첫 로그인 상황
              !bMainInit)
            {
                // 기존 플레이 리스트 유효성 체크 
                pPlayList = MusicReregistration();

                bMainInit = true;
            }
            else
            {
                // 플레이 리스트 갱신
                pPlayList = GameConfiguration.Instance.MusicPlayList;
            }

            // 로비 배경음 갱신
            randomBgmList.Clear();

            for (int i = 0; i < pPlayList.Count; i++)
            {
                MusicParam mp = NetTable.GetMusicParam(1, pPlayList[i]);

                if (mp != null)
                {
                    randomBgmList.Add(mp);
                }
            }

            nowIdx = 0;

            if (pMoveNext)
            {
                // 랜덤 순서 사용, 다음 곡으로 넘어가야 함
                if (bRandomBgm)
                {
                    if (bgmClip != null)
                    {
                        // 배경순서 섞기
                        MusicListRelocation(bgmClip.name);
                    }
                    else
                    {
                        MusicListRelocation(null);
                    }
                }

                if (onNextBgmCallBack != null)
                {
                    onNextBgmCallBack.Invoke(MainUIBgmPlayer.BgmState.NEXT, null);
                }
                else
                {
                    MoveBgm(true);
                }
            }
            else
            {
                // 랜덤 상태일 때
                if (bRandomBgm)
                {
                    // In random mode without a move, a new order is chosen but nowIdx stays 0, so
                    // the current song is kept away from the first slot.
                    if (bgmClip != null)
                    {
                        // 배경순서 섞기
                        MusicListRelocation(bgmClip.name);
                    }
                }
                else
                {
                    if (bgmClip != null)
                    {
                        string bgmClipKey = bgmClip.name;

                        // In sequential mode, playback continues from the track after the current
                        // one in the new list, or from slot 0 if that track is gone or was last.
                        Change_TargetIdx(bgmClipKey, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 
    /// 랜덤 bgm 재생 시 사용하는 인덱스를 최신화함.
    /// 
    /// </summary>
    /// <param name="targetKey">
    /// 
    /// 타겟의 key
    /// 
    /// </param>
    /// <param name="plusIdx">
    /// 
    /// 타겟과 떨어져있는 거리
    /// 
    /// </param>
    public void Change_TargetIdx(string targetKey, int plusIdx)
    {
        if (targetKey != null)
        {
            int targetIdx = -1;

            for (int i = 0; i < randomBgmList.Count; i++)
            {
                if (randomBgmList[i].key.Equals(targetKey))
                {
                    targetIdx = i;

                    break;
                }
            }

            if (targetIdx > -1)
            {
                // An offset that reaches past the end wraps to 0 instead of taking the remainder.
                // For example, with 4 entries, target 3 and plusIdx 1 give 0.
                nowIdx = targetIdx + plusIdx < randomBgmList.Count
                    ? targetIdx + plusIdx
                    : 0;
            }
            else
            {
                nowIdx = 0;
            }
        }
        else
        {
            nowIdx = 0;
        }
    }

    /// <summary>
    /// 
    /// 로비의 배경음을 재설정함
    /// 
    /// </summary>
    List<string> MusicReregistration()
    {
        List<string> pPlayList = GameConfiguration.Instance.MusicPlayList;

        // The list is walked backwards so that RemoveAt does not shift entries that have not been
        // checked yet.
        for (int i = pPlayList.Count - 1; i >= 0; i--)
        {
            MusicParam mp = NetTable.GetMusicParam(1, pPlayList[i]);

            if (mp == null)
            {
                pPlayList.RemoveAt(i);
            }
        }

        // If every saved key is unknown, the playlist is refilled from the base table, up to
        // MAX_ALLOW_PLAYLIST entries.
        if (pPlayList.Count == 0)
        {
            int count = basicBgmList.Count <= GameConfiguration.MAX_ALLOW_PLAYLIST
                ? basicBgmList.Count
                : GameConfiguration.MAX_ALLOW_PLAYLIST;

            for (int i = 0; i < count; i++)
            {
                pPlayList.Add(basicBgmList[i].key);
            }
        }

        // The checked list is written back to the configuration, and the value is then read again
        // from it.
        GameConfiguration.Instance.MusicPlayList = pPlayList;

        // 재지정
        return GameConfiguration.Instance.MusicPlayList;
    }

    /// <summary>
    /// 
    /// 로비의 배경음 순서를 새로 정함.
    /// 
    /// </summary>
    /// <param name="currentKey">
    /// 
    /// 현재 재생중인 음악의 Key를 넣어줍니다. 
    /// 
    /// 셔플 후 첫 번째 곡이 현재 곡이면 중간 위치의 곡과 교체합니다.
    /// 
    /// <para>
    ///
    /// 다음 곡 전에 랜덤 재생 bgm이면 무작위로 섞어주고 재생합니다.
    ///
    /// </para>
    /// </param>
    void MusicListRelocation(string currentKey = null)
    {
		bPrevPassShuffle = false;

        // 음악 셔플해주기
        ShuffleBgmList();

        if (randomBgmList == null || randomBgmList.Count == 0)
        {
            return;
        }

        // If the reshuffled list begins with the song that is playing, that song is swapped with
        // the middle slot so it is not heard twice in a row. With one entry, Count / 2 is 0 and
        // the swap changes nothing.
        if (!string.IsNullOrEmpty(currentKey) && randomBgmList[0].key.Equals(currentKey))
        {
            MusicParam bgmParam = randomBgmList[0];

            // For example, with 5 entries the song in slot 0 is swapped with slot 2.
            int changeIdx = randomBgmList.Count / 2;

            randomBgmList[0] = randomBgmList[changeIdx];
            randomBgmList[changeIdx] = bgmParam;
        }
    }

    /// <summary>
    /// 
    /// 로비의 배경음 순서를 변경함.
    /// 
    /// </summary>
    void ShuffleBgmList()
    {
        if (randomBgmList == null || randomBgmList.Count == 0)
        {
            return;
        }

        List<MusicParam> pTmp = new List<MusicParam>();

        int _count = randomBgmList.Count;

        // Each pass picks a random remaining element and moves it to pTmp. For n entries this
        // takes n picks and leaves randomBgmList empty until it is replaced below.
        for (int i = 0; i < _count; ++i)
        {
            // The int overload of Range excludes the maximum, so index is always a valid position
            // in the list as it shrinks.
            int index = UnityEngine.Random.Range(0, randomBgmList.Count);

            pTmp.Add(randomBgmList[index]);

            randomBgmList.RemoveAt(index);
        }

        randomBgmList = pTmp;
    }

    /// <summary>
    /// 
    /// Obejct가 Disable
    /// 
    /// </summary>
    protected override void OnDisable()
    {
        StopAllCoroutines();

        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// BGM Controller 생성
    /// </summary>
    void CreateBgmController()
    {
        GameObject go = new GameObject("BGM");

        bgmSource = go.AddComponent<AudioSource>();

        go.transform.parent = SingletonWithMono<SoundManager>.Instance.transform;
    }

    /// <summary>
    /// BGM 재생 위치
    /// </summary>
    /// <returns>The bgm play time.</returns>
    public
    float
    GetBgmPlayTime () {
        return bgmSource.time;
    }

    /// <summary>
    /// BGM 길이
    /// </summary>
    public
    float
    GetBgmClipLength () {
        return bgmClip == null ? -1 : bgmClip.length;
    }

    /// <summary>
    /// 재생 중인 BGM 이름 리턴
    /// </summary>
    /// <returns>The play bgm name.</returns>
    public
    string
    GetPlayBgmName () {
        if (bgmClip == null) {
            return string.Empty;
        }

        string playCheckName = bgmClip.name;

        MusicTextParam pMusicText = NetTable.GetMusicTextParam(playCheckName);

        if (pMusicText != null)
        {
            return string.Format(NetTable.GetUITxt("common_music_info"), pMusicText.songname, pMusicText.artist);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// BGM 일시정지 여부
    /// </summary>
    /// <param name="bPause">If set to <c>true</c> b pause.</param>
    public
    void
    PauseBgm (bool bPause) {
        // 중복 에러 제거 
        if (bgmSource == null)
            return;

        // 재생 위치를 클립 범위 안으로 보정
        if (bgmSource.clip != null &&
            bgmSource.clip.length > 0) {
            // The position is clamped to one second before the clip ends, so resuming does not
            // begin at or beyond the end of the clip.
            bgmSource.time = Mathf.Clamp(bgmSource.time, 0.0f, bgmSource.clip.length - 1.0f);
        }

        // 일시정지 하는 경우
        if (bPause) {
            bgmSource.Pause();
            // The source is disabled while paused. UpdateBgmVolume ignores values while it is
            // disabled, so tween updates do not change fBgmVolume during a pause.
            bgmSource.enabled = false;
        }
        // 재생 하는 경우
        else {
            bgmSource.enabled = true;

            // 랜덤이 아니고, 메인 페이지일 때만
            if (! bPlayRandomBgm &&
                UISceneController.Instance.current != null &&
                UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_DEFAULT) {
                SingletonWithMono<SoundManager>.Instance.PlayBgmByRandom();
            }

            // 볼륨 조정
            bgmSource.volume = GameConfiguration.Instance.GetBgmVolume(true);

            bgmSource.UnPause();
        }
    }

    /// <summary>
    /// BGM 원하는 위치로 세팅
    /// </summary>
    /// <param name="bNext">If set to <c>true</c> b next.</param>
    public
    void
    MoveBgm (bool bNext) {
        // 다음 곡으로 넘어가는 경우
        if (bNext) {
            // 마지막 곡의 경우
            if (nowIdx == randomBgmList.Count - 1) {
                // 랜덤 순서 사용, 다음 곡으로 넘어가는 버튼 누를 때
                if (GameConfiguration
                    .Instance
                    .IsRandomBgm == true) {
                    // 이전 곡 체크 변경
                    bPrevPassShuffle = false;
                }
            }
        }
        // 이전 곡으로 돌아가는 경우
        else {
            // 첫 번째 곡의 경우 마지막 곡으로 가도록 함
            if (nowIdx == 0) {
                // 이전 곡은 무조건 재생
                if (bPrevPassShuffle) {
                    // After a "previous" step nowIdx is one past the playing track. At index 0
                    // that means the last track is playing, so Count - 2 is the one before it.
                    // With fewer than 2 tracks this stays at 0.
                    nowIdx = randomBgmList.Count < 2 ? 0 : randomBgmList.Count - 2;
                }
                else {
                    // 랜덤 bgm의 경우 마지막 곡을 쇼트컷 해줌
                    if (randomBgmList.Count > 2) {
                        // The list has just been reshuffled. The last entry can be the same song
                        // as the one playing, because MusicListRelocation only keeps the current
                        // song out of slot 0. If it is, we step one further back so "previous"
                        // does not replay it.
                        nowIdx = randomBgmList.Count - 1;

                        // 끝에 곡은 randomBgmList[0]이므로 shortcut 방지
                        if (bgmClip != null && bgmClip.name == randomBgmList[nowIdx].key) {
                            nowIdx--;
                        }
                    }
                    else {
                        nowIdx = 0;
                    }
                }

            }
            else {
                // 두 번째 곡의 경우 마지막 곡으로 가도록 함
                if (nowIdx == 1) {
                    // nowIdx 1 means slot 0 is playing, so the previous track wraps around to the
                    // last slot.
                    nowIdx = randomBgmList.Count - 1;
                }
                else {
                    // Going back two undoes the early increment in PlayBgm and then moves one
                    // track back.
                    nowIdx -= 2;
                }
            }

            // 이전 곡은 무조건 재생
            if (GameConfiguration.Instance.IsRandomBgm) {
                bPrevPassShuffle = true;
            }
        }

        // 재생 코루틴 다시 시작
        bPlayRandomBgm = false;

        PlayBgmByRandom();
    }

    /// <summary>
    /// BGM 중지 여부 + 강제 종료
    /// </summary>
    /// <param name="bForce">If set to <c>true</c> b force.</param>
    public
    void
    StopBgm (bool bForce = false) {
        StopAllCoroutines();

        // ## 강제 종료하는 경우
        if (bgmSource != null && bForce) {
            if (bgmSource.enabled) {
                bgmSource.Stop();
            }
            bPlayRandomBgm = false;
        }
        // ## 페이드아웃 후 종료하는 경우
        else if (bgmSource != null && bgmSource.enabled && !bForce) {
            // The source is stopped and the flag cleared only when the fade-out completes.
            // StopAllCoroutines above has already ended the PlayBgm loop.
            FadeBgm(false, () => {
                bgmSource.Stop();
                bPlayRandomBgm = false;
            });
        }
    }

    /// <summary>
    /// 랜덤 bgm 재생
    /// </summary>
    public
    void
    PlayBgmByRandom () {
        // 이전에도 사용한 적이 있는 경우
        if (bPlayRandomBgm) {
            PauseBgm(false);
        }
        // 처음 사용하는 경우
        else {
            bPlayRandomBgm = true;

            // 기존에 재생하던 BGM 종료
            StopAllCoroutines();

            // 재생 코루틴 시작
            StartCoroutine(PlayBgm());
        }
    }
    
    /// <summary>
    /// BGM 재생 코루틴
    /// </summary>
    /// <returns>The bgm.</returns>
    /// <param name="bgmName">Bgm name.</param>
    /// <param name="isLoop">If set to <c>true</c> is loop.</param>
    public
    IEnumerator
    PlayBgmByName (SoundManager.SfxName bgmName, bool isLoop) {
        bgmSource.enabled = true;

        // 기존 BGM 페이드아웃 후 종료
        StopBgm(false);

        // 종료될 때까지 대기
        while (bgmSource.isPlaying) {
            yield return WaitSecond.EndOfFrame;
        }

        // Bgm 리소스 로드
        LoadBgmClip(bgmName);

        // Bgm 정보 할당
        bgmSource.clip = bgmClip;

        // 루핑 여부
        bgmSource.loop = isLoop;

        // 볼륨 조정
        bgmSource.volume = fBgmVolume;

        // 리소스 로드 되었을 경우
        if (bgmSource.clip != null &&
            bgmSource.clip.length > 0) {
            bgmSource.time = 0.0f;
        }

        // 재생
        bgmSource.Play();

        // 페이드인
        FadeBgm(true);
    }

    /// <summary>
    /// 다음 곡을 재생하는 코루틴
    /// </summary>
    /// <returns>The bgm.</returns>
    IEnumerator PlayBgm () {

        bgmSource.enabled = true;

        if (randomBgmList.Count == 0) {
            // An empty playlist ends the coroutine before the loop, so no clip is loaded and
            // nowIdx is never used as an index.
            yield break;
        }

        // 랜덤 bgm 재생이고 이 컴포넌트가 활성화 상태일 때만 반복
        while (bPlayRandomBgm && gameObject.activeInHierarchy) {
            bool bFade = false;

            // 다음 BGM 로드하고 대기
            {
                // 비동기식 로드
                yield return StartCoroutine(LoadBgmClip(randomBgmList[nowIdx]));

                yield return WaitSecond.EndOfFrame;

                // 페이드인
                FadeBgm(true);
            }

            // 다음 곡으로 넘어 가도록
            nowIdx++;

            // 마지막 곡인 경우 첫 번째 곡으로 돌아가기
            if (nowIdx >= randomBgmList.Count) {
                // 랜덤 bgm인 경우
                if (GameConfiguration
                    .Instance
                    .IsRandomBgm == true) {
                    // After a "previous" step the order is kept, so wrapping past the end does not
                    // reshuffle and the track the player stepped back to stays where it was.
                    if (bPrevPassShuffle == false) {
                        // 배경순서 섞기
                        if (bgmClip != null) {
                            MusicListRelocation(bgmClip.name);
                        }
                    }
                }

                nowIdx = 0;
            }

            // Bgm 정보 할당
            bgmSource.clip = bgmClip;
            
            // 루핑 여부
            bgmSource.loop = false;

            // 볼륨 조정
            bgmSource.volume = fBgmVolume;
            
            // 리소스 로드 되었을 경우
            if (bgmSource.clip != null &&
                bgmSource.clip.length > 0) {
                // 재생 시작 지점 지정
                bgmSource.time = 0.0f;
            }
            
            // 설정에 따라 배경 음악 일시정지
            if (GameConfiguration.Instance.IsPauseBgm) {
                // When the settings ask for a paused BGM, the coroutine ends with the clip
                // assigned but not playing. A later PlayBgmByRandom with bPlayRandomBgm still true
                // goes through PauseBgm(false) to resume it.
                SoundManager.Instance.PauseBgm(true, false);
                yield break;
            }

            // 재생
            bgmSource.Play();

            // 페이드아웃 시작 시점 계산 함
            float fFadeOutTime = GetBgmClipLength() - fadeTime;

            // bgm 재생 완료 체크
            while (bgmSource.time < fFadeOutTime) {
                // fadeTime이 갱신되었을 떄
                if (GetBgmClipLength() - fadeTime != fFadeOutTime) {
                    fFadeOutTime = GetBgmClipLength() - fadeTime;
                }

                yield return WaitSecond.EndOfFrame;
            }

            bFade = true;
            
            // bgm 페이드 완료 체크
            {
                // 페이드아웃 시작
                FadeBgm(false, 
                        () => { bFade = false;
                });

                // 페이드 종료 기다림
                while (bFade) {
                    yield return WaitSecond.EndOfFrame;
                }
            }

            // 현재 순서를 들어온 순서로 저장
            if (GameConfiguration.Instance.IsRandomBgm) {
                bPrevPassShuffle = false;
            }
        }
    }
    
    /// <summary>
    /// BGM 페이드 처리 함수
    /// </summary>
    /// <returns>The/out bgm volume.</returns>
    /// <param name="bFadeIn">If set to <c>true</c> b fade in.</param>
    void
    FadeBgm (bool bFadeIn, Action completeListener = null) {
        // 기존 트윈 취소 후 다시 실행
        LeanTween.cancel(gameObject);

        LeanTween.value(gameObject, UpdateBgmVolume,
                        bFadeIn ? 0 : GameConfiguration.Instance.GetBgmVolume(true),
                        bFadeIn ? GameConfiguration.Instance.GetBgmVolume(true) : 0, fadeTime)
                            .setOnComplete(completeListener);
    }
    
    /// <summary>
    /// Bgm 볼륨 조정
    /// </summary>
    /// <param name="value">Value.</param>
    public
    void
    UpdateBgmVolume (float value) {
        // 볼륨 조정
        if (bgmSource != null &&
            bgmSource.enabled) {
            fBgmVolume = value;
            bgmSource.volume = fBgmVolume;
        }
    }
    
    /// <summary>
    /// BGM 리소스 로드
    /// </summary>
    void
    LoadBgmClip (SoundManager.SfxName clipName) {
        // 기존 리소스 해제
        UnLoadBgm();
        
        // 리소스 로드
        bgmClip = SoundManager.Instance.GetFxAudio(clipName);
        
        // 체인지 콜백
        if (onChangeBgmCallBack != null) {
            onChangeBgmCallBack();
        }
    }
    
    IEnumerator
    LoadBgmClip (MusicParam pParam) {
        // 기존 리소스 해제
        UnLoadBgm();
        
        // BGM 로드
        yield return StartCoroutine(LoadBgmByAsync(pParam));
        
        // 체인지 콜백
        if (onChangeBgmCallBack != null) {
            onChangeBgmCallBack();
        }
        
        yield break;
    }
    
    IEnumerator
    LoadBgmByAsync (MusicParam pParam) {
        AsyncOperation pAsync;

        if (!pParam.isBuild)
        {
        	// 캐싱
        	yield return StartCoroutine(
                        SingletonWithMono<BundleManager>
                        .Instance
                        .BeginCachingMusic(
                            BundleManager.Audio.BGM
                            , pParam.key
                            , null
                            , null
                        ));
        }

        pAsync = GameLib.ResourceManager.LoadAsyncMusic(pParam);

        while (!pAsync.isDone)
        {
            yield return WaitSecond.EndOfFrame;
        }

        if (pParam.isBuild)
        {
            ResourceRequest request = pAsync as ResourceRequest;
            bgmClip = request.asset as AudioClip;
        }
        else
        {
            // 에셋번들
            AssetBundleRequest request = pAsync as AssetBundleRequest;
            bgmClip = request.asset as AudioClip;
        }
    }
    
    /// <summary>
    /// BGM 리소스 해제
    /// </summary>
    public
    void
    UnLoadBgm () {
        string bgm = bgmClip == null ? string.Empty : bgmClip.name;
                
        // Nothing is loaded, so there is nothing to stop or release.
        if (string.IsNullOrEmpty(bgm)) {
            return;
        }

        if (bgmSource.enabled) {
            bgmSource.Stop();
        }

        bgmSource.clip = null;
        bgmClip = null;

        // The name is captured before bgmClip is cleared because the unload is done by name.
        GameLib.ResourceManager.UnLoadMusic(bgm);
    }
}
