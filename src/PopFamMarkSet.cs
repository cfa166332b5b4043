/*
 * Lets a family pick one mark per mark type and send the combined choice to the server. InitData
 * receives the current marks as a comma-separated string and splits it into strMarks by type
 * index, while the mark table is read once into markList. Choosing a tab filters markList for that
 * type into the grid. A grid pick writes its index into strMarks and refreshes the preview images.
 * Confirm joins the first three entries and sends them only if they differ from the starting
 * string, then calls back and closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;
using static GameLib.UIHelper;

public class PopFamMarkSet : UIBasePopup {

    /// <summary>
    /// One selectable mark from the table: the level it opens at, its type name, and the index
    /// taken from its icon name.
    /// </summary>
    public class MarkInfo {

        public int openLv;
        public string markType;
        public string markIdx;

    }


    public delegate void OnCompleteMarkSet( string pMarkName );
    OnCompleteMarkSet onCompleteCallback;

    public delegate void OnSelectItem( MarkInfo pInfo );

    public Button btnConfirm;
    public Button btnClose;

    public Button[] btnTabs;
    public Image[] imgMarks;

    public GameObject objDummyMark;
    public GameObject objMark;

    public ExtendScrollFamMarkSet grid;


    List<MarkInfo> markList = new List<MarkInfo>();

    FamHelper.MarkType nowType;
    int famMarkLv;
    string nowFamMark;
    /// <summary>
    /// Mark index per type, with each position matching a MarkType value. "000" or any non-positive
    /// or non-numeric entry means no mark for that type.
    /// </summary>
    string[] strMarks;



    public override void OnEnter() {

        SetInteraction();

        InitMarkList();

    }



    void InitMarkList() {

        // The table is read only once per popup instance; later entries reuse the list.
        if( markList.Count > 0)
            return;

        List<FamMarkParam> lstParam = NetTable.GetFamMarkList();

        for( int i = 0; i < lstParam.Count; i ++) {

            string[] strTypes = lstParam[i].mark_type.Split( '|');

            string[] strIcons = lstParam[i].icon_name.Split( '|');



            // Types and icons pair up by position, so a row whose counts differ is skipped whole.
            if( strTypes.Length != strIcons.Length) {

                continue;

            }


            for( int a = 0; a < strTypes.Length; a ++) {

                // Each icon name must split on underscores into exactly two parts, and the second
                // part becomes the index. For example, types "a|b" with icons "a_01|b_02" give two
                // marks with indexes "01" and "02".
                string[] strType = strIcons[a].Split( '_');

                if( strType.Length != 2) {

                    continue;

                }

                markList.Add( new MarkInfo(){
                    
                    openLv = lstParam[i].mark_lv,
                    markType = strTypes[a],
                    markIdx = strType[1]

                });


            }


        }


    }


    void SetInteraction() {

        //grid
        grid.SetListener( UpdateMarkImg);


        //my level
        bool bIsMyLv = 0 == NetManager.user.auth;

        //action btn
        btnConfirm.interactable = bIsMyLv;

        // Only a user whose auth is zero may confirm; otherwise the label is greyed.
        btnConfirm.GetComponentInChildren<Text>().color = !bIsMyLv ? Color.gray : Color.white;

        btnConfirm.onClick.RemoveAllListeners();


        //tab
        int i = 0;
        while( i < btnTabs.Length) {

            // The loop variable i is shared by every lambda, so each tab copies its own type into
            // a fresh object; capturing i directly would give every tab the final count.
            var objFunc = new{

                type = (FamHelper.MarkType) i,
                obj = this

            };


            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener( () => { objFunc.obj.UpdateTab( objFunc.type); });


            i ++;

        }


        btnConfirm.onClick.AddListener( OnSendMarkSet);

        //close
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener( () => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });


    }


    /// <summary>
    /// fam set info
    /// </summary>
    /// <param name="pFamMarkLv"></param>
    /// <param name="pStrMark"></param>
    /// <param name="pCallback"></param>
    public void InitData( int pFamMarkLv, string pStrMark, OnCompleteMarkSet pCallback) {

        this.onCompleteCallback = pCallback;

        nowFamMark = pStrMark;

        strMarks = pStrMark.Split( ',');

        InitFamMark();

        this.famMarkLv = pFamMarkLv;

        // Forced so the grid and tab sprites are built even when nowType already holds pt.
        UpdateTab( FamHelper.MarkType.pt, true);

    }


    void InitFamMark() {


        int i = 0;
        while( i < strMarks.Length) {

            // Entry i is shown with MarkType i, so imgMarks needs at least as many slots as the
            // string has entries.
            FamHelper.MarkType type = (FamHelper.MarkType) i;

            string objName = GetObjectKeyWithUnderLine( type.ToString(), strMarks[ i]);

            objName = GetIconPath( ICO.famMark, objName);

            imgMarks[ i].sprite = ResourceManager.LoadSpriteICO( objName);


            i ++;

        }

        UpdateMarkStatus();

    }


    /// <summary>
    /// 마크 탭 셋팅
    /// </summary>
    /// <param name="pType"></param>
    /// <param name="pEnforce"></param>
    void UpdateTab( FamHelper.MarkType pType, bool pEnforce = false) {

        if( nowType == pType && ( false == pEnforce))
            return;

        nowType = pType;

        UpateGrid();

        UpdateTabSprites();

    }



    void UpateGrid() {

        int typeIdx = ( int) nowType;
        string nowStr = nowType.ToString();

        List<MarkInfo> lstInfo = new List<MarkInfo>();

        for( int i = 0; i < markList.Count; i ++) {

            if( false == markList[i].markType.Equals( nowStr)) {

                continue;

            }

            lstInfo.Add( markList[i]);

        }


        // The grid gets the family's mark level, the chosen index for this type and only the marks
        // of this type.
        grid.SetCondition( famMarkLv, strMarks[ typeIdx], lstInfo);

    }


    void UpdateTabSprites() {

        int typeIdx = ( int) nowType;

        int i = 0;
        while( i < btnTabs.Length) {

            bool bOn = typeIdx == i;

            btnTabs[ i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( bOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE);


            i ++;

        }


    }


    void UpdateMarkImg( MarkInfo pInfo) {

        bool bOn = null != pInfo;

        string strImgName = string.Empty;

        if( bOn) {

            string obj = GetObjectKeyWithUnderLine( pInfo.markType, pInfo.markIdx);

            strImgName = GetIconPath( ICO.famMark, obj);

        }


        int typeIdx = ( int) nowType;

        // A null pick clears the type to "000", which UpdateMarkStatus below reads as 0 and hides.
        strMarks[ typeIdx] = !bOn ? "000" : pInfo.markIdx ;


        if( string.IsNullOrEmpty( strImgName)) {

            imgMarks[ typeIdx].gameObject.SetActive( bOn);

        } else {

            imgMarks[ typeIdx].gameObject.SetActive( bOn);

            imgMarks[ typeIdx].sprite = ResourceManager.LoadSpriteICO( strImgName);

        }


        UpdateMarkStatus();

    }

    void UpdateMarkStatus() {

        int k = 0;
        int i = 0;
        while( i < strMarks.Length) {

            int n;
            // An entry shows its image only if it parses to a positive number: "01" shows, while
            // "000" and "abc" stay hidden.
            bool bOn = int.TryParse( strMarks[ i], out n) && 0 < n;

            if( false == bOn) {

                ++ k;

            }


            imgMarks[ i].gameObject.SetActive( bOn);

            ++ i;

        }

        // The placeholder replaces the mark group when exactly three entries are empty.
        bool bDummy = 3 == k;

        objDummyMark.SetActive( bDummy);
        objMark.SetActive( ! bDummy);

    }


    void OnSendMarkSet() {

        // Only the first three entries are sent. For example, "1,0,0" left unchanged matches
        // nowFamMark and sends nothing.
        string strMark = string.Format( "{0},{1},{2}", strMarks[ 0], strMarks[ 1], strMarks[ 2]);

        if( strMark.Equals( nowFamMark)) {

            return;

        }


        UISceneController.Instance.TCPLoader( true);

        NetManager.ReqUpdateFamMark( strMark, ( ErrorCode pErrCode) => {

            UISceneController.Instance.TCPLoader( false);


                switch( pErrCode) {

                    case GameLib.NetManager.ErrorCode.SUCCESS:

                        if( null != onCompleteCallback) {

                            onCompleteCallback( strMark);

                        }

                        // On success the caller gets the new string first, then the popup closes
                        // and the local user keeps the new mark.
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();

                        NetManager.user.fam_mark = strMark;

                        break;

                    default:

                        string txtFail = NetTable.GetSystemTxt( pErrCode.ToString());
                        Vector2 vcSize = new Vector2( 700, 400);//size: 700 x 400, font_size: 32
                        AlertBox.AlertParam pParam = new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, vcSize, txtFail, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

                        UISceneController.Instance.AlertBox( pParam);

                        break;

                }

        });


    }


}
