/*
 * Shows the family mark level and its marks in a grid; InitData writes the level into the label
 * and sets up the grid, and confirm closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class PopFamMark : UIBasePopup {

    public Text txtLv;
    public Button btnConfirm;
    public ExtendScrollFamMark grid;

    public override void OnEnter() {

        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener( () => {

            SingletonWithMono<PopupManager>.Instance.ClosePopup();

        });


    }


    public void InitData( int pFamMarkLv ) {

        txtLv.text = string.Format( NetTable.GetUITxt( "fam_Support_mark_info_Lv"), pFamMarkLv);

        grid.SetCondition( pFamMarkLv);

        grid.Init( true);

    }


}
