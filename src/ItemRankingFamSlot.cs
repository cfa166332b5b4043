/*
 * Renders one family ranking row: category text, level, name, points in a given key and color, and
 * a rank as a medal or placing text. It also shows mark icons built from a comma-separated mark
 * string. OnUpdate binds the detail button to the stored callback, so SetDetailListener must set
 * it for a click to report fam_seq.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemRankingFamSlot : ScrollItem
{
	private MainUIRankingList.OnFamDetailCallback onFamDetailCallback;
	
	public GameObject objDummyMark;
	public GameObject objMark;
	
	public Image imgRank;
	
	public Text txtRank;
	public Text txtPoint;

	public Text txtFamCategory;
	public Text txtFamLv;
	public Text txtFamNm;
	
	public Image[] imgMarks;
	
	public Button btnDetail;


	
	// ***********************************************************
	// Function
	// ***********************************************************
	public void SetDetailListener(MainUIRankingList.OnFamDetailCallback pCallback)
	{
		this.onFamDetailCallback = pCallback;
	}
	
	public void OnUpdate(string pStrPtPrefixKey, InQueryRankFam.Ranking pRankInfo, Sprite pSprRank, Color32 pointColor)
	{
		var rankData = pRankInfo;

		// Fam category
		txtFamCategory.text = FamHelper.GetFamCategoryText(rankData.ctg1, rankData.ctg2, rankData.ctg3, true);
		
		// Lv
		{
			this.txtFamLv.text = string.Format(NetTable.GetUITxt("common_level"), rankData.fam_lvl);
		}

		// Fam name
		this.txtFamNm.text = rankData.fam_nm;

		// Point
		{
			this.txtPoint.text = string.Format(NetTable.GetUITxt(pStrPtPrefixKey), rankData.pt);
			this.txtPoint.color = pointColor;
		}

		// Rank mark
		bool bIsExceptType = rankData.rank > 3;
		this.txtRank.gameObject.SetActive(bIsExceptType);
		this.imgRank.gameObject.SetActive(!bIsExceptType);
		
		if ( bIsExceptType == true )
		{
			this.txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), rankData.rank);
		}
		else
		{
			this.imgRank.sprite = pSprRank;
		}

		// Fam mark
		UpdateFamMark(rankData.fam_mark);
	
		// Detail btn event
		this.btnDetail.onClick.RemoveAllListeners();
		// The callback field is read at click time, so a later SetDetailListener call also changes
		// where buttons bound earlier report.
		this.btnDetail.onClick.AddListener( () => this.onFamDetailCallback?.Invoke(rankData.fam_seq) );
	}

	private void UpdateFamMark(string pStrMark)
	{
		// Each comma-separated part is one mark: part i is cast to MarkType i to build its icon
		// key. This means imgMarks needs at least as many entries as there are parts.
		var arrMark = pStrMark.Split(',');
		
		for (int i = 0; i < arrMark.Length; ++i)
		{
			FamHelper.MarkType mType = (FamHelper.MarkType)i;
			
			string strPath = UIHelper.GetObjectKeyWithUnderLine(mType.ToString(), arrMark[i]);
			
			strPath = UIHelper.GetIconPath(UIHelper.ICO.famMark, strPath);

			imgMarks[i].sprite = ResourceManager.LoadSpriteICO(strPath);
		}

		UpdateMarkStatus(arrMark);
	}
	private void UpdateMarkStatus(string[] pStrMarks)
	{
		int emptyCnt = 0;
		for ( int i = 0; i < pStrMarks.Length; ++i )
		{
			int result = 0;
			// A part counts as set only when it parses to a positive integer; "0", an empty part
			// or text hides that mark's image.
			bool isSuccess = int.TryParse(pStrMarks[i], out result) && result > 0;
			if ( isSuccess == false)
			{
				++emptyCnt;
			}
				
			this.imgMarks[i].gameObject.SetActive(isSuccess);
		}

		// The placeholder shows only when exactly three parts are empty: "0,0,0" shows
		// objDummyMark, while "0,0,1" shows objMark.
		bool isDummyMark = emptyCnt == 3;
			
		this.objMark.SetActive(!isDummyMark);
		this.objDummyMark.SetActive(isDummyMark);
	}
}
