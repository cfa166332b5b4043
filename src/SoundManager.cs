using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;

/// <summary>
/// 사운드 매니저.. UI 효과음 및 배경음악 사운드 관리..
/// </summary>

public class SoundManager : SingletonWithMono<SoundManager>
{
    public BgmComp bgmComponent;            // BgmComponent
    ObjectPool<SoundPlayer> soundPool = new ObjectPool<SoundPlayer>();      // AudioSource Pool
    Dictionary<SfxName, AudioClip> sfxSoundDic  // 효과음 AudioClip Dic
        = new Dictionary<SfxName, AudioClip>();
    List<SoundPlayer> nowPlayList = new List<SoundPlayer>();          // soundPoolList;

    float fSfxVolume;                       // 효과음 재생음량
    bool isLoadComplete;
    int sfxPoolKey = 0;

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Initialize()
    {
        // Repeat calls are ignored once loading has finished, but a call made while the coroutine
        // is still running starts the pool and the loading again.
        if( isLoadComplete == false )
        {
            CreatePool();
            StartCoroutine(InitilizeSoundManager());
        }
    }

    public bool IsInitializeSound()
    {
        return isLoadComplete;
    }

    IEnumerator InitilizeSoundManager()
    {
        // Table data must be ready before any sound loads, since the bundle caching and the time
        // format text depend on it.
        yield return new WaitUntil(() => NetTable.isLoadComplete == true);

        if( BundleManager.Instance.useBundle )
        {
            yield return StartCoroutine(LoadUISound());
            // When bundles are used, clips are cached first and InitSfx waits until the bundle
            // manager reports it is done.
            yield return new WaitUntil(() => BundleManager.Instance.isLoadComplete || !BundleManager.Instance.useBundle);
        }

        InitSfx();
        InitBgmComponent();
        // Set last, so IsInitializeSound stays false until both the effects and the music are
        // ready.
        isLoadComplete = true;
    }



    // [SoundPlayer / UI Sfx] 인스턴스 풀..
    void CreatePool()
    {
        soundPool.Create(transform, 8);
    }

    // [UI SFX] 사운드 컴포넌트 및 클립리소스 초기화..
    void InitSfx()
    {
        // Cleared first because Add throws on a duplicate key and this can run again after
        // ClearAllSound.
        sfxSoundDic.Clear();
        SfxName[] sfxNames = (SfxName[])System.Enum.GetValues(typeof(SfxName));
        for (int i = 0, nLength = sfxNames.Length; i < nLength; i++)
        {
            var name = sfxNames[i];
            // Every enum value gets an entry, even when the loaded clip is null; PlaySfx skips
            // null clips.
            sfxSoundDic.Add(name, ResourceManager.LoadUISound(name));
        }
    }

    IEnumerator LoadUISound()
    {
        if( NetTable.isLoadComplete )
        {
            if( BundleManager.Instance.useBundle )
            {
                yield return StartCoroutine(BundleManager.Instance.BeginCachingMusic(BundleManager.Audio.UI_SOUND, "uisound_"));
            }
        }
    }


    // [BGM] 배경음악 초기화..
    void InitBgmComponent()
    {
        if( bgmComponent == null )
        {
            bgmComponent = gameObject.AddComponent<BgmComp>();
        }        
        bgmComponent.InitializeBgm();
    }

    // [UI SFX] 해당하는 효과음 재생..
    public void PlaySfx(SfxName name,
                        float delayTime = 0.0f, bool isLoop = false,
                        FadeState state = FadeState.None, float fadeTime = 0f)
    {
        AudioClip clip = GetFxAudio(name);
        if( clip == null )
            return;

        // The player stays in nowPlayList until ReturnToSoundPool is called with its key.
        SoundPlayer player = soundPool.GetPool();
        nowPlayList.Add(player);
        player.PlaySound(sfxPoolKey, clip, delayTime, isLoop, state, fadeTime);
        // Each play gets a new key, so ReturnToSoundPool can find exactly that player.
        sfxPoolKey++;
    }


    // UI 효과음 오디오클립 반환..
    public AudioClip GetFxAudio(SfxName name)
    {
        return sfxSoundDic.GetValue(name);
    }

    // 효과음 강제 딜레이 FadeOut.
    public void FadeOutEnforce(SfxName sfxName)
    {
        // Matches by clip name, so this works only while the asset names equal the enum names.
        string name = sfxName.ToString();
        for (int i = 0; i < nowPlayList.Count; i++)
        {
            if (nowPlayList[i].source.clip.name.Equals(name))
            {
                nowPlayList[i].FadeOutEnforce();
            }
        }
    }

    // 대상 효과음만 정지.
    public void StopSfxSoundEnForce(SfxName sfxName)
    {
        string name = sfxName.ToString();
        for (int i = 0; i < nowPlayList.Count; i++)
        {
            if (nowPlayList[i].source.clip.name.Equals(name))
            {
                nowPlayList[i].Stop();
            }
        }
    }


    // 효과음 특정 효과음만 재생여부 확인하여 반환.
    public bool IsPlayingSfx(SfxName sfxName)
    {
        string name = sfxName.ToString();
        for (int i = 0; i < nowPlayList.Count; i++)
        {
            if (nowPlayList[i].source.clip.name.Equals(name))
            {
                return true;
            }
        }
        return false;
    }

    // 특정 포트ID 를 가진 풀 반환..
    public void ReturnToSoundPool(int poolKey)
    {
        // Searches from the end and removes only the first match, which keeps the indices valid
        // after Remove.
        for (int i = nowPlayList.Count - 1; i >= 0; i--)
        {
            if (nowPlayList[i].iPoolKey == poolKey)
            {
                soundPool.ReturnToPool(nowPlayList[i]);
                nowPlayList.Remove(nowPlayList[i]);
                return;
            }
        }
    }

    // 모든 효과음 정지..
    public void StopSfxSound()
    {
        // Only stops the players; they remain in nowPlayList until they are returned with their
        // key.
        for (int i = nowPlayList.Count - 1; i >= 0; i--)
        {
            nowPlayList[i].Stop();
        }
    }


    // 백그라운드 메인에서 Sound가 초기화 되었는지 여부반환
    public bool IsMainInit()
    {
        return bgmComponent.IsMainInit;
    }

    // Bgm 음악 변경..
    public void ChangeMusicList(bool pMoveNext = true)
    {
        bgmComponent.ChangeMusicList(pMoveNext);
    }

    // bgm 키값의 시작점 및증가값을 변경..
    public void Change_TargetIdx(string targetKey = null, int plusIdx = 0)
    {
        bgmComponent.Change_TargetIdx(targetKey, plusIdx);
    }


    // 배경 음악 무작위로 재생..
    public void PlayBgmByRandom()
    {
        // A pause the user set through PauseBgm with bChangeFlag blocks random playback.
        if( GameConfiguration.Instance.IsPauseBgm == false )
            bgmComponent.PlayBgmByRandom();
    }

    // 배경음악 명칭으로 재생..
    public void PlayBgmByName(SfxName bgmName, bool isLoop = false)
    {
        StartCoroutine(bgmComponent.PlayBgmByName(bgmName, isLoop));
    }

    // 배경음악 잠시 정지..
    public void PauseBgm(bool bPause, bool bChangeFlag = false)
    {
        // Without the flag the pause is temporary and the saved setting is left alone.
        if( bChangeFlag == true )
            GameConfiguration.Instance.IsPauseBgm = bPause;

        if (bgmComponent != null)
            bgmComponent.PauseBgm(bPause);
    }

    // 배경 음악 플레이 이동. (메인씬에서만!!!!!!!!!!!!!!!!!!!!!!!!!!!!!)
    public void ChangeBgm(bool bNext)
    {
        bgmComponent.MoveBgm(bNext);
    }

    // 배경음악 정지..
    public void StopBgm(bool bForce = false)
    {
        bgmComponent.StopBgm(bForce);
    }

    // 현재 선택된 배경음악의 이름 반환..
    public string GetPlayBgmName()
    {
        return bgmComponent.GetPlayBgmName();
    }

    // 현재 선택된 배경음악의 재생시간 반환..
    public float GetBgmPlayTime()
    {
        return bgmComponent.GetBgmPlayTime();
    }

    // 현재 선택된 배경음악의 전체 재생시간 반환..
    public float GetBgmClipLength()
    {
        return bgmComponent.GetBgmClipLength();
    }
    
    // 현재 배경음악 재생시간(String) 초/분 으로 변환하여 반환..
    public string GetStringBgmPlayTime()
    {
        // Remaining time, not elapsed time. For example, a length of 185.7 and a position of 60.2
        // leave 125.5, which shows as 2 minutes and 5 seconds; a negative value gives an empty
        // string.
        float fTime =GetBgmClipLength() - GetBgmPlayTime();
        if( fTime >= 0f )
        {
            int nMinute = (int)(fTime / 60);
            int nTime = (int)fTime - (nMinute * 60);
            return string.Format(NetTable.GetUITxt("common_music_time"), nMinute, nTime);
        }
        return string.Empty;
    }

    // 배경음악 전환시 호출할 CallBack Method 설정..
    public void SetBgmChangeCallBack(BgmComp.OnChangeBgmCallBack callback)
    {
        bgmComponent.SetChangeBgmListener(callback);
    }

    // 배경음악 다음곡 시작시 호출할 CallBack Method 설정..
    public void SetBgmNextCallBack(BgmComp.OnNextBgmCallBack callback)
    {
        bgmComponent.SetNextBgmListener(callback);
    }

    // 효과음 플레이어의 볼륨 변경..
    public void SetSfxVolume(float fValue)
    {
        fSfxVolume = fValue;
        // Only players that are playing now are updated; fSfxVolume is kept for later queries.
        for (int i = 0; i < nowPlayList.Count; i++)
        {
            nowPlayList[i].source.volume = fSfxVolume;
        }
    }

    public float GetSfxVolume()
    {
        return fSfxVolume;
    }

    // 배경음악 볼륨 변경..
    public void SetBgmVolume(float fValue)
    {
        bgmComponent.UpdateBgmVolume(fValue);
    }

    // 모든 사운드 재생 및 캐싱 데이터 정지(해제)..
    public void ClearAllSound()
    {
        // Does nothing before loading has finished; it resets the flag so that Initialize can load
        // again.
        if (isLoadComplete)
        {
            StopBgm(true);
            StopSfxSound();
            bgmComponent.UnLoadBgm();
            isLoadComplete = false;
        }
    }
    
    #region [Sound Enumeration Declare]

    /// <summary>
    /// UI 사운드 리소스
    /// </summary>
    public enum SfxName
    {     
        common_touch,                           // 일반 터치
        common_popoff,                          // 일반 터치 해제

        introduce_logo,                         // 로고등장(인트로)

        /// <summary>
        /// Explicit values (7, 50) leave gaps, so the numbers of the following names depend on
        /// these anchors.
        /// </summary>
        storymode_talk_bgm = 7,                 // 스토리모드 대화배경음

        ingame_loading,                         // 로딩

        intro_bgm,                              // 인트로/방제목 배경음악

        shop_clothe,                            // 상점 의류

        gameroom_cody,                          // 캐릭터 터치(gameroom)

        gameroom_start,                         // 게임룸 게임시작

        storymode_emotion_01,                   // 스토리모드 감정표현 (분개)
        storymode_emotion_02,                   // 스토리모드 감정표현 (슬픔)
        storymode_emotion_03,                   // 스토리모드 감정표현 (긴장)
        storymode_emotion_04,                   // 스토리모드 감정표현 (행복)
        storymode_emotion_05,                   // 스토리모드 감정표현 (호감)

        vip_levelup,                            // vip 레벨업 팝업효과음

        gacha_1,                                // 가챠1회
        gacha_11,                               // 가챠11회
        gacha_skip,                             // 가챠스킵

        grade_promotion,                        // 등급승급
        compose,                                // 뽑기(조합식)
        shop_costume_purchase,                  // 코스튬 구매
        effect_levelup,                         // 레벨업축하 팝업

		reward_popup,							// 보상획득 팝업

        magic_gacha_enter = 50,                 // 마법부적

        magic_gacha_1,                          // 마법부적 1회
        cube_extraction,                        // 큐브뽑기

        talk_bgm,                               // 토크 배경음

        eventroulette_effect_01,                // 이벤트룰렛 레벨업축하 팝업
        eventroulette_effect_02,                // 이벤트룰렛 레벨업축하 팝업

    }

    ///  <summary>
    ///  Sfx 재생 종류
    ///  </summary>
    public enum Trigger
    {
        /// <summary>
        /// NONE means the sound is played only through an explicit PlaySound call.
        /// </summary>
        NONE = 0,
        OnEnable,               // 오브젝트 활성화..
        ButtonTouch,            // 버튼 터치..
    }


    //효과음(SoundPlayer) 사운드 Fade 상태 Enumeration//
    public enum FadeState
    {
        None = 0,       // FadeIn/FadeOut 없음.
        In = 1,         // FadeIn.
        Out = 2,        // FadeOut.
    }


    #endregion

}
