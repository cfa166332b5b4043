/*
 * Draws one music row of the background-music player's scroll list and sends its two button
 * presses back to the list. OnUpdate is the single entry point: it stores the tab and any non-null
 * parameter or callbacks, rebinds the buttons, then refreshes icon, text and layout from the
 * stored ExpendMusicParam. A selection toggle first asks callbackSelect for permission, and flips
 * isSelect and redraws only when that is allowed. The play button reports the row's key together
 * with the NEXT state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBgm : ScrollItem
{
    public Image imgMusicIcon;
    public Image imgCheckBox;
    public Sprite[] sprNewAndHot;
    public Sprite[] sprCheck;
    public Text textMusicTitle;
    public Text textMusicTime;
    public Text textMusicBpm;
    public Button btnMusicSlot;
    public Button btnPlay;
    public GameObject objInactive;

    private ExtendScrollBgmList.OnCallbackSelect callbackSelect;
    private ExtendScrollBgmList.OnCallbackDirectPlay callbackDirectPlay;

    private PopBgmPlayer.GridTab gridTab;
    private PopBgmPlayer.ExpendMusicParam expendMusicParam;

    void UpdateIcon()
    {
        // music_tag picks a sprite from sprNewAndHot; an empty array or a tag at or past its end
        // hides the icon instead of indexing out of range.
        if (sprNewAndHot.Length == 0 ||
            expendMusicParam.param.music_tag >= sprNewAndHot.Length)
        {
            imgMusicIcon.enabled = false;
            return;
        }

        imgMusicIcon.enabled = true;
        imgMusicIcon.sprite = sprNewAndHot[expendMusicParam.param.music_tag];
    }

    void UpdateText()
    {
        textMusicTitle.text = string.Format(GameLib.NetTable.GetUITxt("common_music_info"),
                                                expendMusicParam.param.songname,
                                                expendMusicParam.param.artist);

        // For an integer time of 185 this gives minute 3 and second 5, which fill the two
        // placeholders of the localized format.
        var minute = expendMusicParam.param.time / 60;
        var second = expendMusicParam.param.time % 60;

        textMusicTime.text = string.Format(GameLib.NetTable.GetUITxt("common_music_time"), minute, second);
        textMusicBpm.text = string.Format("{0}BPM", Mathf.RoundToInt(expendMusicParam.param.bpm));
    }

    void UpdateLayout()
    {
        // objInactive dims a row. In PLAYLIST it shows for songs with no play order (orderKeyIdx
        // of -1 or lower). In ALL_LIST it shows for unselected songs. In EDIT_PLAYLIST it shows
        // unless the song is both ordered and selected.
        switch (gridTab)
        {
            case PopBgmPlayer.GridTab.PLAYLIST:
                btnPlay.gameObject.SetActive(true);
                objInactive.SetActive(expendMusicParam.orderKeyIdx > -1 ? false : true);
                imgCheckBox.enabled = false;
                break;

            case PopBgmPlayer.GridTab.ALL_LIST:
                btnPlay.gameObject.SetActive(false);
                objInactive.SetActive(!expendMusicParam.isSelect);
                imgCheckBox.enabled = false;
                break;

            case PopBgmPlayer.GridTab.EDIT_PLAYLIST:
                btnPlay.gameObject.SetActive(false);
                objInactive.SetActive(expendMusicParam.orderKeyIdx > -1 && expendMusicParam.isSelect ? false : true);
                imgCheckBox.enabled = true;
                // Reads the dim state set two lines above, so it must stay after that SetActive;
                // dimmed rows get sprCheck[0] and the rest get sprCheck[1].
                imgCheckBox.sprite = (objInactive.gameObject.activeSelf) ? sprCheck[0] : sprCheck[1];
                break;
        }
    }

    void SetInteraction()
    {
        // Listeners are cleared before adding, so repeated OnUpdate calls leave exactly one
        // handler on each button.
        btnMusicSlot.onClick.RemoveAllListeners();
        btnMusicSlot.onClick.AddListener(OnSelect);
        btnPlay.onClick.RemoveAllListeners();
        btnPlay.onClick.AddListener(OnPlayMusic);
    }

    void OnSelect()
    {
        // PLAYLIST rows cannot be selected; only their play button acts.
        if (gridTab == PopBgmPlayer.GridTab.PLAYLIST)
            return;

        bool isAllow = false;
        // isAllow stays false without a callback, so such a row never toggles; the callback
        // receives the proposed new state and decides through its out argument.
        if (callbackSelect != null)
            callbackSelect(!expendMusicParam.isSelect, out isAllow);

        if (isAllow)
        {
            expendMusicParam.isSelect = !expendMusicParam.isSelect;

            // Passes only the tab; the stored parameter and callbacks are kept because OnUpdate
            // ignores null arguments.
            OnUpdate(gridTab);
        }
    }

    public void OnUpdate(PopBgmPlayer.GridTab pGridPage,
                            PopBgmPlayer.ExpendMusicParam pExpendTarget = null ,
                            ExtendScrollBgmList.OnCallbackSelect pCallbackSelect = null,
                            ExtendScrollBgmList.OnCallbackDirectPlay pCallbackDirectPlay = null)
    {
        gridTab = pGridPage;

        // Null arguments keep the previously stored values, which lets a redraw pass just the tab.
        if(pExpendTarget != null)
        {
            expendMusicParam = pExpendTarget;
        }

        if (pCallbackSelect != null)
        {
            callbackSelect = pCallbackSelect;
        }

        if (pCallbackDirectPlay != null)
        {
            callbackDirectPlay = pCallbackDirectPlay;
        }

        SetInteraction();

        UpdateIcon();
        UpdateText();
        UpdateLayout();
    }

    void OnPlayMusic()
    {
        // Does nothing until a direct-play callback has been supplied through OnUpdate.
        if(callbackDirectPlay != null)
            callbackDirectPlay(MainUIBgmPlayer.BgmState.NEXT, expendMusicParam.param.key);
    }
}
