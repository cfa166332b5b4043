/*
 * Shows one gem stage entry as a text label and a move button that reports the entry's mode,
 * episode and stage to the listener set by SetSelectListener.
 */
using GameLib;
using static GameLib.UIHelper;
using UnityEngine;
using UnityEngine.UI;

public class ItemGemStageSlot : ScrollItem
{
    public delegate void OnSelectCallBack(Scenario mode, int epi, int stage);

    public Button btnMove;
    public Text txtEpisode;

    private OnSelectCallBack onSelectCallBack;

    #region Set Callback

    public void SetSelectListener(OnSelectCallBack callback)
    {
        onSelectCallBack = callback;
    }
    #endregion

    #region Update

    public void OnUpdate(Scenario mode, int episode, int stage)
    {
        var modeStr = NetTable.GetUITxt(string.Format("story_{0}", mode.ToString().ToLower()));
        // An episode of -99 shows the store text instead of the formatted mode, episode and stage.
        txtEpisode.text = episode == -99 ? NetTable.GetUITxt("bag_gem_info_store") : string.Format(NetTable.GetUITxt("bag_gem_info_get"), modeStr, episode, stage);
        // Clearing the listeners first keeps repeated updates of the same slot from stacking
        // handlers.
        btnMove.onClick.RemoveAllListeners();
        btnMove.onClick.AddListener(() => {
            if (onSelectCallBack != null)
            {
                onSelectCallBack(mode, episode, stage);
            }
        });
    }
    #endregion
}
