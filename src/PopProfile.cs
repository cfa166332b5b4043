/*
 * Shows the current user's profile popup: level, decorated nickname, experience bar, dancer grade
 * icon, avatar thumbnail and an editable status message, all read from NetManager.user. OnEnter
 * wires the buttons, then loads the message, which sets bProfileBlock, and then the info. The
 * confirm and photo buttons read that flag when clicked. Confirm filters the message and sends it
 * only if it differs from the stored one. The photo sub-panel is shown by activating
 * objPopChangePhoto, and it calls RefreshProfile back here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameLib;
using System;

public class PopProfile : UIBasePopup
{
    public Gradation gradationNickName;

    public AvatarThumb avatarThumb;

    public Button btnConfirm;

    public Button btnClose;

    public Button btnNickChange;

    public Button btnInfo;

    public Button btnChangePhoto;

    public GameObject objMyInfo;

    public GameObject objPopChangePhoto;

    public Text txtNickName;

    public Text txtLevel;

    public Text txtExp;

    public Slider sliderExp;

    public Image imgDancerGrade;

    public NInputFieldCtrl inputMent;

    /// <summary>
    /// Set only by UpdateMyMent from NetManager.IsProfileBlcok. While true, confirm closes without
    /// saving and the photo button shows an alert instead of opening the panel.
    /// </summary>
    private bool bProfileBlock = false;

    public override void OnEnter()
    {
        // SetInteraction runs first, but its handlers read bProfileBlock only at click time, so
        // they see the value UpdateMyMent sets next.
        SetInteraction();

        UpdateMyMent();

        UpdateMyInfo();
    }

    private void SetInteraction()
    {
        // Clearing listeners before each AddListener keeps repeated OnEnter calls from stacking
        // handlers on the same button.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate ()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(delegate ()
        {
            if (!bProfileBlock)
                OnSaveAndClose();
            else
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnNickChange.onClick.RemoveAllListeners();
        btnNickChange.onClick.AddListener(delegate ()
        {
            // This popup is closed before the rename popup opens, and the rename popup is seeded
            // with the current nickname.
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            PopChangeName pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopChangeName>();
            pop.Init(PopChangeName.Name_Type.nickname, GameLib.NetManager.user.nickname);
        });

        btnInfo.onClick.RemoveAllListeners();
        btnInfo.onClick.AddListener(delegate ()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDancerGrade>();
        });

        btnChangePhoto.onClick.RemoveAllListeners();
        btnChangePhoto.onClick.AddListener(delegate ()
        {
            if (bProfileBlock)
            {
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00.ToString()));
                return;
            }

            objPopChangePhoto.SetActive(true);
        });
    }

	/// <summary>
	/// Redraws the info. The message, and with it the block flag, is re-read only when
	/// pIsUpdateMent is true.
	/// </summary>
	public void RefreshProfile(bool pIsUpdateMent = false)
	{
		if (pIsUpdateMent)
			UpdateMyMent();

		UpdateMyInfo();
	}

    /// <summary>
    /// When pTex is not null, the avatar thumbnail shows that texture instead of the stored costume
    /// and photo data.
    /// </summary>
    public void RefreshProfile(Texture2D pTex, bool pIsUpdateMent)
    {
        if (pIsUpdateMent)
            UpdateMyMent();

        UpdateMyInfo(pTex);
    }

    private void UpdateMyInfo(Texture2D pTex = null)
    {
        {
            txtLevel.text = GameLib.NetManager.user.lvl.ToString();

            gradationNickName.Init(GameLib.NetManager.user.deco);
            {
                txtNickName.text = GameLib.NetManager.user.nickname;
            }

            int exp = GameLib.NetManager.user.exp;
            int maxExp = GameLib.NetManager.user.max_exp;
            txtExp.text = string.Format(NetTable.GetUITxt("myinfo_exp"), exp, maxExp);
            // The float cast keeps the ratio fractional: 150 / 600 gives 0.25 instead of integer
            // division's 0.
            sliderExp.value = (float)exp / maxExp;

            var path = GameLib.UIHelper.GetIconPath(UIHelper.ICO.dancergrade, GameLib.NetManager.user.grade.ToString());
            imgDancerGrade.sprite = GameLib.ResourceManager.LoadSpriteICO(path);

            if (pTex == null)
                avatarThumb.SetData(GameLib.NetManager.user.sex, GameLib.NetManager.user.costume.w, GameLib.NetManager.user.costume.f, GameLib.NetManager.user.photo);
            else
                avatarThumb.SetData(pTex);
        }
    }

    private void UpdateMyMent()
    {
        bProfileBlock = GameLib.NetManager.IsProfileBlcok;

        string ment;
        {
            // While blocked, the field shows the block system text in place of the user's own
            // message.
            ment = bProfileBlock ? NetTable.GetSystemTxt(GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00.ToString()) :  GameLib.NetManager.user.ment;

            inputMent.text = ment;
            // Disabling the input stops editing while blocked, and the text is centred as a
            // notice.
            inputMent.inputText.enabled = !bProfileBlock;
            inputMent.inputText.textComponent.text = ment;

            inputMent.inputText.textComponent.alignment = bProfileBlock ? TextAnchor.MiddleCenter : TextAnchor.UpperLeft;
            // The placeholder appears only when the shown message is null or empty.
            inputMent.inputText.placeholder.enabled = string.IsNullOrEmpty(ment);
            // When input completes, banned words are replaced using the chat filter. The listener
            // is re-set on every call.
            inputMent.SetCompleteTextListenner(delegate (string pMsg) {
                inputMent.text = FilterHelper.ReplaceBanword(pMsg, FilterHelper.FilterType.CHAT);
            });
        }
    }

    private void OnSaveAndClose()
    {
        string ment;
        bool isChangeMent;
        {
            // The text is filtered again here, so unfiltered text is never compared or sent.
            ment = FilterHelper.ReplaceBanword(inputMent.text, FilterHelper.FilterType.CHAT);
            // The filtered text is compared with the stored message. If it is unchanged, the popup
            // just closes with no request.
            isChangeMent = !GameLib.NetManager.user.ment.Equals(ment);
            if(isChangeMent)
            {
				GameLib.NetManager.UpdateProfileALL(isChangeMent, ment, (error, messages) =>
				{
					if (error == GameLib.NetManager.ErrorCode.SUCCESS)
                    {
                        // The local user copy changes only after the server reports success.
                        GameLib.NetManager.user.ment = ment;
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("main_myinfo_change"), 32, "message_btn_confirm", "message_btn_cancel"));
						SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }
                    else
                    {
						UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(error.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));

                        if (error == GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00)
                        {
                            DateTime dateTime = default(DateTime);
                            // A block time is taken from messages[0] when it parses. Otherwise
                            // ProfileBlockTime keeps its previous value.
                            bool isParseTime = messages != null && messages.Length >= 1 ? DateTime.TryParse(messages[0], out dateTime) : false;
                            if (isParseTime)
                                GameLib.NetManager.ProfileBlockTime = dateTime;

					        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
					        // Passing true re-reads the block flag, so the field switches to its
					        // locked, centred notice.
					        RefreshProfile(true);
                        }
                    }

					// Runs after both the success and the failure branch.
					UISceneController.Instance.TCPLoader(false);
				});
            }
            else
            {
				SingletonWithMono<PopupManager>.Instance.ClosePopup();
			}
		}
    }
}
