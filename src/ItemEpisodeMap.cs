/*
 * Lays out the stage map for one episode. UpdateEpisodeMap stores the episode and the highest
 * reached episode and stage, which GetStageState then reads. Each stage slot gets its state, story
 * data, matching record and a click handler, and UpdatePath then gives the path dot images the
 * enabled or disabled sprite.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class ItemEpisodeMap : UIBehaviour
{
	//-----------------------------------------------------
	#region Editor
	 
	public Sprite sprPathEnable;
	public Sprite sprPathDisable;

	public delegate void OnSelectStage(int epi, int stage);
	OnSelectStage onSelectCallBack;
	#endregion

	#region Interface 

	public void SetSelectListener(OnSelectStage callback)
	{
		onSelectCallBack = callback;
	}


	public void UpdateEpisodeMap(int episode, int highEpi, int highStage, UIHelper.Scenario mode)
	{
		string scenario = UIHelper.ConvertScenario(mode);
		nowEpi = episode;
		highestEpi = highEpi;
		highestStage = highStage;
		recordList = NetManager.GetSenarioRecordList(episode, scenario);

		for (int i = 0; i < stageList.Count; ++i)
		{
			// Slots are zero-based and stages are one-based, so slot i shows stage i + 1.
			int stageIdx = i + 1;
			SenarioRecord matchRecord = null;
			// Takes the first record for this stage. The record stays null when the stage has
			// none.
			for (int j = 0; j < recordList.Count; ++j)
			{
				if (recordList[j].stage != stageIdx) { continue; }

				matchRecord = recordList[j];
				break;
			}

			StoryParam detail = NetTable.GetStoryParam(nowEpi, stageIdx, scenario);
			//-------------------
			{
				#region TotalStageNum

				//EpisodeのTotalStageNumを作成
				int totalStage = 0;
				// Counts the stories with this scenario and episode. The stage whose number equals
				// that count is the boss; e.g. with 5 stories, stage 5 is the boss.
				List<StoryParam> storyList = NetTable.GetStoryList();

				StoryParam story;
				for (int idx = 0; idx < storyList.Count; idx++)
				{
					story = storyList[idx];
					if (story.storytype.Equals(scenario))
					{
						if (story.episode == nowEpi)
						{
							totalStage++;
						}
					}
				}

				#endregion

				bool boss = totalStage == stageIdx;

				UIHelper.StageState status = GetStageState(stageIdx, boss);
				stageList[i].UpdateRecordData(status, detail, matchRecord);
				//------------------
				stageList[i].btnSlot.onClick.RemoveAllListeners();
				stageList[i].btnSlot.onClick.AddListener(
				() =>
				{
					if (onSelectCallBack != null)
					{
						// stageIdx is declared inside the loop, so each handler keeps its own
						// stage number.
						onSelectCallBack(episode, stageIdx);
					}
				}
				);
			}
		}
		UpdatePath();
	}

	#endregion

	#region Private
	void UpdatePath()
	{
		int point = 0;
		//-------------------
		{
			List<List<Image>> pointGroups = new List<System.Collections.Generic.List<Image>>();
			// pathList[path] is how many consecutive pointList images belong to that path, taken
			// in order. With {3, 2}, images 0 to 2 belong to path 1 and images 3 and 4 to path 2.
			for (int path = 0; path < pathList.Count; ++path)
			{
				Boolean isOpenPath = IsOpenPath(path + 1);

				pointGroups.Add(new List<Image>());
				for (int j = 0; j < pathList[path]; ++j)
				{
					pointGroups[path].Add(pointList[point]);
					pointGroups[path][j].sprite = isOpenPath ? sprPathEnable : sprPathDisable;
					++point;
				}
			}

		}
	}

	/// <summary>
	/// アンロック状態か
	/// </summary>
	/// <param name="beginStageIdx">基準ステージのステージ番号（移動先+1）</param>
	/// <returns></returns>
	bool IsOpenPath(int beginStageIdx)
	{
		// A path counts as open unless the stage after its start is still closed (OffNomarl).
		return GetStageState(beginStageIdx + 1, false) != UIHelper.StageState.OffNomarl;
	}

	UIHelper.StageState GetStageState(int stageIdx, bool isBoss)
	{
		{	//閉　歴史
			// Episode order is checked first: earlier episodes are all cleared and later ones all
			// closed. Within the highest episode, stages below highestStage are cleared, the one
			// equal to it is playable, and those above it are closed.
			if (nowEpi < highestEpi) { return !isBoss ? UIHelper.StageState.ClearNomarl : UIHelper.StageState.ClearBoss; }

			// 閉　プレイ不可
			if (nowEpi > highestEpi) { return !isBoss ? UIHelper.StageState.OffNomarl : UIHelper.StageState.OffBoss; }

			//プレイ可能

			if (stageIdx < highestStage) { return !isBoss ? UIHelper.StageState.ClearNomarl : UIHelper.StageState.ClearBoss; }
			if (stageIdx == highestStage) { return !isBoss ? UIHelper.StageState.OnNomarl : UIHelper.StageState.OnBoss; }

			return !isBoss ? UIHelper.StageState.OffNomarl : UIHelper.StageState.OffBoss;
		}
	}

	int nowEpi;
	int highestEpi;
	int highestStage;
	#endregion

	//--------------------------------------------------------
	//
	//  Properties
	//
	#region Editor
	//UpdateNodeから
	public List<ItemStageSlot> stageList;

	public List<Image> pointList;
	
	public List<int> pathList;
	#endregion

	#region Data
	List<SenarioRecord> recordList = new List<SenarioRecord>();
	#endregion


}
//------------------------------- EOF -----------------------------//
