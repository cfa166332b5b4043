/*
 * Loops a fill animation on this object's Image: it fills counter-clockwise from fromValue to
 * toValue, runs clockwise back, waits, and repeats. Enabling it stops the parent grade's own
 * effect, and Update restarts the loop whenever any of the four tuning fields changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarCanvasGradeLight : MonoBehaviour
{
	public int fillMethod;
	public int fillOrigin;
	[Range(0, 1)]
	public float fromValue;
	[Range(0, 1)]
	public float toValue;
	public float moveTime, waitTime;

	Image imgGradeLight;

	/// <summary>
	/// Last-applied values; they start at zero, so nonzero settings also restart the loop on the
	/// first frame.
	/// </summary>
	float fromValueCompare;
	float toValueCompare;
	float moveTimeCompare;
	float waitTimeCompare;

	void OnEnable(){
		imgGradeLight = GetComponent<Image>();
		AvatarCanvasGrade grade = transform.parent.GetComponent<AvatarCanvasGrade>();

		// Without both components, an alert is shown and no tween starts.
		if(imgGradeLight==null || grade==null){ UISceneController.Instance.AlertBox( AlertBox.AlertParam.alertParam_confirm_700_400.SetContents("Avatar-Avatar_Canvas-grade-ico_grade_f 에 붙여 테스트 하는 스크립트입니다.") ); return; }
		grade.StopEffect();

		RunEffect();
	}

	void OnDisable(){
		LeanTween.cancel(gameObject);
	}

	void Update(){
		if(fromValue!=fromValueCompare || toValue!=toValueCompare || moveTime!=moveTimeCompare || waitTime!=waitTimeCompare){
			LeanTween.cancel(gameObject);
			fromValueCompare = fromValue;
			toValueCompare = toValue;
			moveTimeCompare = moveTime;
			waitTimeCompare = waitTime;
			RunEffect();
		}
	}

	void RunEffect(){
		// Copied from the Image each cycle so the inspector shows the current fill settings.
		fillMethod = (int)imgGradeLight.fillMethod;
		fillOrigin = imgGradeLight.fillOrigin;

		imgGradeLight.fillClockwise = false;
		LeanTween.value( gameObject, new System.Action<float>(UpdateFillAmount), fromValue, toValue, moveTime ).setOnComplete( cbs );
	}
	void UpdateFillAmount( float pValue ){
		imgGradeLight.fillAmount = pValue;
	}

	void cbs(){
		imgGradeLight.fillClockwise = true;
		LeanTween.value( gameObject, new System.Action<float>(UpdateFillAmount), toValue, fromValue, moveTime ).setOnComplete(cbt);
	}

	void cbt(){
		// Every tween is tied to gameObject, so one cancel stops the whole chain.
		LeanTween.delayedCall( gameObject, waitTime, RunEffect );
	}
}
