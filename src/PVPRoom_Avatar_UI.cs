/*
 * Drives the avatar slots of a PVP room UI: per-slot buttons, per-slot element panels, and a
 * wedding effect that travels between two slot pivots. Each button forwards its slot, 1-based, to
 * a caller-supplied delegate, mostly after a permission check through onValidFun. The element
 * panels are toggled by UpdateUI_UserElement. UpdateUI_SendEffect maps the couple level to prefabs
 * and a motion type, then runs ShowWeddingEffect as a coroutine. The bShowEft, sendEffectObj,
 * rcvEffectObj and effectRoutine fields are shared by that path and by OnDisable. Init must run
 * before the buttons respond and before pivot points get their vertical offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPRoom_Avatar_UI : BaseRoomAvatar_UI<PVPRoom.PVP_PlayerInfo>
{
	public GameObject[] weddingEffectSends;

	public GameObject[] weddingEffectRcvs;

	public UnityEngine.GameObject[] elements;

	public UnityEngine.UI.Button[] btnSlotLock;

	public UnityEngine.UI.Button[] btnUserDetail;

	public UnityEngine.UI.Button[] btnUserKick;

	public UnityEngine.UI.Button[] btnUserAdd;

	public UnityEngine.UI.Button[] btnMasterMandate;

	public UnityEngine.UI.Button[] btnOpenElement;

	public UnityEngine.UI.Button[] btnEffect;

	public Transform effectParent;

	private UnityEngine.GameObject sendEffectObj;

	private UnityEngine.GameObject rcvEffectObj;

	private Coroutine effectRoutine;

	/// <summary>
	/// True while ShowWeddingEffect is running; UpdateUI_SendEffect and the effect buttons ignore
	/// requests while it is set.
	/// </summary>
	protected bool bShowEft;

	/// <summary>
	/// Half the world-space height of the first effect pivot, measured in Init and added to each
	/// pivot's y so the effect path is lifted by that amount; it stays 0 until Init runs.
	/// </summary>
	private float valueAnchorChange = 0f;

	public BaseRoom.OnClickedFunAvatarUI onSlotLockFun;

	public BaseRoom.OnClickedFunAvatarUI onOpenElmentFun;

	public BaseRoom.OnClickedFunAvatarUI onUserAddFun;

	public BaseRoom.OnClickedFunAvatarUI onUserKickFun;

	public BaseRoom.OnClickedFunAvatarUI onOpenDetailFun;

	public BaseRoom.OnClickedFunAvatarUI onWeddingEffectFun;

	public BaseRoom.OnClickedFunAvatarUI onMasterMandateFun;

	public BaseRoom.OnValidPermissionFun onValidFun;

	public bool IsShowEffect
	{
		get
		{
			return bShowEft;
		}
	}

	/// <summary>
	/// Chosen by CalcWeddingEffect; it decides which instances are shown and whether the send
	/// object moves in a straight line, along a curve, or not at all.
	/// </summary>
	public enum EFFECT_TYPE
	{
		NONE = 0,
		RCV_ONLY = 1,
		BOTH = 2,
		LINEAR = 3,
		CURVE = 4
	}

	/// <summary>
	/// Stops a running effect, cancels tweens, destroys both instances and clears the flag, so the
	/// next effect can start after re-enabling; any exception during teardown is swallowed.
	/// </summary>
	protected override void OnDisable()
	{
		if (elements == null)
		{
			return;
		}
		try
		{
			if (effectRoutine != null)
			{
				base.StopCoroutine(effectRoutine);
			}
			if (sendEffectObj != null)
			{
				LeanTween.cancel(sendEffectObj);
				UnityEngine.Object.DestroyImmediate(sendEffectObj);
			}
			sendEffectObj = null;
			if (rcvEffectObj != null)
			{
				LeanTween.cancel(rcvEffectObj);
				UnityEngine.Object.DestroyImmediate(rcvEffectObj);
			}
			rcvEffectObj = null;
			bShowEft = false;
			// Closes every element panel so the UI comes back with no panel open.
			UpdateUI_UserElementEnforceClose();
		}
		catch (Exception)
		{
		}
	}

	public override void Init()
	{
		// Listeners are removed before they are added, so calling Init again does not stack
		// duplicate click handlers.
		SetBtnActionClear();
		SetBtnAction();
		base.Init();
		Vector3[] corners = new Vector3[4];
		objEffectPivot[0].GetComponent<RectTransform>().GetWorldCorners(corners);
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners[1].y -
		// corners[0].y is the world height; for example, a height of 1.2 gives an offset of 0.6.
		valueAnchorChange = (corners[1].y - corners[0].y) / 2f;
	}

	private void SetBtnActionClear()
	{
		// Bounded by btnOpenElement.Length, so every other button array must be at least that
		// long.
		for (int i = 0; i < btnOpenElement.Length; i++)
		{
			btnSlotLock[i].onClick.RemoveAllListeners();
			btnUserDetail[i].onClick.RemoveAllListeners();
			btnUserKick[i].onClick.RemoveAllListeners();
			btnUserAdd[i].onClick.RemoveAllListeners();
			btnOpenElement[i].onClick.RemoveAllListeners();
			btnEffect[i].onClick.RemoveAllListeners();
			btnMasterMandate[i].onClick.RemoveAllListeners();
		}
	}

	private void SetBtnAction()
	{
		for (int i = 0; i < btnOpenElement.Length; i++)
		{
			int pIdx = i;
			// Each SetBtn method's lambda captures its own idx parameter and reports idx + 1, so
			// delegates receive 1-based slot numbers.
			SetBtn_Lock(pIdx);
			SetBtn_UserKick(pIdx);
			SetBtn_OpenElement(pIdx);
			SetBtn_UserAdd(pIdx);
			SetBtn_UserDetail(pIdx);
			SetBtn_SendEffect(pIdx);
			SetBtn_MasterMandate(pIdx);
		}
	}

	private void SetBtn_Lock(int idx)
	{
		btnSlotLock[idx].onClick.AddListener(() =>
		{
			// The permission check passes true for lock, kick and mandate and false for add,
			// detail and effect; if onValidFun is unset, isValid stays false and the action never
			// fires.
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(true, null);
			}
			if (onSlotLockFun != null && isValid)
			{
				onSlotLockFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_OpenElement(int idx)
	{
		btnOpenElement[idx].onClick.AddListener(() =>
		{
			if (onOpenElmentFun != null)
			{
				onOpenElmentFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_UserAdd(int idx)
	{
		btnUserAdd[idx].onClick.AddListener(() =>
		{
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(false, null);
			}
			if (onUserAddFun != null && isValid)
			{
				onUserAddFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_UserKick(int idx)
	{
		btnUserKick[idx].onClick.AddListener(() =>
		{
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(true, null);
			}
			if (onUserKickFun != null && isValid)
			{
				onUserKickFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_SendEffect(int idx)
	{
		btnEffect[idx].onClick.AddListener(() =>
		{
			// Clicks are dropped while an effect is playing, which prevents overlapping instances.
			if (bShowEft)
			{
				return;
			}
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(false, null);
			}
			if (onWeddingEffectFun != null && isValid)
			{
				onWeddingEffectFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_UserDetail(int idx)
	{
		btnUserDetail[idx].onClick.AddListener(() =>
		{
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(false, null);
			}
			if (onOpenDetailFun != null && isValid)
			{
				onOpenDetailFun((uint)(idx + 1));
			}
		});
	}

	private void SetBtn_MasterMandate(int pIdx)
	{
		btnMasterMandate[pIdx].onClick.AddListener(() =>
		{
			bool isValid = false;
			if (onValidFun != null)
			{
				isValid = onValidFun(true, null);
			}
			if (onMasterMandateFun != null && isValid)
			{
				// Mandate first raises onOpenElmentFun for the same slot, then onMasterMandateFun.
				if (onOpenElmentFun != null)
				{
					onOpenElmentFun((uint)(pIdx + 1));
				}
				onMasterMandateFun((uint)(pIdx + 1));
			}
		});
	}

	/// <summary>
	/// pSlot is a 0-based array index here. The requested slot's panel is toggled and every other
	/// panel is closed; if panel 2 is open, calling with pSlot 2 closes all panels.
	/// </summary>
	public void UpdateUI_UserElement(int pSlot, bool pIsSelf, bool pIsMaster, bool pIsCouple, bool pAddable, int pCoupleLvl, bool pIsQuite)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			bool active = pSlot == i;
			if (active && elements[i].activeSelf)
			{
				active = false;
			}
			elements[i].SetActive(active);
		}
		btnUserAdd[pSlot].gameObject.SetActive(!pIsQuite && !pIsSelf && pAddable);
		btnUserKick[pSlot].gameObject.SetActive(pIsMaster && !pIsSelf);
		btnMasterMandate[pSlot].gameObject.SetActive(pIsMaster && !pIsSelf && !pIsQuite);
		btnUserDetail[pSlot].gameObject.SetActive(!pIsQuite);
		// The effect button needs a couple level above 3, which matches CalcWeddingEffect, where
		// only levels 4 to 14 produce an effect.
		btnEffect[pSlot].gameObject.SetActive(!pIsQuite && pIsCouple && !pIsSelf && pCoupleLvl > 3);
	}

	/// <summary>
	/// -1 closes every panel, skipping null entries; any other value closes only that index, with
	/// no bounds or null check.
	/// </summary>
	public void UpdateUI_UserElementEnforceClose(int pSlot = -1)
	{
		if (pSlot == -1)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				if (elements[i] != null)
				{
					elements[i].SetActive(false);
				}
			}
		}
		else
		{
			elements[pSlot].SetActive(false);
		}
	}

	/// <summary>
	/// Slots here are 1-based, as GetPivotVector subtracts 1. The method returns early if an effect
	/// is running or either slot falls outside objEffectPivot. An index of -1 or one out of range
	/// leaves that prefab null, so that instance is not created.
	/// </summary>
	public void UpdateUI_SendEffect(int pCoupleLvl, int pSendSlot, int pRcvSlot)
	{
		if (bShowEft)
		{
			return;
		}
		Vector3[] pivotVector = GetPivotVector(pSendSlot, pRcvSlot);
		if (pivotVector == null)
		{
			return;
		}
		CalcWeddingEffect(pCoupleLvl, out var pGiveIdx, out var pRcvIdx, out var pType);
		GameObject sendPrefab = null;
		GameObject rcvPrefab = null;
		if (pGiveIdx >= 0 && pGiveIdx < weddingEffectSends.Length)
		{
			sendPrefab = weddingEffectSends[pGiveIdx];
		}
		if (pRcvIdx >= 0 && pRcvIdx < weddingEffectRcvs.Length)
		{
			rcvPrefab = weddingEffectRcvs[pRcvIdx];
		}
		if (sendPrefab != null)
		{
			sendEffectObj = UnityEngine.Object.Instantiate(sendPrefab, effectParent);
		}
		if (rcvPrefab != null)
		{
			rcvEffectObj = UnityEngine.Object.Instantiate(rcvPrefab, effectParent);
		}
		float defaultTime;
		// Base durations are 0 for NONE, 1 second for CURVE and 0.5 seconds otherwise;
		// GetAnimationTime then scales them.
		if (pType == EFFECT_TYPE.NONE)
		{
			defaultTime = 0f;
		}
		else if (pType == EFFECT_TYPE.CURVE)
		{
			defaultTime = 1f;
		}
		else
		{
			defaultTime = 0.5f;
		}
		float animationTime = GetAnimationTime(defaultTime, pSendSlot, pRcvSlot);
		// For NONE the coroutine exits at once and bShowEft stays false.
		effectRoutine = StartCoroutine(ShowWeddingEffect(pType, animationTime, pivotVector));
	}

	/// <summary>
	/// Builds four points: start, two points at one third and two thirds of the straight line
	/// (shifted -0.7 and +0.7 in y), then end, with z forced to 0. With start (0,0) and end (3,0),
	/// stepX is 1 and the middle points are (1,-0.7) and (2,0.7).
	/// </summary>
	private Vector3[] GetPivotVector(int pSendSlot, int pRcvSlot)
	{
		int sendIdx = pSendSlot - 1;
		int rcvIdx = pRcvSlot - 1;
		if (sendIdx < 0 || sendIdx >= objEffectPivot.Length)
		{
			return null;
		}
		if (rcvIdx < 0 || rcvIdx >= objEffectPivot.Length)
		{
			return null;
		}
		Vector3 pivotPosition = objEffectPivot[sendIdx].transform.position;
		Vector3 startPoint = new Vector3(pivotPosition.x, pivotPosition.y + valueAnchorChange, 0f);
		pivotPosition = objEffectPivot[rcvIdx].transform.position;
		Vector3 endPoint = new Vector3(pivotPosition.x, pivotPosition.y + valueAnchorChange, 0f);
		float stepX = endPoint.x - startPoint.x;
		float stepY = endPoint.y - startPoint.y;
		stepX /= 3f;
		stepY /= 3f;
		Vector3 firstControl = new Vector3(startPoint.x + stepX, startPoint.y + stepY - 0.7f, 0f);
		Vector3 secondControl = new Vector3(startPoint.x + stepX * 2f, startPoint.y + stepY * 2f + 0.7f, 0f);
		return new Vector3[4] { startPoint, firstControl, secondControl, endPoint };
	}

	/// <summary>
	/// Lengthens travel for the slot pairs listed in both directions: 1 and 4, and 2 and 3, take
	/// ×1.5; 3 and 4 take ×2. Any other pair keeps the base time; for example, CURVE from slot 3 to
	/// slot 4 becomes 2 seconds.
	/// </summary>
	private float GetAnimationTime(float pDefaultTime, int pSendSlot, int pRcvSlot)
	{
		float animationTime = pDefaultTime;
		if (pSendSlot == 1 && pRcvSlot == 4)
		{
			animationTime *= 1.5f;
		}
		else if (pSendSlot == 2 && pRcvSlot == 3)
		{
			animationTime *= 1.5f;
		}
		else if (pSendSlot == 3)
		{
			if (pRcvSlot == 2)
			{
				animationTime *= 1.5f;
			}
			else if (pRcvSlot == 4)
			{
				animationTime *= 2f;
			}
		}
		else if (pSendSlot == 4)
		{
			if (pRcvSlot == 1)
			{
				animationTime *= 1.5f;
			}
			else if (pRcvSlot == 3)
			{
				animationTime *= 2f;
			}
		}
		return animationTime;
	}

	/// <summary>
	/// Levels 4 to 14 map to prefab indices and a motion type; any other level yields NONE with
	/// both indices at -1. A give index of -1 means no send prefab.
	/// </summary>
	private void CalcWeddingEffect(int pCoupleLvl, out int pGiveIdx, out int pRcvIdx, out EFFECT_TYPE pType)
	{
		switch (pCoupleLvl)
		{
		case 4:
		case 5:
			pType = EFFECT_TYPE.RCV_ONLY;
			pGiveIdx = -1;
			pRcvIdx = 0;
			break;
		case 6:
		case 7:
			pType = EFFECT_TYPE.CURVE;
			pGiveIdx = 0;
			pRcvIdx = 0;
			break;
		case 8:
		case 9:
			pType = EFFECT_TYPE.LINEAR;
			pGiveIdx = 1;
			pRcvIdx = 0;
			break;
		case 10:
		case 11:
			pType = EFFECT_TYPE.CURVE;
			pGiveIdx = 2;
			pRcvIdx = 1;
			break;
		case 12:
		case 13:
		case 14:
			pType = EFFECT_TYPE.BOTH;
			pGiveIdx = 3;
			pRcvIdx = 2;
			break;
		default:
			pType = EFFECT_TYPE.NONE;
			pGiveIdx = -1;
			pRcvIdx = -1;
			break;
		}
	}

	/// <summary>
	/// Expects rcvEffectObj to exist for every non-NONE type and sendEffectObj for LINEAR, CURVE
	/// and BOTH. It waits for the motion to finish, holds for 2 seconds (2.5 for BOTH), destroys
	/// both instances and clears bShowEft.
	/// </summary>
	private IEnumerator ShowWeddingEffect(EFFECT_TYPE pType, float pAniTime, Vector3[] pPivotList)
	{
		if (pType == EFFECT_TYPE.NONE)
		{
			yield break;
		}
		bShowEft = true;
		bool bFinish = false;
		float extraWait = 0f;
		Vector3 startPos = pPivotList[0];
		Vector3 endPos = pPivotList[pPivotList.Length - 1];
		if (pType != EFFECT_TYPE.RCV_ONLY)
		{
			sendEffectObj.transform.position = startPos;
		}
		rcvEffectObj.transform.position = endPos;
		// For LINEAR and CURVE, the receive effect stays hidden until the tween's completion
		// callback shows it at the end point.
		rcvEffectObj.SetActive(false);
		switch (pType)
		{
		case EFFECT_TYPE.LINEAR:
			sendEffectObj.transform.LookAt(endPos, Vector3.up);
			sendEffectObj.transform.Rotate(0f, 90f, 0f);
			LeanTween.move(sendEffectObj, endPos, pAniTime).setOnComplete(() =>
			{
				bFinish = true;
				sendEffectObj.SetActive(false);
				rcvEffectObj.SetActive(true);
			});
			break;
		case EFFECT_TYPE.CURVE:
			LeanTween.move(sendEffectObj, new LTBezierPath(pPivotList), pAniTime).setOnComplete(() =>
			{
				bFinish = true;
				sendEffectObj.SetActive(false);
				rcvEffectObj.SetActive(true);
			});
			break;
		case EFFECT_TYPE.RCV_ONLY:
			rcvEffectObj.SetActive(true);
			bFinish = true;
			break;
		case EFFECT_TYPE.BOTH:
			sendEffectObj.SetActive(true);
			rcvEffectObj.SetActive(true);
			extraWait = 0.5f;
			bFinish = true;
			break;
		}
		// Polls once per frame until a tween completion callback sets bFinish; the non-moving
		// types set it immediately.
		while (!bFinish)
		{
			yield return WaitSecond.EndOfFrame;
		}
		yield return WaitSecond.Get(2f + extraWait);
		if (sendEffectObj != null)
		{
			UnityEngine.Object.DestroyImmediate(sendEffectObj);
			sendEffectObj = null;
		}
		if (rcvEffectObj != null)
		{
			UnityEngine.Object.DestroyImmediate(rcvEffectObj);
			rcvEffectObj = null;
		}
		bShowEft = false;
	}
}
