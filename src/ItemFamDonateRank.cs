/*
 * Fills one donation ranking row with grade icon, nickname decoration, level, name, coin amount
 * and avatar. It shows the rank as a sprite or as text, and wires the info button to the detail
 * callback with the ranker's user_seq.
 */
using GameLib;
using UnityEngine;

public class ItemFamDonateRank : ScrollItem
{
	/// <summary>
	/// The callback is read at click time, so it may be set before or after OnUpdate.
	/// </summary>
	private PopFamDonateRank.OnUserDetailCalback onDetailCallback;

	public Gradation gradationNickName;

	public UnityEngine.UI.Image imgGrade;

	public UnityEngine.UI.Image imgRank;

	public UnityEngine.UI.Text txtRank;

	public UnityEngine.UI.Text txtLv;

	public UnityEngine.UI.Text txtName;

	public UnityEngine.UI.Text txtFCoin;

	public UnityEngine.UI.Button btnUserInfo;

	public AvatarThumb avatarThumb;

	public void SetDetailListener(PopFamDonateRank.OnUserDetailCalback pCallback)
	{
		onDetailCallback = pCallback;
	}

	public void OnUpdate(NetData.FamDonateRanker.RankInfo pRanker, Sprite pSprRank)
	{
		string iconPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pRanker.grade.ToString());
		imgGrade.sprite = ResourceManager.LoadSpriteICO(iconPath);
		gradationNickName.Init(pRanker.deco);
		txtLv.text = string.Format(NetTable.GetUITxt("common_level"), pRanker.lvl);
		txtName.text = pRanker.nickname;
		txtFCoin.text = string.Format(NetTable.GetUITxt("fam_benefit_donation_rank"), pRanker.fc);
		avatarThumb.SetData(pRanker.sex, pRanker.w, pRanker.f, pRanker.photo, false);
		// A supplied sprite replaces the numeric rank text. Exactly one of the two objects ends up
		// active.
		bool hasRankSprite = pSprRank != null;
		if (hasRankSprite)
		{
			imgRank.sprite = pSprRank;
		}
		else
		{
			txtRank.text = string.Format(NetTable.GetUITxt("wonderful_rank"), pRanker.rank);
		}
		imgRank.gameObject.SetActive(hasRankSprite);
		txtRank.gameObject.SetActive(!hasRankSprite);
		// Clearing the listeners first means repeated updates of the same row leave one listener,
		// bound to the latest ranker.
		btnUserInfo.onClick.RemoveAllListeners();
		btnUserInfo.onClick.AddListener(delegate
		{
			if (onDetailCallback != null)
			{
				onDetailCallback(pRanker.user_seq);
			}
		});
	}
}
