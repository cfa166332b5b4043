using UnityEngine;
using UnityEngine.UI;
using BubbleSkin = GameLib.ScriptableData.MusicStation_BubbleSkin;
using BeatupSkin = GameLib.ScriptableData.MusicStation_BeatupSkin;

// The music station's bubble board (the rooms' bubble mode): the templates of slot 0 its Init clones
// (note, socket, combo, last-pang effect with its two fires), the note group and the level text.
public static partial class Scenes
{
    static void BubbleParts(MusicStation music)
    {
        var board = Child<MusicStation_Bubble_NoteBoard>(music.transform, "bubbleNoteBoard");
        Transform t = board.transform;
        // The layout is authored for a 1920x1080 canvas.
        t.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        board.Panttagi = Child<Image>(t, "Panttagi");
        board.txtNoteLevel = Child<Text>(Child<RectTransform>(t, "noteLevel"), "txtNoteLevel");
        board.bubbleNoteGroup = Child<RectTransform>(t, "bubbleNoteGroup");

        var note = Child<MusicStation_Bubble_Note>(board.bubbleNoteGroup, "bubbleNote");
        note.gameObject.AddComponent<RectTransform>();
        note.noteKeyImage = Child<Image>(note.transform, "noteKeyImage");
        note.noteBackImage = Child<Image>(note.transform, "noteBackImage");
        note.noteLastPangImage = Child<Image>(note.transform, "noteLastPangImage");
        // A finger on a bubble pops it into the next socket.
        note.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        note.gameObject.AddComponent<OnPress>();
        note.gameObject.AddComponent<BubbleName>();
        board.bubbleNotes = new MusicStation_Bubble_Note[MusicStation_Bubble_NoteBoard.NOTE_MAX_COUNT];
        board.bubbleNotes[0] = note;

        var socket = Child<MusicStation_Bubble_NoteSocket>(t, "bubbleNoteSocket");
        socket.scoketBGImage = Child<Image>(socket.transform, "socketBG");
        board.bubbleNoteSockets = new MusicStation_Bubble_NoteSocket[MusicStation_Bubble_NoteBoard.NOTE_MAX_COUNT];
        board.bubbleNoteSockets[0] = socket;

        var combo = Child<MusicStation_Bubble_Combo>(Child<RectTransform>(t, "combos"), "bubbleCombo");
        combo.comboIcon = Child<Image>(combo.transform, "comboIcon");
        combo.comboText = Child<Text>(combo.transform, "comboText");
        board.bubbleNoteCombos = new MusicStation_Bubble_Combo[4];
        board.bubbleNoteCombos[0] = combo;

        GameObject pang = Objects(Child<RectTransform>(t, "lastPangs").transform, true, "effLastPang")[0];
        Child<ParticleSystem>(pang.transform, "fire0");
        Child<ParticleSystem>(pang.transform, "fire1");
        board.effLastPangs = new GameObject[4];
        board.effLastPangs[0] = pang;
        music.bubble_NoteBoard = board;
        GameObject pop = Objects(t, false, "bubblePop")[0];
        foreach (NoteSkinAsset skin in music.noteSkins) skin.bubbleSkin = BubbleSkinOf(pop);

        // The bubble background of the note board skin.
        music.noteBgSkin.decoSkin.skinSprites.Add(new GameLib.ScriptableData.MusicStation_DecoSkin.SkinSprite { type = GameLib.UIHelper.SkinDetailType.BUBBLE_BG });
    }

    // A note skin's bubbles: one per note key 1-9, then the finish bubble; the pop effect.
    static BubbleSkin BubbleSkinOf(GameObject pop)
    {
        string[] keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "FIN" };
        return new BubbleSkin { skinInfos = System.Array.ConvertAll(keys, k => new BubbleSkin.SkinInfo { key = k }), noteInputObject = pop };
    }

    // The PVP music station's beat-up parts (rooms of mode 10): the lanes' holder with its six keys
    // (pairs under one parent each) and their judge areas, the board with its note template (a start and
    // a target point per lane: notes run from x 600 to 0, the judge areas stand at x 100), the note pool's
    // parent, the lane boxes, the gauge and combo, the board background, and the skins' beat-up sprites.
    static void BeatupParts(MusicStation music)
    {
        music.isPvp = true;
        Transform holder = Child<RectTransform>(music.transform, "beatup");
        var tempo = Child<MusicStation_Prop_BeatupTouchTempo>(holder, "BeatupTempo");
        tempo.danceGaugeOffset = 1f;
        tempo.dgFillRate = new[] { 3f, 2f, 1f, 0.5f };     // perfect, great, cool, bad
        tempo.judge_area = new Image[6];
        tempo.eventTrigger = new UnityEngine.EventSystems.EventTrigger[6];
        music.prop_BeatupTouchNoteKeys = new MusicStation_Prop_Beatup_TouchNote[6];
        for (int i = 0; i < 6; i++)
        {
            Transform pair = i % 2 == 0 ? Child<RectTransform>(tempo.transform, "keys" + i / 2) : music.prop_BeatupTouchNoteKeys[i - 1].transform.parent;
            var key = Child<MusicStation_Prop_Beatup_TouchNote>(pair, "key" + i);
            key.objButton = Child<Image>(key.transform, "button").gameObject;
            key.imgBtn = Child<Image>(key.transform, "imgBtn");
            key.imgBg = Child<Image>(key.transform, "imgBg");
            key.bg = key.imgBg.gameObject;
            key.objEffect = Objects(key.transform, false, "effect")[0];
            key.parent = pair.gameObject;
            key.sprBg = new Sprite[2];     // normal, fail
            tempo.eventTrigger[i] = key.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            key.gameObject.AddComponent<OnPress>();
            music.prop_BeatupTouchNoteKeys[i] = key;
            tempo.judge_area[i] = Child<Image>(tempo.transform, "judge" + i);
            tempo.judge_area[i].rectTransform.anchoredPosition = new Vector2(100f, -60f * i);
        }
        music.prop_BeatupTempo = tempo;
        music.objBeatupButton = Objects(holder, true, Numbered("button", 6));
        music.trBeatupBG = Child<RectTransform>(holder, "bg");

        var board = Child<MusicStation_Beatup_NoteBoard>(music.transform, "beatupNoteBoard");
        Transform t = board.transform;
        board.trParent = Child<RectTransform>(t, "notes");
        board.trKey = new RectTransform[6];
        for (int i = 0; i < 6; i++) (board.trKey[i] = Child<RectTransform>(t, "lane" + i)).sizeDelta = new Vector2(200f, 60f);
        var note = Child<MusicStation_Beatup_Note>(Objects(t, false, "prefabs")[0].transform, "keynote");
        note.gameObject.AddComponent<RectTransform>();
        note.noteBG = Child<Image>(note.transform, "noteBG");
        note.startTransform = new Transform[6];
        note.targetTransform = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            (note.startTransform[i] = Child<RectTransform>(t, "start" + i)).position = new Vector3(600f, -60f * i, 0f);
            (note.targetTransform[i] = Child<RectTransform>(t, "target" + i)).position = new Vector3(0f, -60f * i, 0f);
        }
        board.keynoteSrc = note.gameObject;
        board.beatupBg = Child<Image>(t, "beatupBg");
        board.beatupBarBgs = Images(t, "barBg", 3);
        board.baseNoteBoard = Objects(t, false, "baseNoteBoard")[0];
        board.baseNoteBoardButton = Objects(t, false, "baseNoteBoardButton")[0];
        board.comboText = Objects(t, false, "combo")[0];
        board.txtComboCount = Child<Text>(board.comboText.transform, "txtComboCount");
        board.beatUpGause = Child<Slider>(t, "gauge");
        music.beatup_NoteBoard = board;

        foreach (NoteSkinAsset skin in music.noteSkins)
            skin.beatupSkin = new BeatupSkin { skinInfos = System.Array.ConvertAll(new[] { "1", "2", "3" }, k => new BeatupSkin.SkinInfo { key = k }) };
        foreach (var type in new[] { GameLib.UIHelper.SkinDetailType.BEATUP_BG, GameLib.UIHelper.SkinDetailType.BEATUP_KEYBOX })
            music.noteBgSkin.decoSkin.skinSprites.Add(new GameLib.ScriptableData.MusicStation_DecoSkin.SkinSprite { type = type });
    }
}

// The press a stage's EventTrigger entry passes on (the beat bar's judgement, a bubble's pop, a beat-up lane key), kept as a
// component: a copy of a prefab (Instantiate) keeps it, where it drops listeners added from code.
public class OnPress : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
    {
        var trigger = GetComponent<UnityEngine.EventSystems.EventTrigger>();
        if (trigger != null && !trigger.enabled) return;
        var tempo = GetComponent<MusicStation_Prop_TouchTempo>();
        if (tempo != null) tempo.Touch();
        var note = GetComponent<MusicStation_Bubble_Note>();
        if (note != null) note.Touch();
        var lanes = GetComponentInParent<MusicStation_Prop_BeatupTouchTempo>();
        if (lanes != null) lanes.Touch(System.Array.IndexOf(lanes.eventTrigger, trigger));
    }
}

// A shown bubble is named by its slot ("bubble0".."bubble8"), the last-pang bubble "bubbleLast", so a line can pop each.
public class BubbleName : MonoBehaviour
{
    void OnEnable()
    {
        var note = GetComponent<MusicStation_Bubble_Note>();
        var board = GetComponentInParent<MusicStation_Bubble_NoteBoard>();
        if (board != null) name = note.isLastPang ? "bubbleLast" : "bubble" + System.Array.IndexOf(board.bubbleNotes, note);
    }
}
