using UnityEngine;
using UnityEngine.UI;
using BubbleSkin = GameLib.ScriptableData.MusicStation_BubbleSkin;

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
}

// The press a stage's EventTrigger entry passes on (the beat bar's judgement, a bubble's pop), kept as a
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
    }
}
