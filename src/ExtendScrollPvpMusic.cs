/*
 * Shows the songs a PvP room may pick from as a recycled scroll list, with a sort dropdown, a
 * button that flips the sort direction and a text search. InitData loads the candidate songs once
 * by mode and room category, and FindMusic rebuilds and filters them. OderBy drops songs without a
 * positive time, sorts the rest and refills the same invenMusicPvp list that OnUpdateItemControll
 * reads by row index. The shared _orderby flag flips the direction of every sort except FIND.
 * SelectedMusicKey marks which row is drawn as chosen, and it is passed with the song's bpm to the
 * callback given to InitData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollPvpMusic : ScrollLimitedController
{
    public ToggleGroup tg;

    public Dropdown btnSort;
    public RectTransform btnArrow;
    public Button btnOrderBy;

    public GameObject objNotFound;

    /// <summary>
    /// The one list the rows are drawn from. OderBy clears and refills this same instance, while
    /// InitData and FindMusic may replace it with a new one.
    /// </summary>
    private List<GameLib.MusicParam> invenMusicPvp;
    /// <summary>
    /// The first five members match the positions of the five dropdown options built in OnEnable,
    /// so the dropdown index casts straight to a Sort; FIND is reached only through FindMusic.
    /// </summary>
    public enum Sort
    {
        NEW,
        HOT,
        BPM,
        SINGER,
        TIME,
        FIND
    }

    private Action<string, float> onCallback;
    private string SelectedMusicKey;

    private GameLib.UIHelper.PvpCategory roomCate;
    private GameLib.UIHelper.PvpMode pvpMode;
    private GameLib.UIHelper.PvpMode sortMode;
    /// <summary>
    /// False by default. OderBy decides case by case which end comes first for each value, and
    /// OnClickOrderby turns the arrow 180 degrees while this is true.
    /// </summary>
    private bool _orderby;
    private bool _before_orderby;
    private Sort sort;
    private string findTxt;

    protected override void OnEnable()
    {
        // Listeners are removed before adding, so enabling the object again does not stack a
        // second handler that would sort twice per click.
        btnOrderBy.onClick.RemoveAllListeners();
        btnOrderBy.onClick.AddListener(OnClickOrderby);

        // The options are rebuilt on each enable, and OnDropdownChanged casts their positions 0 to
        // 4 to Sort.NEW through Sort.TIME.
        btnSort.ClearOptions();
        btnSort.AddOptions(new List<Dropdown.OptionData> {
            new Dropdown.OptionData(GameLib.NetTable.GetUITxt("drop_down1")),
            new Dropdown.OptionData(GameLib.NetTable.GetUITxt("drop_down2")),
            new Dropdown.OptionData(GameLib.NetTable.GetUITxt("drop_down3")),
            new Dropdown.OptionData(GameLib.NetTable.GetUITxt("drop_down4")),
            new Dropdown.OptionData(GameLib.NetTable.GetUITxt("drop_down5"))
        });
        btnSort.onValueChanged.RemoveAllListeners();
        btnSort.onValueChanged.AddListener(OnDropdownChanged);
    }

    /// <summary>
    /// 노래 정렬 하기
    /// </summary>
    private void OderBy(Sort pSort)
    {
        // The sort is stored before the empty check, so OnClickOrderby can re-sort with it later
        // even when nothing was sorted now.
        this.sort = pSort;
        this.sortMode = this.pvpMode;
        if (this.invenMusicPvp == null || this.invenMusicPvp.Count == 0)
        {
            return;
        }
        
        // BEATUP songs carry their NEW and HOT marks in beatup (2 and 3), other songs in music_tag
        // (0 and 1).
        var isBeatUp = (this.pvpMode == GameLib.UIHelper.PvpMode.BEATUP);
        var tagNew = 0;
        var tagHot = 1;
        if (isBeatUp)
        {
            tagNew = 2;
            tagHot = 3;
        }

        var tempInvenMusicList = new List<GameLib.MusicParam>();    //NEW/HOT 판단을 위해 꼭 필요하다. 잘못 건들이지 말자.
        // Only songs with a positive time are copied. Because invenMusicPvp is cleared and
        // refilled only from this copy, the other songs leave it for good.
        for (var i = 0; i < invenMusicPvp.Count; ++i)
        {
            if (invenMusicPvp[i].time > 0)
            {
                tempInvenMusicList.Add(invenMusicPvp[i]);
            }
        }
        invenMusicPvp.Clear();
        switch (pSort)
        {
            case Sort.NEW:
                // The tag order applies only when at least one of the two songs has the NEW mark.
                // Otherwise, and on ties, songs fall back to ascending bpm.
                tempInvenMusicList.Sort((x, y) =>
                {
                    var tagCompare = 0;
                    if (isBeatUp)
                    {
                        if (x.beatup == tagNew || y.beatup == tagNew)
                        {
                            if (_orderby)
                            {
                                // Casting beatup - 2 to uint maps beatup 2 to 0, 3 to 1, and 0 or
                                // 1 to values near uint.MaxValue. Ascending order therefore puts
                                // NEW first, then HOT, then the rest; the else branch reverses
                                // this.
                                tagCompare = ((uint)(x.beatup - 2)).CompareTo((uint)(y.beatup - 2));
                            }
                            else
                            {
                                tagCompare = ((uint)(y.beatup - 2)).CompareTo((uint)(x.beatup - 2));
                            }
                        }
                    }
                    else if ((x.music_tag == tagNew || y.music_tag == tagNew))
                    {
                        if (_orderby)
                        {
                            // music_tag 0 is NEW, so ascending order puts NEW songs first while
                            // _orderby is true and last while it is false.
                            tagCompare = x.music_tag.CompareTo(y.music_tag);
                        }
                        else
                        {
                            tagCompare = y.music_tag.CompareTo(x.music_tag);
                        }
                    }
                    
                    return tagCompare == 0 ? x.bpm.CompareTo(y.bpm) : tagCompare;
                });
                break;
            case Sort.BPM:
                // bpm is the main key, ascending while _orderby is true. Equal bpm falls back to
                // the NEW/HOT tag in the ascending order used by the NEW sort, whatever _orderby
                // is.
                tempInvenMusicList.Sort((x, y) => {
                    var bpmCompare = _orderby ? x.bpm.CompareTo(y.bpm) : y.bpm.CompareTo(x.bpm);
                    if (bpmCompare != 0)
                    {
                        return bpmCompare;
                    }

                    if (isBeatUp)
                    {
                        return ((uint)(x.beatup - 2)).CompareTo((uint)(y.beatup - 2));
                    }
                    return x.music_tag.CompareTo(y.music_tag);
                });
                break;
            case Sort.SINGER:
                // LINQ OrderBy is stable, so sorting by bpm and then by artist puts artists in
                // order with ascending bpm within each artist. The Reverse flips both keys: for
                // example, Z comes before A, and within one artist 140 bpm comes before 120.
                tempInvenMusicList = tempInvenMusicList
                    .OrderBy(x => x.bpm)
                    .ToList();
                tempInvenMusicList = tempInvenMusicList
                    .OrderBy(x => x.artist)
                    .ToList();

                //내림 차순
                if (!_orderby)
                {
                    tempInvenMusicList.Reverse();
                }
                break;
            case Sort.HOT:
                // The list is split in two and the halves are joined. While _orderby is true,
                // HOT-marked songs come first and both halves run from high to low bpm. While it
                // is false, unmarked songs come first, HOT songs come last, and both halves run
                // from low to high bpm.
                var iHot = new List<GameLib.MusicParam>();
                var iNormal = new List<GameLib.MusicParam>();
                if (isBeatUp)
                {
                    if (_orderby)
                    {
                        for (var i = 0; i < tempInvenMusicList.Count; i++)
                        {
                            if (tempInvenMusicList[i].beatup == tagHot)
                            {
                                iHot.Add(tempInvenMusicList[i]);
                            }
                            else
                            {
                                iNormal.Add(tempInvenMusicList[i]);
                            }
                        }
                    }
                    else
                    {
                        for (var i = 0; i < tempInvenMusicList.Count; i++)
                        {
                            if (tempInvenMusicList[i].beatup != tagHot)
                            {
                                iHot.Add(tempInvenMusicList[i]);
                            }
                            else
                            {
                                iNormal.Add(tempInvenMusicList[i]);
                            }
                        }
                    }
                    iHot.Sort((x, y) => _orderby ? y.bpm.CompareTo(x.bpm) : x.bpm.CompareTo(y.bpm));
                    iNormal.Sort((x, y) => _orderby ? y.bpm.CompareTo(x.bpm) : x.bpm.CompareTo(y.bpm));
                }
                else
                {
                    if (_orderby)
                    {
                        for (var i = 0; i < tempInvenMusicList.Count; i++)
                        {
                            if (tempInvenMusicList[i].music_tag == tagHot)
                            {
                                iHot.Add(tempInvenMusicList[i]);
                            }
                            else
                            {
                                iNormal.Add(tempInvenMusicList[i]);
                            }
                        }
                    }
                    else
                    {
                        for (var i = 0; i < tempInvenMusicList.Count; i++)
                        {
                            if (tempInvenMusicList[i].music_tag != tagHot)
                            {
                                iHot.Add(tempInvenMusicList[i]);
                            }
                            else
                            {
                                iNormal.Add(tempInvenMusicList[i]);
                            }
                        }
                    }
                    iHot.Sort((x, y) => _orderby ? y.bpm.CompareTo(x.bpm) : x.bpm.CompareTo(y.bpm));
                    iNormal.Sort((x, y) => _orderby ? y.bpm.CompareTo(x.bpm) : x.bpm.CompareTo(y.bpm));
                }
                tempInvenMusicList.Clear();
                tempInvenMusicList.AddRange(iHot);
                tempInvenMusicList.AddRange(iNormal);
                break;
            case Sort.TIME:
                tempInvenMusicList.Sort((x, y) => {
	                // The longest time comes first by default. _orderby true switches to shortest
	                // first, and equal times fall back to ascending bpm.
	                var a = y.time.CompareTo(x.time);
	                if (_orderby)
	                {
		                a = x.time.CompareTo(y.time);
	                }
	                
                    return a != 0 ? a : x.bpm.CompareTo(y.bpm);
                });
                break;
            case Sort.FIND:
                tempInvenMusicList.Sort((x, y) => {
                    int xComp = 0;
                    int yComp = 0;
                    // An artist match scores 100. A title match adds 10 and is checked for both
                    // songs only when the artist scores are equal. The return then sorts
                    // higher scores first.
                    if(x.artist.ToLower().Contains (findTxt)) xComp = 100;
                    if(y.artist.ToLower().Contains (findTxt)) yComp = 100;
                    if(xComp == yComp) {
                        if(x.songname.ToLower().Contains (findTxt)) xComp += 10;
                        if(y.songname.ToLower().Contains (findTxt)) yComp += 10;
                    }
                    // For example, a song matching by artist scores 100 against 0 for a song
                    // matching only by title, so it comes first. Two songs that match only by
                    // title score 10 each and compare equal. _orderby is not read here.
                    return yComp.CompareTo(xComp);
                });
                break;
        }

        _before_orderby = _orderby;
        // The sorted copy goes back into the same list object, and SetRefresh redraws the rows
        // from it.
        invenMusicPvp.AddRange(tempInvenMusicList);
        SetRefresh();
    }
    
    /// <summary>
    /// Stores the selection, room settings and callback. The song list is loaded only when none is
    /// held yet, so a later call with a different mode or category keeps the earlier list. No sort
    /// runs here; the list keeps the table's order until OderBy is called.
    /// </summary>
    public void InitData(string pSelectedMusicKey, GameLib.UIHelper.PvpCategory pCate, GameLib.UIHelper.PvpMode pMode, Action<string, float> pCallback)
    {
        SelectedMusicKey = pSelectedMusicKey;
        roomCate = pCate;
        pvpMode = pMode;
        onCallback = pCallback;
        if (invenMusicPvp == null || invenMusicPvp.Count == 0)
        {
            // BEATUP takes level-1 songs whose beatup is above 0. Beginner rooms take level-1
            // songs up to 130 bpm. Any other room takes the table's level-1 list.
            if (pvpMode == GameLib.UIHelper.PvpMode.BEATUP)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.beatup > 0)
                    {
                        invenMusicPvp.Add(iMusic);
                    }
                }
            }
            else if (roomCate == GameLib.UIHelper.PvpCategory.Beginner)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.bpm <= 130.0f)
                    {
                        invenMusicPvp.Add(iMusic);
                    }
                }
            }
            else
            {
                invenMusicPvp = GameLib.NetTable.GetMusicParamListLevel(1);
            }
        }

        // The scroll shows itself only when there are songs, and shows objNotFound otherwise.
        this.gameObject.SetActive(invenMusicPvp.Count > 0);
        objNotFound.SetActive((invenMusicPvp.Count <= 0));
    }
    
    public void FindMusic(string pFindTxt)
    {
        // The text is lowercased once here so that the FIND comparer in OderBy can match it
        // against lowercased artist and title. A null argument throws at this call.
        findTxt = pFindTxt.ToLower();
        var isEmpty = string.IsNullOrEmpty(findTxt);
        if (isEmpty)
        {
            // An empty search rebuilds the full list with the same filters as InitData.
            if (pvpMode == GameLib.UIHelper.PvpMode.BEATUP)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.beatup > 0)
                    {
                        invenMusicPvp.Add(iMusic);
                    }
                }
            }
            else if (roomCate == GameLib.UIHelper.PvpCategory.Beginner)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.bpm <= 130.0f)
                    {
                        invenMusicPvp.Add(iMusic);
                    }
                }
            }
            else 
            {
                invenMusicPvp = GameLib.NetTable.GetMusicParamListLevel(1);
            }
            this.gameObject.SetActive(invenMusicPvp.Count > 0);
            objNotFound.SetActive((invenMusicPvp.Count <= 0));
            // isEmpty is true in this branch, so this always sorts by the dropdown's current
            // choice.
            this.OderBy(isEmpty ? (Sort)btnSort.value : Sort.FIND);
        }
        else
        {
            // A non-empty search keeps only songs whose lowercased artist or title contains the
            // text, on top of the same mode and category filters.
            if (pvpMode == GameLib.UIHelper.PvpMode.BEATUP)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.beatup > 0)
                    {
                        if (iMusic.artist.ToLower().Contains(findTxt) || iMusic.songname.ToLower().Contains(findTxt))
                        {
                            invenMusicPvp.Add(iMusic);
                        }
                    }
                }
            }
            else if (roomCate == GameLib.UIHelper.PvpCategory.Beginner && pvpMode != GameLib.UIHelper.PvpMode.BEATUP)
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1 && iMusic.bpm <= 130.0f)
                    {
                        if (iMusic.artist.ToLower().Contains(findTxt))
                        {
                            invenMusicPvp.Add(iMusic);
                        }
                        else if (iMusic.songname.ToLower().Contains(findTxt))
                        {
                            invenMusicPvp.Add(iMusic);
                        }
                    }
                }
            }
            else 
            {
                invenMusicPvp = new List<GameLib.MusicParam>();
                var list = GameLib.NetTable.GetMusicList();
                for (var i = 0; i < list.Count; ++i)
                {
                    var iMusic = list[i];
                    if (iMusic.music_level == 1)
                    {
                        if (iMusic.artist.ToLower().Contains(findTxt) || iMusic.songname.ToLower().Contains(findTxt))
                        {
                            invenMusicPvp.Add(iMusic);
                        }
                    }
                }
            }
            this.gameObject.SetActive(invenMusicPvp.Count > 0);
            objNotFound.SetActive((invenMusicPvp.Count <= 0));
            // isEmpty is false in this branch, so this always sorts by FIND.
            this.OderBy(isEmpty ? (Sort)btnSort.value : Sort.FIND);
        }
    }

    /// <summary>
    /// Clears the selection and redraws only once the grid has finished loading. When nothing is
    /// selected, it does nothing.
    /// </summary>
    public void SetEmptySelected()
    {
        if (!string.IsNullOrEmpty(SelectedMusicKey))
        {
            SelectedMusicKey = string.Empty;
            if (this.isCompleteGridLoad)
            {
                this.SetRefresh();
            }
        }
    }
	
    /// <summary>
    /// Passes the current song count to the base controller and runs its Init again.
    /// </summary>
    private void SetRefresh()
    {
        this.gridMaxAmount = invenMusicPvp.Count;
        this.Init(true, null);
    }

    /// <summary>
    /// Fills one reused row from invenMusicPvp at itemIdx. The row is drawn as chosen when its key
    /// equals SelectedMusicKey.
    /// </summary>
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var iController = obj.GetComponentInChildren<ItemMusic>();
        iController.Index = itemIdx;
        var param = invenMusicPvp[itemIdx];
        // The toggle's group is cleared before the row is refilled and set back to tg afterwards,
        // so no group is attached while OnUpdate runs on this reused row.
        iController.btnMusic.group = null;
        iController.OnUpdate(param.key, param.bpm, param.music_tag, param.artist, param.songname,
            param.time, SelectedMusicKey == param.key, param.beatup, pvpMode == GameLib.UIHelper.PvpMode.BEATUP);
        // Choosing a row records its key, so later redraws mark that row. The key and bpm then go
        // to the InitData callback, if one was given.
        iController.SetListenner((pSelectMusic, pSelectBPM) =>
        {
            SelectedMusicKey = pSelectMusic;
            this.onCallback?.Invoke(SelectedMusicKey, pSelectBPM);
        });
        iController.btnMusic.group = tg;
    }

    //정렬 버튼 클릭
    private void OnClickOrderby()
    {
	    _orderby = !_orderby;
	    // The arrow's z rotation is 180 degrees while _orderby is true and 0 otherwise.
	    btnArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, _orderby ? 180 : 0));
	    // Re-sorts with the last sort used. When that was FIND, the score order stays the same,
	    // since the FIND comparer ignores _orderby.
	    this.OderBy(this.sort);
    }
    private void OnDropdownChanged(int pSelected)
    {
        // Choosing from the dropdown replaces a FIND order with the chosen sort but keeps the
        // current list, so a search filter stays applied.
        this.OderBy((Sort)pSelected);
    }
}
