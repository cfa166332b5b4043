/*
 * Fills one row of the PvP invite list from a Friend record and wires its invite buttons. The
 * five-argument OnUpdate stores the couple-only and observer flags, then runs the two-argument
 * OnUpdate. That refreshes the emoticon, texts, avatar, grade and on-air state, then calls
 * UpdateBaseAction to build the button listeners. Confirming either invite dispatches a
 * room-invite event with the user's sequence and calls RemoveBaseAction, so further clicks do
 * nothing until the row is updated again.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemPvpInvite : ScrollItem
{
	public Gradation gradationNickName;
	public Button btnPlayer;
	public Button btnObserver;
	public AvatarThumb thumb;
	public Text txtLev;
	public Text txtNick;
	public Text txtMent;
	public Text txtPeer;
	public Text txtOnOff;
	public Text txtBtn;
	public RawImage textureEmoticon;
	public Image sprGrade;
	public Image sprOnOff;
	public Sprite[] sprReferBtn;	// 0 : on, 1 : off, 2 : observer
	public Sprite[] sprReferOnAir;	// 0 : on, 1 : off

	/// <summary>
	/// Whether the observer button is shown; set only by the five-argument OnUpdate and read in
	/// UpdateBaseAction.
	/// </summary>
	private bool observerable;
	/// <summary>
	/// When true, the player button is limited to the user's couple partner and the observer button
	/// to everyone else.
	/// </summary>
	private bool isCoupleOnly;
	/// <summary>
	/// Emoticon key last looked up, so the table lookup and texture load run only when the key
	/// changes.
	/// </summary>
	string _pSearchKey = string.Empty;

	public void OnUpdate(Friend data, PopPvpInvite.Tab pTab, bool pInvited, bool pObserverable, bool pIsCoupleOnly)
	{
		// These flags must be set before the call below, because UpdateBaseAction reads them while
		// building the buttons.
		isCoupleOnly = pIsCoupleOnly;
		observerable = pObserverable;

		OnUpdate(data, pTab);

		// Runs after OnUpdate so the listeners it just added are removed again for a user who is
		// already invited.
		if (pInvited)		// Remove Listner!!
		{
			RemoveBaseAction();
		}
	}

	public void OnUpdate(Friend data, PopPvpInvite.Tab pTab)
	{
		// 이모티콘이 없는 경우가 존재한다.
		if(_pSearchKey != data.costume.e )
		{
			_pSearchKey = data.costume.e;

			GameLib.EmoticonParam param = NetTable.GetEmoticonParamKey ( _pSearchKey );
			if (param != null)
			{
				Texture tEmotion = ResourceManager.LoadTextureICO(UIHelper.GetIconPath(UIHelper.ICO.emoticon, param.value));
				string strMessage = NetTable.GetObjectTextParam ( param.key ).des;

				UpdateTexture ( tEmotion );
				UpdateMentTxt ( strMessage );
			}
		}

		string pKeyPeer = string.Empty;

		switch ( pTab )
		{
			case PopPvpInvite.Tab.Recommand :
				{
					// On the Recommand tab, friends of type f get the game-friend label and everyone
					// else the wanderer label.
					pKeyPeer = data.friendship == UIHelper.FriendType.f ?
												"dancinghall_team_gamefriends" : "dancinghall_team_vagabond";
					break;
				}

			case PopPvpInvite.Tab.Peer :
				{
					pKeyPeer = "dancinghall_team_gamefriends";
					break;
				}

			case PopPvpInvite.Tab.Fam :
				{
					pKeyPeer = "friend_together_famfriend";
					break;
				}

			default :
				{
					pKeyPeer = "dancinghall_team_vagabond";
					break;
				}
		}

		gradationNickName.Init(data.deco, null);
		UpdateText ( data.nickname, string.Format(NetTable.GetUITxt("myinfo_level"), data.lvl), NetTable.GetUITxt(pKeyPeer));
		UpdateAvatarTexture ( data.GetGender(), data.costume.w, data.costume.f, data.photo );
		UpdateGradeTexture ( data.GetGrade() );
		// Virtual, so a subclass can give the player button a different action.
		UpdateBaseAction(data.GetSeq(), data.nickname);
		UpdateIsOn(data.IsOnAir());
	}

	protected virtual void UpdateBaseAction(long pUserSeq, string pNick)
	{
		// Rows without an observer button use the plain invite label, and rows with one label this
		// button as the player invite.
		txtBtn.text = NetTable.GetUITxt(btnObserver == null ? "pvp_gameroom_invite_btn_invite" : "gameroom_inviteplayer");
		btnPlayer.GetComponent<Image>().sprite = sprReferBtn[0];
		// Example: with couple-only on and couple_seq 42, only the row with pUserSeq 42 is
		// clickable; with couple-only off, every row is.
		btnPlayer.interactable = isCoupleOnly == false || pUserSeq == NetManager.user.couple_seq;
		btnPlayer.onClick.RemoveAllListeners();
		btnPlayer.onClick.AddListener(() => 
		{
			string pConfMent = string.Format(NetTable.GetUITxt("inviteplayer_confirm"), pNick);

			UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), pConfMent, 32,
					"message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), 
					(pInputResult)	=> 
									{
										switch(pInputResult)
										{
											case AlertBox.UserSelect.OK :
											CustomEventManager.DispatchEvent(CustomEvt.REQ_ROOM_INVITE, pUserSeq);
											RemoveBaseAction();
											break;
											case AlertBox.UserSelect.CANCEL :
											break;				
										}
									}
					);
				}		
			);

		if(btnObserver != null)
		{
			btnObserver.gameObject.SetActive(observerable);
			// The reverse of the player rule: under couple-only the partner's row cannot be
			// invited to watch, and all other rows can.
			btnObserver.interactable = isCoupleOnly == false || pUserSeq != NetManager.user.couple_seq;
			btnObserver.GetComponent<Image>().sprite = sprReferBtn[2];
			btnObserver.onClick.RemoveAllListeners();
			btnObserver.onClick.AddListener(() => 
				{
					string pConfMent = string.Format(NetTable.GetUITxt("invitewatch_confirm"), pNick);

					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), pConfMent, 32,
						"message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), 
						(pInputResult) =>
										{
											switch ( pInputResult )
											{
												case AlertBox.UserSelect.OK :
												CustomEventManager.DispatchEvent(CustomEvt.REQ_ROOM_INVITE_OB, pUserSeq);
												RemoveBaseAction();
												break;
												case AlertBox.UserSelect.CANCEL :
												break;
											}
										}
						);
					} 
				);
		}
	}

	/// <summary>
	/// Marks a row as already invited: the off sprite on both buttons and no listeners; the
	/// buttons' interactable state is left unchanged.
	/// </summary>
	private void RemoveBaseAction()
	{
		btnPlayer.GetComponent<Image>().sprite = sprReferBtn[1];
		btnPlayer.onClick.RemoveAllListeners();

		if(btnObserver != null)
		{
			btnObserver.onClick.RemoveAllListeners();
			btnObserver.GetComponent<Image>().sprite = sprReferBtn[1];
		}
	}

	private void UpdateIsOn(bool pIsOn)
	{
		txtOnOff.text = pIsOn ? NetTable.GetUITxt("pvp_roomlist_recelntly_user_on") : NetTable.GetUITxt("pvp_roomlist_recelntly_user_off");
		sprOnOff.sprite = pIsOn ? sprReferOnAir[0] : sprReferOnAir[1];
	}

	private void UpdateAvatarTexture(string pGender, string pHair, string pFaceID, Photo pPhoto)
	{
		thumb.SetData(pGender, pHair, pFaceID, pPhoto, false);
	}

	private void UpdateGradeTexture(int pGrade)
	{
		sprGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pGrade.ToString()));
	}

	private void UpdateTexture(Texture pEmoticon)
	{
		// Assigns only when the texture differs; the text setters below use the same check so
		// unchanged values are not rewritten.
		if(!textureEmoticon.texture.Equals(pEmoticon)) textureEmoticon.texture = pEmoticon;
	}

	private void UpdateText(string pNick, string pLev, string pPeer)
	{
		if(!txtNick.text.Equals(pNick)) txtNick.text = pNick;
		if(!txtPeer.text.Equals(pPeer)) txtPeer.text = pPeer;
		if(!txtLev.text.Equals(pLev)) txtLev.text = pLev;
	}

	private void UpdateMentTxt(string pMent)
	{
		if(!txtMent.text.Equals(pMent)) txtMent.text = pMent;
	}
}
