/*
 * Renders one player ranking row: rank as a medal or placing text, grade icon, nickname
 * decoration, avatar, level and nickname, an emoticon, and points in a given key and color. On a
 * world server it also shows a server badge. The detail button reports user_seq. The callback is
 * stored in a field on each update and read when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemRankingSlot : ScrollItem
{
	private MainUIRankingList.OnDetailCallback onDetailCallBack;

	public Gradation gradationNickName;
	
	public Sprite sprServer1;
	public Sprite sprServer2;
	
	public Image imgEmot;
	public Image imgRank;
	public Image imgGrade;
	public Image imgServer;
	
	public Text txtLevel;
	public Text txtNickName;
	public Text txtPoint;
	public Text txtRank;
	
	public Button btnDetail;

	public AvatarThumb avatarThumb;

	// ***********************************************************
	// Function
	// ***********************************************************
	public void OnUpdate(string pPtPrefixKey, InQueryRank.Ranking rankData, Sprite sprRank, Color32 pointColor, MainUIRankingList.OnDetailCallback callback)
	{
		{
			// Ranks of 3 and below, including 0, show the medal sprite; higher ranks show placing
			// text.
			bool isTopThree = rankData.rank <= 3;
			this.txtRank.gameObject.SetActive(isTopThree == false);
			this.imgRank.gameObject.SetActive(isTopThree);
			
			if ( isTopThree == false )
			{
				this.txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), rankData.rank);
			}
			else
			{
				this.imgRank.sprite = sprRank;
			}
		}
	
		// Grade
		string strPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, rankData.grade.ToString());
		this.imgGrade.sprite = ResourceManager.LoadSpriteICO(strPath);

		// Jewel
		this.gradationNickName.Init(rankData.deco, null);
		
		// Profile
		this.onDetailCallBack = callback;
		this.avatarThumb.SetData(rankData.sex, rankData.w, rankData.f, rankData.photo, false);
		
		// Actor Stat
		{
			this.txtLevel.text = string.Format(NetTable.GetUITxt("common_level"), rankData.lvl);
			this.txtNickName.text = rankData.nickname;
		}

		// Emot
		EmoticonParam param = NetTable.GetEmoticonParamKey(rankData.e);

		// When no emoticon entry matches rankData.e, imgEmot keeps whatever sprite it already had.
		if ( param != null )
		{
			string path = UIHelper.GetIconPath(UIHelper.ICO.emoticon, param.value);
			this.imgEmot.sprite = ResourceManager.LoadSpriteICO(path);
		}
	
		// Point
		{
			this.txtPoint.text = string.Format(NetTable.GetUITxt(pPtPrefixKey), rankData.pt);
			
			this.txtPoint.color = pointColor;
		}

		// Server
		{
			if (DynamicEnvironment.IsWorldServer == true)
			{
				var server = rankData.GetUserServer();

				// Servers 1 and 2 pick their sprites; any other value clears the sprite, and the
				// check below then hides the badge.
				switch (server)
				{
					case 1:
						this.imgServer.sprite = this.sprServer1;
						break;

					case 2:
						this.imgServer.sprite = this.sprServer2;
						break;

					default:
						this.imgServer.sprite = null;
						break;
				}

				this.imgServer.gameObject.SetActive(this.imgServer.sprite != null);
			}
			else
			{
				this.imgServer.gameObject.SetActive(false);
			}
		}
		
		// Detail btn event
		this.btnDetail.onClick.RemoveAllListeners();
		// Listeners were cleared just before, so a reused slot binds only to this row's user_seq,
		// captured by the lambda.
		this.btnDetail.onClick.AddListener( () => this.onDetailCallBack?.Invoke(rankData.user_seq) );
	}
}
