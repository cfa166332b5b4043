/*
 * Collects a name, a free-join choice and up to MainUIFam.MAX_CATEGORY categories, then sends a
 * create request. OnEnter resets the popup through Initailize, which wires the handlers first so
 * the later resets run through them. Category toggles feed categoryList as a first-in-first-out
 * list, and the allow and deny toggles each overwrite bAllowFreeJoin. ReqCreateFam validates the
 * input and sends the request; on success it notifies the SetCreateListener callback and closes
 * the popup.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.FamHelper;
using UnityEngine;
using UnityEngine.UI;

public class PopFamCreate : UIBasePopup {
	public delegate void OnCompleteCreateCallback();

	private OnCompleteCreateCallback onCompleteCreateCallback;

	public Sprite sprToggleOn;
	public Sprite sprToggleOff;

    public NInputFieldCtrl inputName;

	public Button btnConfirm;
	public Button btnClose;

	public Toggle toggleAllow;
	public Toggle toggleDeny;

	public Toggle[] toggleCates;
	/// <summary>
	/// Images drawn for each category toggle; these must line up index for index with toggleCates.
	/// </summary>
	public Image[] imgToggles;

	private List<FamCategories> categoryList = new List<FamCategories>();

	/// <summary>
	/// True when the last change came from toggleAllow going on or toggleDeny going off.
	/// </summary>
	private bool bAllowFreeJoin;

	public void SetCreateListener(OnCompleteCreateCallback pCallback) {
		onCompleteCreateCallback = pCallback;
	}

	public override void OnEnter ()
	{
		Initailize ();
	}

	#region INITAILIZE
	void Initailize() {
        SetInteraction();
        inputName.text = string.Empty;
        categoryList.Clear();

        // Setting isOn false fires the handler only if the toggle was on, so UpdateCategoryToggle
        // is also called directly to make sure every toggle shows the off sprite.
        for (int i = 0; i < toggleCates.Length; ++i)
        {
			toggleCates [i].isOn = false;
			UpdateCategoryToggle( i );
		}

		// When toggleAllow is already on, setting it again fires no handler, so bAllowFreeJoin
		// is set directly below.
		toggleAllow.isOn = true;
        // Sprites are set directly for the same reason: a toggle already in the wanted state
        // raises no handler.
        toggleAllow.transform.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.BLUE);
		toggleDeny.isOn = false;
        toggleDeny.transform.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY);
		bAllowFreeJoin = true;
	}
	#endregion

	#region UI EVENT
	void SetInteraction() {
		for(int i = 0; i < toggleCates.Length; ++i) {
			int index = i;
			toggleCates[index].onValueChanged.RemoveAllListeners();
			toggleCates[index].onValueChanged.AddListener((bool pOn) => {
				UpdateCategoryToggle( index );
			});
		}
		toggleAllow.onValueChanged.RemoveAllListeners();
		toggleAllow.onValueChanged.AddListener(( bool pOn ) => {
            toggleAllow.transform.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(pOn ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
			bAllowFreeJoin = pOn;
		});
		toggleDeny.onValueChanged.RemoveAllListeners();
		toggleDeny.onValueChanged.AddListener(( bool pOn ) => {
            toggleDeny.transform.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(pOn ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
			bAllowFreeJoin = pOn == false;
		});

        btnConfirm.onClick.RemoveAllListeners ();
		btnConfirm.onClick.AddListener (() => {
			ReqCreateFam();
		});

		btnClose.onClick.RemoveAllListeners ();
		btnClose.onClick.AddListener(() => {
			SingletonWithMono<PopupManager>.Instance.ClosePopup();
		});
	}
	#endregion

	#region COMMUNICATE
	void UpdateCategoryToggle( int idx ) {
		if(toggleCates[idx ].isOn) {
			// 한개 지우기.
			if(categoryList.Count >= MainUIFam.MAX_CATEGORY) {
				int idxValue = (int) categoryList[0];
				toggleCates[idxValue].isOn = false;
			}
			// The toggle index is cast straight to FamCategories, so toggle order must match the
			// enum values.
			categoryList.Add( (FamCategories) idx );
		} else {
			var cate = (FamCategories) idx;
			if(categoryList.Contains( cate )) {
				categoryList.RemoveAll(x => x == cate);
			}
		}
		imgToggles[idx].sprite = toggleCates[idx].isOn == false ? sprToggleOff : sprToggleOn;
	}

	void ReqCreateFam(){
        // Checks run in order: empty text, banned words, blank after trimming, then no category
        // chosen; each one shows an alert and returns with the popup still open.
        if(string.IsNullOrEmpty(inputName.text)) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("fam_create_name_non"), 32));
			return ;
		}
		if(FilterHelper.IsBanword(inputName.text, FilterHelper.FilterType.LOGIN)) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("nickname_notice4"), 32));

			return ;
		}

        string name = inputName.text.Trim();
		if(string.IsNullOrEmpty(name)) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("fam_create_name_non"), 32));
			return ;
		}
		if(categoryList.Count == 0) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("fam_info_set_category_choise"), 32));
			return ;
		}

		int count = categoryList.Count;
		int[] cateArr = new int[count];
		// The array keeps selection order, with the oldest pick first.
		for(int i = 0; i < categoryList.Count; ++i) {
			cateArr[i] = (int) categoryList[i];
		}

		// The loader stays up until the response callback hides it.
		UISceneController.Instance.TCPLoader(true);
		// The second argument is "y" when free join is off and "n" when it is on.
		NetManager.ReqCreateFAM(inputName.text, (bAllowFreeJoin == false) ? "y" : "n" , cateArr, (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			// 감사합니다 창으로.
			switch(errCode) {
			case NetManager.ErrorCode.OK:
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("fam_create_complete"), 32));
				CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
				if(onCompleteCreateCallback != null) {
					onCompleteCreateCallback();
				}
				SingletonWithMono<PopupManager>.Instance.ClosePopup();
                break;
			// Any other code shows the system text looked up by the code's name and leaves the
			// popup open, so the user can try again.
			default:
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetSystemTxt(errCode.ToString()), 32));
				break;
			}
		});
	}
	#endregion
}
