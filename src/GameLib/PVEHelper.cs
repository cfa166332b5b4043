/*
 * Static helpers for PVE play: derive a key type from a mode number, and check the active scene's
 * name against the story, fam, event story and score battle stage scene names.
 */
using GameLib;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameLib
{
	public static class PVEHelper
	{
		public static readonly string OBJ_STAGE = "Background_Stage";
		public static readonly string OBJ_EMPTY_STAGE = "Background_Empty_Stage";

		/// <summary>
		/// Integer division drops the last digit, so mode 23 gives 2 and mode 7 gives 0.
		/// </summary>
		public static int Get_Keytype(int pModeNum)
		{
			return pModeNum / 10;
		}

		public static bool CheckPVEStage()
		{
			string sceneName = SceneManager.GetActiveScene().name;
			string story = UISceneController.GetSceneName(UISceneController.Scene.StoryStage);
			string fam = UISceneController.GetSceneName(UISceneController.Scene.FamStage);
			string eventStory = UISceneController.GetSceneName(UISceneController.Scene.EventStoryStage);
			string scoreBattle = UISceneController.GetSceneName(UISceneController.Scene.ScoreBattleStage);
			return sceneName.Contains(story, fam, eventStory, scoreBattle);
		}
	}
}
