/*
 * Shows one emoticon as a selectable row and calls the given callback, with no arguments, when it
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemChatEmoticon : ScrollItem
{
	public delegate void OnSelectEmoticon();
	private OnSelectEmoticon	selectCallBack;

    public Image				imgEmot;
    public GameObject			objAction;
    public Button				btnSelect;

	public void OnUpdate(EmoticonParam param, OnSelectEmoticon callBack)
	{
		// The action marker shows only for animated emoticons, those with max_frame above 0.
		objAction.SetActive(param.max_frame > 0);

		Sprite _imgEmoticon = UISceneController.Instance.chatRefer.GetEmoticon(param.key);
		// If the lookup returns null, the row keeps its previous sprite.
		if(_imgEmoticon != null) imgEmot.sprite = _imgEmoticon;

		selectCallBack = callBack;
		btnSelect.onClick.RemoveAllListeners();
		btnSelect.onClick.AddListener(() =>
		{
			if(selectCallBack != null) selectCallBack();
		});
	}
}
