using System;
using UnityEngine;
using UnityEngine.UI;

// The fashion audition's outfit page: its avatar viewer shows one slot per costume part (parts w
// to p, t having none: 16 slots), each a button with its icon, a not-owned mark and an empty mark.
public static partial class Scenes
{
    private static void CostumeAudition(MainUICostumeAudition page)
    {
        ExtendAvatarStore viewer = page.avatarViewer = Child<ExtendAvatarStore>(page.transform, "avatarViewer");
        viewer.SlotBox = Each<Image>(Buttons(viewer, Numbered("slot", 16)));
        viewer.SlotTexture = Array.ConvertAll(viewer.SlotBox, slot => Child<Image>(slot.transform, "icon"));
        viewer.objNotOwn = Array.ConvertAll(viewer.SlotBox, slot => Objects(slot.transform, false, "notOwn")[0]);
        viewer.objEmptySlot = Array.ConvertAll(viewer.SlotBox, slot => Objects(slot.transform, true, "empty")[0]);
    }
}
