using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The lines a person or a script types to the host:
//   tap PATH         presses the Button, Toggle, touch area (EventTrigger) or clickable part (a list row) at that object path
//   type PATH TEXT   fills an InputField; one the game reads from the device keyboard also gets the text typed there;
//                    at NPluginController (the device keyboard, when open) it types there and presses done
//   drag PATH X,Y X,Y  drags on the object at that path from one screen point to the other
//   key NAME         presses and releases that key (a KeyCode name, e.g. Escape) through Input
//   screen           prints the active objects with their Text (or text mesh)
//   wait N | PATH    takes the next line after N frames, or once an active object is at PATH (a stage's beat)
//   quit             ends the program
public static class Commands
{
    public static void Run(string line)
    {
        string[] part = line.Trim().Split(new[] { ' ' }, 3);
        switch (part[0])
        {
            case "tap": Tap(line.Trim().Substring(4)); break;   // the rest of the line: a path may hold spaces (a dropdown's "Dropdown List/Item 3")
            case "type": Type(part[1], part.Length > 2 ? part[2] : string.Empty); break;
            case "key": Key(part[1]); break;
            case "drag": Drag(part[1], part.Length > 2 ? part[2] : string.Empty); break;
            case "wait": if (!int.TryParse(part[1], out waitFrames)) waitPath = part[1]; break;
            case "screen": Console.Out.Write(Screen()); Console.Out.Flush(); break;
            case "quit": EngineHost.RequestQuit(); break;
            case "": break;
            default: Console.Error.WriteLine("unknown command: " + line); break;
        }
    }

    static int waitFrames;
    static string waitPath;

    /// <summary>Whether the next line may run this frame (asked once a frame, then once after each line).</summary>
    public static bool Ready()
    {
        if (waitFrames > 0) { waitFrames--; return false; }
        if (waitPath != null && Find(waitPath) == null) return false;
        waitPath = null;
        return true;
    }

    public static void Tap(string path)
    {
        GameObject go = Find(path);
        bool touch = go != null && Has<EventTrigger>(go);
        if (go == null || (!Has<Button>(go) && !Has<Toggle>(go) && !touch && go.GetComponent<IPointerClickHandler>() == null))
        {
            Console.Error.WriteLine("no button, toggle or touch area at " + path);
            return;
        }
        // A touch on a control that is switched off or not interactable reaches nothing.
        Selectable control = Has<Selectable>(go) ? go.GetComponent<Selectable>() : null;
        if (control != null && (!control.isActiveAndEnabled || !control.IsInteractable()))
        {
            Console.Error.WriteLine("not interactable: " + path);
            return;
        }
        // A touch area (the stage's keys and beat bar) reads the finger going down and up.
        if (touch) ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        if (touch) ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>Presses, drags (the move as the event's delta) and lets go, through the object's handlers.</summary>
    public static void Drag(string path, string points)
    {
        GameObject go = Find(path);
        Vector2[] at = points.Split(' ').Select(p => p.Split(',')).Where(p => p.Length == 2)
            .Select(p => new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToArray();
        if (go == null || at.Length != 2) { Console.Error.WriteLine("no drag at " + path + " " + points); return; }
        var data = new PointerEventData(EventSystem.current) { position = at[0] };
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
        data.delta = at[1] - at[0];
        data.position = at[1];
        ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
    }

    public static void Key(string name)
    {
        KeyCode key;
        if (!Enum.TryParse(name, true, out key)) { Console.Error.WriteLine("no key " + name); return; }
        EngineHost.PressKey(key);
        EngineHost.ReleaseKey(key);
    }

    public static void Type(string path, string text)
    {
        GameObject go = Find(path);
        // The device keyboard itself, opened by the game without a field (the room's hot chat): the text is typed there.
        if (go != null && Has<NKeyboard>(go) && NKeyboard.IsOpen) { NKeyboard.Feed(text); waitFrames = 1; return; }
        InputField field = go == null || !Has<InputField>(go) ? null : go.GetComponent<InputField>();
        if (field == null) { Console.Error.WriteLine("no input field at " + path); return; }
        field.text = text;
        field.onEndEdit.Invoke(text);
        // A field the game opens the device keyboard for (NInputFieldCtrl) gets the text from the keyboard: the
        // touch opens it, the text is typed and done is pressed; the next line waits for its answer.
        Transform owner = field.transform.parent;
        NInputFieldCtrl keyboardField = owner != null && Has<NInputFieldCtrl>(owner.gameObject) ? owner.GetComponent<NInputFieldCtrl>() : null;
        if (keyboardField == null || keyboardField.inputText != field) return;
        ExecuteEvents.Execute(keyboardField.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        if (!NKeyboard.IsOpen) return;
        NKeyboard.Feed(text);
        waitFrames = 1;
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (Transform t in Active().OrderBy(PathOf, StringComparer.Ordinal))
        {
            // A Text, or a text mesh (the chat log).
            string text = Has<Text>(t.gameObject) ? t.GetComponent<Text>().text : Has<TextMesh>(t.gameObject) ? t.GetComponent<TextMesh>().text : null;
            if (!string.IsNullOrEmpty(text)) sb.Append(PathOf(t)).Append(": ").AppendLine(text.Replace('\n', ' '));
            else if (Has<Button>(t.gameObject) || Has<Toggle>(t.gameObject)) sb.Append(PathOf(t)).AppendLine(" [button]");
        }
        return sb.ToString();
    }

    public static GameObject Find(string path)
    {
        string[] split = path.Split(new[] { '/' }, 2);
        foreach (Transform t in Active().Where(x => x.parent == null && x.name == split[0]))
        {
            Transform found = split.Length > 1 ? t.Find(split[1]) : t;
            if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
        }
        return null;
    }

    // Asks without adding: the engine stand-in gives a blank object any component it is asked for.
    private static bool Has<T>(GameObject go) where T : Component
    {
        return go.GetComponents<T>().Length > 0;
    }

    private static Transform[] Active()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>();
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
