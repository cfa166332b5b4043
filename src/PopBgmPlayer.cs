/*
 * Runs a popup for browsing and arranging background music. It wraps each level-1 music param in
 * ExpendMusicParam and shows one of three lists in extendGrid: the saved playlist, the full
 * searchable and sortable catalogue, or a playlist editor. Chosen keys are written back to
 * GameConfiguration.Instance.MusicPlayList. OnEnter loads the catalogue, wires every listener
 * through SetInteraction and opens the playlist tab; after that, SetTabs recomputes each entry's
 * playlist position and tick state before UpdateGrid rebuilds musicCurrentList. The listeners
 * share musicCurrentList, selectCountNum and bChangeToggleState, while OnUpdateBgmState keeps the
 * play/pause icons and a scrolling title in step with playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

/// <summary>
/// <para> Class : BGM 播放器モーダル </para>
/// </summary>
public partial class PopBgmPlayer : UIBasePopup
{
    public partial class ExpendMusicParam
    {
        /// <summary>
        /// The wrapped catalogue entry; its key, artist, songname, bpm, time and music_tag feed
        /// search, sorting and the saved playlist.
        /// </summary>
        public MusicParam param;
        /// <summary>
        /// Position of this entry's key in GameConfiguration.Instance.MusicPlayList as refreshed by
        /// SetTabs, or -1 when absent. After a full reset in OnDelete it holds a catalogue index
        /// instead, which is only ever tested against -1.
        /// </summary>
        public int orderKeyIdx;
        /// <summary>
        /// Tick state of the grid row: in the catalogue tab it marks songs picked for the playlist,
        /// in the editor it marks rows to delete or move.
        /// </summary>
        public bool isSelect;

        // A new entry is in no playlist yet (orderKeyIdx -1) and not ticked.
        public ExpendMusicParam(MusicParam pParam)
        {
            param = pParam;
            orderKeyIdx = -1;
        }
    }

    /// <summary>
    /// Values double as indices into btnTab, imgTabHighlight, objTopBar and objBottomBar, so their
    /// order must match those arrays.
    /// </summary>
    public enum GridTab
    {
        PLAYLIST,
        ALL_LIST,
        EDIT_PLAYLIST,
    }

    /// <summary>
    /// Values are cast straight from the dropdown index, so this order must match the drop_down1 to
    /// drop_down5 options built in SetInteraction.
    /// </summary>
    public enum Sort
    {
        NEW,
        HOT,
        BPM,
        SINGER,
        TIME,
    }

    public enum CompareType
    {
        TAG,
        ARTIST,
        BPM,
        TIME,
    }

    public delegate void OnCallbackUpdateBgmState(
        MainUIBgmPlayer.BgmState pBgmState,
        string pDirectPlayKey = null);

    /// <summary>
    /// Outside listener told about every state change by OnUpdateBgmState; stays null until
    /// SetUpdateBgmListener is called.
    /// </summary>
    private OnCallbackUpdateBgmState callbackUpdateBgmState = null;

    /// <summary>
    /// Indexed by GridTab value; each button switches to the tab whose value equals its index.
    /// </summary>
    public Button[] btnTab = null;

    public Image[] imgTabHighlight = null;

    public Sprite sprActive;

    public Sprite sprInactive;

    public Sprite sprEdit;

    public Sprite sprConfirm;

    /// <summary>
    /// Only the active tab's index is shown, and bottom bars change only for tabs that have a tab
    /// button.
    /// </summary>
    public GameObject[] objTopBar = null;

    public GameObject[] objBottomBar = null;

    public GameObject objPlayMode;

    public GameObject objEditMode;

    /// <summary>
    /// Visible window for the scrolling title; its width decides whether the title scrolls and
    /// where each pass starts.
    /// </summary>
    public RectTransform rectTfMaskMusicInfo;

    private RectTransform rectTfdynamicMusic;

    public Text textdynamicMusic;

    /// <summary>
    /// Index i is cast to MainUIBgmPlayer.BgmState, so button order must follow that enum.
    /// </summary>
    public Button[] btnBgmControl = null;

    /// <summary>
    /// Element 0 is shown while BGM is paused and element 1 while it plays.
    /// </summary>
    public Image[] imgPlay_pause = null;

    public NInputFieldCtrl findInputField = null;

    /// <summary>
    /// Element 0 shows with an empty search and element 1 with a term; element 1 being active is
    /// how btnFind and UpdateShowLayout tell that a search is in force.
    /// </summary>
    public GameObject[] objFind_cancel = null;

    public Dropdown sortTypeChoice = null;

    public Button btnFind = null;

    public Button btnArrow = null;

    public GameObject objNotFoundMent = null;

    public Toggle togRandPlay = null;

    public Toggle togRandomChoice = null;

    public Toggle togAllChoice = null;

    public Text textRandomChoice = null;

    public Button btnEdit = null;

    public Button btnDelete = null;

    public Button btnOrderUp = null;

    public Button btnOrderDown = null;

    public Button btnListen = null;

    /// <summary>
    /// Element 0 saves and returns to the playlist tab, or closes when already there; element 1
    /// closes without saving.
    /// </summary>
    public Button[] btnClose = null;

    public ExtendScrollBgmList extendGrid = null;

    /// <summary>
    /// Master catalogue loaded in OnEnter; tick and playlist position live on these shared objects,
    /// so every list built from them sees the same flags.
    /// </summary>
    private List<ExpendMusicParam> musicParamList = new List<ExpendMusicParam>();

    /// <summary>
    /// The list the grid shows: a filtered copy, or musicParamList itself in the unfiltered
    /// catalogue tab, where in-place sorts then reorder the master too.
    /// </summary>
    private List<ExpendMusicParam> musicCurrentList = null;

    private PopBgmPlayer.GridTab gridTab = PopBgmPlayer.GridTab.PLAYLIST;

    private PopBgmPlayer.Sort sortType = PopBgmPlayer.Sort.NEW;

    /// <summary>
    /// True means ascending; the arrow button flips it and entering the catalogue tab resets it.
    /// </summary>
    private bool isSortAsc;

    /// <summary>
    /// Cached copy of IsPauseBgm used to choose the play or pause icon.
    /// </summary>
    private bool bPause;

    /// <summary>
    /// Set just before code changes a toggle or the dropdown itself; the next listener call clears
    /// it and returns, so code-driven changes aren't taken as user input. It must only be set when
    /// the value really changes, or nothing clears it and the user's next change is swallowed.
    /// </summary>
    private bool bChangeToggleState;

    /// <summary>
    /// In the catalogue tab, playlist slots still free (MAX_ALLOW_PLAYLIST minus picked songs); in
    /// the editor, the number of ticked rows. UpdateShowBtn and UpdateShowTog are called with the
    /// bound that fits each meaning.
    /// </summary>
    private int selectCountNum;

    /// <summary>
    /// Current search term; null or empty shows the whole catalogue.
    /// </summary>
    private string findText;


    /// <summary>
    /// <para> 更新される時呼ばれました。</para>
    /// </summary>
    public void SetUpdateBgmListener(OnCallbackUpdateBgmState pCallbackUpdateBgmState)
    {
        callbackUpdateBgmState = pCallbackUpdateBgmState;
        // Track changes from SoundManager now refresh the title and icons here; OnLeave
        // unregisters by passing null.
        SoundManager.Instance.SetBgmNextCallBack(OnUpdateBgmState);
    }

    /// <summary>実装初期化初期処理を記述
    /// </summary>
    public override void OnEnter()
    {
        // Resets every view setting on each open, so the popup always starts on the playlist tab
        // sorted NEW ascending.
        sortTypeChoice.Hide();

        bPause = GameConfiguration.Instance.IsPauseBgm;
        gridTab = PopBgmPlayer.GridTab.PLAYLIST;
        sortType = PopBgmPlayer.Sort.NEW;

        // 昇順で固定
        isSortAsc = true;

        // 表示するデータを生成
        rectTfdynamicMusic = textdynamicMusic.GetComponent<RectTransform>();
        rectTfdynamicMusic.anchoredPosition = Vector2.zero;

        // Cleared before refilling so reopening the popup doesn't duplicate entries.
        var tmpParam = NetTable.GetMusicParamListLevel(1);
        musicParamList.Clear();

        for (var i = 0; i < tmpParam.Count; i++)
        {
            var selected = tmpParam[i];

            // Each wrapper starts outside the playlist; SetTabs, forced right after because
            // gridTab already equals PLAYLIST, fills in positions.
            musicParamList.Add(new PopBgmPlayer.ExpendMusicParam(selected));
        }

        // プレイ音楽リスト設定
        SetInteraction();

        // UIの状態設定
        SetTabs(PopBgmPlayer.GridTab.PLAYLIST, true);
    }

    /// <summary>
    /// MusicParam -> ExpendMusicParam
    /// </summary>
    private PopBgmPlayer.ExpendMusicParam ConvertToExpendMusicParam(MusicParam pMusicTarget)
    {
        // Wraps without consulting the playlist, so orderKeyIdx stays -1 until SetTabs refreshes
        // it.
        var expendParam = new ExpendMusicParam(pMusicTarget);

        return expendParam;
    }

    /// <summary>
    /// グリッドを更新する
    /// </summary>
    private void UpdateGrid()
    {
        // Rebuilds musicCurrentList for the active tab, then passes it to extendGrid with OnSelect
        // and OnUpdateBgmState as row callbacks.
        switch (gridTab)
        {
            case GridTab.PLAYLIST:
                // Only entries found in the saved playlist, ordered by saved position; with saved
                // keys [k7, k2], k7 gets 0 and is listed before k2 with 1.
                var tempPlayList = new List<ExpendMusicParam>();
                for (var i = 0; i < musicParamList.Count; i++)
                {
                    if (musicParamList[i].orderKeyIdx > -1)
                    {
                        tempPlayList.Add(musicParamList[i]);
                    }
                }
                musicCurrentList = tempPlayList;
                // 順番を反映してるので一応。。
                musicCurrentList.Sort((x, y) => x.orderKeyIdx.CompareTo(y.orderKeyIdx));
                break;
            case GridTab.ALL_LIST:
                if (string.IsNullOrEmpty(findText))
                {
                    // The master list itself, not a copy, so the sort below reorders
                    // musicParamList in place.
                    musicCurrentList = musicParamList;
                }
                else
                {
                    // Matches are collected into a fresh list that is sorted next by
                    // UpdateSortGridList.
                    var tempFindList = new List<ExpendMusicParam>();
                    for (int i = 0; i < musicParamList.Count; i++)
                    {
                        // Case-insensitive substring match on artist or song name; the term "ab"
                        // keeps a song by "Abba".
                        if (!musicParamList[i].param.artist.ToLower().Contains(findText.ToLower()) &&
                            !musicParamList[i].param.songname.ToLower().Contains(findText.ToLower()))
                            continue;
                        tempFindList.Add(musicParamList[i]);
                    }
                    musicCurrentList = tempFindList;
                }

                // ソート後実行
                UpdateSortGridList();
                break;
            case GridTab.EDIT_PLAYLIST:
                // Filters whatever list was shown before, normally the playlist, keeping only
                // saved, unticked rows. After OnDelete resets the count, this step removes deleted
                // songs from view; nothing is saved until UpdateKeyBgmList.
                var tempEditPlayList = new List<ExpendMusicParam>();
                for (var i = 0; i < musicCurrentList.Count; i++)
                {
                    if (musicCurrentList[i].orderKeyIdx > -1 &&
                        !musicCurrentList[i].isSelect)
                    {
                        tempEditPlayList.Add(musicCurrentList[i]);
                    }
                }
                musicCurrentList = tempEditPlayList;
                break;
        }

        // The not-found notice belongs only to the catalogue tab, such as a search with no
        // matches.
        objNotFoundMent.SetActive(gridTab == GridTab.ALL_LIST && musicCurrentList.Count == 0);

        extendGrid.SetCondition(
            gridTab,
            musicCurrentList,
            OnSelect,
            OnUpdateBgmState
        ); // 更新
        extendGrid.InitOrUpdate(true);
    }

    /// <summary>
    /// ボタンリスナー追加
    /// </summary>
    private void SetInteraction()
    {
        // Every listener is removed before it is added, so running this on each OnEnter doesn't
        // stack handlers.
        btnClose[0].onClick.RemoveAllListeners();
        btnClose[0].onClick.AddListener(() =>
        {
            // From the catalogue or editor tab, this button saves the current choice, then forces
            // the switch so SetTabs accepts leaving the editor.
            var isPlayList = gridTab == GridTab.PLAYLIST;

            if (isPlayList)
            {
                // playListタブの時はそのまま閉じる
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                return;
            }

            // 更新する
            UpdateKeyBgmList();

            // プレイリストタブに戻る
            SetTabs(GridTab.PLAYLIST, true);
        });

        btnClose[1].onClick.RemoveAllListeners();
        btnClose[1].onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        // ----- ON / OFF 1 -----

        togRandPlay.onValueChanged.RemoveAllListeners();
        // Stores the shuffle setting and rebuilds SoundManager's list with false, unlike the true
        // used after saving a playlist.
        togRandPlay.onValueChanged.AddListener((isActive) =>
        {
            if (bChangeToggleState)
            {
                bChangeToggleState = false;
                return;
            }

            GameConfiguration.Instance.IsRandomBgm = isActive;

            // change BGM Play List
            SingletonWithMono<SoundManager>.Instance.ChangeMusicList(false);
        });

        // ----- ALLリスト용 ON / OFF -----
        togRandomChoice.onValueChanged.RemoveAllListeners();
        // On fills every free slot with random unticked songs from the visible list; off clears
        // all picks. The listen button is then refreshed to show whether anything is picked.
        togRandomChoice.onValueChanged.AddListener((isActive) =>
        {
            if (bChangeToggleState)
            {
                bChangeToggleState = false;
                return;
            }
            UpdateDataSelect(isActive, true);
            UpdateShowBtn(GameConfiguration.MAX_ALLOW_PLAYLIST, btnListen, sprActive);
        });

        togAllChoice.onValueChanged.RemoveAllListeners();
        // Ticks or unticks every editor row; the delete button is enabled only when at least one
        // row is ticked.
        togAllChoice.onValueChanged.AddListener((isActive) =>
        {
            if (bChangeToggleState)
            {
                bChangeToggleState = false;
                return;
            }
            UpdateDataSelect(isActive, false);
            UpdateShowBtn(0, btnDelete, sprEdit);
        });

        findInputField.SetCompleteTextListenner(pInputText =>
        {
            OnFindMusic(pInputText);
        });

        sortTypeChoice.ClearOptions();

        var optionNameList = new List<string>();

        // Five options, one per Sort value and in the same order, because the selected index is
        // cast to Sort.
        for (int i = 1; i <= 5; i++)
        {
            optionNameList.Add(NetTable.GetUITxt(string.Format("drop_down{0}", i)));
        }

        sortTypeChoice.AddOptions(optionNameList);

        sortTypeChoice.onValueChanged.RemoveAllListeners();
        sortTypeChoice.onValueChanged.AddListener((pValue) =>
        {
            if (bChangeToggleState)
            {
                bChangeToggleState = false;
                return;
            }

            // A user choice re-sorts at once through UpdateGrid.
            sortType = (PopBgmPlayer.Sort)pValue;
            UpdateGrid();
        });

        for (int idx = 0; idx < btnTab.Length; idx++)
        {
            // Copies the loop variable so each closure keeps its own tab index.
            var tabIdx = idx;
            btnTab[idx].onClick.RemoveAllListeners();
            btnTab[idx].onClick.AddListener(() =>
            {
                SetTabs((PopBgmPlayer.GridTab)tabIdx);
            });
        }

        // BGM操作ボタンのリスナー
        for (int i = 0; i < btnBgmControl.Length; i++)
        {
            // Copied per button so each closure sends its own BgmState.
            var stateIdx = i;
            btnBgmControl[i].onClick.RemoveAllListeners();
            btnBgmControl[i].onClick.AddListener(() =>
            {
                OnUpdateBgmState((MainUIBgmPlayer.BgmState)stateIdx);
            });
        }

        btnFind.onClick.RemoveAllListeners();
        // OnFindMusic makes btnFind receive clicks only while a term is set, so here it clears the
        // search.
        btnFind.onClick.AddListener(() =>
        {
            // 入力中の場合は検索をクリアする
            if (objFind_cancel[1].activeInHierarchy)
            {
                OnFindMusic(string.Empty);
            }
        });

        btnArrow.onClick.RemoveAllListeners();
        btnArrow.onClick.AddListener(() =>
        {
            // 昇順・降順を切り替える
            isSortAsc = !isSortAsc;
            // The arrow turns 180 degrees about X to show descending order.
            btnArrow.GetComponent<RectTransform>().localRotation = Quaternion.Euler(
                new Vector3(isSortAsc ? 0 : 180f,
                0));
            UpdateGrid();
        });

        btnEdit.onClick.RemoveAllListeners();
        // Unforced, so clicking it while already in the editor does nothing.
        btnEdit.onClick.AddListener(() =>
        {
            // ツールタブ編集
            SetTabs(GridTab.EDIT_PLAYLIST);
        });

        btnDelete.onClick.RemoveAllListeners();
        btnDelete.onClick.AddListener(() =>
        {
            // ツールの削除ボタン
            OnDelete();
        });

        btnOrderUp.onClick.RemoveAllListeners();
        btnOrderUp.onClick.AddListener(() =>
        {
            // Moves every ticked row one place up; false moves them down.
            UpdateOrderCurrentList(true);
        });

        btnOrderDown.onClick.RemoveAllListeners();
        btnOrderDown.onClick.AddListener(() =>
        {
            UpdateOrderCurrentList(false);
        });

        btnListen.onClick.RemoveAllListeners();
        // Saves the picked songs as the playlist and switches to it; force isn't needed because
        // this leaves the catalogue tab, not the editor.
        btnListen.onClick.AddListener(() =>
        {
            UpdateKeyBgmList();
            SetTabs(PopBgmPlayer.GridTab.PLAYLIST);
        });
    }

    /// <summary>
    /// Tabボタンを設定する
    /// </summary>
    private void SetTabs(PopBgmPlayer.GridTab pTab, bool pEnforce = false)
    {
        // Clicking the active tab again is ignored unless forced.
        if (gridTab == pTab && !pEnforce)
        {
            return;
        }

        // The editor returns to the playlist tab only when forced, as btnClose[0] does after
        // saving; unforced requests are ignored.
        if (gridTab == PopBgmPlayer.GridTab.EDIT_PLAYLIST && pTab == PopBgmPlayer.GridTab.PLAYLIST && !pEnforce)
        {
            return;
        }

        gridTab = pTab;
        // Highlights change only for tabs that have their own button; otherwise the previous
        // highlight stays.
        if ((int)pTab < btnTab.Length)
        {
            for (int i = 0; i < btnTab.Length; i++)
            {
                bool bIsActive = (int)gridTab == i;
                btnTab[i].GetComponent<Image>().sprite = bIsActive ? sprActive : sprInactive;
                imgTabHighlight[i].gameObject.SetActive(bIsActive);
            }
        }

        // Layout runs before positions are refreshed, and UpdateGrid runs again below with the
        // fresh flags.
        UpdateShowLayout();

        // Refreshes each entry's saved position by linear search, so cost grows with catalogue
        // size times playlist length; with saved keys [k5, k9], k9 gets 1 and an unsaved entry
        // gets -1.
        var additionalList = GameConfiguration.Instance.MusicPlayList;
        for (int i = 0; i < musicParamList.Count; i++)
        {
            var additionalIdx = -1;
            for (int j = 0; j < additionalList.Count; j++)
            {
                if (!additionalList[j].Equals(musicParamList[i].param.key))
                {
                    continue;
                }
                additionalIdx = j;
                break;
            }
            // In the catalogue tab saved songs start ticked, matching the free-slot count set in
            // UpdateShowLayout; other tabs start with nothing ticked.
            musicParamList[i].orderKeyIdx = additionalIdx;
            // ALL_LIST のみ有効
            musicParamList[i].isSelect = gridTab == PopBgmPlayer.GridTab.ALL_LIST && additionalIdx > -1;
        }
        UpdateGrid();
    }

    private void UpdateShowLayout()
    {
        // Any title scroll stops first; only the playlist tab restarts it.
        StopAnimation();

        switch (gridTab)
        {
            case GridTab.PLAYLIST:
                UpdateAniMusicTitle();
                // The skip flag is set only when the value actually changes, so the listener fires
                // and clears it.
                if (togRandPlay.isOn != GameConfiguration.Instance.IsRandomBgm)
                {
                    bChangeToggleState = true;
                    togRandPlay.isOn = GameConfiguration.Instance.IsRandomBgm;
                }
                imgPlay_pause[0].gameObject.SetActive(bPause);
                imgPlay_pause[1].gameObject.SetActive(!bPause);
                break;
            case GridTab.ALL_LIST:
                // Entering the catalogue clears any search and resets sorting to NEW ascending.
                if (objFind_cancel[1].activeSelf)
                {
                    OnFindMusic(string.Empty);
                }
                // Setting the dropdown value raises onValueChanged only when it differs, so the
                // skip flag is set only in that case.
                if (sortType != PopBgmPlayer.Sort.NEW)
                {
                    bChangeToggleState = true;
                }
                sortType = PopBgmPlayer.Sort.NEW;
                sortTypeChoice.value = (int)sortType;
                isSortAsc = true;
                btnArrow.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

                // Free slots; a limit of 20 with 12 saved songs leaves 8.
                selectCountNum = GameConfiguration.MAX_ALLOW_PLAYLIST - GameConfiguration.Instance.MusicPlayList.Count;
                // The random toggle shows on when no slot is free, and listen is disabled while
                // nothing is picked.
                UpdateShowTog(0, togRandomChoice);
                UpdateTextRandomChoiceTog();
                UpdateShowBtn(GameConfiguration.MAX_ALLOW_PLAYLIST, btnListen, sprActive);
                break;
            case GridTab.EDIT_PLAYLIST:
                UpdateShowEditMode();
                break;
        }

        if (gridTab != PopBgmPlayer.GridTab.ALL_LIST)
        {
            objPlayMode.SetActive(gridTab == PopBgmPlayer.GridTab.PLAYLIST);
            objEditMode.SetActive(gridTab == PopBgmPlayer.GridTab.EDIT_PLAYLIST);
            // The first close button reads as confirm on the playlist tab and uses the editor's
            // own label in the editor.
            btnClose[0].GetComponentInChildren<Text>().text = string.Format(
                NetTable.GetUITxt(gridTab != PopBgmPlayer.GridTab.EDIT_PLAYLIST ? "common_confirm" : "BGM_category_play_button_4"));
        }

        for (int i = 0; i < btnTab.Length; i++)
        {
            var isActive = (int)gridTab == i;
            objTopBar[i].SetActive(isActive);

            if ((int)gridTab < btnTab.Length)
            {
                objBottomBar[i].SetActive(isActive);
            }

            // オールリストの時はソート選択を閉じる
            if (gridTab == PopBgmPlayer.GridTab.ALL_LIST && isActive)
            {
                sortTypeChoice.Hide();
            }
        }

        // The grid is taller in the editor tab.
        extendGrid.transform.parent.GetComponent<RectTransform>().sizeDelta = gridTab != PopBgmPlayer.GridTab.EDIT_PLAYLIST ? new Vector2(802f, 353.2f) : new Vector2(802f, 427.2f);
    }

    /// <summary>
    /// エディットボタン部を更新する
    /// </summary>
    private void UpdateShowEditMode()
    {
        // The editor starts with nothing ticked; the tick-all toggle shows on only when the ticked
        // count equals the playlist length, which an empty playlist already meets.
        selectCountNum = 0;
        UpdateShowTog(GameConfiguration.Instance.MusicPlayList.Count, togAllChoice);
        UpdateShowBtn(0, btnDelete, sprEdit);
    }

    /// <summary>
    /// 検索
    /// </summary>
    private void OnFindMusic(string pText)
    {
        findText = pText;

        bool bIsEmptyString = string.IsNullOrEmpty(pText);

        objFind_cancel[0].SetActive(bIsEmptyString);
        objFind_cancel[1].SetActive(!bIsEmptyString);
        // btnFind takes clicks only while a term is set, when it acts as the clear button.
        btnFind.GetComponent<Image>().raycastTarget = !bIsEmptyString;
        // Writes the term back, so clearing also empties the input field.
        findInputField.text = findText;

        UpdateGrid();
        // Random fill is allowed only when the results could fill the whole limit. Listen is
        // enabled when there are results and at least one song is picked, meaning free slots are
        // below the limit.
        togRandomChoice.enabled = musicCurrentList.Count >= GameConfiguration.MAX_ALLOW_PLAYLIST;

        btnListen.enabled = musicCurrentList.Count > 0 && selectCountNum < GameConfiguration.MAX_ALLOW_PLAYLIST;
    }

    /// <summary>
    /// 上記の曲目のソートリストを更新し、反映する
    /// </summary>
    private void UpdateSortGridList()
    {
        // Reorders musicCurrentList for sortType; HOT and SINGER replace it with new lists, while
        // the other sorts work in place.
        switch (sortType)
        {
            case Sort.NEW:
                musicCurrentList.Sort((x, y) =>
                {
                    // Tags decide order only when at least one is 0, since two nonzero tags count
                    // as equal; ties fall back to BPM ascending in either direction. In ascending
                    // mode, tag 0 comes before tag 1.
                    var result = x.param.music_tag != 0 && y.param.music_tag != 0 ? 0 : CompareValue(CompareType.TAG, !isSortAsc ? y : x, !isSortAsc ? x : y);
                    return result != 0 ? result : CompareValue(CompareType.BPM, x, y);
                }); // Default：New
                break;
            case Sort.HOT:
                // Splits songs with tag 1 from all others and sorts each group separately.
                var onHotMusic = new List<ExpendMusicParam>();
                var onOffMusic = new List<ExpendMusicParam>();
                for (int i = 0; i < musicCurrentList.Count; i++)
                {
                    if (musicCurrentList[i].param.music_tag == 1)
                    {
                        onHotMusic.Add(musicCurrentList[i]);
                        continue;
                    }
                    onOffMusic.Add(musicCurrentList[i]);
                }

                onHotMusic.Sort((x, y) =>
                {
                    // Ascending mode passes y before x, so BPM comes out descending: 120 before
                    // 90. Descending mode gives the reverse.
                    var result = CompareValue(CompareType.BPM, !isSortAsc ? x : y, !isSortAsc ? y : x);
                    return result != 0 ? result : CompareValue(CompareType.TAG, !isSortAsc ? y : x, !isSortAsc ? x : y);
                });
                onOffMusic.Sort((x, y) =>
                {
                    var result = CompareValue(CompareType.BPM, !isSortAsc ? x : y, !isSortAsc ? y : x);
                    return result != 0 ? result : CompareValue(CompareType.TAG, !isSortAsc ? y : x, !isSortAsc ? x : y);
                });

                // Ascending puts tag-1 songs first, descending puts them last.
                musicCurrentList = !isSortAsc ? onOffMusic : onHotMusic;
                musicCurrentList.AddRange(!isSortAsc ? onHotMusic : onOffMusic);

                break;
            case Sort.BPM:
                musicCurrentList.Sort((x, y) =>
                {
                    // BPM in the chosen direction, with ties broken by tag in the same direction.
                    var result = CompareValue(CompareType.BPM, !isSortAsc ? y : x, !isSortAsc ? x : y);
                    return result != 0 ? result : CompareValue(CompareType.TAG, !isSortAsc ? y : x, !isSortAsc ? x : y);
                });
                break;
            case Sort.SINGER:
                // OrderBy is stable, so sorting by BPM first leaves it as the tiebreak within each
                // artist. Descending reverses the whole list, tiebreak included.
                musicCurrentList = musicCurrentList.OrderBy(x => x.param.bpm).ToList();
                musicCurrentList = musicCurrentList.OrderBy(x => x.param.artist).ToList();
                if (!isSortAsc)
                {
                    musicCurrentList.Reverse();
                }
                break;
            case Sort.TIME:
                musicCurrentList.Sort((x, y) =>
                {
                    // Play time in the chosen direction, with ties broken by BPM ascending.
                    var result = CompareValue(CompareType.TIME, !isSortAsc ? y : x, !isSortAsc ? x : y);
                    return result != 0 ? result : CompareValue(CompareType.BPM, x, y);
                });
                break;
        }
    }

    /// <summary>
    /// 現在のソートモードで上下関係を返す
    /// </summary>
    private int CompareValue(PopBgmPlayer.CompareType pCompareType, PopBgmPlayer.ExpendMusicParam pX, PopBgmPlayer.ExpendMusicParam pY)
    {
        // Compares one field in ascending order; callers swap arguments to get descending. An
        // unlisted type yields 0.
        switch (pCompareType)
        {
            case PopBgmPlayer.CompareType.TAG:
                return pX.param.music_tag.CompareTo(pY.param.music_tag);
            case PopBgmPlayer.CompareType.ARTIST:
                return pX.param.artist.CompareTo(pY.param.artist);
            case PopBgmPlayer.CompareType.BPM:
                return pX.param.bpm.CompareTo(pY.param.bpm);
            case PopBgmPlayer.CompareType.TIME:
                return pX.param.time.CompareTo(pY.param.time);
        }

        return 0;
    }

    /// <summary>
    /// 選択中の曲の順番を更新する
    /// </summary>
    private void UpdateOrderCurrentList(bool pUp)
    {
        // One bubble step per call: each ticked row swaps with an unticked neighbour in the move
        // direction. Moving up [A, B*, C*, D] gives [B*, C*, A, D], and a ticked row already at
        // the edge stays put. Empty and one-row lists skip the loop.
        int idx = pUp ? 1 : musicCurrentList.Count - 2;

        while (pUp ? (idx < musicCurrentList.Count) : (idx >= 0))
        {
            int nextIdx = idx + (!pUp ? 1 : -1);

            if (!musicCurrentList[nextIdx].isSelect && musicCurrentList[idx].isSelect)
            {
                ExpendMusicParam vSelected = musicCurrentList[nextIdx];
                musicCurrentList[nextIdx] = musicCurrentList[idx];
                musicCurrentList[idx] = vSelected;
            }

            idx += !pUp ? -1 : 1;
        }

        extendGrid.InitOrUpdate(true);
    }

    /// <summary>
    /// 削除ボタンを押す時
    /// </summary>
    private void OnDelete()
    {
        // With every row ticked, deleting would empty the playlist, so the user is asked to
        // confirm a reset to the default list instead.
        if (musicCurrentList.Count == selectCountNum)
        {
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                    AlertBox.AlertType.SELECTABLE,
                    new Vector2(700f, 400f),
                    NetTable.GetUITxt("BGM_category_play_default"), 32,
                    "message_btn_confirm",
                    "message_btn_cancel",
                    string.Empty,
                    string.Empty
                ),
                (userSelect) =>
            {
                if (userSelect != AlertBox.UserSelect.YES) return;

                // The shown list is replaced by fresh entries from
                // GetMusicParamListLevelAndBGM(1), all unticked.
                musicCurrentList.Clear();

                var tempMParam = NetTable.GetMusicParamListLevelAndBGM(1);

                for (int i = 0; i < tempMParam.Count; i++)
                {
                    var AddMusic = tempMParam[i];

                    musicCurrentList.Add(new PopBgmPlayer.ExpendMusicParam(AddMusic));
                }

                // Resets the ticked count and controls before the new list is drawn.
                UpdateShowEditMode();

                // orderKeyIdx takes the catalogue index of the matching key, so these entries pass
                // the editor filter in UpdateGrid; entries missing from the catalogue get -1 and
                // are dropped.
                for (int i = 0; i < musicCurrentList.Count; i++)
                {
                    var findIdx = -1;
                    for (int j = 0; j < musicParamList.Count; j++)
                    {
                        if (!musicParamList[j].param.key.Equals(musicCurrentList[i].param.key))
                        {
                            continue;
                        }
                        findIdx = j;
                        break;
                    }
                    musicCurrentList[i].orderKeyIdx = findIdx;
                }

                UpdateGrid();
            });

            return;
        }

        // Otherwise the count is cleared and UpdateGrid's editor filter drops the ticked rows.
        UpdateShowEditMode();
        UpdateGrid();
    }

    /// <summary>
    /// musicTitleのアニメーションの開始
    /// </summary>
    public void UpdateAniMusicTitle()
    {
        UpdateTextMusicTitle(SoundManager.Instance.GetPlayBgmName());

        if (GameConfiguration.Instance.IsPauseBgm)
        {
            StopAnimation();
            return;
        }

        // Starts 30 units past the mask's right edge, so the title scrolls in from the right.
        rectTfdynamicMusic.anchoredPosition = new Vector2(rectTfMaskMusicInfo.sizeDelta.x + 30f, 0);
        StartCoroutine("MoveAnimationMusicTitle");
    }

    /// <summary>
    /// musicTitleのアニメーション
    /// </summary>
    private IEnumerator MoveAnimationMusicTitle()
    {
        // Waits until the end of the frame before reading the text width for the new title.
        yield return WaitSecond.EndOfFrame;

        if (rectTfdynamicMusic.sizeDelta.x > rectTfMaskMusicInfo.sizeDelta.x)
        {
            // Only titles wider than the mask scroll: a 6-second tween left until the title sits
            // 30 units past the left side, then it resets to the right and restarts, looping until
            // StopAnimation.
            LeanTween.moveLocalX(rectTfdynamicMusic.gameObject, -rectTfdynamicMusic.sizeDelta.x - 30f, 6f).setOnComplete(() =>
            {
                rectTfdynamicMusic.anchoredPosition = new Vector2(rectTfMaskMusicInfo.sizeDelta.x + 30f, 0);
                StartCoroutine("MoveAnimationMusicTitle");
            });
        }
        else
        {
            // A title that fits rests at the left edge.
            rectTfdynamicMusic.anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// MusicTitleを更新する
    /// </summary>
    private void UpdateTextMusicTitle(string pTitle = null)
    {
        StopAnimation();

        // With no title, the loading text rests in place instead of scrolling.
        if (string.IsNullOrEmpty(pTitle))
        {
            rectTfdynamicMusic.anchoredPosition = Vector2.zero;
        }

        textdynamicMusic.text = !string.IsNullOrEmpty(pTitle) ? pTitle : NetTable.GetUITxt("BGM_category_play_loading");
    }

    /// <summary>
    /// musicTitleのアニメーションを止める
    /// </summary>
    private void StopAnimation()
    {
        // Stops the coroutine by the same name string it was started with; the tween is cancelled
        // only when one is running.
        StopCoroutine("MoveAnimationMusicTitle");

        if (!LeanTween.isTweening(rectTfdynamicMusic)) return;

        LeanTween.cancel(rectTfdynamicMusic);
    }

    /// <summary>
    ///  BGMのStateが更新される時、実行する
    /// </summary>
    private void OnUpdateBgmState(MainUIBgmPlayer.BgmState pBgmState = MainUIBgmPlayer.BgmState.NEXT, string pDirectPlayKey = null)
    {
        // Any state other than PLAY shows the loading text until a title is known.
        if (pBgmState != MainUIBgmPlayer.BgmState.PLAY)
        {
            UpdateTextMusicTitle();
        }

        if (callbackUpdateBgmState != null)
        {
            callbackUpdateBgmState(pBgmState, pDirectPlayKey);
        }

        // Reread from configuration rather than tracked here, so the icons follow the stored pause
        // flag.
        bPause = GameConfiguration.Instance.IsPauseBgm;

        if (pBgmState == MainUIBgmPlayer.BgmState.PLAY)
        {
            UpdateAniMusicTitle();
        }

        imgPlay_pause[0].gameObject.SetActive(bPause);
        imgPlay_pause[1].gameObject.SetActive(!bPause);
    }

    /// <summary>
    /// KeyBgmList と、musicCurrentが一致していなければ、
    /// orderKeyIdx順にsortして、KeyBgmListを更新
    /// </summary>
    private void UpdateKeyBgmList(bool pChangeMusicList = true)
    {
        var tempMusicKeyList = new List<string>();
        // In the catalogue tab, picks come from the whole master list, including songs hidden by a
        // search, and follow the active sort. The saved playlist order therefore follows that
        // sort.
        if (gridTab == GridTab.ALL_LIST)
        {
            var tempMusicList = new List<ExpendMusicParam>();
            for (int i = 0; i < musicParamList.Count; i++)
            {
                if (musicParamList[i].isSelect)
                {
                    tempMusicList.Add(musicParamList[i]);
                }
            }
            musicCurrentList = tempMusicList;
            UpdateSortGridList();
        }

        // Otherwise the shown order is saved as is, including reorders made in the editor.
        for (int i = 0; i < musicCurrentList.Count; i++)
        {
            tempMusicKeyList.Add(musicCurrentList[i].param.key);
        }

        GameConfiguration.Instance.MusicPlayList = tempMusicKeyList;

        // change BGM Play List
        if (!pChangeMusicList) return;
        // Tells SoundManager to pick up the new list.
        SoundManager.Instance.ChangeMusicList(true);
    }

    /// <summary>
    /// ALLリストの全選択
    /// </summary>
    private void UpdateDataSelect(bool pSelect, bool pRandomChoice)
    {
        if (!pRandomChoice)
        {
            // Tick-all path, where the count means ticked rows.
            for (int i = 0; i < musicCurrentList.Count; i++)
            {
                musicCurrentList[i].isSelect = pSelect;
            }

            selectCountNum = pSelect ? musicCurrentList.Count : 0;
        }
        else
        {
            if (pSelect)
            {
                // Collects unticked visible rows, then ticks as many as there are free slots;
                // removing each pick prevents repeats. Three free slots tick three different
                // random rows.
                var tempSelectList = new List<ExpendMusicParam>();

                // 現在表示中のデータからランダムに選択
                for (int i = 0; i < musicCurrentList.Count; i++)
                {
                    if (musicCurrentList[i].isSelect) continue;
                    tempSelectList.Add(musicCurrentList[i]);
                }

                for (var i = 0; i < selectCountNum; i++)
                {
                    var randomIdx = UnityEngine.Random.Range(0, tempSelectList.Count);

                    tempSelectList[randomIdx].isSelect = true;

                    tempSelectList.RemoveAt(randomIdx);
                }
            }
            else
            {
                // Turning it off clears picks on the whole master, not only the visible rows, and
                // frees every slot.
                for (int i = 0; i < musicParamList.Count; i++)
                {
                    musicParamList[i].isSelect = false;
                }
            }

            selectCountNum = pSelect ? 0 : GameConfiguration.MAX_ALLOW_PLAYLIST;
            UpdateTextRandomChoiceTog();
        }

        extendGrid.InitOrUpdate(false);
    }

    /// <summary>
    /// ランダム選択トグルのテキストを更新する
    /// </summary>
    private void UpdateTextRandomChoiceTog()
    {
        // The label shows the current number of free slots.
        togRandomChoice.GetComponentInChildren<Text>().text = string.Format(NetTable.GetUITxt("BGM_category_all_button_2"), selectCountNum);
    }

    /// <summary>グリッドの項目が選択された時に実行
    /// </summary>
    private void OnSelect(bool pSelect, out bool pSuccess)
    {
        // Grid row callback; setting pSuccess false rejects the tick.
        if (gridTab == GridTab.EDIT_PLAYLIST)
        {
            selectCountNum += pSelect ? 1 : -1;
            UpdateShowBtn(0, btnDelete, sprEdit);
            UpdateShowTog(musicCurrentList.Count, togAllChoice);
        }
        else if (gridTab == GridTab.ALL_LIST)
        {
            // No slot left: the tick is refused and a notice is shown.
            if (selectCountNum == 0 && pSelect)
            {
                pSuccess = false;

                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(800f, 400f),
                        NetTable.GetUITxt("BGM_category_all_excess"), 32,
                        "message_btn_confirm",
                        "message_btn_cancel",
                        string.Empty,
                        string.Empty), null);
                return;
            }
            else
            {
                // Ticking uses up a slot and unticking frees one.
                selectCountNum += pSelect ? -1 : 1;

                UpdateShowBtn(GameConfiguration.MAX_ALLOW_PLAYLIST, btnListen, sprActive);
                UpdateShowTog(0, togRandomChoice);

                UpdateTextRandomChoiceTog();
            }
        }

        pSuccess = true;
    }

    /// <summary>
    /// ボタンの状態を更新する
    /// </summary>
    private void UpdateShowBtn(int pCompareNum, Button pTargetBtn, Sprite pSprActive)
    {
        // Disabled when the count equals the bound; the listen button, checked against
        // MAX_ALLOW_PLAYLIST, is off while nothing is picked.
        var bDisable = selectCountNum == pCompareNum;

        pTargetBtn.enabled = !bDisable;
        pTargetBtn.GetComponent<Image>().sprite = bDisable ? sprInactive : pSprActive;
    }

    /// <summary>
    /// トグリストの表示
    /// </summary>
    private void UpdateShowTog(int pCompareNum, Toggle pTargetTog)
    {
        // The toggle shows on when the count equals the bound; the skip flag is set only when isOn
        // actually changes.
        var bShowSelectAll = selectCountNum == pCompareNum;

        if (pTargetTog.isOn != bShowSelectAll)
        {
            bChangeToggleState = true;
            pTargetTog.isOn = bShowSelectAll;
        }
    }

    /// <summary>
    /// 実装終了時に記述
    /// </summary>
    public override void OnLeave()
    {
        // Stops the title scroll before the base class tears down.
        StopAnimation();
        base.OnLeave();

        // Unregisters the track-change callback set in SetUpdateBgmListener.
        SoundManager.Instance.SetBgmNextCallBack(null);
    }
}
