/*
 * Lists recommended fams in a scrolling grid and lets the user narrow the list by category and
 * name. Both the category popup's result and the refresh button call the parent MainUIFam's
 * ReqRecommendList with the stored categories and the typed name. UpdateFamGrid is passed as its
 * callback, which reloads the grid and clears the name field. Selections in the grid are forwarded
 * to the callback set through SetFamDetailListener.
 */
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GameLib.NetData;

public class ElementFamFind : UIBehaviour
{
    private MainUIFam.OnFamDetailCallback onFamDetailCallback;

    public ExtendScrollFamFind grid;

    public Button btnCateSet;
    public Button btnRefresh;

    public NInputFieldCtrl inputName;

    /// <summary>
    /// Starts empty, is replaced by the category popup's result, and is sent with every search.
    /// </summary>
    private List<int> cateList = new List<int>();

    public void SetFamDetailListener(MainUIFam.OnFamDetailCallback pCallback)
    {
        onFamDetailCallback = pCallback;
    }

    public void InitData(List<Fam> pShowList)
    {
        SetInteraction();
        UpdateGrid(pShowList);
    }

    private void UpdateGrid(List<Fam> pShowList)
    {
        inputName.text = string.Empty;

        grid.SetCondition(ExtendScrollFamFind.GridType.Find, pShowList);
        grid.Init();
    }

    private void SetInteraction()
    {
        btnCateSet.onClick.RemoveAllListeners();
        btnCateSet.onClick.AddListener(() =>
        {
            var popShow = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamCategorySet>();
            popShow.InitData(PopFamCategorySet.SetType.FIND, cateList.ToArray(), (list) =>
            {
                cateList = list;
                GetComponentInParent<MainUIFam>().ReqRecommendList(cateList, inputName.text, UpdateGrid);
            });
        });

        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(() => GetComponentInParent<MainUIFam>().ReqRecommendList(cateList, inputName.text, UpdateGrid));

        grid.SetFamDetailListener((seq) =>
        {
            if (onFamDetailCallback != null)
                onFamDetailCallback(seq);
        });
    }
}
