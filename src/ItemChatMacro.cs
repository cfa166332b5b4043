/*
 * Controls one chat macro slot: a locked slot shows the VIP level that opens it, and an open slot
 * shows and edits a message and a motion icon. OnUpdate fills the slot and, only when it is open,
 * wires the buttons and the input field. The select, motion and edit paths report back through the
 * three listeners registered beforehand, each tagged with the slot Index set in OnUpdate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemChatMacro : ScrollItem
{
	/// <summary> 매크로 오픈시 콜백 </summary>
	public delegate void OnSelectMacro(string msg, string motion);
	/// <summary> 매크로 등록시 콜백 </summary>
	public delegate void OnComleteSetMacro(int idx, string msg);
	/// <summary> 모션창 여는버튼 눌렀을때 콜백 </summary>
	public delegate void OnOpenMotion(int idx);

	private ItemChatMacro.OnSelectMacro selectCallBack;
	private ItemChatMacro.OnComleteSetMacro setMacroCallback;
	private ItemChatMacro.OnOpenMotion openMotionCallback;

    public UnityEngine.Texture texNoMacro;
    public NInputFieldCtrl inputCtrl;
    public GameObject lockObj;
    public GameObject unlockObj;
	public Button btnMacro;
	public Button btnMotion;
	public Button btnSelect;
	public RawImage imgMotion;
	public Text txtOpenVipLv;
	public Image imgMacroNum;

	private string motionID = string.Empty;

	public void SetSelectListener(ItemChatMacro.OnSelectMacro callback)
	{
		selectCallBack = callback;
	}
	public void SetMacroListener(ItemChatMacro.OnComleteSetMacro callback)
	{
		setMacroCallback = callback;
	}
	public void SetOpenMotionListener(ItemChatMacro.OnOpenMotion callback)
	{
		openMotionCallback = callback;
	}


	public void OnUpdate(Sprite sprNumber, bool isOpen, int idx, string msg, string pMotionID)
	{
		if(isOpen)
		{
			lockObj.SetActive(false);
			unlockObj.SetActive(true);
		}
		else
		{
			lockObj.SetActive(true);
			unlockObj.SetActive(false);

			// Slots are looked up as 1-based, so the slot at index 0 asks for slot 1.
			int openLV = GameLib.VipHelper.GetMacroSlotVipLv(idx + 1);
			int maxLv = UISceneController.Instance.chatRefer.vipLvIcons.Length;

			int tLvl;
			// A level outside 0 to the icon count falls back to 0. For example, with 10 icons, a
			// level of 3 stays 3, while 12 or -1 becomes 0.
			if(openLV <= maxLv)
			{
				if(0 <= openLV)
				{
					tLvl = openLV;
				}
				else
				{
					tLvl = 0;
				}
			}
			else
			{
				tLvl = 0;
			}
			txtOpenVipLv.text = string.Format(GameLib.NetTable.GetUITxt("mycody_viplevel"), GameLib.VipHelper.GetVipName(tLvl), GameLib.VipHelper.GetVipNameIdx(tLvl));
		}

		// Index is set for locked slots too, but the message, motion and listeners are only
		// refreshed for open slots.
		this.Index = idx;
		if(isOpen)
		{
			this.motionID = pMotionID;
			inputCtrl.text = string.IsNullOrEmpty(msg) ? string.Empty : msg;
			imgMacroNum.sprite = sprNumber;
			SetInteraction();
			UpdateMotionImage(pMotionID);
		}
	}

	private void SetInteraction()
	{
		// Listeners are cleared before they are added, so calling OnUpdate again on a reused item
		// does not stack handlers.
		btnSelect.onClick.RemoveAllListeners();
		btnSelect.onClick.AddListener(ClickEventOpenMacro);
		btnMacro.onClick.RemoveAllListeners();

		btnMacro.onClick.AddListener(ClickEventMacro);
		btnMotion.onClick.RemoveAllListeners();
		btnMotion.onClick.AddListener(ClickEventOpenMotion);
		inputCtrl.SetCompleteTextListenner(OnCallbackTextResult);
	}

	private void UpdateMotionImage(string pMotionID)
	{
		// An empty or null motion id shows texNoMacro; otherwise the icon is loaded from the
		// motion table entry's key.
		if (!string.IsNullOrEmpty(pMotionID))
		{
			var motionParam = NetTable.GetMotionParam(pMotionID);
			string url = UIHelper.GetIconPath(UIHelper.ICO.emotion, motionParam.motion_key);

			imgMotion.texture = ResourceManager.LoadTextureICO(url);
		}
		else
		{
			imgMotion.texture = texNoMacro;
		}
	}

	private void ClickEventOpenMacro()
    {
		if (this.selectCallBack != null)
		{
			this.selectCallBack(inputCtrl.text, motionID);
		}
	}
	private void ClickEventMacro()
	{
		// The field is enabled, given focus and sent a simulated click so that editing starts;
		// OnCallbackTextResult disables it again.
		this.inputCtrl.enabled = true;
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputCtrl.gameObject, null);
		inputCtrl.OnPointerClick(null);
	}

	private void ClickEventOpenMotion()
	{
		if (this.openMotionCallback != null)
		{
			this.openMotionCallback(this.Index);
		}
	}
    
	private void OnCallbackTextResult(string msg)
	{
		inputCtrl.enabled = false;
		if(this.setMacroCallback != null)
		{
			// The banned-word filter and the write-back to the field run only when a listener is
			// registered; the filtered text, not the raw text, is reported.
			inputCtrl.text = FilterHelper.ReplaceBanword(inputCtrl.text, FilterHelper.FilterType.CHAT);
			this.setMacroCallback(this.Index, inputCtrl.text);
		}
	}
}
