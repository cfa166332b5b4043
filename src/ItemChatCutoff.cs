/*
 * Shows one blocked word in a row with a remove button. A click passes the word to the callback
 * given to UpdateItem.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemChatCutoff : MonoBehaviour
{
	public delegate void OnRemoveCallback(string pTargetWord);
	private OnRemoveCallback	onRemoveCallback;

    public Text			txtCutoffWord;
    public Button       btnRemove;

	public void UpdateItem(string pCutoffWord, OnRemoveCallback pRemoveCallback)
	{
		onRemoveCallback = pRemoveCallback;

		txtCutoffWord.text = pCutoffWord;
		SetInteraction();
	}

	private void SetInteraction()
	{
		btnRemove.onClick.RemoveAllListeners();
		btnRemove.onClick.AddListener(() =>
		{
			// The word is read from the label when the button is clicked.
			if(onRemoveCallback != null)
				onRemoveCallback(txtCutoffWord.text);
		});
	}
}
