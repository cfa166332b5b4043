/*
 * Shows a combo bubble reading "x" plus the combo count at a given position, then after a short
 * delay raises it and plays either its own burst effects or a shared last-pang effect, and hides
 * everything about 1.2 seconds after the call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicStation_Bubble_Combo : MonoBehaviour {
	public Image comboIcon;
	public Text comboText;

	public GameObject effPang;
	public GameObject effFire;
	
	public void Show(Sprite pComboNoteSprite, int pComboCount, Vector3 pSpwanPos, int pLastPangCount, GameObject pEffLastPang, GameObject[] pEffLastPangFire)
	{
		comboIcon.sprite = pComboNoteSprite;
		comboText.text = string.Format("x{0}", pComboCount);
		transform.position = pSpwanPos;

		// The bubble stays inactive for 0.2 seconds, then floats 0.5 units up over 0.3 seconds.
		LeanTween.delayedCall(0.2f, ()=>{
			this.gameObject.SetActive(true);

            LeanTween.move(this.gameObject, pSpwanPos + new Vector3(0, 0.5f, 0), 0.3f);

            bool isLowQuality = GameLib.DynamicEnvironment.isQualityTypeCheck();

			// Fire effects are shown only when the quality check returns false.
			if(pLastPangCount>0)
			{
				for (int i = 0; i < pEffLastPangFire.Length; i++)
				{
					pEffLastPangFire[i].gameObject.SetActive(!isLowQuality);
				}	

				pEffLastPang.transform.position = effPang.transform.position + new Vector3(0, 0.6f, 0);
				pEffLastPang.SetActive(true);
			}
			else
			{
				effFire.SetActive(!isLowQuality);
				effPang.SetActive(true);
			}

			// pEffLastPang is switched off here even when pLastPangCount was zero, so it must be
			// non-null on every call.
			LeanTween.delayedCall(1f, ()=>{
				effPang.SetActive(false);
				
				pEffLastPang.SetActive(false);
				
				Hide();
			});
		});
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
