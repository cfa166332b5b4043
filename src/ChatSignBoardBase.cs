/*
 * Shows chat billboard messages as coloured text that fades in, scrolls across its mask when too
 * wide, and fades out on a fixed timeline run by the MoveBillBoard coroutine. A message that
 * arrives while one is playing is queued, and the coroutine shows the next one after it finishes.
 * InitBillBoard must run before any message is shown, because it caches the mask transform and
 * wires the sign board and picture buttons. The picture button appears only for messages with a
 * positive image index and opens the board history at that index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using GameLib;
using static GameLib.NetData;

public class ChatSignBoardBase : UIBehaviour
{
	public enum AnimationStat
	{
		NONE,
		ALPHA_IN,
		ALPHA_OUT,
		MOVE,
	}

	private struct SingBoardInfo
	{
		public string colorTag;
		public string ment;
		public int ImageIdx;

		public SingBoardInfo(string pColor, string pMent, int pIdx)
		{
			colorTag = pColor;
			ment = pMent;
			ImageIdx = pIdx;
		}
	}

	//인스펙터 설정
	public ChatRefer chatRefer;

	//공통으로 쓰이는 리소스
	public Sprite billBoardOn;
	public Sprite billBoardOn_Observer;
	public Sprite billBoardOff;
	public Sprite billBoardOff_Observer;

	public Image billBoardBg;
	public Button btnSignBoard;
	public Button btnPicture;

	private RectTransform rectTransform = null;
	private RectTransform maskRectTransform = null;

	/// <summary>
	/// Set true only after the coroutine's 0.1 s delay, so a message arriving during that delay
	/// restarts the animation instead of being queued.
	/// </summary>
	private bool bMoveBillBoard = false;
	/// <summary>
	/// Timeline in seconds: fade in from 0 to 0.5, scroll from 2 to 6, fade out from 7, loop ends
	/// at 8.
	/// </summary>
	private float totalAnimateTime = 8f;
	private float moveAnimationStartTime = 2f;
	private float moveAnimationEndTime = 6f;
	private float alpahAnimationTime = 0.5f;

	private float alphaInStartTime;
	private float alphaOutStartTime = 7f;
	
	private AnimationStat animStat = AnimationStat.NONE;

	private Queue<SingBoardInfo> reservedBoardMsg = new Queue<SingBoardInfo>();
	private int current_image_idx = 0;

	private float elapseTime;
	private float moveDistance;
	private Vector2 targetPosition;
	private Color txtColor;

	protected override void OnDisable()
	{
		base.OnDisable();
		StopAllCoroutines();
	}

	private void ResetBillBoard()
	{
		bMoveBillBoard = false;
		billBoardBg.sprite = billBoardOff;
		elapseTime = 0;
		txtBillBoard.text = string.Empty;
		reservedBoardMsg.Clear();
		// Stopping by name only affects coroutines started with the string overload, as every
		// start in this class is.
		StopCoroutine("MoveBillBoard");
	}

	/// <summary>
	/// Stretches the billboard to fill the parent, and resumes a running message from its current
	/// elapsed time rather than restarting it.
	/// </summary>
	public void InitBillBoard(RectTransform parent)
	{
		rectTransform = GetComponent<RectTransform>();
		rectTransform.SetParent(parent);
		rectTransform.anchorMax = Vector2.one;
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.pivot = parent.pivot;
		rectTransform.anchoredPosition = Vector2.zero;
		rectTransform.sizeDelta = Vector2.zero;
		rectTransform.localScale = Vector3.one;
		rectTransform.localRotation = Quaternion.identity;
		// The text's parent acts as the mask, and its width limits how far the text scrolls.
		maskRectTransform = txtBillBoard.transform.parent.GetComponent<RectTransform>();
		if (bMoveBillBoard)
		{
			StartCoroutine("MoveBillBoard", current_image_idx);
			billBoardBg.sprite = (chatRefer.GetWindowType() != ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND) ? billBoardOn : billBoardOn_Observer;
		}
		else
		{
			billBoardBg.sprite = (chatRefer.GetWindowType() != ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND) ? billBoardOff : billBoardOff_Observer;
		}
		SetBtns();
	}

	private void SetBtns()
	{
		btnSignBoard.onClick.RemoveAllListeners();
		btnSignBoard.onClick.AddListener(() =>
			{
				if (GameLib.DynamicEnvironment.IsWorldServer == true)
				{
					UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_04"), null, null);
					return;
				}
				chatRefer.OpenChatPopup<ChatSignBoard>(ChatPopBase.PopAlign.Left);
            }
		);
		btnPicture.onClick.RemoveAllListeners();
		btnPicture.onClick.AddListener(() =>
			{
				// Fetches the board history first and opens the picture view only when the request
				// succeeds.
				NetManager.BoardHistoryRefresh(
					(pError, pList) =>
					{
						if (pError != NetManager.ErrorCode.Success)
						{
							return;
						}
						ChatViewPicture pClass = UISceneController.Instance.chatRefer.OpenChatPopup<ChatViewPicture>(ChatPopBase.PopAlign.Center);
						if (pClass != null)
						{
							pClass.OnInit(pList, current_image_idx);
						}
					}
				);
			}
		);
	}

	public void ShowBillBoardMessage(string colorTag, string str, int pImgIdx)
	{
		if (bMoveBillBoard)
		{
			// Queued messages are shown in arrival order.
			reservedBoardMsg.Enqueue(new SingBoardInfo(colorTag, str, pImgIdx));
		}
		else
		{
			current_image_idx = pImgIdx;

			SetBillBoard(colorTag, str);
			// Stopping first keeps a single animation running for the billboard.
			StopCoroutine("MoveBillBoard");
			StartCoroutine("MoveBillBoard", pImgIdx);
		}
	}

	private void SetBillBoard(string colorTag, string str)
	{
		ColorUtility.TryParseHtmlString(colorTag, out txtColor);
		// Alpha starts at zero so the fade in begins from invisible text.
		txtColor.a = 0;
		elapseTime = 0;
		txtBillBoard.color = txtColor;
		txtBillBoard.rectTransform.anchoredPosition = Vector2.one;
		txtBillBoard.text = str;
	}
	
	private void CalculateMoveDistance()
	{
		txtBillBoard.rectTransform.anchoredPosition = Vector2.zero;
		// Example: text 500 wide in a 300 wide mask gives a distance of 200 and a target of (-200,
		// 0). Text that fits gets a zero target and does not scroll.
		moveDistance = txtBillBoard.rectTransform.rect.width - maskRectTransform.rect.width;
		targetPosition = Vector2.zero;
		if (moveDistance > 0)
		{
			targetPosition = new Vector2(-moveDistance, 0);
		}
	}

	IEnumerator MoveBillBoard(int pImgIdx)
	{
		//시작 할때 한번
		yield return WaitSecond.Get(0.1f);
		CalculateMoveDistance();

		bMoveBillBoard = true;
		// An image index of 0 or less hides the picture button.
		btnPicture.gameObject.SetActive(pImgIdx > 0);

		billBoardBg.sprite = (chatRefer.GetWindowType() != ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND) ? billBoardOn : billBoardOn_Observer;

		//이펙트 끝날때 까지 루프
		while (elapseTime < totalAnimateTime)
		{
			elapseTime += Time.deltaTime;
			// Example: at 3 s the state is MOVE, at 6.5 s NONE so the text holds at its scrolled
			// position, and at 7.2 s ALPHA_OUT.
			if (elapseTime >= alphaInStartTime && elapseTime < alpahAnimationTime)
			{
				animStat = AnimationStat.ALPHA_IN;
			}
			else if (elapseTime >= moveAnimationStartTime && elapseTime < moveAnimationEndTime)
			{
				animStat = AnimationStat.MOVE;
			}
			else if (elapseTime >= alphaOutStartTime)
			{
				animStat = AnimationStat.ALPHA_OUT;
			}
			else
			{
				animStat = AnimationStat.NONE;
			}

			PlayAnimation();

			yield return null;
		}

		//끝
		//초기화
		bMoveBillBoard = false;
		btnPicture.gameObject.SetActive(false);

		//없으면 비운다.
		txtBillBoard.text = string.Empty;

		// After a 0.5 s pause the background switches off. bMoveBillBoard is already false by
		// then, so the dequeued message starts at once.
		yield return WaitSecond.Get(0.5f);

		//배경화면을 끈다.
		billBoardBg.sprite = (chatRefer.GetWindowType() != ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND) ? billBoardOff : billBoardOff_Observer;

		//남은게 있으면 보여준다.
		if (reservedBoardMsg.Count != 0)
		{
			SingBoardInfo pMsg = reservedBoardMsg.Dequeue();
			ShowBillBoardMessage(pMsg.colorTag, pMsg.ment, pMsg.ImageIdx);
		}
	}

	private void PlayAnimation()
	{
		float clampedRev = 0;
		float pLerpValue = 0;
		float pColorValue = 0;

		switch (animStat)
		{
			case AnimationStat.ALPHA_OUT:
				// Example: at 7.25 s the value is 0.25 / 0.5 = 0.5, giving alpha 0.5. Lerp clamps
				// its input, so alpha stays 0 after 7.5 s.
				clampedRev = (elapseTime - alphaOutStartTime) * 1.0f / (0.5f);
				pLerpValue = clampedRev;
				pColorValue = Mathf.Lerp(1f, 0f, pLerpValue);
				txtColor.a = pColorValue;
				txtBillBoard.color = txtColor;
				break;
			case AnimationStat.NONE:
				break;
			case AnimationStat.ALPHA_IN:
				// Uses the raw elapsed time, so at 0.25 s the alpha is 0.5.
				clampedRev = (elapseTime) * 1.0f / (0.5f);
				pLerpValue = clampedRev;
				pColorValue = Mathf.Lerp(0f, 1f, pLerpValue);
				txtColor.a = pColorValue;
				txtBillBoard.color = txtColor;
				break;
			case AnimationStat.MOVE:
				if (targetPosition != Vector2.zero)
				{
					// moveDistance cancels out, leaving (elapseTime - 2) / 4. At 4 s that is 0.5,
					// which puts the text halfway to its target.
					clampedRev = (elapseTime - 2) * moveDistance / (moveAnimationEndTime - moveAnimationStartTime);
					pLerpValue = clampedRev / moveDistance;
					txtBillBoard.rectTransform.anchoredPosition = Vector2.Lerp(Vector2.zero, targetPosition, pLerpValue);
				}
				else
				{
					txtBillBoard.rectTransform.anchoredPosition = Vector2.zero;
				}
				break;
		}
	}

	public void SetPictureBtnParent(Transform pParent = null)
	{
		// Passing null returns the button to the billboard itself.
		btnPicture.transform.SetParent(pParent == null ? transform : pParent);
	}

	public Text txtBillBoard;
}
