/*
 * Spawns one or two avatars from player data under this UI object, poses them and removes them
 * again when the object is disabled. Init stores the data and builds at once; one player gets
 * common mode, and two or more use couple mode, where the first avatar is given the second.
 * OnDisable branches on the same player count to undo whichever mode was entered.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;

public class AvatarCoupleSupport : UIBehaviour
{
    public GameObject avatarContainer;

    AvatarBase[] players;
    /// <summary>
    /// Holds the controllers made in ShowAvatar, indexed like players; only two slots exist.
    /// </summary>
    AvatarController[] avatar = new AvatarController[2];

    public void Init(AvatarBase[] pPlayerData)
    {
        players = pPlayerData;
        ShowAvatar();
    }

    void ShowAvatar()
    {
        for (int i = 0; i < players.Length; ++i)
        {
            // Every avatar gets the same local position, a uniform scale of 220 and a half turn
            // about the vertical axis.
            avatar[i] = AvatarFactory.CreateAvatar(players[i], true);
            avatar[i].transform.SetParent(transform);
            avatar[i].transform.localScale = Vector3.one * 220.0f;
            avatar[i].transform.localPosition = new Vector3(-290.0f, -235.0f, -200.0f);
            avatar[i].transform.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up);
        }

        if (players.Length == 1)
        {
            UIHelper.ChangeLayer(avatar[0].transform, avatarContainer.layer);
            avatar[0].Idle(true);
            avatar[0].Show();
            avatar[0].ReadyCommonMode();
        }
        else if (players.Length >= 2)
        {
            UIHelper.ChangeLayer(avatar[0].transform, avatarContainer.layer);
            UIHelper.ChangeLayer(avatar[1].transform, avatarContainer.layer);
            avatar[0].HideVehicle();
            avatar[0].ReadyCoupleMode( avatar[1], players[0].isMarriage, true );
        }
    }

    /// <summary>
    /// Mirrors the branch taken in ShowAvatar. In couple mode only the first avatar gets
    /// ExitCoupleMode before both are destroyed, and DestroyImmediate removes them within this
    /// call.
    /// </summary>
    protected override void OnDisable()
    {
        if (players.Length == 1)
        {
            if (avatar[0] != null)
            {
                avatar[0].ExitCommonMode();
                DestroyImmediate(avatar[0].gameObject);
            }
        }
        else if (players.Length >= 2)
        {
            if (avatar[0] != null)
            {
                avatar[0].ExitCoupleMode();
                DestroyImmediate(avatar[0].gameObject);
            }

            if (avatar[1] != null)
            {
                DestroyImmediate(avatar[1].gameObject);
            }
        }
    }
}
