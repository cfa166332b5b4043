/*
 * Drives a popup that previews the player's chosen decoration skins on a looping rhythm-game demo.
 * SetDecoSkin loads a skin for each costume part, instantiates the skin prefabs and collects their
 * named children. UpdateTab then starts one looping tempo coroutine for the STANDARD, BUBBLE or
 * BEATUP board. Each new bar advances standardPlay, which drives the note sprites, board
 * background and judge message, and an auto-input coroutine touches the notes. Init must follow
 * OnEnter so the tab listeners exist. OnLeave stops the coroutines, destroys the instantiated skin
 * objects and clears the static MusicStation fever and showtime flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLib;
using GameLib.ScriptableData;
using System.Linq;

public class PopDecoSkinPreview : UIBasePopup
{
    /// <summary>
    /// Each preview bar picks one of these five values in turn as (bar - 1) % 5. ShowJudgeEffect
    /// also reuses the value to choose the judge message: NONE shows Perfect and SHOWTIME shows
    /// Miss.
    /// </summary>
    public enum PLAY_TYPE
    {
        NONE = 0,
        FINISH = 1,
        FEVER = 2,
        CHANCE = 3,
        SHOWTIME = 4
    }

    Vector2[] notePosList;
    /// <summary>
    /// Width passed to MusicStation_Prop_Note.Show for every standard note, both when it is laid
    /// out and when it is touched.
    /// </summary>
    readonly int STANDARD_NOTE_WIDTH = 180;
    /// <summary>
    /// Horizontal spacing between bubble sockets in ShowRun, and the unit used to centre the row.
    /// </summary>
    readonly int BUBBLE_NOTE_WIDTH = 120;
    /// <summary>
    /// Shared by all three modes and recomputed at each new bar. StandardShow, ShowJudgeEffect and
    /// the CheckTempo threshold all read it.
    /// </summary>
    PLAY_TYPE standardPlay;
    /// <summary>
    /// The tab index is cast to this mode, so togTabs[i] stands for mode value i. The tab listener
    /// compares against this field to ignore re-selecting the active tab.
    /// </summary>
    private MUSICSTATION_CONTROLL_MODE musicstationCtrlMod = MUSICSTATION_CONTROLL_MODE.STANDARD;

    public Toggle[] togTabs;

    public Button btnClose;
    public NoteSkinAsset[] noteSkins;
    public DecoSkinAsset noteBgSkin;
    public DecoSkinAsset inputSkin;
    public DecoSkinAsset judgeBarSkin;
    public DecoSkinAsset judgeEffSkin;

    /// <summary>
    /// Skins resolved by SetDecoSkin, either from the serialized defaults above or loaded by deco
    /// id. They are kept for the popup's lifetime.
    /// </summary>
    private NoteSkinAsset curNoteSkins;
    private DecoSkinAsset curNoteBgSkin;
    private DecoSkinAsset curInputSkin;
    private DecoSkinAsset curJudgeBarSkin;
    private DecoSkinAsset curJudgeEffSkin;

    // Matching information table
    private Dictionary<string, MusicStation_NoteSkin.SkinInfo> dicMusicNoteSprites;

    // Bubble(Q) information table
    private Dictionary<string, MusicStation_BubbleSkin.SkinInfo> dicBubbleNoteSprites;

    /// <summary>
    /// Indexed in parallel with bubbleNotes by SetDecoSkin and OnLeave, so bubbleNotes needs at
    /// least as many entries as this array.
    /// </summary>
    public MusicStation_Bubble_NoteSocket[] bubbleNoteSockets;

    public MusicStation_Beatup_Note[] beatupMusicNotes;     // Music notes used in Mole's Match

    public MusicStation_Prop_Beatup_TouchNote[] touchNote;  // Touch Node

    /// <summary>
    /// Filled by SetDecoSkin from the keynote skin's children. Index 0 is normal, 1 is fever and 2
    /// is showtime; StandardShow enables exactly one of them.
    /// </summary>
    private GameObject[] noteBoardBGs;         // KEY note Component GameObject
    public Image Panttagi;
    public Image beatupBg;
    public Image[] beatupBarBgs;
    public MusicStation_Prop_TouchNote[] prop_TouchNoteKeys;        // Touch Note Component GameObject

    public Transform judgeBar_parent;
    /// <summary>
    /// The judge bar skin instance. The judge_* and touch_* arrays below hold children of this
    /// object that SetDecoSkin finds by name.
    /// </summary>
    private GameObject judgeBarObj;
    private GameObject[] judge_beads_on;       // Beat's light glows
    private GameObject[] judge_beads_off;      // Judge the light component of the item
    private GameObject[] touch_here;           // Judge Touch Effect GameObject
    private GameObject[] touch_front;          // Judge Touch Cover Effect GameObject
    private GameObject[] touch_front_covers;    // Keynote_Board_00 Cover component
    private GameObject[] b_touch_front_covers;   // Keynote_Board_01 Cover component
    private GameObject[] judgeEffects;          // Judge Effect Animation GameObject
    private GameObject[] touch_back;           // Judge Item Component Back Component

    public GameObject touchEffect;             // Touch Effect
    public GameObject b_touchEffect;            // Bubble Touch Effect
    public GameObject msg_judge_perfect;       // Perfect judgment message
    public GameObject msg_judge_great;         // Great judgment message
    public GameObject msg_judge_cool;          // Cool judgment message
    public GameObject msg_judge_bad;           // Bad judgment message
    public GameObject msg_judge_miss;          // Miss judgment message
    public GameObject[] msg_judge_beatup_effect;  // Set visibility at Success

    public GameObject standard_NoteBoard;      // Normal Keynote Board GameObject
    public List<MusicStation_Prop_Note> standardNotes;     // Normal Note Component List

    private GameObject keynoteBgParent;      // Keynote Skin GameObject
    private GameObject inputParent;     // Input Skin GameObject

    private GameObject[] noteBoardHighlights;  // Highlight GameObject

    public GameObject noteBoardHideEffect;     // Music Stage Out Effect

    public GameObject bubble_NoteBoard;        // Bubble Note Board GameObject
    public MusicStation_Bubble_Note[] bubbleNotes;     // Bubble Note Component List

    public GameObject beatup_NoteBoard;        // Beatup Note Board GameObject
    List<BeatupNoteParam.BeatupNote> beatupNotes = new List<BeatupNoteParam.BeatupNote>();  // Beatup Note List

    public GameObject baseNoteBoard;    // Basic Noteboard
    public GameObject baseNoteBoardButton;  // Baseboard Buttons
    public RectTransform trParent;    // Various Noteboard Containers

    /// <summary>
    /// Set to the control mode value by SetJudgeBar and used as the index into the two-entry judge
    /// arrays by HideJudgeBar, ShowJudgeBar, CheckTempo and the tempo coroutines.
    /// </summary>
    int skinIndex;                             // Judge&Touch&Cover Skin Number

    // Main Note Movement Speed
    public float speed;
    /// <summary>
    /// One-based bar counter written by every tempo coroutine. The Mode methods and ShowRun derive
    /// their per-bar choices from it.
    /// </summary>
    private int currentMadi;
    /// <summary>
    /// Next bubble socket to fill. ShowRun resets it to 0, and the bubble branch of
    /// InputAutoKeyNote advances it once per touched note.
    /// </summary>
    private int bubbleSeq;
    // current note beat
    public int currentNoteIdx;
    // Total Note Count
    public int totalNoteCount;
    // Beat End Confirmation
    public bool isComplete;

    /// <summary>
    /// Handle for the running ShowRun. ShowRun is started from an IEnumerator rather than by name,
    /// so it can only be stopped through this reference.
    /// </summary>
    Coroutine bubbleCo;

    #region UI Events

    /// <summary>
    /// Initialize UI events.
    /// </summary>
    public override void OnEnter()
    {
        // The popup object is activated before SetInteraction, so the listeners are in place when
        // Init sets togTabs[0].isOn.
        gameObject.SetActive(true);
        SetInteraction();
    }

    /// <summary>
    /// Set interaction.
    /// </summary>
    void SetInteraction()
    {
        // Append tempo change event.
        for (int i = 0; i < togTabs.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own tab index instead of the
            // final value of i.
            int idx = i;
            // Clears earlier listeners so that entering the popup again does not stack duplicate
            // handlers.
            togTabs[idx].onValueChanged.RemoveAllListeners();
            togTabs[idx].onValueChanged.AddListener(delegate (bool pActive)
            {
                // Ignores the off event of the tab being deselected, so UpdateTab runs only for
                // the newly selected tab.
                if (!pActive)
                    return;

                if (idx == (int)musicstationCtrlMod)
                    return;

                UpdateTab((MUSICSTATION_CONTROLL_MODE)idx);
            });
        }
        btnClose.onClick.RemoveAllListeners();
        // Closing goes through PopupManager, which is expected to call OnLeave and tear down the
        // preview.
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
    }
    #endregion

    #region Init

    public void Init(Dictionary<GameLib.UIHelper.PartsCostume, MainUIDecoShop.DecoSkinData> pDecoDataDic)
    {
        // Skins must be applied first: UpdateTab reads prop_TouchNoteKeys and the judge arrays
        // that SetDecoSkin fills.
        SetDecoSkin (pDecoDataDic);

        // Setting isOn to a value it already has raises no onValueChanged event, so this branch
        // calls UpdateTab directly. In the else branch the toggle changes from off to on, and the
        // listener from SetInteraction runs UpdateTab for tab 0 instead.
        if (togTabs[0].isOn || musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
            togTabs[0].isOn = true;
            UpdateTab(MUSICSTATION_CONTROLL_MODE.STANDARD);
        }
        else
            togTabs[0].isOn = true;
    }
    #endregion

    #region Popup Events
    /// <summary>
    /// Named StopCoroutine calls only stop coroutines that were started by name. ShowRun was
    /// started from an IEnumerator, so it is stopped through bubbleCo instead.
    /// </summary>
    public override void OnLeave()
    {
        // Destroy Tempo Processing Coroutine
        StopCoroutine("StartStandardTempo");

        // If the Keynote Information Window is in operation Destroy Processing
        StopCoroutine("AniFeverShowTimeBg");

        // Destroy Tempo Processing Coroutine
        StopCoroutine("StartBubbleTempo");
        StopCoroutine("StartBeatupTempo");
        StopCoroutine("InputAutoKeyNote");
        if (bubbleCo != null) StopCoroutine(bubbleCo);

        // The loop runs over the socket count but indexes bubbleNotes, relying on the two arrays
        // being parallel. Each touch effect was instantiated by SetDecoSkin.
        for (int i = 0; i < bubbleNoteSockets.Length; ++i)
        {
            if (bubbleNotes[i] != null && bubbleNotes[i].touchEffect != null)
            {
                bubbleNotes[i].touchEffect.SetActive(false);
                DestroyImmediate(bubbleNotes[i].touchEffect);
            }
        }

        // Slots can be null when a judge type had no parent in SetDecoSkin, so those slots are
        // skipped.
        for (int i = 0; i < judgeEffects.Length; ++i)
        {
            if (judgeEffects[i] == null) continue;

            judgeEffects[i].SetActive(false);
            DestroyImmediate(judgeEffects[i]);
        }

        // Destroy GameObject
        if (inputParent != null)
        {
            inputParent.SetActive(false);
            DestroyImmediate(inputParent);
        }

        // Destroy GameObject
        if (judgeBarObj != null)
        {
            judgeBarObj.SetActive(false);
            DestroyImmediate(judgeBarObj);
        }

        // Destroy GameObject
        if (keynoteBgParent != null)
        {
            keynoteBgParent.SetActive(false);
            DestroyImmediate(keynoteBgParent);
        }

        // These flags are static on MusicStation, so they are cleared here to keep the preview's
        // fever or showtime state from outliving the popup.
        MusicStation.isFeverMode = false;
        MusicStation.isShowtimeMode = false;

        gameObject.SetActive(false);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Each costume part is resolved the same way: the default id uses the serialized asset, and
    /// any other id loads "&lt;deco_id&gt;.asset" through ResourceManager. The keynote part also
    /// maps "kn0001" to noteSkins[1]. A missing part key makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public void SetDecoSkin(Dictionary<GameLib.UIHelper.PartsCostume, MainUIDecoShop.DecoSkinData> pDecoDataDic)
    {
        // Set KeyNote skin
	    if (pDecoDataDic[UIHelper.PartsCostume.k].deco_id.Equals("kn0001"))
        {
            curNoteSkins = noteSkins [1];
        }
        else if (pDecoDataDic[UIHelper.PartsCostume.k].deco_id.Equals(UIHelper.DEFAULT_DECO_IDS[UIHelper.PartsCostume.k]))
        {
            curNoteSkins = noteSkins [0];
        }
        else
        {
            curNoteSkins = ResourceManager.LoadDecoSkin<NoteSkinAsset> (string.Format ("{0}.asset", pDecoDataDic[UIHelper.PartsCostume.k].deco_id));
        }

        // Store the table with the matching KeyNote skin name as the Sprite Dictionary
        dicMusicNoteSprites = new Dictionary<string, MusicStation_NoteSkin.SkinInfo>();
        // Dictionary.Add throws on a duplicate key, so the skin's skinInfos keys must be unique.
        // Later lookups use the note digit as the key.
        for(int i = 0; i < curNoteSkins.noteSkin.skinInfos.Length; i++)
        {
            dicMusicNoteSprites.Add(
                curNoteSkins.noteSkin.skinInfos[i].key,
                curNoteSkins.noteSkin.skinInfos[i]
            );            
        }

        // Apply the Sprite image
        for (int i = 0; i < standardNotes.Count; i++)
            standardNotes[i].noteWave.sprite = curNoteSkins.noteSkin.noteInputSprite;

        dicBubbleNoteSprites = new Dictionary<string, MusicStation_BubbleSkin.SkinInfo>();
        // The last bubble skinInfo becomes the finish sprite, and the others fill
        // socketItemSprites in order. For example, 5 skinInfos give 4 item sprites plus the finish
        // sprite.
        for (int i = 0; i < bubbleNoteSockets.Length; i++)
        {
            bubbleNoteSockets[i].socketItemSprites = new Sprite[curNoteSkins.bubbleSkin.skinInfos.Length -1];

            for(int j = 0; j < curNoteSkins.bubbleSkin.skinInfos.Length; j++)
            {
                // The shared dictionary is filled only on the first socket, because adding the
                // same keys again for later sockets would throw.
                if(i == 0) dicBubbleNoteSprites.Add(
                    curNoteSkins.bubbleSkin.skinInfos[j].key, 
                    curNoteSkins.bubbleSkin.skinInfos[j]
                );
                
                if(j == curNoteSkins.bubbleSkin.skinInfos.Length-1)
                    bubbleNoteSockets[i].socketFinishSprites = curNoteSkins.bubbleSkin.skinInfos[j].noteSuccessSprite;
                else
                    bubbleNoteSockets[i].socketItemSprites[j] = curNoteSkins.bubbleSkin.skinInfos[j].noteSuccessSprite;
            }

            bubbleNoteSockets[i].socketBgOffAndOn = new Sprite[2];
            bubbleNoteSockets[i].socketBgOffAndOn[0] = curNoteSkins.bubbleSkin.bubbleJudgeBgOffSprite;
            bubbleNoteSockets[i].socketBgOffAndOn[1] = curNoteSkins.bubbleSkin.bubbleJudgeBgOnSprite;

            bubbleNotes[i].noteBackImage.sprite = curNoteSkins.bubbleSkin.bubblePocketSprite;
            bubbleNotes[i].noteLastPangImage.sprite = curNoteSkins.bubbleSkin.bubbleLastPocketSprite;
            
            var rt = bubbleNotes[i].noteKeyImage.transform;
            // One instance serves as both touchEffect and sockettingEffect. It is parented under
            // the note's key image and then centred and scaled to 0.24.
            bubbleNotes[i].touchEffect = bubbleNotes[i].sockettingEffect = Instantiate(
                curNoteSkins.bubbleSkin.noteInputObject as GameObject, 
                rt
            ) as GameObject;

            // Puts the new children on the popup's layer so they render together with the rest of
            // the popup.
            rt.TransformChildEvent(delegate (Transform child) {
                child.gameObject.layer = gameObject.layer;
            });

            bubbleNotes[i].touchEffect.transform.localPosition = Vector3.zero;
            bubbleNotes[i].touchEffect.transform.localScale = new Vector3(0.24f, 0.24f, 0.24f);
        }

        for (int i = 0; i < beatupMusicNotes.Length; ++i)
        {
            beatupMusicNotes[i].SetDecoSkin(curNoteSkins.beatupSkin);
        }

        for (int i = 0; i < touchNote.Length; ++i)
        {
            // Touch notes are paired. Indexes 0 and 1 get beatup skin variant 0, and indexes 2 and
            // 3 get variant 1.
            touchNote[i].SetDecoSkin( curNoteSkins.beatupSkin, i / 2 );
        }

        if (pDecoDataDic[UIHelper.PartsCostume.h].deco_id.Equals(UIHelper.DEFAULT_DECO_IDS[UIHelper.PartsCostume.h])) {
            curNoteBgSkin = noteBgSkin;
        }
        else {
            curNoteBgSkin = ResourceManager.LoadDecoSkin<DecoSkinAsset> (string.Format ("{0}.asset", pDecoDataDic [UIHelper.PartsCostume.h].deco_id));
        }

        // Create Keynote Skin GameObject
        GameObject skinPrefab = curNoteBgSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.KEYNOTE_BG_PREVIEW).targetObj as GameObject;
        // The skin is parented under the standard board. SetAsFirstSibling then makes it draw
        // first, behind the board's other children, and its local position and scale are copied
        // from the prefab.
        keynoteBgParent = Instantiate(skinPrefab, standard_NoteBoard.transform) as GameObject;
        standard_NoteBoard.transform.TransformChildEvent(delegate (Transform child)
        {
            child.gameObject.layer = gameObject.layer;
        });

        keynoteBgParent.transform.SetAsFirstSibling();
        keynoteBgParent.transform.localPosition = skinPrefab.transform.localPosition;
        keynoteBgParent.transform.localScale = skinPrefab.transform.localScale;

        // Set Child GameObject with Keynote skin's visibility KeyTag
        string[] tabs = { @"Keynote_Board_BG_normal", @"Keynote_Board_BG_fever", @"Keynote_Board_BG_show", @"Keynote_Board_BG_highlight" };
        noteBoardBGs = new GameObject[3];
        // Only the first four children are checked, in order. Each child's name is looked up in
        // tabs, and names not found give a negative index and are skipped.
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i >= keynoteBgParent.transform.childCount)
                break;

            var t = keynoteBgParent.transform.GetChild(i);
            int idx = tabs.FindIndex(t.name);
            // The highlight container may be an inactive object without an Image. It is activated
            // so that the glow children under it can be shown later, and every Image under it,
            // inactive ones included, becomes a highlight that AniFeverShowTimeBg blinks.
            if (idx == 3)
            {
                if (t.GetComponent<Image>() == null && !t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                }

                var highlights = t.GetComponentsInChildren<Image>(true);
                noteBoardHighlights = new GameObject[highlights.Length];
                for (int j = 0; j < noteBoardHighlights.Length; j++)
                {
                    noteBoardHighlights[j] = highlights[j].gameObject;
                }
            }
            else if (idx > -1)
            {
                noteBoardBGs[idx] = t.gameObject;
            }
        }

        // Set skin for BUBBLE and BEATUP array Image
        Panttagi.sprite = curNoteBgSkin.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BUBBLE_BG).targetSpr;
        beatupBg.sprite = curNoteBgSkin.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BEATUP_BG).targetSpr;
        for (int i = (int)UIHelper.SkinDetailType.BEATUP_KEYBOX; i <= (int)UIHelper.SkinDetailType.BEATUP_KEYBOX3; i++)
        {
            var bg = curNoteBgSkin.decoSkin.GetSkinSprite((UIHelper.SkinDetailType)i);
            // Only as many skin types as there are beatupBarBgs are applied. Types after
            // BEATUP_KEYBOX that the skin lacks reuse the BEATUP_KEYBOX sprite.
            if ((i - (int)UIHelper.SkinDetailType.BEATUP_KEYBOX) < beatupBarBgs.Length)
            {
                // apply base on Keynote fever, showtime
                if (i > (int)UIHelper.SkinDetailType.BEATUP_KEYBOX && bg == null)
                {
                    beatupBarBgs[i - (int)UIHelper.SkinDetailType.BEATUP_KEYBOX].sprite = curNoteBgSkin.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BEATUP_KEYBOX).targetSpr;
                }
                else
                {
                    beatupBarBgs[i - (int)UIHelper.SkinDetailType.BEATUP_KEYBOX].sprite = bg.targetSpr;
                }
            }
        }

        // Create Input Skin GameObject
        if (pDecoDataDic [UIHelper.PartsCostume.i].deco_id.Equals (UIHelper.DEFAULT_DECO_IDS[UIHelper.PartsCostume.i])) {
            curInputSkin = inputSkin;
        } else {
            curInputSkin = ResourceManager.LoadDecoSkin<DecoSkinAsset> (string.Format ("{0}.asset", pDecoDataDic [UIHelper.PartsCostume.i].deco_id));
        }

        skinPrefab = curInputSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.INPUT_PREVIEW).targetObj as GameObject;
        // The input skin is parented under the judge bar's parent, as a sibling of
        // judgeBar_parent, and drawn first among those siblings.
        inputParent = Instantiate(skinPrefab, judgeBar_parent.parent.transform) as GameObject;
        judgeBar_parent.parent.transform.TransformChildEvent(delegate (Transform child)
        {
            child.gameObject.layer = gameObject.layer;
        });

        inputParent.transform.SetAsFirstSibling();
        inputParent.transform.localPosition = skinPrefab.transform.localPosition;
        inputParent.transform.localScale = skinPrefab.transform.localScale;

        MusicStation_Prop_TouchNote[] touchNotes = inputParent.GetComponentsInChildren<MusicStation_Prop_TouchNote>(true);
        // Sorts by the last character of each name, then by the full name. For example, "A_0",
        // "B_0" and "A_1" order as A_0, B_0, A_1. UpdateTab then toggles the parents of the first
        // two entries.
        Array.Sort(touchNotes, delegate(MusicStation_Prop_TouchNote x, MusicStation_Prop_TouchNote y) {
            var c = x.name.Substring(x.name.Length - 1).CompareTo(y.name.Substring(y.name.Length - 1));
            return c == 0 ? x.name.CompareTo(y.name) : c;
        });
        prop_TouchNoteKeys = touchNotes;

        // Create Judge Skin GameObject
        if (pDecoDataDic [UIHelper.PartsCostume.j].deco_id.Equals (UIHelper.DEFAULT_DECO_IDS[UIHelper.PartsCostume.j])) {
            curJudgeBarSkin = judgeBarSkin;
        } else {
            curJudgeBarSkin = ResourceManager.LoadDecoSkin<DecoSkinAsset> (string.Format ("{0}.asset", pDecoDataDic [UIHelper.PartsCostume.j].deco_id));
        }

        // Index 0 of each array belongs to the first control mode and index 1 to the second.
        // SetJudgeBar lights the entry that matches skinIndex.
        judge_beads_off = new GameObject[2];
        judge_beads_on = new GameObject[2];
        touch_front = new GameObject[2];
        touch_here = new GameObject[2];
        touch_back = new GameObject[2];

        skinPrefab = curJudgeBarSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGEBAR_PREVIEW).targetObj as GameObject;
        judgeBarObj = Instantiate(skinPrefab, judgeBar_parent) as GameObject;
        judgeBarObj.gameObject.layer = this.gameObject.layer;
        judgeBarObj.transform.TransformChildEvent(delegate (Transform child)
        {
            child.gameObject.layer = gameObject.layer;
        });

        judgeBarObj.transform.SetAsFirstSibling();
        judgeBarObj.transform.localPosition = skinPrefab.transform.localPosition;
        judgeBarObj.transform.localScale = skinPrefab.transform.localScale;

        GameObject[] children = new GameObject[judgeBarObj.transform.childCount];
        for (int i = 0; i < judgeBarObj.transform.childCount; i++)
        {
            children[i] = judgeBarObj.transform.GetChild(i).gameObject;
        }

        // The five passes fill the five arrays by child name. Case 0 uses the prefix "" or "B_"
        // (giving Judge_light_preview and B_Judge_light_preview), and the other cases append 0 or
        // 1. Array.Find leaves null when no child has the name.
        for (int i = 0; i < 5; i++)
        {
            string targetName = string.Empty;
            GameObject[] parents = null;
            switch (i)
            {
                case 0: // Off
                    parents = judge_beads_off;
                    targetName = "{0}Judge_light_preview";
                    break;
                case 1: // On
                    parents = judge_beads_on;
                    targetName = "Judge_beads_on_{0}";
                    break;
                case 2: // Touch Note
                    parents = touch_here;
                    targetName = "TouchKey_Judge_Beat_{0}";
                    break;
                case 3: // Front Image
                    parents = touch_front;
                    targetName = "frontCover_{0}";
                    break;
                case 4: // Back Image, Always Fixed
                    parents = touch_back;
                    targetName = "backCover_{0}";
                    break;
            }

            for (int j = 0; j < parents.Length; j++)
            {
                parents[j] = Array.Find(children, x =>
                    x.name.Equals(string.Format(targetName, (i != 0 ? j.ToString() : j != 0 ? "B_" : string.Empty)))
                );
            }
        }

        // Covers are matched by substring, so any number of frontCover_0_* and frontCover_1_*
        // children are collected. SetJudgeBar shows them together with touch_front[0] and
        // touch_front[1].
        touch_front_covers = Array.FindAll (children, x => x.name.Contains ("frontCover_0_"));
        b_touch_front_covers = Array.FindAll (children, x => x.name.Contains ("frontCover_1_"));

        // Setting Judge Effects
        if (pDecoDataDic [UIHelper.PartsCostume.g].deco_id.Equals (UIHelper.DEFAULT_DECO_IDS[UIHelper.PartsCostume.g])) {
            curJudgeEffSkin = judgeEffSkin;
        } else {
            curJudgeEffSkin = ResourceManager.LoadDecoSkin<DecoSkinAsset> (string.Format ("{0}.asset", pDecoDataDic [UIHelper.PartsCostume.g].deco_id));
        }

        int start = (int)UIHelper.SkinDetailType.JUDGE_PERFECT;
        int end = (int)UIHelper.SkinDetailType.JUDGE_MISS;
        judgeEffects = new GameObject[5];
        // Assumes JUDGE_PERFECT through JUDGE_MISS are five consecutive enum values. j gives each
        // one its slot in judgeEffects, from 0 to 4.
        for (int i = start, j = 0; i <= end; i++, j++)
        {
            UIHelper.SkinDetailType judgeType = (UIHelper.SkinDetailType)i;
            Transform parent = null;
            switch (judgeType)
            {
                case UIHelper.SkinDetailType.JUDGE_PERFECT: // Perfect Judgment Effect
                    parent = msg_judge_perfect.transform;
                    break;
                case UIHelper.SkinDetailType.JUDGE_GREATE:  // Great Judgment Effect
                    parent = msg_judge_great.transform;
                    break;
                case UIHelper.SkinDetailType.JUDGE_COOL:    // Cool Judgment Effect
                    parent = msg_judge_cool.transform;
                    break;
                case UIHelper.SkinDetailType.JUDGE_BAD:     // Bad Judgment Effect
                    parent = msg_judge_bad.transform;
                    break;
                case UIHelper.SkinDetailType.JUDGE_MISS:    // Miss Judgment Effect
                    parent = msg_judge_miss.transform;
                    break;
            }

            if (parent == null)
            {
                continue;
            }

            // Each effect is placed 150 units above its judge message and scaled to 2.
            judgeEffects[j] = Instantiate(curJudgeEffSkin.decoSkin.GetLastSkinPrefab(judgeType).targetObj as GameObject, parent) as GameObject;
            parent.TransformChildEvent(delegate (Transform child)
            {
                child.gameObject.layer = gameObject.layer;
            });

            judgeEffects[j].transform.localPosition = new Vector3(0, 150, 0);
            judgeEffects[j].transform.localScale = new Vector3(2, 2, 2);
        }
    }

    /// <summary>
    /// Called on every tab change. It resets the shared fever and showtime flags, shows only the
    /// active board and restarts that board's tempo coroutine from bar zero.
    /// </summary>
    private void UpdateTab(MUSICSTATION_CONTROLL_MODE pControlMode)
    {
        // notice judgment Code renewal
        musicstationCtrlMod = pControlMode;

        // Destroy Keynote Information Window related coroutines
        MusicStation.isFeverMode = false;
        MusicStation.isShowtimeMode = false;        

        // Show the note board of the current mode
        standard_NoteBoard.SetActive(musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.STANDARD);
        bubble_NoteBoard.SetActive(musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.BUBBLE);
        beatup_NoteBoard.SetActive(musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.BEATUP);

        for (int i = 0; i < 2; i++)
        {
            // The two touch key groups from the input skin are visible only on the STANDARD board.
            prop_TouchNoteKeys[i].transform.parent.gameObject.SetActive(musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.STANDARD);
        }

        // Set Judgment Code
        SetJudgeBar(musicstationCtrlMod);
        // Off Judgment Code
        msg_judge_perfect.SetActive(false);
        msg_judge_great.SetActive(false);
        msg_judge_cool.SetActive(false);
        msg_judge_bad.SetActive(false);
        msg_judge_miss.SetActive(false);

        // Destroy All Notes current Running
        StopCoroutine("StartStandardTempo");
        StopCoroutine("StartBubbleTempo");
        StopCoroutine("StartBeatupTempo");

        // Create New Notes are under way
        if (musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
            StartCoroutine("StartStandardTempo");
        }
        else if (musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.BUBBLE)
        {
            StartCoroutine("StartBubbleTempo");
        }
        else if (musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            StartCoroutine("StartBeatupTempo");
        }
    }

    /// <summary>
    /// Standard mode.
    /// </summary>
    void StandardMode()
    {
        // Region Setting
        standardPlay = (PLAY_TYPE)((currentMadi - 1) % 5);
        // On a FINISH bar the note string changes and the finish sprites are used. For example,
        // bar 2 gives (2 - 1) % 5 = 1, which is FINISH, and bar 7 gives FINISH again.
        bool isFinish = standardPlay == PLAY_TYPE.FINISH;
        StandardShow(!isFinish ? "467946" : "464949", isFinish);
        ShowJudgeBar();
    }

    /// <summary>
    /// Bubble mode.
    /// </summary>
    void BubbleMode()
    {
        // Region Setting
        var pNoteData = "4679";
        // The same five-bar play-type cycle as the standard board. BubbleShow always receives
        // isFinish false, so no finish bar is produced here.
        standardPlay = (PLAY_TYPE)((currentMadi - 1) % 5);
        BubbleShow(pNoteData, false);
        ShowJudgeBar();
    }

    /// <summary>
    /// Beatup mode.
    /// </summary>
    void BeatupMode ()
	{
		// Region Setting
		var pNoteData = "63254";
		// Called once when the beatup loop starts. After that, StartBeatupTempo advances
		// standardPlay itself on every bar.
		standardPlay = (PLAY_TYPE)((currentMadi - 1) % 5);

		BeatupShow (pNoteData, false);
	}

    /// <summary>
    /// Set Judgment Code Properties
    /// </summary>
    /// <param name="pMode"></param>
    public void SetJudgeBar(MUSICSTATION_CONTROLL_MODE pMode)
    {
        // Only the entry whose index equals the mode value is shown. The arrays have two entries,
        // so a mode value of 2 or more hides all of them.
        skinIndex = (int)pMode;

        for (int i = 0; i < judge_beads_on.Length; i++)
        {
            if (i == skinIndex)
            {
                judge_beads_on[i].SetActive(true);
                judge_beads_off[i].SetActive(true);
                touch_here[i].SetActive(false);
                touch_back[i].SetActive(true);
                touch_front[i].SetActive(true);
                continue;
            }

            judge_beads_on[i].SetActive(false);
            judge_beads_off[i].SetActive(false);
            touch_here[i].SetActive(false);
            touch_back[i].SetActive(false);
            touch_front[i].SetActive(false);
        }

        if (touch_front_covers != null)
        {
            for (int i = 0; i < touch_front_covers.Length; i++)
            {
                // The cover groups follow the visibility of their front image, so covers show only
                // for the active mode's board.
                touch_front_covers[i].SetActive(touch_front[0].activeSelf);
            }
        }

        if (b_touch_front_covers != null)
        {
            for (int i = 0; i < b_touch_front_covers.Length; i++)
            {
                b_touch_front_covers[i].SetActive(touch_front[1].activeSelf);
            }
        }
    }

    /// <summary>
    /// Judgment Code Off
    /// </summary>
    public void HideJudgeBar()
    {
        // Turn off judgment codes
        judge_beads_on[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
        // These are dimmed to 30% alpha after a judgment. CheckTempo rewrites the judge_beads_off
        // alpha every frame, so in practice only the beads_on and back images stay dimmed until
        // ShowJudgeBar at the next bar.
        judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
        touch_here[skinIndex].SetActive(false);

        touch_back[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
    }

    /// <summary>
    /// Judgment Code On
    /// </summary>
    public void ShowJudgeBar()
    {
        // Turn on judgment codes
        judge_beads_on[skinIndex].SetActive(true);
        // Runs at the start of each standard or bubble bar and undoes HideJudgeBar: the judge
        // images return to full alpha and the touch marker is shown again.
        judge_beads_on[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 1);
        judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 1);
        touch_here[skinIndex].SetActive(true);

        touch_back[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Check Tempo
    /// </summary>
    public void CheckTempo(RectTransform pTempoRectTransf, GameObject pTouchEffect, Vector3 pTargetPos, float pCheckTempoTime, float pCheckTempoBeat, float pTimeScale, bool pTempoTiming, out bool pOutTempoTiming)
    {
        // Make sure your tempo is correct sound for the approx.1st.4s of a beat
        if (pCheckTempoTime > 1.4f - (0.1f * (int)standardPlay) && !pTempoTiming)
        {
            // The judgment fires once per bar, when the time into the bar passes 1.4 - 0.1 × play
            // type. That is 1.4 s for NONE and 1.0 s for SHOWTIME. The caller clears pTempoTiming
            // at each new bar, which allows the next judgment.
            ShowJudgeEffect();
            HideJudgeBar();

            pTouchEffect.SetActive(true);

            // The touch effect is switched off again 1.5 s later by a GameTimer coroutine on this
            // popup.
            StartCoroutine(new GameTimer().Interval(1.5f, delegate ()
                {
                    pTouchEffect.SetActive(false);
                })
            );

            pTempoTiming = true;
        }

        // Move the standby location of the note according to the tempo
        if (Mathf.Abs(pTargetPos.x - pTempoRectTransf.localPosition.x) > 100f)
        {
            // A jump of more than 100 units is the wrap from the right end of the track back to
            // the left, so the marker snaps instead of sliding back. Smaller moves are smoothed
            // with a 0.95 lerp.
            pTempoRectTransf.localPosition = pTargetPos;
        }
        else
        {
            pTempoRectTransf.localPosition = Vector3.Lerp(pTempoRectTransf.localPosition, pTargetPos, 0.95f);
        }


        // When the tempo is going, the course of the note changes slightly to show the position of the note.
        judge_beads_off[skinIndex].GetComponent<RectTransform>().sizeDelta = new Vector2((int)pCheckTempoBeat % 4 == 0 ? 320 : 230, 66);
        // The beat pulse widens the marker to 320 on every fourth 0.6 s beat and leaves it at 230
        // otherwise. For example, at t = 2.5 s the beat is (int)(2.5 / 0.6) = 4, giving 320. The
        // alpha is 1 minus the time into the current beat, so it falls from 1 to about 0.4 during
        // each beat.
        judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Clamp(1 - pTimeScale, 0, 1));

        // Returns the possibly updated flag, so the caller's loop keeps it across frames.
        pOutTempoTiming = pTempoTiming;
    }
    #endregion

    #region Functions

    /// <summary>
    /// Start Standard Tempo
    /// </summary>
    /// <returns>The standard tempo.</returns>
    public IEnumerator StartStandardTempo()
    {
        // The judge marker of the active mode moves across the bar. The loop runs while the
        // standard board is active and ends by itself once the board is hidden.
        RectTransform pTempoRectTransf = judge_beads_on[skinIndex].GetComponent<RectTransform>();

        // speed is shared with StandardShow, which hands speed × 0.5 (1.2 s) to InputAutoKeyNote.
        float pMadiTime = speed = 2.4f;             // Interval of 1 beat
        float pCheckTempoTime = 0;
        float pCheckTempoBeat = 0.6f;
        int iBeforeCurrentMadi = 0;

        // Tempo Setup
        currentMadi = 0;
        Vector3 targetPos = Vector3.zero;
        bool pTempoTiming = false;

        while (standard_NoteBoard.activeInHierarchy)
        {
            pCheckTempoTime += Time.deltaTime;
            // For example, at 3.0 s the bar is (int)(3.0 / 2.4) + 1 = 2. StandardMode runs once
            // whenever this number increases.
            currentMadi = (int)(pCheckTempoTime / pMadiTime) + 1;

            if (iBeforeCurrentMadi < currentMadi)
            {
                StandardMode();
                pTempoTiming = false;
                iBeforeCurrentMadi = currentMadi;
            }

            // The marker covers 390 units per 2.4 s bar, starting 415.5 into the range and
            // wrapping. At the start of a bar x is Repeat(415.5, 390) - 190 = -164.5, and halfway
            // through it is Repeat(610.5, 390) - 190 = 30.5.
            targetPos = new Vector3(Mathf.Repeat(390 * (pCheckTempoTime % pMadiTime) / pMadiTime + 415.5f, 390) - 190, pTempoRectTransf.localPosition.y, pTempoRectTransf.localPosition.z);

            CheckTempo(pTempoRectTransf, touchEffect, targetPos, pCheckTempoTime % pMadiTime, pCheckTempoTime / pCheckTempoBeat, pCheckTempoTime % pCheckTempoBeat, pTempoTiming, out pTempoTiming);

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Start Bubble Tempo
    /// </summary>
    /// <returns>The bubble tempo.</returns>
    public IEnumerator StartBubbleTempo()
    {
        // Same loop as the standard tempo, but on the bubble board, with b_touchEffect and a wider
        // track.
        RectTransform pTempoRectTransf = judge_beads_on[skinIndex].GetComponent<RectTransform>();

        float pMadiTime = speed = 2.4f;             // Interval of 1 beat
        float pCheckTempoTime = 0;
        float pCheckTempoBeat = 0.6f;
        int iBeforeCurrentMadi = 0;

        // Tempo Setup
        currentMadi = 0;
        Vector3 targetPos = Vector3.zero;
        bool pTempoTiming = false;

        while (bubble_NoteBoard.activeInHierarchy)
        {
            pCheckTempoTime += Time.deltaTime;
            currentMadi = (int)(pCheckTempoTime / pMadiTime) + 1;

            if (iBeforeCurrentMadi < currentMadi)
            {
                BubbleMode();
                pTempoTiming = false;
                iBeforeCurrentMadi = currentMadi;
            }

            // A 440-unit track offset by 505.5. At the start of a bar x is Repeat(505.5, 440) -
            // 200 = -134.5.
            targetPos = new Vector3(Mathf.Repeat(440 * (pCheckTempoTime % pMadiTime) / pMadiTime + 505.5f, 440) - 200, pTempoRectTransf.localPosition.y, pTempoRectTransf.localPosition.z);

            CheckTempo(pTempoRectTransf, b_touchEffect, targetPos, pCheckTempoTime % pMadiTime, pCheckTempoTime / pCheckTempoBeat, pCheckTempoTime % pCheckTempoBeat, pTempoTiming, out pTempoTiming);

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Beatup bars last 1.2 s. Bar n uses note (n - 1) % 5, so with five notes each bar shows a
    /// different note and the cycle repeats every five bars. speed is not changed here.
    /// </summary>
    public IEnumerator StartBeatupTempo ()
	{
		float pMadiTime = 1.2f;             // Interval of 1 beat
		float pCheckTempoTime = 0;
		int iBeforeCurrentMadi = 0;

		// Tempo Setup
		currentMadi = 0;
		bool pTempoTiming = false;
		BeatupMode ();

		while (beatup_NoteBoard.activeInHierarchy) {
			pCheckTempoTime += Time.deltaTime;
			currentMadi = (int)(pCheckTempoTime / pMadiTime) + 1;

			if (iBeforeCurrentMadi < currentMadi) {
				var index = (currentMadi - 1) % 5;
				standardPlay = (PLAY_TYPE)index;
				pTempoTiming = false;
				iBeforeCurrentMadi = currentMadi;

                // Spawn the note of the current beat
                BeatupNoteItem item = new BeatupNoteItem ();
                item.item = beatupMusicNotes [index].gameObject;
                // Keys 1 to 6 map to indexes 0 to 5 through this table, and any other key gives
                // -1. For "63254" the indexes are 5, 2, 1, 4 and 3.
                item.Set (beatupNotes[index], System.Array.IndexOf (new byte[]{ 1, 2, 3, 4, 5, 6 }, (byte)beatupNotes [index].Key));

                item.script.Show (beatupNotes [index].position);
                beatupNotes [index].objNote = item.item.gameObject;
			}

            // Only the current bar's note is moved. The lerp factor is the time into the bar
            // clamped to 1, so the note reaches targetPos 1.0 s into a 1.2 s bar and stays there.
            for (var i = 0; i < beatupNotes.Count; i++)
            {
                if (i != (currentMadi - 1) % 5)
                {
                    continue;
                }

                if (beatupNotes[i].objNote == null)
                {
                    continue;
                }

                var script = beatupNotes[i].objNote.GetComponent<MusicStation_Beatup_Note> ();

                var t = pCheckTempoTime % pMadiTime;
                var x = Mathf.Clamp01 (t);
                beatupNotes [i].objNote.transform.position = Vector3.Lerp (script.beginPos, script.targetPos, x);
            }

            // A SHOWTIME bar judges at 0.9 s and fades the note out as a miss. The other bars
            // judge at 0.8 - 0.01 × play type (0.8 s for NONE, 0.77 s for CHANCE), press the
            // matching touch key and hide the note.
            if (standardPlay == PLAY_TYPE.SHOWTIME)
            {
                if ((pCheckTempoTime % pMadiTime) > 0.9f && !pTempoTiming)
                {
                    ShowJudgeEffect();

                    FadeoutNote(beatupNotes[(currentMadi - 1) % 5]);

                    pTempoTiming = true;
                }
            }
            else
            {
                if ((pCheckTempoTime % pMadiTime) > 0.8f - (0.01f * (int)standardPlay) && !pTempoTiming)
                {
                    ShowJudgeEffect();

                    // Uses the same key-to-index table as the spawn step, so the touch key pressed
                    // matches the note's key.
                    int i = Array.IndexOf(new byte[]{ 1, 2, 3, 4, 5, 6 }, (byte)beatupNotes[(currentMadi - 1) % 5].Key);
                    Touch(i);

                    HideNote(beatupNotes[(currentMadi - 1) % 5]);

                    pTempoTiming = true;
                }
            }

			yield return WaitSecond.EndOfFrame;
		}
	}

    /// <summary>
    /// Display on Judgment Code
    /// </summary>
    public void ShowJudgeEffect()
    {
        // The judge message is chosen from standardPlay rather than from any real input, so the
        // preview cycles through Perfect, Great, Cool, Bad and Miss over five bars.
        GameObject judgeMsg = null;

        switch (standardPlay)
        {
            case PLAY_TYPE.NONE:    // Perfect
                judgeMsg = msg_judge_perfect;
                break;
            case PLAY_TYPE.FINISH:  // Great
                judgeMsg = msg_judge_great;
                break;
            case PLAY_TYPE.FEVER:   // Cool
                judgeMsg = msg_judge_cool;
                break;
            case PLAY_TYPE.CHANCE:  // Bad
                judgeMsg = msg_judge_bad;
                break;
            case PLAY_TYPE.SHOWTIME: // Miss
                judgeMsg = msg_judge_miss;
                break;
        }

        if (judgeMsg != null)
        {
            judgeMsg.SetActive(true);

            // Each message hides itself after 1 s through a GameTimer coroutine on this popup.
            StartCoroutine(new GameTimer().Interval(1f, delegate()
                {
                    judgeMsg.SetActive(false);
                })
            );
        }
    }

    /// <summary>
    /// The fever and show timebg.
    /// </summary>
    private IEnumerator AniFeverShowTimeBg()
    {
        // Restarted by StandardShow every bar. The highlights are shown only while the static
        // fever or showtime flag is set.
        if (MusicStation.isFeverMode || MusicStation.isShowtimeMode)
        {
            for (int i = 0; i < noteBoardHighlights.Length; i++)
            {
                noteBoardHighlights[i].SetActive(true);
            }
        }

        while (MusicStation.isFeverMode || MusicStation.isShowtimeMode)
        {
            for (int i = 0; i < noteBoardHighlights.Length; i++)
            {
                // The alpha ping-pongs between 0 and 1 at five times real time, so it rises for
                // 0.2 s and falls for 0.2 s.
                noteBoardHighlights[i].GetComponent<Image>().color = new Color(1, 1, 1, Mathf.PingPong(Time.time * 5, 1));
            }

            yield return WaitSecond.EndOfFrame;
        }

        // Runs once UpdateTab, OnLeave or a later StandardShow clears the flags, so the highlights
        // never stay on after the mode ends.
        for (int i = 0; i < noteBoardHighlights.Length; i++)
        {
            noteBoardHighlights[i].SetActive(false);
        }
    }

    /// <summary>
    /// Pick random chance notes.
    /// </summary>
    /// <param name="pIndex">Chance flag of each note.</param>
    /// <param name="pNoteCount">Note count.</param>
    /// <param name="pChanceLevel">Number of chance notes.</param>
    private void GetRnadomChance(ref bool[] pIndex, int pNoteCount, int pChanceLevel)
    {
        // If there are fewer notes than requested chances, the method returns without touching the
        // array. The caller has already cleared it, so every note stays non-chance.
        if (pNoteCount < pChanceLevel) 
        {
            return;
        }

        List<int> pRan = new List<int>();
        for (int i = 0; i < pNoteCount; i++) 
        {
            pRan.Add(i);
            pIndex[i] = false;
        }

        // Picks without replacement: each chosen index is removed from the pool. For example, 6
        // notes with level 6 mark all six, and level 0 only clears the flags.
        for (int i = 0; i < pChanceLevel; i++) 
        {
            int ran = UnityEngine.Random.Range (0, pRan.Count);
            pIndex [pRan [ran]] = true;	
            pRan.Remove (pRan [ran]);
        }
    }

    /// <summary>
    /// Inputs the auto key note.
    /// </summary>
    /// <returns>The auto key note.</returns>
    /// <param name="pDuration">P duration.</param>
    private IEnumerator InputAutoKeyNote(float pDuration)
    {
        if (musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
            // The notes are spread evenly over the duration. For example, 1.2 s over 6 notes
            // touches one note every 0.2 s until SetNoteTouch reports completion.
            float interval = pDuration / totalNoteCount;
            while (!isComplete)
            {
                // Every third note is touched with a wrong key
                SetNoteTouch(currentNoteIdx % 3 != 2 ? standardNotes[currentNoteIdx].key : string.Empty);
                yield return WaitSecond.Get(interval);
            }
        }
        else if (musicstationCtrlMod == MUSICSTATION_CONTROLL_MODE.BUBBLE)
        {
            float interval = pDuration / totalNoteCount;
            // First() throws InvalidOperationException if no bubble note is marked as last pang.
            var lastNote = bubbleNotes.Where(note => note.isLastPang).First();
            var activeNotes = bubbleNotes.Where(note => note.gameObject.activeInHierarchy);
            // Active notes are sorted by key in descending order. The last-pang note's key is
            // treated as empty and sorts to the end, and the stable OrderBy then moves any
            // last-pang notes after the rest.
            var orderedNotes = activeNotes
                .OrderByDescending(x => !lastNote.key.Equals(x.key) ? x.key : string.Empty)
                .OrderBy(x => x.isLastPang);

            for (int i = 0; i < orderedNotes.Count(); i++)
            {
                orderedNotes.ElementAt(i).Touch();
                // bubbleSeq fills the sockets left to right in the order the notes are touched.
                SetNoteTouch(orderedNotes.ElementAt(i), bubbleSeq++);
                yield return WaitSecond.Get(interval);
            }
        }
    }

    public void SetNoteTouch(string pKey){
		if (isComplete)
			return;

		// A touch succeeds only when the key equals the current note's key. The result picks the
		// fail or success sprite for that key from dicMusicNoteSprites.
		bool pSuccess = standardNotes [currentNoteIdx].key.Equals (pKey);

        if (musicstationCtrlMod != MUSICSTATION_CONTROLL_MODE.STANDARD)
            return;

        standardNotes[currentNoteIdx].isPassed = true;
        standardNotes[currentNoteIdx].isSuccess = pSuccess;
        standardNotes[currentNoteIdx].Show(!pSuccess ?
            dicMusicNoteSprites[standardNotes[currentNoteIdx].key].noteFailSprite
            : dicMusicNoteSprites[standardNotes[currentNoteIdx].key].noteSuccessSprite,
            true, STANDARD_NOTE_WIDTH, -1, false, false);

        // More than two beats
        isComplete = ++currentNoteIdx >= totalNoteCount;
    }

    /// <summary>
    /// Setting of Misson Code
    /// </summary>
    /// <param name="pNote">P note.</param>
    /// <param name="pSeq">P seq.</param>
    public void SetNoteTouch(MusicStation_Bubble_Note pNote, int pSeq)
    {
        // The socket at pSeq receives the note. When a last-pang note arrives in a socket that is
        // not the last-pang socket, the following sockets are searched and the first one that
        // passes the check is shown.
        bubbleNoteSockets[pSeq].SetNote(pNote);

        // It is Last Pang. Find the next socket for it.
        if( !bubbleNoteSockets[pSeq].isLastPang && pNote.isLastPang ) 
        {
            for(int i = pSeq + 1; i < bubbleNoteSockets.Length; ++i)
            {
                if(!bubbleNoteSockets[i].isLastPang || !bubbleNoteSockets[pSeq].gameObject.activeSelf) 
                    continue;
                
                bubbleNoteSockets[i].Show();
                break;
            }
        }
    }

    /// <summary>
    /// Missing notes are ignored. A note with no judgment yet is recorded as MISS after it starts
    /// to fade.
    /// </summary>
    void FadeoutNote(BeatupNoteParam.BeatupNote pNote)
    {
        if (pNote == null) 
        {
            return;
        }

        if (pNote.objNote == null) 
        {
            return;
        }

        MusicStation_Beatup_Note script = pNote.objNote.GetComponent<MusicStation_Beatup_Note> ();
        script.Fadeout ();

        // Latest Spawn Note
        if (pNote.judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE) 
        {
            pNote.judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
        }
    }

    /// <summary>
    /// pIndex comes from the key-to-index table, and both the press and success effects are played
    /// on that touch key.
    /// </summary>
    public void Touch(int pIndex)
    {
        touchNote[pIndex].PushEffect();
        touchNote[pIndex].SuccessEffect();
    }

	/// <summary>
	/// The body snaps the note to its target, hides it and clears objNote. The next pass then finds
	/// objNote null and breaks, so the work is done at most once per call.
	/// </summary>
	void HideNote(BeatupNoteParam.BeatupNote pNote)
	{
		while (pNote != null) 
		{
			if (pNote.objNote == null)
			{
				break;
			}

			MusicStation_Beatup_Note script = pNote.objNote.GetComponent<MusicStation_Beatup_Note> ();

			pNote.objNote.transform.position = script.targetPos;

			script.Hide ();

			pNote.isDisposed = true;
			pNote.objNote = null;
		}
	}

	#region GameStart

	/// <summary>
	/// Lays out one bar of standard notes from the digit string, one note per character. Notes past
	/// the string's length are hidden, and totalNoteCount ends equal to the number of notes shown.
	/// </summary>
	private void StandardShow(string pNoteData, bool isFinish)
	{
		char[] pNoteDatas = pNoteData.ToCharArray();
		bool[] RandomChance = new bool[pNoteDatas.Length];
		Array.Clear(RandomChance, 0, RandomChance.Length);
		// Only CHANCE bars request chance notes. With the six-character string the level is 6, so
		// every note of a CHANCE bar becomes a chance note.
		GetRnadomChance (ref RandomChance, pNoteDatas.Length, standardPlay == PLAY_TYPE.CHANCE ? 6 : 0);

		// Put in Memory
		totalNoteCount = 0;
		for (int i = 0; i < standardNotes.Count; i++) {
			if (i >= pNoteDatas.Length) {
				standardNotes [i].Hide ();
				continue;
			}

			string key;
			// Each digit is the key into dicMusicNoteSprites, and a key the skin lacks makes the
			// lookup throw.
			standardNotes [i].key = key = pNoteDatas [i].ToString ();
			var skinInfo = dicMusicNoteSprites [key];
			standardNotes [i].isSuccess = false;
			standardNotes [i].isPassed = false;
			// Random.Range(0, 10) returns 0 to 9, so only 9 passes and roughly one note in ten is
			// special.
			standardNotes [i].isSpecial = (UnityEngine.Random.Range (0, 10) > 8);
			standardNotes [i].isFinish = isFinish;

			if (standardPlay == PLAY_TYPE.SHOWTIME)
			{
				standardNotes[i].Show(skinInfo.noteShowtimeSprite, false, STANDARD_NOTE_WIDTH, i, false, true);
			}
			else if (standardPlay == PLAY_TYPE.FEVER)
			{
				standardNotes[i].Show(skinInfo.noteFeverSprite, false, STANDARD_NOTE_WIDTH, i, false, true);
			}
			else
			{
				// Fever and showtime sprites take priority. Otherwise a chance note uses the
				// chance sprite, and a non-chance note uses the finish or normal sprite depending
				// on isFinish.
				standardNotes[i].Show(
					!RandomChance[i] ? !isFinish ? skinInfo.noteNormalSprite : skinInfo.noteFinishSprite : skinInfo.noteChanceSprite, false, STANDARD_NOTE_WIDTH, i, RandomChance[i], true);
			}

			totalNoteCount++;
		}

		// The static flags must be set before AniFeverShowTimeBg restarts, because its loop
		// condition reads them.
		MusicStation.isFeverMode = standardPlay == PLAY_TYPE.FEVER;
		MusicStation.isShowtimeMode = standardPlay == PLAY_TYPE.SHOWTIME;

		StopCoroutine("AniFeverShowTimeBg");
		StartCoroutine("AniFeverShowTimeBg");

		currentNoteIdx = 0;
		isComplete = false;

		for (int i = 0; i < noteBoardBGs.Length; i++)
		{
			// Fever shows background 1, showtime shows background 2, and every other play type
			// shows background 0.
			if (standardPlay == PLAY_TYPE.FEVER && i == 1 || standardPlay == PLAY_TYPE.SHOWTIME && i == 2 || 
				standardPlay != PLAY_TYPE.FEVER && standardPlay != PLAY_TYPE.SHOWTIME && i == 0)
			{
				noteBoardBGs[i].SetActive(true);
			}
			else
			{
				noteBoardBGs[i].SetActive(false);
			}
		}

		// Stretch the note tempo
		StopCoroutine("InputAutoKeyNote");
		// The name-based overload passes speed × 0.5 as pDuration. Restarting it gives every bar a
		// fresh auto-touch run.
		StartCoroutine("InputAutoKeyNote", speed * 0.5f);
	}

	private void BubbleShow(string pNoteData, bool isFinish)
	{
		Panttagi.enabled = true;

		// The first four notes and sockets are hidden before ShowRun brings them back one at a
		// time.
		for (int i = 0; i < 4; i++)
		{
			bubbleNotes [i].Hide ();
			bubbleNoteSockets [i].Hide ();
		}

        if (bubbleCo != null)
        {
            StopCoroutine(bubbleCo);
        }

        bubbleCo = StartCoroutine(ShowRun(pNoteData, isFinish));
    }

    private void BeatupShow(string pNoteData, bool isFinish)
	{
        beatupNotes.Clear();

        for (int i = 0; i < pNoteData.Length; ++i)
        {
            // Each digit becomes a beatup note at position 2, with the digit as its Key. The list
            // is rebuilt from scratch, so it always holds one note per character.
            beatupNotes.Add(new BeatupNoteParam.BeatupNote { propertie = string.Empty, position = 2, Key = int.Parse(pNoteData[i].ToString()) });
        }

        baseNoteBoard.SetActive (true);
		baseNoteBoardButton.SetActive (true);
        trParent.gameObject.SetActive (true);
	}

	private IEnumerator ShowRun(string pNoteData, bool isFinish)
	{
		char[] pNoteDatas = pNoteData.ToCharArray();

		totalNoteCount = 0;
		bubbleSeq = 0;
		// Centres the row of sockets. For 4 notes, -(2 × 120 - 60) = -180 gives sockets at -180,
		// -60, 60 and 180. For 3 notes, -(1 × 120 - 0) = -120 gives -120, 0 and 120.
		float initialX = -(pNoteDatas.Length / 2 * BUBBLE_NOTE_WIDTH - (pNoteDatas.Length % 2 != 0 ? 0f :  BUBBLE_NOTE_WIDTH / 2f));

		// The bar number wraps over the note count. For example, bar 5 with 4 notes gives 1, so
		// note 1 gets the flag and its digit goes to the last-pang socket.
		int currentMadi = (int)Mathf.Repeat(this.currentMadi, pNoteDatas.Length);

		for (int i = 0; i < 4; i++)
		{
			if (i >= pNoteDatas.Length)
			{
				bubbleNotes [i].Hide ();
				bubbleNoteSockets [i].Hide ();
				continue;
			}

			bubbleNotes[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(notePosList[i][0], notePosList[i][1]);

			// Finish bars show the "FIN" sprite on every note instead of each digit's own sprite.
			bubbleNotes [i].Show (pNoteDatas [i].ToString (), !isFinish ? dicBubbleNoteSprites [pNoteDatas[i].ToString()].noteSprite : dicBubbleNoteSprites ["FIN"].noteSprite, false, currentMadi == i);
			if (i == pNoteDatas.Length - 1)
				bubbleNoteSockets [i].ShowLastPang(pNoteDatas [currentMadi].ToString (), isFinish);
			else
				bubbleNoteSockets [i].Show ();

			bubbleNoteSockets[i].gameObject.GetComponent<RectTransform>().localPosition = new Vector3(initialX + i * (float)BUBBLE_NOTE_WIDTH, 0, 0);
			totalNoteCount++;

			// Notes appear one after another, 0.05 s apart.
			yield return WaitSecond.Get(0.05f);                                                 // Greetings Time!
		}

		StopCoroutine("InputAutoKeyNote");
		// The auto-touch run starts only after every note is placed, with a duration of speed ×
		// 0.4.
		StartCoroutine("InputAutoKeyNote", speed * 0.4f);
	}
	#endregion
	#endregion
}
