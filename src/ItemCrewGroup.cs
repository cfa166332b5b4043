using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemCrewGroup : MonoBehaviour
{
	/// <summary>
	/// npc사진
	/// </summary>
	public Image[] imgNpcs;

	/// <summary>
	/// npc 등급
	/// </summary>
	public Image[] imgGrades;

	/// <summary>
	/// npc 통과 여부
	/// </summary>
	public GameObject[] objClears;

	/// <summary>
	/// 크루 정보 
	/// </summary>
	public GameObject[] objCrewInfos;

	/// <summary>
	/// 선택 여부
	/// </summary>
	public GameObject[] objSelects;

	/// <summary>
	/// 로딩 이미지
	/// </summary>
	public GameObject objLoading;

	/// <summary>
	/// 활성화 오브젝트
	/// </summary>
	public GameObject objEnabled;

	/// <summary>
	/// 크루 선택 버튼
	/// </summary>
	public Button[] btnNpcs;

	/// <summary>
	/// 최대 npc 수
	/// </summary>
	private static readonly int MAX_NPC = 5;

	/// <summary>
	/// 그룹 넘버
	/// </summary>
	private int groupNum = -1;

	/// <summary>
	/// 선택중인 그룹, 크루 업데이트
	/// </summary>
	/// <param name="pSelectGroup">선택중인 그룹</param>
	/// <param name="pSelectCrew">선택중인 크루</param>
	public void UpdateSelected(int pSelectGroup, int pSelectCrew)
	{
		// Crew numbers are 1-based: slot i is selected when pSelectCrew equals i + 1.
		int i = 0;
		for (; i < objSelects.Length; i++)
		{
			objSelects[i].SetActive(pSelectGroup.Equals(groupNum) && pSelectCrew.Equals(i + 1));
		}
	}

	/// <summary>
	/// PvP 파티 그룹 초기화 메서드
	/// </summary>
	public void OnUpdate(GameLib.UIHelper.PvpMode pMode, int pSelectGroup, int pSelectCrew, PVPLobby_NetHandler.BattlePartyGroupInfo pInfo, PVPCrewInfo.OnSelectCrewCallback pSelectCallback = null)
	{
		// An empty clear list means the server reply has not arrived, so the loading image shows
		// instead of the crew slots.
		bool haveResponseInfo = (pInfo.clearInfoList.Count > 0);

		objLoading.SetActive(!haveResponseInfo);
		objEnabled.SetActive(haveResponseInfo);
		if (haveResponseInfo)
		{
			// Up to five slots; the arrays must hold at least MAX_NPC elements, and slots past the
			// clear list are hidden.
			for (int i = 0; i < MAX_NPC; i++)
			{
				int crewNum = i;
				bool isActive = (crewNum < pInfo.clearInfoList.Count);
				objCrewInfos[crewNum].SetActive(isActive);
				if (isActive == false)
					continue;

				// groupNum is set only when at least one crew is shown, so UpdateSelected matches
				// nothing until the first reply arrives.
				groupNum = (int)pInfo.groupNum;
				GameLib.BattlePartyParam param = GameLib.NetTable.GetBattlePartyParam(pMode, groupNum, (int)pInfo.clearInfoList[crewNum].crew);
				// Crews missing from the table hide their slot instead of showing stale art.
				if (param == null)
				{
					objCrewInfos[crewNum].SetActive(false);
					continue;
				}

				// Old listeners are removed first because the same button is rebound on every
				// refresh.
				btnNpcs[crewNum].onClick.RemoveAllListeners();
				btnNpcs[crewNum].onClick.AddListener(() =>
				{
					if (pSelectCallback != null)
						pSelectCallback(param);
				});

				// Selection here uses the table's group and crew values, while UpdateSelected uses
				// groupNum and slot position.
				bool isSelectGroup = param.crew_group.Equals(pSelectGroup) && param.crew.Equals(pSelectCrew);

				UpdateNpcInfo(crewNum, param, (pInfo.clearInfoList[crewNum].clearCnt > 0), isSelectGroup);
			}
		}
	}

	/// <summary>
	/// 보여지는 Npc 업데이트 메서드
	/// </summary>
	/// <param name="pIdx">업데이트 대상</param>
	/// <param name="pParam">Npc Param 값</param>
	/// <param name="pClear">클리어 여부</param>
	/// <param name="pSelect">선택여부</param>
	private void UpdateNpcInfo(int pIdx, GameLib.BattlePartyParam pParam, bool pClear, bool pSelect)
	{
		imgNpcs[pIdx].sprite = GameLib.ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, pParam.npc_key));
		imgGrades[pIdx].sprite = GameLib.ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, pParam.grade.ToString()));
		objClears[pIdx].SetActive(pClear);
		objSelects[pIdx].SetActive(pSelect);
	}
}
