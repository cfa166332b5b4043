/*
 * Shows a tile's remaining water and fertilizer times and its flower condition. Show starts two
 * coroutines that read a GardenTileItem property by name through reflection every frame. Each one
 * updates its text until the value reaches zero. HIde stops them and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using GameLib;


public class RemainActionTimeInfoSubPage : MonoBehaviour
{
    [SerializeField]
    private Text txtRemainWater;
    [SerializeField]
    private Text txtRemainFert;
    [SerializeField]
    private Text txtFlowerCondition;
    [SerializeField]
    private Image imgFlowerCondition;


    public void Show( GardenTileItem pTile, Sprite[] pSprConditions )
    {
        gameObject.SetActive( true );
        StartCoroutine( RemainTimer( txtRemainWater, pTile, "RemainWaterTime" ) );
        StartCoroutine( RemainTimer( txtRemainFert, pTile, "RemainFertTime" ) );

        GardenHelper.FlowerStatus status = GameLib.GardenHelper.GetFlowerStatus( pTile.Status );
        // The status value indexes both the sprite array and the text key. For example, status 3
        // selects pSprConditions[3] and "flower_condition_03", so the array needs an entry for
        // every status.
        int imgIndex = (int)status;

        imgFlowerCondition.sprite = pSprConditions[imgIndex];
        txtFlowerCondition.text = NetTable.GetUITxt( string.Format( "flower_condition_{0:D2}", imgIndex ) );
    }


    private IEnumerator RemainTimer( Text pText, GardenTileItem pTile, string key )
    {
        string uiMsg = NetTable.GetUITxt( "garden_friend_notice_time" );

        System.Type newType = typeof( GardenTileItem );
        // sec starts at 1 so the first pass reads the property and does not exit at once.
        int sec = 1;

        while( true )
        {
            // Once a read value is zero or less, the text is set to 0 and the timer ends. Unboxing
            // with (int) requires the property to be int.
            if( sec <= 0 )
            {
                pText.text = string.Format( uiMsg, 0 );
                break;
            }

            // 속성 체크
            sec = (int)newType.GetProperty( key ).GetValue( pTile, null );
            pText.text = string.Format( uiMsg, sec );
            yield return null;
        }

    }

    public void HIde()
    {
        // Stops both timers before the panel is hidden.
        StopAllCoroutines();
        gameObject.SetActive( false );
    }
}
