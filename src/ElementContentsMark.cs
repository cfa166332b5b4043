/*
 * Shows badge marks for one content id. UpdateMarks runs on enable and again after RefreshMarks
 * changes the id. It maps the id to a mark group through NetTable.newmarkDic and collects the
 * matching NetManager.markInfos. It then matches badges against them: exact matches for the new,
 * hot and event flags, and a substring match for the probability text. An unknown id or an empty
 * group hides all marks.
 */
using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using GameLib;

using static GameLib.NetData;



[Serializable]

public class CustomEventMarkData

{

	public UIHelper.CheckPage page;

	public string[] strElementContents;

}



public class ElementContentsMark : MonoBehaviour

{

	public string id;



	public GameObject newMark;

	public Image imgNew;

	public GameObject eventMark;

	public GameObject eventTxtMark;

	public Text txtEventTxtMark;



	void OnEnable()

	{

		UpdateMarks();

	}



	public void RefreshMarks(string pID)

	{

		id = pID;

		UpdateMarks();

	}

	public void UpdateMarks()

	{

		bool isNew = false;

		bool isHot = false;

		bool isEvent = false;

		bool showEventTxt = false;

		MarkInfo probMark = null;



		Dictionary<string, int> markDic = NetTable.newmarkDic;

		// Ids with no entry skip the search, so every flag stays false and probMark stays null.
		if(Extension.CheckKey(markDic, id))

		{

			int markGroup = markDic[id];

			List<MarkInfo> groupMarks = new List<MarkInfo>();

			for(int i = 0; i < NetManager.markInfos.Count; i++)

			{

				if(NetManager.markInfos[i].cmark_group == markGroup)

					groupMarks.Add(NetManager.markInfos[i]);

			}



			if(groupMarks.Count != 0)

			{

				isNew = ActiveOnMark("n", groupMarks);

				isHot = ActiveOnMark("h", groupMarks);

				isEvent = ActiveOnMark("e", groupMarks);

				// Only the first info whose badge contains "prob" is used; the other three checks
				// need the whole badge to match.
				probMark = ActiveOnMarkTxt("prob", groupMarks);

			}

		}



		if(imgNew != null)

			imgNew.sprite = SprRefer.Instance.GetMarkSprite(isNew ? SprRefer.CONTENT_MARK.NEW : SprRefer.CONTENT_MARK.HOT);



		// A hot badge shows the new-mark object only when imgNew exists to switch its sprite to
		// HOT. New takes priority over hot.
		newMark.SetActive(isNew || (imgNew != null && isHot));

		eventMark.SetActive(isEvent);



		if(eventTxtMark != null)

		{

			string[] badgeParts = probMark != null ? probMark.badge.Split('_') : null;

			// The text needs a second underscore-separated part. For badge "prob_x2" the parts are
			// ["prob","x2"], giving "x2 UP". A part of four or more characters puts UP on its own
			// line instead.
			showEventTxt = badgeParts != null && badgeParts.Length >= 2 && txtEventTxtMark != null;

			eventTxtMark.SetActive(showEventTxt);

			if(showEventTxt)

				txtEventTxtMark.text = string.Format(badgeParts[1].Length < 4 ? "{0} UP" : "{0}\nUP", badgeParts[1]);

		}

	}



	bool ActiveOnMark(string pMarkType, List<MarkInfo> pList)

	{

		for(int i = 0; i < pList.Count; i++)

		{

			if(pList[i].badge.Equals(pMarkType))

				return true;

		}

		return false;

	}



	MarkInfo ActiveOnMarkTxt(string pMarkType, List<MarkInfo> pList)

	{

		for(int i = 0; i < pList.Count; i++)

		{

			if(pList[i].badge.Contains(pMarkType))

				return pList[i];

		}

		return null;

	}

}
