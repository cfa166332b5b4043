/*
 * Runs the bubble round of a music station stage. Init clones one prototype socket, bubble, combo
 * display and last-pang effect into pools of nine, nine, four and four. SetDecoSkin fills the
 * prototypes with sprites from the chosen note and background skins. Show starts ShowRun, which
 * places the pattern's bubbles on a layout row chosen through notePatternIndexs and centres one
 * socket per character beneath them. SetNoteTouch drops each touched note into its socket, tracks
 * the last pang and adds to the static MusicStation_Bubble_Note.seq_count; SetTempoTouch then
 * finds runs of equal keys and shows combos or the last-pang effect, leaving totalComboCount and
 * lastPangCount for GetBunusScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.ScriptableData.MusicStation_BubbleSkin;
using Random = UnityEngine.Random;

public class MusicStation_Bubble_NoteBoard : MonoBehaviour, IMusiStationNoteBoard
{
    /// <summary>
    /// Set in Init, so it stays null until Init has run on a board.
    /// </summary>
    public static MusicStation_Bubble_NoteBoard Instance;
    /// <summary>
    /// Step between socket centres; ShowRun centres the row of sockets on x = 0 with it.
    /// </summary>
    public const float NOTE_SOCKET_WITDH = 52f;
    public const float NOTE_WITDH = 160f;
    public const int NOTE_MAX_COUNT = 9;

    public Transform bubbleNoteGroup;
    public MusicStation_Bubble_Note[] bubbleNotes;
    public MusicStation_Bubble_NoteSocket[] bubbleNoteSockets;
    public MusicStation_Bubble_Combo[] bubbleNoteCombos;
    protected Dictionary<string, SkinInfo> dicBubbleNoteSprites;

    /// <summary>
    /// Note skin chosen in SetDecoSkin; its bubbleSkin supplies the key-to-sprite table and the
    /// socket and bubble sprites.
    /// </summary>
    private NoteSkinAsset bubbleSkinInfo = null;
    /*================노트 위치, 크기 추가==============*/
    private Vector2[][] notePosList = new Vector2[][]{
        new[]{ new Vector2(600,380),new Vector2(850,360),new Vector2(1120,360)},
        new[]{ new Vector2(465,360),new Vector2(725,380),new Vector2(985,400),new Vector2(1200,385)},
        new[]{ new Vector2(160,370),new Vector2(470,400),new Vector2(730,380),new Vector2(990,360),new Vector2(1205,375)},
        new[]{ new Vector2(245,360),new Vector2(510,380),new Vector2(765,400),new Vector2(1230,380)},
        new[]{ new Vector2(245,360),new Vector2(510,380),new Vector2(765,400),new Vector2(1020,370),new Vector2(1270,355)},
        new[]{ new Vector2(245,360),new Vector2(510,380),new Vector2(765,400),new Vector2(1230,380),
            new Vector2(1450,360),new Vector2(1690,340)},
        new[]{ new Vector2(465,360),new Vector2(725,380),new Vector2(985,400),new Vector2(1245,380),
            new Vector2(1450,360),new Vector2(1690,340)},
        new[]{ new Vector2(465,360),new Vector2(725,380),new Vector2(985,400),new Vector2(1245,380),
            new Vector2(1450,360),new Vector2(1690,340),new Vector2(1630,150),new Vector2(1630,150)},
        new[]{ new Vector2(465,360),new Vector2(725,380),new Vector2(985,400),new Vector2(1245,380),
            new Vector2(1450,360),new Vector2(1690,340),new Vector2(1630,150),new Vector2(1630,150)},
        new[]{ new Vector2(465,360),new Vector2(725,380),new Vector2(985,400),new Vector2(1245,380),
            new Vector2(1450,360),new Vector2(1690,340),new Vector2(1750,80),new Vector2(1466,463) }
    };
    /// <summary>
    /// Grows by one per bubble as ShowRun brings them in, and SetTempoTouch places the last-pang
    /// effect at socket totalNoteCount - 1.
    /// </summary>
    public int totalNoteCount;

    /// <summary>
    /// Weights for GetBunusScore: each combo note earns BUBBLE_BONUS_RATIO, and a last pang earns
    /// BUBBLE_LASTPANG_ADVANTAGE plus BUBBLE_LASTPANG_RATIO per combo note.
    /// </summary>
    public const float BUBBLE_BONUS_RATIO = 300f;
    public const float BUBBLE_LASTPANG_RATIO = 500f;
    public const float BUBBLE_LASTPANG_ADVANTAGE = 2000f;
    /// <summary>
    /// One notePosList row index per value of currentCHABO, 150 entries built by SetRandomSuffle.
    /// </summary>
    public int[] notePatternIndexs;

    public int totalComboCount;
    /// <summary>
    /// Total of last pangs landed in their socket; nothing in this class resets it.
    /// </summary>
    public int totalLastPangCount;
    /// <summary>
    /// Set to 1, not incremented, when a last pang lands in place; back to 0 in ShowRun or on a
    /// MISS.
    /// </summary>
    public int lastPangCount;
    
    private MusicStation musicStation;

    public Image Panttagi;
    public GameObject[] effLastPangs;
    public Text txtNoteLevel;
    /// <summary>
    /// For each effect in effLastPangs, by the same index, the GameObjects of its first two
    /// ParticleSystem children.
    /// </summary>
    private List<GameObject[]> effLastPangsFires;

    //-----------------------------------------------------
    public void Init()
    {
        // Socket 0 is the prototype and indices 1 to 8 are its clones, so the array needs nine
        // slots, matching NOTE_MAX_COUNT; scale is reset because SetParent keeps world scale by
        // default.
        for (int i = 1; i < 9; i++)
        {
            bubbleNoteSockets[i] = Instantiate(bubbleNoteSockets[0]);
            bubbleNoteSockets[i].transform.SetParent(transform);
            bubbleNoteSockets[i].transform.localScale = new Vector3(1f, 1f, 1f);
            bubbleNoteSockets[i].Hide();
        }
        bubbleNoteSockets[0].Hide();

        Instance = this;

        for (int i = 1; i < 9; i++)
        {
            bubbleNotes[i] = Instantiate(bubbleNotes[0]);
            bubbleNotes[i].transform.SetParent(bubbleNoteGroup);
            bubbleNotes[i].transform.localScale = new Vector3(1f, 1f, 1f);
            bubbleNotes[i].Hide();
        }
        bubbleNotes[0].Hide();
        // Moving the group to the last sibling makes it draw after its siblings in the UI.
        bubbleNoteGroup.transform.SetAsLastSibling();

        for (int i = 1; i < 4; i++)
        {
            bubbleNoteCombos[i] = Instantiate(bubbleNoteCombos[0]);
            bubbleNoteCombos[i].transform.SetParent(bubbleNoteCombos[0].transform.parent);
            bubbleNoteCombos[i].transform.localScale = new Vector3(1f, 1f, 1f);
            bubbleNoteCombos[i].transform.SetAsLastSibling();
            bubbleNoteCombos[i].Hide();
        }
        bubbleNoteCombos[0].Hide();
        bubbleNoteCombos[0].transform.SetAsLastSibling();

        // Each effect needs at least two ParticleSystem children; the first two are kept as its
        // fires.
        ParticleSystem[] _fires = effLastPangs[0].GetComponentsInChildren<ParticleSystem>();
        effLastPangsFires = new List<GameObject[]>()
        {
            new GameObject[] { _fires[0].gameObject, _fires[1].gameObject }
        };

        for (int i = 1; i < 4; i++)
        {
            effLastPangs[i] = Instantiate(effLastPangs[0]);
            effLastPangs[i].transform.SetParent(effLastPangs[0].transform.parent);
            effLastPangs[i].transform.localScale = new Vector3(80f, 80f, 80f);
            effLastPangs[i].transform.SetAsLastSibling();
            _fires = effLastPangs[i].GetComponentsInChildren<ParticleSystem>();
            effLastPangsFires.Add(new GameObject[] { _fires[0].gameObject, _fires[1].gameObject });
            effLastPangs[i].SetActive(false);
        }
        effLastPangs[0].SetActive(false);
        effLastPangs[0].transform.SetAsLastSibling();
    }

    //-----------------------------------------------------
    public void SetDecoSkin(NoteSkinAsset[] pNoteSkinAssets, DecoSkinAsset pNoteBgAsset, MUSICSTATION_NOTE_SKIN pSkinType)
    {
        //버블 노트
        if (NetManager.user == null || NetManager.user.IsDecoSkinId(UIHelper.PartsCostume.k, "kn0001"))
        {//default  Skin
            bubbleSkinInfo = pNoteSkinAssets[1];
        }
        else if (NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.k))
        {//default  Skin
            bubbleSkinInfo = pNoteSkinAssets[0];
        }
        else
        {//Custom  Skin
            bubbleSkinInfo = ResourceManager.LoadDecoSkin<NoteSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.k)));
        }

        // Choice order: no user or skin "kn0001" on part k gives element 1, the default skin id
        // gives element 0, any other id is loaded by name, and a failed load falls back to element
        // 0.
        if (bubbleSkinInfo == null) { bubbleSkinInfo = pNoteSkinAssets[0]; }

        // Add throws on a duplicate key, so keys in skinInfos must be distinct; ShowRun looks up
        // each pattern character and "FIN" here, so those must exist.
        dicBubbleNoteSprites = new Dictionary<string, SkinInfo>();
        // The last skin entry gives the socket finish sprite and each earlier one an item sprite:
        // 6 entries give item sprites 0 to 4 and the finish sprite from entry 5. Only socket 0 and
        // bubble 0 are set up here.
        bubbleNoteSockets[0].socketItemSprites = new Sprite[bubbleSkinInfo.bubbleSkin.skinInfos.Length - 1];
        for (int i = 0; i < bubbleSkinInfo.bubbleSkin.skinInfos.Length; i++)
        {
            dicBubbleNoteSprites.Add(bubbleSkinInfo.bubbleSkin.skinInfos[i].key, bubbleSkinInfo.bubbleSkin.skinInfos[i]);

            // 노트 소켓 찾을 스프라이트
            if (i == bubbleSkinInfo.bubbleSkin.skinInfos.Length - 1)
                bubbleNoteSockets[0].socketFinishSprites = bubbleSkinInfo.bubbleSkin.skinInfos[i].noteSuccessSprite;
            else
                bubbleNoteSockets[0].socketItemSprites[i] = bubbleSkinInfo.bubbleSkin.skinInfos[i].noteSuccessSprite;
        }
        /* 소켓 버블 배경 */
        bubbleNoteSockets[0].socketBgOffAndOn = new Sprite[2];
        bubbleNoteSockets[0].socketBgOffAndOn[0] = bubbleSkinInfo.bubbleSkin.bubbleJudgeBgOffSprite;
        bubbleNoteSockets[0].socketBgOffAndOn[1] = bubbleSkinInfo.bubbleSkin.bubbleJudgeBgOnSprite;

        bubbleNotes[0].noteBackImage.sprite = bubbleSkinInfo.bubbleSkin.bubblePocketSprite;             //Back Image
        bubbleNotes[0].noteLastPangImage.sprite = bubbleSkinInfo.bubbleSkin.bubbleLastPocketSprite;     //LastPang Image

        Transform _touchEffectTransform = bubbleNotes[0].noteKeyImage.transform;
        // One instance of the skin's input object, on bubble 0's key image, serves as both its
        // touch effect and its socketing effect.
        GameObject _TouchEffectObj = bubbleNotes[0].sockettingEffect = bubbleNotes[0].touchEffect = Instantiate(bubbleSkinInfo.bubbleSkin.noteInputObject as GameObject, _touchEffectTransform);
        bubbleNotes[0].touchEffect.transform.localPosition = Vector3.zero;

        bubbleNotes[0].touchEffect.transform.localScale = new Vector3(0.24f, 0.24f, 0.24f);     // 이펙트 스케일 살짝 조절

        //배경...
        DecoSkinAsset _asset = (NetManager.user == null || NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.h)) ?
            pNoteBgAsset : ResourceManager.LoadDecoSkin<DecoSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.h)));
        // Background for part h follows the same pattern: default id or no user keeps
        // pNoteBgAsset, other ids load by name, and a failed load falls back to pNoteBgAsset.
        if (_asset == null) { _asset = pNoteBgAsset; }

        Panttagi.sprite = _asset.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BUBBLE_BG).targetSpr;
    }

    //-----------------------------------------------------
    public void Show(string pNoteData, bool isFinish, MusicStation pMusicStation)
    {
        // Observer mode returns before activating the board or starting ShowRun.
        if(pMusicStation.isObserverMode)
            return;

        gameObject.SetActive(true);

        Panttagi.enabled = true;
        // Pooled bubbles and sockets from an earlier round are hidden first, as ShowRun brings the
        // new ones in one at a time.
        for (int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            bubbleNotes[i].Hide();
            bubbleNoteSockets[i].Hide();
        }

        txtNoteLevel.text = "" + pNoteData.Length; 
        txtNoteLevel.transform.parent.gameObject.SetActive(true);

        // Stored here because SetTempoTouch, SetNoteTouch and GetTotalCorrectCount read
        // musicStation later.
        StartCoroutine(ShowRun(pNoteData, isFinish, musicStation = pMusicStation));
    }

    //-----------------------------------------------------
    IEnumerator ShowRun(string pNoteData, bool isFinish, MusicStation pMusicStation)
    {
        // Counters and the static seq and seq_count are reset per round, so nothing from the
        // previous pattern carries over.
        char[] _noteArray = pNoteData.ToCharArray();
        totalNoteCount = 0;
        totalComboCount = 0;
        lastPangCount = 0;
        MusicStation_Bubble_Note.seq = 0;
        MusicStation_Bubble_Note.seq_count = 0;

        // For 5 notes the start is -(2 * 52) = -104, giving sockets at -104, -52, 0, 52, 104; for
        // 4 notes it is -104 + 26 = -78, giving -78, -26, 26, 78.
        float socket_startX = -(_noteArray.Length / 2 * NOTE_SOCKET_WITDH);
        socket_startX += _noteArray.Length % 2 != 0 ? 0 : NOTE_SOCKET_WITDH / 2;

        // Reads the row drawn for currentCHABO, so SetRandomSuffle must have filled
        // notePatternIndexs first.
        int _noteIndex = notePatternIndexs[pMusicStation.currentCHABO];
        // A layout holds as many bubbles as its row has spots: the first row on from the drawn one that holds the pattern.
        while (notePosList[_noteIndex].Length < _noteArray.Length) _noteIndex = (_noteIndex + 1) % notePosList.Length;
        
        CanvasScaler _mainCs = GetComponentInParent<CanvasScaler>();

        // notePosList is laid out for 1920 x 1080 with y from the top; these ratios map it onto
        // the canvas reference resolution, both 1 at 1920 x 1080.
        float reference_x = _mainCs.referenceResolution.x / 1920;
        float reference_y = _mainCs.referenceResolution.y / 1080;
        
        // currentMadi wrapped into the pattern length, e.g. 7 with 5 notes gives 2; that bubble
        // gets the last flag of Show and its key goes to the last-pang socket.
        var _effSeq = (int)UnityEngine.Mathf.Repeat((float)musicStation.currentMadi, (float)_noteArray.Length);

        for (int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            if (i >= _noteArray.Length)
            {
                bubbleNotes[i].Hide();
                bubbleNoteSockets[i].Hide();
                continue;
            }

            // y is flipped to count from the bottom and scaled by the screen-fit factors: spot
            // (600, 380) at 1920 x 1080 becomes (600, 700 * ScreenFitScale * ScreenIPhoneScale).
            bubbleNotes[i].GetComponent<RectTransform>().anchoredPosition =  new Vector2(notePosList[_noteIndex][i][0] * reference_x, (_mainCs.referenceResolution.y - notePosList[_noteIndex][i][1] * reference_y) * GameUtil.ScreenFitScale * GameUtil.ScreenIPhoneScale);
        }

        for (int i = 0; i < _noteArray.Length; i++)
        {
            // A finished round gives every bubble the "FIN" sprite; otherwise the sprite keyed by
            // its character. The last socket becomes the last-pang socket.
            bubbleNotes[i].Show(_noteArray[i].ToString(), !isFinish ? dicBubbleNoteSprites[_noteArray[i].ToString()].noteSprite : dicBubbleNoteSprites["FIN"].noteSprite, false, _effSeq == i);
            if (i == _noteArray.Length - 1)
                bubbleNoteSockets[i].ShowLastPang(_noteArray[_effSeq].ToString(), isFinish);
            else
                bubbleNoteSockets[i].Show();
            bubbleNoteSockets[i].gameObject.GetComponent<RectTransform>().localPosition = new Vector3(socket_startX + i * NOTE_SOCKET_WITDH, 0, 0);

            totalNoteCount++;
            // One bubble per 0.05 s, so a 5-note pattern takes 0.25 s to show.
            yield return WaitSecond.Get(0.05f);
        }
    }

    //-----------------------------------------------------
    IEnumerator InputAutoKeyNote(float pDuration)
    {
        // Spreads pDuration over the shown notes, e.g. 1 s over 5 notes touches each pooled bubble
        // 0.2 s apart.
        float _waitTime = pDuration / totalNoteCount;
        for (int i = 0; i < bubbleNotes.Length; i++)
        {
            bubbleNotes[i].Touch();
            yield return WaitSecond.Get(_waitTime);
        }
    }

    //-----------------------------------------------------
    public void SetTempoTouch()
    {
        // Nothing happens before Show has stored a stage, or when it has no touch-tempo state.
        if (musicStation == null || musicStation.prop_TouchTempo == null)
            return;

        // A MISS clears the last pang and hides the board at once, with no combos or effects.
        if (musicStation.prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            lastPangCount = 0;
            Hide(false);
            return;
        }

        string _beforeNote = string.Empty;
        int _sameComboCount = 0;
        int _comboSeq = 0;
        int _lastpangSeq = 0;

        // Enabled sockets settle their notes before the combo scan reads each socket's note key.
        for (int i = 0; i < bubbleNoteSockets.Length; i++)
        {
            if (bubbleNoteSockets[i].isEnable)
                bubbleNoteSockets[i].SetNoteImmediate();
        }

        // Skipped in a finished round. _beforeNote holds the previous socket's key, empty when it
        // is disabled, and _sameComboCount counts matches after a run's first note: for keys A A B
        // B B C, sockets 0-1 close as a run of 2 at socket 2 and sockets 2-4 as a run of 3 at
        // socket 5.
        if (!musicStation.isFinish)
        {
            for (int i = 0; i < bubbleNoteSockets.Length; i++)
            {
                if (bubbleNoteSockets[i].isEnable && string.CompareOrdinal(_beforeNote, bubbleNoteSockets[i].note.key) == 0)
                {
                    _sameComboCount++;
                    // A run reaching the final socket has no later mismatch to close it, so it is
                    // closed here.
                    if (i == bubbleNoteSockets.Length - 1)
                        _comboSeq = ComboSeq(_sameComboCount, i, _comboSeq, ref _lastpangSeq);

                    // The first match also marks the run's opening note, which was taken as a
                    // non-match.
                    if (_sameComboCount == 1)
                        bubbleNoteSockets[i - 1].note.SetCombo();

                    bubbleNoteSockets[i].note.SetCombo();
                }
                else
                {
                    // Closes the run ending at the previous socket; with no run the count is 0 and
                    // ComboSeq returns at once, so i - 1 = -1 at socket 0 is never used.
                    _comboSeq = ComboSeq(_sameComboCount, i - 1, _comboSeq, ref _lastpangSeq);
                    _beforeNote = bubbleNoteSockets[i].isEnable ? bubbleNoteSockets[i].note.key : string.Empty;
                    _sameComboCount = 0;
                }
            }
        }

        // Only combo notes stay visible; sockets, the Panttagi image and the level label are
        // hidden.
        for (int i = 0; i < bubbleNotes.Length; i++)
        {
            if (!bubbleNotes[i].isComboNote)
                bubbleNotes[i].Hide();
        }

        for (int i = 0; i < bubbleNoteSockets.Length; i++)
        {
            bubbleNoteSockets[i].Hide();
        }

        Panttagi.enabled = false;
        txtNoteLevel.transform.parent.gameObject.SetActive(false);

        //콤보가 있는 경우 버블 종료
        if (_comboSeq != 0)
        {
            // When combos were shown, ComboSeq already handed them lastPangCount and a last-pang
            // effect, so nothing more plays here.
            return;
        }

        // With no combo, _lastpangSeq is still 0: that effect goes one unit above the last shown
        // socket, its fires are off when the quality check is true, and after 1 s every last-pang
        // effect is switched off.
        if (lastPangCount > 0)
        {
            var _effectKiller = effLastPangs[_lastpangSeq];
            var _isQuality = DynamicEnvironment.isQualityTypeCheck();

            for (int i = 0; i < effLastPangsFires[_lastpangSeq].Length; i++)
            {
                effLastPangsFires[_lastpangSeq][i].SetActive(!_isQuality);
            }
            _lastpangSeq++;

            _effectKiller.SetActive(true);
            _effectKiller.transform.position = bubbleNoteSockets[totalNoteCount - 1].transform.position + Vector3.up;
            LeanTween.delayedCall(1f, () =>
            {
                for (int i = 0; i < effLastPangs.Length; i++)
                {
                    effLastPangs[i].SetActive(false);
                }
            });
        }
    }

    //-----------------------------------------------------
    private int ComboSeq(int comboCount, int i, int comboSeq, ref int lastpangSeq)
    {
        // comboCount 0 means no run and leaves comboSeq unchanged.
        if (comboCount < 1)
            return comboSeq;

        // A run of 3 equal keys arrives with comboCount 2 and adds 3.
        totalComboCount += comboCount + 1;   //콤보삭 카운트 중앙으로 감
        // Midpoint between the run's first note, at socket i - comboCount, and its last, at socket
        // i.
        var _pos = (bubbleNoteSockets[i].note.transform.position + bubbleNoteSockets[i - comboCount].note.transform.position) / 2;
        // Each run takes the next combo display and the next last-pang effect with its fires,
        // advancing both indices by one.
        bubbleNoteCombos[comboSeq++].Show(bubbleNoteSockets[i].note.noteKeyImage.sprite, comboCount + 1,
                                            _pos, lastPangCount, effLastPangs[lastpangSeq], effLastPangsFires[lastpangSeq++]);
        return comboSeq;
    }

    //-----------------------------------------------------
    public void Hide(bool pIsShowHideEffect)
    {
        // Coroutines cannot start on an inactive object, so the delayed hide runs only while the
        // board is active and enabled; otherwise it is deactivated at once.
        if (pIsShowHideEffect && isActiveAndEnabled)
            StartCoroutine(HideRun());
        else
            gameObject.SetActive(false);
    }

    //-----------------------------------------------------
    IEnumerator HideRun()
    {
        yield return WaitSecond.Get(0.2f);
        gameObject.SetActive(false);
    }

    //-----------------------------------------------------
    public int GetBunusScore(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
    {
        // MISS and NONE earn nothing, as tested by ContainEqualss.
        if (pJudge.ContainEqualss(MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE))
            return 0;

        // Example: 5 combo notes and a landed last pang give 5 * 300 = 1500 plus 1 * (2000 + 500 *
        // 5) = 4500, so 6000; without the last pang, 1500.
        return (int)(totalComboCount * BUBBLE_BONUS_RATIO) 
                +  (int)(lastPangCount * (BUBBLE_LASTPANG_ADVANTAGE + (BUBBLE_LASTPANG_RATIO * totalComboCount)));
    }

    //-------------------------------------------------------
    public bool GetIsCorrect()
    {
        // True once any touch in this round has raised seq_count, which ShowRun resets to 0.
        return MusicStation_Bubble_Note.seq_count > 0 ? true : false;
    }

    //-------------------------------------------------------
    public float GetTotalCorrectCount()
    {
        // seq_count here includes any skill or tournament bonuses added in SetNoteTouch.
        return CrownHelper.BombScoreCalculator(musicStation, MusicStation_Bubble_Note.seq_count);
    }

    //-------------------------------------------------------
    public Vector3[] GetSuccessNotesPos()   
    {
        // One zero vector, whatever the round holds.
        return new Vector3[] { new Vector3(0, 0, 0) };
    }

    /// <summary>
    /// 노트 터치
    /// </summary>
    public void SetNoteTouch(string pKey)
    {
    }

    /// <summary>
    /// pSeq : 0 부터
    /// </summary>
    public void SetNoteTouch(MusicStation_Bubble_Note pNote, int pSeq)
    {
        // Each socket index plays its own sound: ingame_BKeynote_01 offset by pSeq, so socket 2
        // plays the third.
        musicStation.PlaySFX(MusicStation.STAGE_SFX.ingame_BKeynote_01 + pSeq);

        bubbleNoteSockets[pSeq].SetNote(pNote);

        if (bubbleNoteSockets[pSeq].isLastPang && pNote.isLastPang)
        {
            lastPangCount = 1;
            totalLastPangCount++;
        }
        else if (!bubbleNoteSockets[pSeq].isLastPang && pNote.isLastPang)
        {
            // A last-pang note landing early: the first later socket flagged isLastPang gets Show,
            // as long as the touched socket's object is active.
            for (int i = pSeq + 1; i < bubbleNoteSockets.Length; i++)
            {
                if (bubbleNoteSockets[i].isLastPang && bubbleNoteSockets[pSeq].gameObject.activeSelf)
                {
                    bubbleNoteSockets[i].Show();
                    break;
                }
            }
        }

        // Tournament rounds add 1 plus two tournament skill values per touch; others add
        // ActiveSkill's BubbleScore value for the note key, which int.Parse requires to be
        // numeric.
        if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
        {
            var _calBonusScore = 0f;
            _calBonusScore += musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentTeamScore, DynamicEnvironment.TournamentTeamIdx, 0f);
            _calBonusScore += musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentModeScore, DynamicEnvironment.TournamentModeIdx, 0f);

            MusicStation_Bubble_Note.seq_count += 1f + _calBonusScore;
        }
        else
        {
            MusicStation_Bubble_Note.seq_count += musicStation.ActiveSkill(CrownHelper.CrownEffect.BubbleScore, int.Parse(pNote.key), 1f);
        }
    }

    /// <summary>
    /// 비트 랜덤 변경
    /// </summary>
    /// <param name="pRandomGenrator"></param>
    public void SetRandomSuffle(RandomIndexGenerator pRandomGenrator)
    {
        // Offset reset to 0 so each call builds the table from the generator's start; each of the
        // 150 entries, one per currentCHABO from 0 to 149, is drawn with notePosList.Length, 10
        // rows, as the bound.
        pRandomGenrator.latestOffset = 0;
        notePatternIndexs = new int[150];

        for (int i = 0; i < 150; i++)
        {
            notePatternIndexs[i] = pRandomGenrator.GetValue(pRandomGenrator.latestOffset, notePosList.Length);
        }
    }
}
