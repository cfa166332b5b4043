/*
 * Lists global board posts in a scroll grid after filtering them, and opens a picture viewer or a
 * report popup from that list. SetData rebuilds the filtered list, hands it to the grid and then
 * wires the picture button. The picture viewer receives the same filtered list. Each kept post is
 * wrapped together with a flag that records whether message filtering marked it as cut off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.NetData;

public partial class ChatSignBoardReview : ChatPopBase
{
	public ChatRefer chatRefer;
	public Button btnClose;
	public Button btnPicture;

	public ExtendScrollChatBillBoard grid;

	private List<FilterGlobalBoard> filterGlobalList = new List<FilterGlobalBoard>();

	public partial class FilterGlobalBoard
	{
		public bool bCutoff;
		private GlobalBoardObj boardObj;

		public FilterGlobalBoard(GlobalBoardObj pBoardObj, bool pCutoff)
		{
			boardObj = pBoardObj;
			bCutoff = pCutoff;
		}

		public GlobalBoardObj GetGlobalBoard()
		{
			return boardObj;
		}
	}

	public override void OnEnter()
	{
		gameObject.SetActive(true);
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(OnPopupClose);
	}

	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}

	public void SetData(List<GlobalBoardObj> list)
	{
		// Clearing first means each call replaces the previous contents rather than appending to
		// them.
		filterGlobalList.Clear();

		for (int i = 0; i < list.Count; ++i)
		{
			// The current user's own posts skip filtering and are kept unflagged.
			if (GameLib.NetManager.user.nickname.Equals(list[i].nickname))
			{
				filterGlobalList.Add(new FilterGlobalBoard(list[i], false));
				continue;
			}

			FilterHelper.CutoffType type = FilterHelper.IsContainCutoffList(list[i].nickname, list[i].message);
			// Cutoff types other than NONE and MESSAGE drop the post. A MESSAGE post is kept,
			// flagged as cut off, only when IsSignUserBanWord returns true; otherwise it is
			// dropped too.
			switch (type)
			{
				case FilterHelper.CutoffType.NONE:
					filterGlobalList.Add(new FilterGlobalBoard(list[i], false));
					break;

				case FilterHelper.CutoffType.MESSAGE:
					if (FilterHelper.IsSignUserBanWord())
					{
						filterGlobalList.Add(new FilterGlobalBoard(list[i], true));
					}
					break;
			}
		}
		
		grid.SetCondition(filterGlobalList, this);
		grid.Init(true);

		btnPicture.onClick.RemoveAllListeners();
		btnPicture.onClick.AddListener(OnPicture);
	}

	private void OnPopupClose()
	{
		chatRefer.ClosePopup();
	}
	
	private void OnPicture()
	{
		ChatViewPicture viewPop = UISceneController.Instance.chatRefer.OpenChatPopup<ChatViewPicture>(PopAlign.Center);
		if (viewPop != null)
		{
			viewPop.OnInit(filterGlobalList, -1);
		}
	}
	
	public void OpenDeclarationPopup(long pSeq, string pNickname)
	{
		ChatSignBoardDeclaration report = chatRefer.OpenChatPopup<ChatSignBoardDeclaration>(PopAlign.Left);
		if (report != null)
		{
			// The two-argument overload opens the popup in board-report mode.
			report.SetData(pSeq, pNickname);
		}
	}
}
