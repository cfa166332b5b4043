using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GameLib;
using GameLib.ScriptableData;

//노트보드
public class MusicStation_Prop_NoteBoard : MonoBehaviour, IMusiStationNoteBoard
{
    public float            NOTE_WITDH;
    public int              NOTE_MAX_COUNT;

    public GameObject       keynoteSrc;

    //음표 스킨 관련
    protected Dictionary<string, MusicStation_NoteSkin.SkinInfo> dicMusicNoteSprites;
    private NoteSkinAsset noteSkinInfo;

    //음표 컬렉션
    public List<MusicStation_Prop_Note> noteProps;
    public int              currentNoteIdx;
    public int              totalNoteCount;
    public int              noteCountChance;
    public bool             isComplete;

    private MusicStation musicStation;

    //배경 스킨 관련
    public GameObject[]     noteBoardBGs;               // 0: normal, 1: fever, 2:show
    public GameObject[]     noteBoardHighlights;

    public GameObject       noteBoardHideEffect;

    //UI관련
    public Text             txtNoteLevel;		    //레벨 표시용
	public Image			imgFinish;				//파이널표시용
    public Image            imgChance;				//찬스표시용
    public Image            imgChanceLevel;			//찬스레벨표시용
    public Sprite[]         sprChanceLevel;			//찬스레벨표시용 이미지

    public UnityEngine.RectTransform rectCanvas;

    private float? revisePosY = null;
    private float RevisePosY
    {
        get
        {
            if (this.revisePosY == null)
            {
                if (rectCanvas.sizeDelta.y < GameUtil.DefaultHeight)
                {
                    this.revisePosY = (rectCanvas.sizeDelta.y - GameUtil.DefaultHeight) * 0.5f;
                }
                else
                    this.revisePosY = 0f;
            }
            return this.revisePosY.Value;
        }
    }

    //노트보드 만들기
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void             Init()
    {
        for (int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            GameObject go;
            if (i == 0)
            {
                go = keynoteSrc;
            }
            else
                go = (GameObject)Instantiate(keynoteSrc);

            go.name = string.Format("Keynote_{0}", i + 1);
            go.GetComponent<RectTransform>().SetParent(transform);
            go.GetComponent<RectTransform>().localScale = Vector3.one;

            noteProps.Add(go.GetComponent<MusicStation_Prop_Note>());

            go.SetActive(false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetDecoSkin(NoteSkinAsset[] pNoteSkinAssets, DecoSkinAsset pNoteBgAsset, MUSICSTATION_NOTE_SKIN pSkinType)
    {
        if (NetManager.user == null || NetManager.user.IsDecoSkinId(UIHelper.PartsCostume.k, "kn0001") == true || pSkinType == MUSICSTATION_NOTE_SKIN.HEART)
        {
            noteSkinInfo = pNoteSkinAssets[1];  //A: 반반
        }
        else if (NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.k) == true)
            noteSkinInfo = pNoteSkinAssets[0];  //B: 일반
        else
            noteSkinInfo = ResourceManager.LoadDecoSkin<NoteSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.k)));

        if (noteSkinInfo == null)
        {
            noteSkinInfo = pNoteSkinAssets[0];
        }

        dicMusicNoteSprites = new Dictionary<string, MusicStation_NoteSkin.SkinInfo>();
        for (int i = 0; i < noteSkinInfo.noteSkin.skinInfos.Length; i++)
        {
            dicMusicNoteSprites.Add(noteSkinInfo.noteSkin.skinInfos[i].key, noteSkinInfo.noteSkin.skinInfos[i]);
        }
        keynoteSrc.GetComponent<MusicStation_Prop_Note>().noteWave.sprite = noteSkinInfo.noteSkin.noteInputSprite;

        DecoSkinAsset skin = (NetManager.user != null && NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.h) == false && pSkinType != MUSICSTATION_NOTE_SKIN.HEART) ?
            ResourceManager.LoadDecoSkin<DecoSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.h))) : //가지고 있는게 있으면 그걸 넣고
            pNoteBgAsset;

        if (skin == null)
        {
            skin = pNoteBgAsset;
        }

        GameObject noteBoardBGPrefab = skin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.KEYNOTE_BG_MUSICSTATION).targetObj as GameObject;

        GameObject go = (GameObject)Instantiate(noteBoardBGPrefab, transform);
        go.transform.SetAsFirstSibling();

        //Keynote_Board_BG_[type] , (type : normal, fever, show)
        //Keynote_Board_Highlight

        //배경 스킨 세팅
        string[] bgList = new string[] { "Keynote_Board_BG_normal", "Keynote_Board_BG_fever", "Keynote_Board_BG_show", "Keynote_Board_BG_highlight" };
        noteBoardBGs = new GameObject[bgList.Length - 1];
        for (int i = 0; i < bgList.Length && i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            int findNum = System.Array.FindIndex<string>(bgList, (obj) => obj.Equals(child.name));

            if (findNum == 3)
            {
                if (child.GetComponent<Image>() == null && child.gameObject.activeSelf == false)
                {
                    child.gameObject.SetActive(true);
                }
                Image[] highlights = child.GetComponentsInChildren<Image>(true);
                noteBoardHighlights = new GameObject[highlights.Length];
                for (int j = 0; j < noteBoardHighlights.Length; j++)
                {
                    noteBoardHighlights[j] = highlights[j].gameObject;
                }
            }
            else
            {
                if (findNum > -1)
                {
                    noteBoardBGs[findNum] = child.gameObject;
                }
            }
        }

        go.transform.localPosition = noteBoardBGPrefab.transform.localPosition;
        go.transform.localScale = noteBoardBGPrefab.transform.localScale;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Vector3[] GetSuccessNotesPos()
    {
        List<Vector3> notePos = new List<Vector3>();
        for (int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            if (noteProps[i].isSuccess == true)
            {
                notePos.Add(noteProps[i].transform.position);
            }
        }
        return notePos.ToArray();
    }

    //찬스 설정
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void GetRnadomChance(ref bool[] pIndex, int pNoteCount, int pChanceLevel)
    {
        if (pNoteCount < pChanceLevel)
        {
#if UNITY_EDITOR
            Debug.LogError("pNoteCount:" + pNoteCount + "   >   pChanceLevel" + pChanceLevel);
#endif
            return;
        }

        List<int> notes = new List<int>();
        for (int i = 0; i < pNoteCount; i++)
        {
            notes.Add(i);
            pIndex[i] = false;
        }
        for (int i = 0; i < pChanceLevel; i++)
        {
            int ranIdx = UnityEngine.Random.Range(0, notes.Count);
            pIndex[notes[ranIdx]] = true;
            notes.Remove(notes[ranIdx]);
        }
    }

    //노트보드
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void             Show(string pNoteData, bool isFinish, MusicStation pMusicStation)
    {
        if (pMusicStation.isObserverMode == true)
        {
            return;
        }

        gameObject.SetActive(true);
        musicStation = pMusicStation;

        char[] noteChars = pNoteData.ToCharArray();
        bool[] isChances = new bool[noteChars.Length];
        System.Array.Clear(isChances, 0, isChances.Length);
        GetRnadomChance(ref isChances, noteChars.Length, pMusicStation.musicstationDisc.chanceLevel);

        // 0: normal, 1: fever, 2:show
        for(int i = 0; i < noteBoardBGs.Length; i++)
        {
            if (MusicStation_Defender.isDenfenceOn == true &&
                SceneManager.GetActiveScene().name.Equals("99.Tutorial_1th") == false)
            {
                noteBoardBGs[i].SetActive(false);
                continue;
            }

            if (i == 1 && MusicStation.isFever == true)
            {
                noteBoardBGs[i].SetActive(true);
                continue;
            }

            if (i == 2 && musicStation.isShowtime == true)
            {
                noteBoardBGs[i].SetActive(true);
                continue;
            }

            if (MusicStation.isFever == true ||
                musicStation.isShowtime == true)
            {
                noteBoardBGs[i].SetActive(false);
            }
            else if (i == 0)
            {
                noteBoardBGs[i].SetActive(true);
            }
            else
            {
                noteBoardBGs[i].SetActive(false);
            }
        }
        gameObject.SetActive(true);

        //노트 삐뚤빼뚤 생성 위치(디펜스)
        if (MusicStation_Defender.isDenfenceOn == true)
        {
            gameObject.transform.localPosition = new Vector3(UnityEngine.Random.Range(-NOTE_WITDH, NOTE_WITDH), UnityEngine.Random.Range(-100, 0), gameObject.transform.position.z);
        }
        else
        {
            gameObject.transform.localPosition = Vector3.zero;
        }

        float startPosition = -(noteChars.Length / 2) * NOTE_WITDH + (((noteChars.Length % 2) == 0) ? NOTE_WITDH / 2 : 0);

        //찬스 레벨 마크
        if (imgChance != null)
        {
            if (pMusicStation.musicstationDisc.chanceLevel.Equals(0))
            {
                imgChance.gameObject.SetActive(false);
            }
            else
            {
                imgChance.gameObject.SetActive(true);
                imgChanceLevel.sprite = sprChanceLevel[pMusicStation.musicstationDisc.chanceLevel];
            }
        }

        noteCountChance = 0;
        totalNoteCount = 0;
        int i2;
        for (i2 = 0; i2 < noteChars.Length && i2 < NOTE_MAX_COUNT; i2++)
        {
            string key = noteProps[i2].key = noteChars[i2].ToString();
            MusicStation_NoteSkin.SkinInfo currentSkinInfo = dicMusicNoteSprites[key];
            noteProps[i2].gameObject.GetComponent<RectTransform>().localPosition = new Vector3(startPosition + i2 * NOTE_WITDH, 0f, 0f);
            noteProps[i2].isSuccess = false;
            noteProps[i2].isPassed = false;
            noteProps[i2].isSpecial = (UnityEngine.Random.Range(0, 10) > 8) ? true : false;
            noteProps[i2].isFinish = isFinish;
            if (musicStation.isShowtime)
            {
                noteProps[i2].Show(currentSkinInfo.noteShowtimeSprite, false, NOTE_WITDH, i2, false, true);
            }
            else if (MusicStation.isFever)
            {
                noteProps[i2].Show(currentSkinInfo.noteFeverSprite, false, NOTE_WITDH, i2, false, true);
            }
            else
            {
                noteProps[i2].Show((!isChances[i2]) ? ((!isFinish) ? currentSkinInfo.noteNormalSprite : currentSkinInfo.noteFinishSprite) : currentSkinInfo.noteChanceSprite, false, NOTE_WITDH, i2, isChances[i2], true);
            }
            totalNoteCount++;
        }
        for (; i2 < NOTE_MAX_COUNT; i2++)
        {
            noteProps[i2].Hide();
        }

        if (MusicStation_Defender.isDenfenceOn)
        {
            txtNoteLevel.transform.parent.gameObject.SetActive(false);
            if(imgFinish != null)
                imgFinish.gameObject.SetActive(false);
        }
        else if(imgFinish != null)
        {
            if(isFinish)
            {
                txtNoteLevel.transform.parent.gameObject.SetActive(false);
                imgFinish.gameObject.SetActive(true);
            }
            else
            {
                txtNoteLevel.transform.parent.gameObject.SetActive(true);
                imgFinish.gameObject.SetActive(false);
                txtNoteLevel.text = noteChars.Length.ToString();
            }
        }
        else
        {
            txtNoteLevel.text = noteChars.Length.ToString();
        }

        currentNoteIdx = 0;
        isComplete = false;
    }

    //노트 숨기기
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void              Hide(bool pIsShowHideEffect)
    {
        if (pIsShowHideEffect == true)
        {
            GameObject go;
            if (DynamicEnvironment.isQualityTypeCheck() == false)
            {
                go = Instantiate<GameObject>(noteBoardHideEffect.gameObject);
                go.transform.parent = noteBoardHideEffect.transform.parent;
                go.transform.localScale = noteBoardHideEffect.transform.localScale;
                go.transform.localPosition = noteBoardHideEffect.transform.localPosition;

                //※재생속도 조절을 위해 부모변경
                go.transform.parent = noteBoardHideEffect.transform.parent.parent;
                go.SetActive(true);

                Destroy(go, 1.0f);
            }
        }

        gameObject.SetActive(false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool GetIsCorrect() {
        if (musicStation == null)
        {
            return false;
        }

        return GetIsCorrect(musicStation.isClassicRule);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool GetIsCorrect(bool pAllCheck)
    {
        for (int i = 0; i < totalNoteCount; i++)
        {
            if (noteProps[i].isSuccess != pAllCheck)
            {
                return !pAllCheck;
            }
        }
        return pAllCheck;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float GetTotalCorrectCount()
    {
        float skillProb = 0.0f;
        float result = 0.0f;

        if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode == false)
        {
            for (int j = 0; j < totalNoteCount; j++)
            {
                MusicStation_Prop_Note prop = noteProps[j];
                if (prop.isSuccess)
                {
                    skillProb += this.musicStation.ActiveSkill(CrownHelper.CrownEffect.NoteScore, int.Parse(prop.key), 1f);
                }
            }
            result = CrownHelper.BombScoreCalculator(musicStation, skillProb);
        }
        else
        {
            int successNoteCount = 0;
            for (int i = 0; i < noteProps.Count; i++)
            {
                MusicStation_Prop_Note temp = noteProps[i];
                if (temp.isSuccess == false)
                {
                    continue;
                }
                successNoteCount++;
            }

            //대회 팀보너스
            skillProb += this.musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentTeamScore, DynamicEnvironment.TournamentTeamIdx, 0f);
            //대회 모드 보너스
            skillProb += this.musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentModeScore, DynamicEnvironment.TournamentModeIdx, 0f);
            skillProb = 1 + skillProb;

            result = CrownHelper.BombScoreCalculator(musicStation, skillProb) * (float)successNoteCount;
        }

        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetBunusScore(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
    {
        return 0;
    }

    //음표 놓을때 이벤트
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetNoteTouch(string pKey)
    {
        if (isComplete == true)           { return; }

        bool isCorrect = (noteProps[currentNoteIdx].key.Equals(pKey));
        bool isChance = noteProps[currentNoteIdx].isChance;

		if (musicStation.isClassicRule == true && isCorrect == false)
        {
            //틀리면 처음부터 다시
            for (int i = currentNoteIdx; i >= 0; i--)
            {
                noteProps[i].ReShow();
            }
            currentNoteIdx = 0;

            musicStation.PlaySFX(MusicStation.STAGE_SFX.ingame_Keynote_fail);
			return;
        }

        noteProps[currentNoteIdx].isPassed = true;
        noteProps[currentNoteIdx].isSuccess = isCorrect;

        noteProps[currentNoteIdx].Show((isCorrect == false) ? dicMusicNoteSprites[noteProps[currentNoteIdx].key].noteFailSprite : dicMusicNoteSprites[noteProps[currentNoteIdx].key].noteSuccessSprite, true, NOTE_WITDH, -1, false, false);
        if (musicStation.resultNoteCallback != null)
        {
            musicStation.resultNoteCallback(noteProps[currentNoteIdx], isCorrect, noteProps[currentNoteIdx].isFinish, isChance);
        }

        isComplete = (++currentNoteIdx >= totalNoteCount);
    }

    //바 놓을때 이벤트
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetTempoTouch()
    {
    }

    //입력기에서 입력된값을 입력
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InputKey(string pKey)
    {
        if (isComplete == true)                                                                      { return; }
        if (Time.timeScale < 1)                                                                      { return; }
        if (gameObject == null || gameObject.activeSelf == false)                                    { return; }
        if (musicStation == null)                                                                    { return; }

        if (musicStation != null && musicStation.isCrownAutoNote)                                   { return; }

        //각 음표 프로퍼티에 온터치 적용 및 결과 값 받기
        SetNoteTouch(pKey);
    }
}
