/*
 * Fills one row of a fam search list from a Fam record and wires its buttons to callbacks that the
 * owner registers. OnUpdate sizes the row and shows buttons by grid type, writes category, level
 * and name, rebuilds the three-part mark, clears every button listener, then adds listeners for
 * either the pending layout (cancel) or any other layout (join and visit). Because listeners are
 * cleared on each update, a recycled row only calls back with the fam it currently shows.
 * Callbacks that were never set are skipped on click.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class ItemFamFind : ScrollItem
{
    public RectTransform _rectTransform;

    public Button btnVisit;
    public Button btnReqJoin;
    public Button btnCancel;

    public GameObject objDummyMark;
    public GameObject objMark;
    public Image[] imgMarks;

    public Text txtFamCategory;
    public Text txtLv;
    public Text txtName;

    public GameObject objFreeJoin;

    private MainUIFam.OnFamDetailCallback onFamDetailCallback;
    private MainUIFam.OnFamJoinCallback onFamJoinCallback;
    private MainUIFam.OnFamJoinCancelCallback onFamJoinCancelCallback;

    /// <summary>
    /// Indexed by the GridType's integer value, so only values 0 to 2 are valid; widths are 550,
    /// 617 and 1190, height stays 86.
    /// </summary>
    private Vector2[] rectSize = new Vector2[3] { new Vector2(550, 86), new Vector2(550 + 67, 86), new Vector2(550 + 640, 86) };

    public void SetFamDetailListener(MainUIFam.OnFamDetailCallback pCallback)
    {
        onFamDetailCallback = pCallback;
    }

    public void SetFamJoinListener(MainUIFam.OnFamJoinCallback pCallback)
    {
        onFamJoinCallback = pCallback;
    }

    public void SetFamJoinCancelCallback(MainUIFam.OnFamJoinCancelCallback pCallback)
    {
        onFamJoinCancelCallback = pCallback;
    }

    public void OnUpdate(ExtendScrollFamFind.GridType pType, Fam pFam)
    {
        UpdateGridType(pType);

        UpdateBaseInfo(pFam);
        UpdateFamMark(pFam);
        // Must run before the slot methods add listeners, or a recycled row would keep an earlier
        // fam's listeners and one click would call back several times or with an old fam_seq.
        ResetInteraction();

        // Every type other than Pend takes the recommend wiring, even though the join button is
        // only visible for Recommend.
        if (pType != ExtendScrollFamFind.GridType.Pend)
            UpdateRecommendSlot(pFam);
        else
            UpdatePendSlot(pFam);
    }

    private void UpdateBaseInfo(Fam pFam)
    {
        txtFamCategory.text = FamHelper.GetFamCategoryText(pFam.ctg1, pFam.ctg2, pFam.ctg3, true);
        txtLv.text = string.Format(NetTable.GetUITxt("common_level"), pFam.fam_lvl);
        txtName.text = pFam.fam_nm;
    }

    private void UpdateGridType(ExtendScrollFamFind.GridType pType)
    {
        _rectTransform.sizeDelta = rectSize[(int)pType];
        btnCancel.gameObject.SetActive(pType == ExtendScrollFamFind.GridType.Pend);
        btnReqJoin.gameObject.SetActive(pType == ExtendScrollFamFind.GridType.Recommend);
		// Visit is shown for every type except Pend, while join is shown only for Recommend.
		btnVisit.gameObject.SetActive (pType != ExtendScrollFamFind.GridType.Pend);
    }

    private void ResetInteraction()
    {
        btnCancel.onClick.RemoveAllListeners();
        btnReqJoin.onClick.RemoveAllListeners();
        btnVisit.onClick.RemoveAllListeners();
    }

    private void UpdatePendSlot(Fam pFam)
    {
        objFreeJoin.SetActive(false);

        // The lambda captures pFam, so the callback receives the fam_seq of the record shown when
        // this update ran.
        btnCancel.onClick.AddListener(() =>
        {
            if (onFamJoinCancelCallback != null)
                onFamJoinCancelCallback(pFam.fam_seq);
        });
    }

    private void UpdateRecommendSlot(Fam pFam)
    {
        // The free-join marker shows only when confirm is exactly "n"; confirm must not be null,
        // since Equals is called on it.
        objFreeJoin.SetActive(pFam.confirm.Equals("n"));

        btnReqJoin.onClick.AddListener(() =>
        {
            if (onFamJoinCallback != null)
                onFamJoinCallback(pFam.fam_seq);
        });

        btnVisit.onClick.AddListener(() =>
        {
			if(onFamDetailCallback != null)
				onFamDetailCallback(pFam.fam_seq);

			// The event is logged on each visit click, whether or not a detail callback is set.
			FirebaseLogEvnet.Instance.FirebaseLogEvent("FAM_VISIT");
        });
    }

    protected void UpdateFamMark(Fam pFam)
    {
        // Hidden first so the early return below leaves only the dummy mark visible.
        objMark.SetActive(false);

        if (string.IsNullOrEmpty(pFam.fam_mark))
        {
            objDummyMark.SetActive(true);
            return;
        }

        // Expects three comma-separated integers, one per mark part. For "2,0,5": part 0 shows
        // image 0 with mark type 0 index 2, part 1 hides image 1 and raises emptyCount to 1, part
        // 2 shows image 2; emptyCount 1 gives hasMark true.
        string[] strArray = pFam.fam_mark.Split(',');
        int emptyCount = 0;

        if (strArray.Length != 3)
        {
            // Any other part count is handled as all three empty, so the dummy mark is shown and
            // imgMarks are left untouched.
            emptyCount = 3;
        }
        else
        {
            for (int i = 0; i < strArray.Length; i++)
            {
                int markItemIdx;

                if (!int.TryParse(strArray[i], out markItemIdx))
                    continue;

                imgMarks[i].gameObject.SetActive(markItemIdx > 0);

                if (markItemIdx <= 0)
                {
                    emptyCount++;
                    continue;
                }

                // The part's position picks the MarkType by cast, so the order of parts in
                // fam_mark matters.
                FamHelper.MarkType markType = (FamHelper.MarkType)i;
                string imgName = FamHelper.GetFamMarkName(markType, markItemIdx);
                string path = UIHelper.GetIconPath(UIHelper.ICO.famMark, imgName);

                imgMarks[i].sprite = ResourceManager.LoadSpriteICO(path);
            }
        }

        bool hasMark = emptyCount != 3;

        objDummyMark.SetActive(!hasMark);
        objMark.SetActive(hasMark);
    }
}
