/*
 * A photo sub-panel of the profile popup lets the user pick a picture source and a photo
 * visibility type. Each enable rewires the buttons and sets the toggles from the user's
 * profile_public, remembering that starting value. On disable, SetProfilePublic is sent only if
 * the choice changed. The avatar button asks the server to drop the photo. Camera and album hand
 * off to NPluginController, whose callback redraws the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System;

public class PopProfileChangePhoto : MonoBehaviour
{
    public Button btnAvatar;

    public Button btnCamera;

    public Button btnAlbum;

    public Button btnClose;

    public PopProfile parent;

    public Toggle[] tgPublicType;

    /// <summary>
    /// publicPhotoType follows the toggles. prevPublicPhotoType holds the value at enable and is
    /// compared with it in OnDisable.
    /// </summary>
    private NetData.Photo.PublicPhotoType publicPhotoType;
    private NetData.Photo.PublicPhotoType prevPublicPhotoType;

    private void OnEnable()
    {
        btnAvatar.onClick.RemoveAllListeners();
        // Passing false sends an empty string as the photo.
        btnAvatar.onClick.AddListener(() => SendPhotoStatus(false));

        btnCamera.onClick.RemoveAllListeners();
        btnCamera.onClick.AddListener(delegate ()
        {
            SingletonWithMono<NPluginController>.Instance.OpenCamera(delegate (bool pIsUpdateMent)
            {
                UpdateProfilePopup(pIsUpdateMent);
            }, "OnReciveProfileImagePath");
            // Hiding the panel runs OnDisable, so a changed visibility choice is sent at this
            // point.
            gameObject.SetActive(false);
        });

        btnAlbum.onClick.RemoveAllListeners();
        btnAlbum.onClick.AddListener(delegate ()
        {
            SingletonWithMono<NPluginController>.Instance.OpenAlbum(delegate (bool pIsUpdateMent)
            {
                UpdateProfilePopup(pIsUpdateMent);
            }, "OnReciveProfileImagePath");
            gameObject.SetActive(false);
        });

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate ()
        {
            parent.RefreshProfile(false);
            gameObject.SetActive(false);
        });

        // Both fields start equal, so OnDisable sends nothing unless a toggle changed the choice.
        prevPublicPhotoType = publicPhotoType = GameLib.NetManager.user.photo.profile_public;
        for (int idx = 0; idx < tgPublicType.Length; ++idx)
        {
            // The index is copied so each closure keeps its own value. Capturing idx directly
            // would give every toggle the final loop value.
            int typeIdx = idx;
            tgPublicType[idx].onValueChanged.RemoveAllListeners();
            tgPublicType[idx].onValueChanged.AddListener(delegate (bool pOn)
            {
                if (pOn)
                {
                    // Toggle order must match the enum values: the toggle at index 2 selects the
                    // type cast from 2. Switching a toggle off is ignored.
                    publicPhotoType = (NetData.Photo.PublicPhotoType)typeIdx;
                }
            });

            // If this changes a toggle, it fires the listener above, which assigns the same stored
            // value.
            tgPublicType[idx].isOn = typeIdx == (int)publicPhotoType;
        }
    }

    private void OnDisable()
    {
        if (publicPhotoType == prevPublicPhotoType)
            return;

        GameLib.NetManager.SetProfilePublic(publicPhotoType);
    }

    private void SendPhotoStatus(bool pUse)
    {
        SimpleSingletonWithMono<NetImagePool>.Instance.Clear(true);

        UISceneController.Instance.TCPLoader(true);

        // Passing true sends the plugin's profile photo, and false sends an empty string. In this
        // file it is only called with false.
        GameLib.NetManager.ChangePhoto(pUse, !pUse ? string.Empty : SingletonWithMono<NPluginController>.Instance.GetProfilePhoto(), (error, messages, result) =>
        {
            if (error == GameLib.NetManager.ErrorCode.SUCCESS)
            {
                gameObject.SetActive(false);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                if (parent != null)
                    parent.RefreshProfile(false);
            }
            else
            {
                UISceneController.Instance.ErrorAlertBox(error, PreventLoader.Type.None, null);

                // On a block error, the block time is stored as in PopProfile, and
                // RefreshProfile(true) re-reads the block flag.
                if (error == GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00)
                {
                    DateTime dateTime = default(DateTime);
                    bool isParseTime = messages != null && messages.Length >= 1 ? DateTime.TryParse(messages[0], out dateTime) : false;
                    if (isParseTime)
                        GameLib.NetManager.ProfileBlockTime = dateTime;

                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                    if (parent != null)
                        parent.RefreshProfile(true);
                }
            }

            // The loader is hidden after either outcome.
            UISceneController.Instance.TCPLoader(false);
        });
    }

    private void UpdateProfilePopup(bool pIsUpdateMent)
    {
        // If pIsUpdateMent is true, the texture is null, so the thumbnail is rebuilt from stored
        // data and the message is re-read. If false, the picked texture is shown.
        if (parent != null)
            parent.RefreshProfile(pIsUpdateMent ? null : SingletonWithMono<NPluginController>.Instance.GetProfileTexture(true), pIsUpdateMent);
    }
}
