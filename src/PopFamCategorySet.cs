/*
 * Lets the user pick categories with toggles, where a toggle's array index is the category value
 * itself. InitData must run first: it records the starting selection, turns the matching toggles
 * on and only then wires the handlers. Each toggle change goes through UpdateCategoryToggle, which
 * caps categoryList by dropping the oldest pick. On confirm, categoryList is compared with
 * beforeList, and the callback fires only when the set really changed.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.FamHelper;
using UnityEngine;
using UnityEngine.UI;

public class PopFamCategorySet : UIBasePopup {

	public delegate void OnCompleteCallback(List<int> pCateList);

	public enum SetType {
		FIND,
		CHANGE
	}

	private SetType nowType;
	private OnCompleteCallback onCompleteCallback;

	public Sprite sprToggleOn;
	public Sprite sprToggleOff;

	public Toggle[] toggleCates;

	public Button btnConfirm;
	public Button btnClose;

	/// <summary>
	/// Current picks in the order they were made; index 0 is the oldest and is the first dropped at
	/// the cap.
	/// </summary>
	private List<int> categoryList;
	/// <summary>
	/// Snapshot of the starting categories, which the confirm handler reads to tell whether
	/// anything changed.
	/// </summary>
	private List<int> beforeList = new List<int>();

	void ResetAllToggles()
	{
		for (int i = 0; i < toggleCates.Length; i++) {
			toggleCates[i].isOn = false;  
		}
	}

	#region INIT
	/// <param name="pSetType">P set type.</param>
	/// <param name="pCateArr">P cate arr.</param>
	public void InitData(SetType pSetType, int[] pCateArr, OnCompleteCallback pCallback=null) {
		// 맨 처음 값이랑 차이 비교해서 request check case
		List<int> list = new List<int>();
		nowType = pSetType;
		beforeList.Clear ();
		categoryList = new List<int>();
		list = new List<int>();
		// Negative entries are skipped: for {2, -1, 0}, list and beforeList both become {2, 0}.
		for (int i = 0; i < pCateArr.Length; ++i) {
			if (pCateArr[i] >= 0) {
				list.Add(pCateArr[i]);
				beforeList.Add (pCateArr[i]);
				
			}
		}
		onCompleteCallback = pCallback;
		ResetAllToggles();
		// Setting isOn here fires no handler yet, because SetInteraction runs after this loop;
		// categoryList is therefore filled with the preset choices directly.
		for(int i = 0; i < toggleCates.Length; i++) {
			// categoryList is built in toggle order, so {2, 0} yields {0, 2}; a value with no
			// matching toggle stays only in beforeList.
			int n = i;
			bool found = list.Contains(n);
			toggleCates[n].isOn = found;
			if(found && !categoryList.Contains(n)) {
				categoryList.Add(n);
			}
			if(!found) {
				toggleCates[n].transform.GetComponent<Image>().sprite = sprToggleOff;
			}
		}
		SetInteraction();
	}
	#endregion

	#region UI EVENT
	/// <summary>
	/// 이벤트 링크.
	/// </summary>
	void SetInteraction() {
		for(int i = 0; i < toggleCates.Length; ++i) {
			int index = i;
			toggleCates[index].onValueChanged.RemoveAllListeners();
			toggleCates[index].onValueChanged.AddListener((bool pOn) => {
				UpdateCategoryToggle( index );
			});
		}
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(() => {
			if(nowType == SetType.CHANGE) {
				if(categoryList.Count == 0) {
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700,400), NetTable.GetUITxt("fam_info_set_category_choise"), 32));
					return ;
				}
			}
			// Unchanged means the same count and every pick found in beforeList, so order is
			// ignored: before {0, 2} and now {2, 0} sends no callback, and the popup closes either
			// way.
			bool equalValue = true;
			if(categoryList.Count != beforeList.Count) {
				equalValue = false;
			}
			for(int i = 0; i < categoryList.Count; ++i) {
				if(equalValue && !beforeList.Contains(categoryList[i])) {
					equalValue = false;
				}
			}
			if(!equalValue && onCompleteCallback != null) {
				onCompleteCallback(categoryList);
			}
			SingletonWithMono<PopupManager>.Instance.ClosePopup ();
		});
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
	}

	/// <summary>
	/// 버튼 선택에 따른 처리.
	/// </summary>
	/// <param name="idx">Index.</param>
	void UpdateCategoryToggle( int idx ) {
		if(toggleCates[idx ].isOn) {
			// 한개 지우기.
			if(categoryList.Count >= MainUIFam.MAX_CATEGORY) {
				int idxValue = categoryList[0];
				toggleCates[idxValue].isOn = false;
			}
			if(!categoryList.Contains( idx )) {
				categoryList.Add( idx );
			}
		} else {
			if(categoryList.Contains( idx )) {
				categoryList.RemoveAll(x => x == idx);
			}
		}

		toggleCates[idx].transform.GetComponent<Image>().sprite = toggleCates[idx].isOn == false ? sprToggleOff : sprToggleOn;
	}
	#endregion
}
