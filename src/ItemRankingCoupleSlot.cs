/*
 * Renders one couple ranking row: both members' avatars, levels, nicknames, decorations and grade
 * icons. It then shows a rank as a medal image or placing text, points in a given text key and
 * color, per-member server badges on a world server, and a detail button. Index 0 of each array
 * field is the first member and index 1 the second, so every array needs at least two entries.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemRankingCoupleSlot : MonoBehaviour
{
	public Sprite sprServer1;
	public Sprite sprServer2;
	
	public Image imgRank;
	public Image imgServerC1;
	public Image imgServerC2;
	public Text txtPoint;
	public Text txtRank;
	public Button btnDetail;
	
	public Image[] imgGrade;
	public Text[] txtLevel;
	public Text[] txtNickName;
	public AvatarThumb[] avatarThumb;
	public Gradation[] gradationNickName;

	// ***********************************************************
	// Function
	// ***********************************************************
	public void OnUpdate(string strPtPrefixKey, InQueryRankCP.Ranking rankData, Sprite sprRank, Color32 pointColor, MainUIRankingList.OnCoupleDetailCallback callback)
	{
		// Profile
		this.avatarThumb[0].SetData(rankData.sex, rankData.w, rankData.f, rankData.photo, false);
		this.avatarThumb[1].SetData(rankData.sex1, rankData.w1, rankData.f1, rankData.photo1, false);

		// Actor Stat
		this.txtLevel[0].text = string.Format(NetTable.GetUITxt("common_level"), rankData.lvl);
		this.txtLevel[1].text = string.Format(NetTable.GetUITxt("common_level"), rankData.lvl1);
		this.txtNickName[0].text = rankData.nickname;
		this.txtNickName[1].text = rankData.nickname1;

		// Nickname / Decoration
		this.gradationNickName[0].Init(rankData.deco, null);
		this.gradationNickName[1].Init(rankData.deco1, null);

		// Grade
		string strPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, rankData.grade.ToString());
		this.imgGrade[0].sprite = ResourceManager.LoadSpriteICO(strPath);
		strPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, rankData.grade1.ToString());
		this.imgGrade[1].sprite = ResourceManager.LoadSpriteICO(strPath);

		// Rank
		{
			// Ranks above 3 show placing text; ranks of 3 and below, including 0 or negative, show
			// the passed sprite.
			bool bIsExceptType = rankData.rank > 3;
			txtRank.gameObject.SetActive(bIsExceptType);
			imgRank.gameObject.SetActive(!bIsExceptType);

			if ( bIsExceptType == true )
			{
				txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), rankData.rank);
			}
			else
			{
				imgRank.sprite = sprRank;
			}
		}

		// Point
		{
			// strPtPrefixKey is a UI text key whose format receives pt as argument 0.
			txtPoint.text = string.Format(NetTable.GetUITxt(strPtPrefixKey), rankData.pt);
			
			txtPoint.color = pointColor;
		}

		// Server
		{
			// A server value of 1 picks sprServer1 and 2 picks sprServer2; any other value gives
			// null and hides that badge. Off a world server, both badges are hidden.
			if (DynamicEnvironment.IsWorldServer == true)
			{
				long server = rankData.GetUser0Server();
				this.imgServerC1.sprite = server == 1 ? this.sprServer1 : (server == 2 ? this.sprServer2 : null);
				this.imgServerC1.gameObject.SetActive(this.imgServerC1.sprite != null);

				server = rankData.GetUser1Server();
				this.imgServerC2.sprite = server == 1 ? this.sprServer1 : (server == 2 ? this.sprServer2 : null);
				this.imgServerC2.gameObject.SetActive(this.imgServerC2.sprite != null);
			}
			else
			{
				this.imgServerC1.gameObject.SetActive(false);
				this.imgServerC2.gameObject.SetActive(false);
			}
		}

		// Detail btn event
		this.btnDetail.onClick.RemoveAllListeners();
		// Listeners were cleared just above, so a reused slot only reports this row; the lambda
		// captures this call's rankData and passes both members' user_seq.
		this.btnDetail.onClick.AddListener( () => callback?.Invoke(rankData.user_seq, rankData.user_seq1) );
	}
}
