/*
 * A UI socket that a bubble note snaps into. Show and ShowLastPang reset the background, drop any
 * held note and activate the socket, while Hide drops the note and deactivates it. SetNote stores
 * a note, tweens it onto the socket at 0.6 scale and switches the background to its occupied
 * sprite. isEnable is true only while a note is held, and SetNoteImmediate uses it to snap that
 * note onto the socket without tweening.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class MusicStation_Bubble_NoteSocket : MonoBehaviour
{
	/// <summary>
	/// Index 0 is the empty background and index 1 the occupied one that SetNote applies.
	/// </summary>
	public Sprite[] socketBgOffAndOn;
	public Sprite[] socketItemSprites;
	public Sprite socketFinishSprites;
	public Image scoketBGImage;
	public MusicStation_Bubble_Note note;

	public bool isLastPang = false;

	public void Show()
	{
        if (note != null)
        {
            note = null;
        }
		scoketBGImage.color  = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		scoketBGImage.sprite = socketBgOffAndOn [0];
		isLastPang = false;

        gameObject.SetActive (true);
	}

	/// <summary>
	/// isFinish takes priority over the string. Otherwise "4", "6", "7" and "9" pick
	/// socketItemSprites 0 to 3 in that order, and any other string falls back to the empty
	/// background.
	/// </summary>
	public void ShowLastPang(string pLastPangNoteString, bool isFinish) {

		scoketBGImage.color  = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		if (isFinish) {
			scoketBGImage.sprite = socketFinishSprites;
		} else if (pLastPangNoteString.Equals ("4")) {
			scoketBGImage.sprite = socketItemSprites [0];
		} else if (pLastPangNoteString.Equals ("6")) {
			scoketBGImage.sprite = socketItemSprites [1];
		} else if (pLastPangNoteString.Equals ("7")) {
			scoketBGImage.sprite = socketItemSprites [2];
		} else if (pLastPangNoteString.Equals ("9")) {
			scoketBGImage.sprite = socketItemSprites [3];
		} else {
			scoketBGImage.sprite = socketBgOffAndOn [0];
		}

		if (note != null)
		{
			note = null;
		}

		isLastPang = true;
		gameObject.SetActive (true);
	}

	public void Hide()
	{
        note = null;
		gameObject.SetActive (false);
	}

	public bool isEnable
	{
		get { return note != null; } 
	}

	public void SetNote(MusicStation_Bubble_Note pNote)
	{
		note = pNote;
		// Stops tweens already running on the note so they cannot fight the new move and scale.
		LeanTween.cancel (note.gameObject, true);

		LeanTween.move(note.gameObject, transform.position, 0.1f).tweenType = LeanTweenType.linear;
		LeanTween.scale (note.gameObject, new Vector3 (0.6f, 0.6f, 0.6f), 0.1f);
		
		scoketBGImage.sprite  = socketBgOffAndOn [1];
		// After the 0.1 s tweens end, this sets the scale again through the captured pNote rather
		// than the field, which Show, ShowLastPang or Hide may have cleared by then.
		LeanTween.delayedCall (0.4f, () => {
			pNote.gameObject.GetComponent<RectTransform>().localScale = new Vector3 (0.6f, 0.6f, 0.6f);
		});
	}

	public void SetNoteImmediate()
	{
		if (isEnable)
		{
			note.transform.position = transform.position;
		}
	}
}
