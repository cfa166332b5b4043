/*
 * A tappable note bubble: Show resets its images, effects and scale, Update pulses the back image
 * while it can be touched, and Touch reports it once to the note board and plays touch effects.
 * Touch order comes from a static counter that every note instance shares.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicStation_Bubble_Note : MonoBehaviour
{
	/// <summary>
	/// Shared by all notes and incremented on each accepted touch, so the board receives an
	/// increasing touch index.
	/// </summary>
	public static int seq = 0;
	public static float seq_count = 0;

	public string key;
	public Image noteKeyImage;
	public Image noteBackImage;
	public Image noteLastPangImage;
	public GameObject touchEffect;
	public GameObject sockettingEffect;
	public GameObject noteDefendEffect;

	public bool isTouchable;
	public bool isComboNote = false;
	public bool isLastPang = false;
	
	public void Show(string pKey, Sprite noteSprite, bool pIsFinish, bool pIsLastPang)
	{
		key = pKey;

		bool pisLastPang;

		// Stores the flag in both the field and the local; a last-pang note hides the normal back
		// image.
		noteLastPangImage.gameObject.SetActive(isLastPang = pisLastPang = pIsLastPang);
		
		noteKeyImage.gameObject.SetActive(true);
		
		noteBackImage.gameObject.SetActive(!pisLastPang);

		transform.localScale = new Vector3(1, 1, 1);
		noteKeyImage.sprite = noteSprite;
		
		this.gameObject.SetActive(true);

		if(noteDefendEffect != null)
		{
			if(MusicStation_Defender.isDenfenceOn)
				noteDefendEffect.SetActive(true);
			else
				noteDefendEffect.SetActive(false);
		}
		
		LeanTween.scale(this.gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.3f).tweenType = LeanTweenType.punch;
		// Snaps the scale back to 1 after the punch tween unless the note was touched meanwhile.
		LeanTween.delayedCall(0.35f, ()=>{
			if(isTouchable)
				transform.localScale = new Vector3(1, 1, 1);
		});

		sockettingEffect.SetActive(false);
		touchEffect.SetActive(false);
		// TouchRun detaches the touch effect, so each Show re-parents it under the key image and
		// recenters it.
		touchEffect.transform.SetParent(noteKeyImage.transform);
		touchEffect.transform.localPosition = Vector3.zero;
		isComboNote = false;

		isTouchable = true;
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
		
		if(noteDefendEffect != null)
			noteDefendEffect.SetActive(false);
	}
	
	public void Touch()
	{
		if(isTouchable == false)
			return;

		// Cleared before TouchRun, so repeated taps report the note only once.
		isTouchable = false;
		
		TouchRun();
	}

	void Update()
	{
		if (!isTouchable)
			return;

		Transform tr = noteBackImage.transform;

		// Both axes follow 1 + 0.1·sin(10t), ranging 0.9 to 1.1 with a period of about 0.63
		// seconds.
		Vector3 backScale = new Vector3(Mathf.Abs(1f + Mathf.Sin(Time.time * 10f) * 0.1f), Mathf.Abs(1f + Mathf.Sin(Time.time * 10f) * 0.1f), 1);

		noteLastPangImage.transform.localScale = backScale;
		tr.localScale = backScale;
	}

	private void TouchRun()
	{
		if(MusicStation_Bubble_NoteBoard.Instance != null)
			MusicStation_Bubble_NoteBoard.Instance.SetNoteTouch(this, seq++);

		noteBackImage.gameObject.SetActive(false);
		noteLastPangImage.gameObject.SetActive(false);
		// Unparented so the effect keeps its place; on low quality no effects play.
		touchEffect.transform.SetParent(null);
        if (GameLib.DynamicEnvironment.isQualityTypeCheck())
            return;
		touchEffect.SetActive(true);

		LeanTween.delayedCall(0.1f, ()=>
		{
			if(sockettingEffect != null)
				sockettingEffect.SetActive(true);
		});
	}

	public void SetCombo()
	{
		isComboNote = true;
	}
}
