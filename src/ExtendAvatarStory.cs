/*
 * Shows an NPC avatar in a story window. NPCInit looks up the NPC's parameters, wraps them in an
 * AvatarBase and hands that to SetAvatarObject, which replaces any existing avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ExtendAvatarStory : BaseAvatarWindow
{
    private NPCParam npcParam;

    public void NPCInit(string npcKey)
    {
        npcParam = NetTable.GetNPCParam(npcKey);
        ownBaseAvatar = new AvatarBase(npcParam);
        SetAvatarObject(ownBaseAvatar);
    }

    protected override void SetAvatarObject(AvatarBase baseAvatar)
    {
        SetPreventGesture(true);

        if (avatarController != null)
        {
            // The old controller is destroyed at once, so only one avatar remains under this
            // window.
            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }

        avatarController = AvatarFactory.CreateAvatar(baseAvatar);
        avatarController.transform.parent = transform;
        avatarController.transform.localPosition = new Vector3 (-260f, -205f, 1f);
        avatarController.SetUIDefaultAvatarTransform();
        gesture.avatar = avatarController;
        ownBaseAvatar = avatarController.avatarBase;
        // The new avatar starts hidden before the inherited OnWaitAndShow coroutine runs.
        avatarController.Hide();

        StartCoroutine(OnWaitAndShow ());
    }
}
