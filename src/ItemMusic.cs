/*
 * Fills one reusable music-list row from the values passed to OnUpdate: title and duration text,
 * BPM text, an optional tag icon and the toggle's selected state. OnUpdate clears and re-adds the
 * toggle listener on each call, so a recycled row reports only its current song, through the
 * callback stored by SetListenner.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class ItemMusic : ScrollItem
{
    public Toggle btnMusic;
    public Text	txtMusic;
    public Text	txtBpm;
	public Text	txtTime;
    public Image sprIco;
    public GameObject over;
    public Sprite[] referSprMusicTag;

    /// <summary>
    /// Receives the song key when the toggle turns on, or an empty string when it turns off,
    /// together with the BPM.
    /// </summary>
    private Action<string, float> onCallback;

    public void SetListenner(Action<string, float> pCallback)
    {
        onCallback = pCallback;
    }

    public void OnUpdate(string pMusicKey, float pBpm, int pTag, string pArtist, string pSongName, int pTime, bool isSelected, int pBeatup, bool pIsBeatUp = false)
    {
        // init
        btnMusic.onValueChanged.RemoveAllListeners();

        SetTxtMusic(pMusicKey, pArtist, pSongName, pTime);
        SetTxtBpm(pMusicKey, pBpm);

        // In beat-up mode only values 2 and 3 show an icon, at sprite indexes 0 and 1; otherwise
        // tags 0 and 1 use those same indexes directly.
        if (pIsBeatUp == true)
        {
            if ( pBeatup <= 0 )
			{
				sprIco.enabled = false;
			}
			else 
			{
				if( pBeatup == 2 )
				{
					sprIco.sprite = referSprMusicTag[pBeatup - 2];
					sprIco.enabled = true;
				}
				else if(pBeatup == 3)
				{
					sprIco.sprite = referSprMusicTag[pBeatup - 2];
					sprIco.enabled = true;
				}
				else
				{
					sprIco.enabled = false;	
				}
			}
        }
        else 
        {

			if( pTag == 1 || pTag == 0 )
			{
				sprIco.sprite = referSprMusicTag[pTag];
	         	sprIco.enabled = true;
			}
			else
			{
				sprIco.enabled = false;
			}
        }

        // update toggle
        btnMusic.isOn = isSelected;
        over.SetActive(!isSelected);

        btnMusic.onValueChanged.AddListener((bool result)=> {
            btnMusic.isOn = result;
            over.SetActive(!result);

            if (onCallback != null)
                onCallback(result == true ? pMusicKey : string.Empty, pBpm);
        });
    }

	private void SetTxtMusic( string pMusicKey , string pArtist , string pSongName , int pTime )
	{
		string txt = string.Empty;

        // Keys starting with RND get a localized label instead of artist and title, and no
        // duration.
        if (pMusicKey.StartsWith("RND"))
        {
            txt = NetTable.GetUITxt(string.Format("pvp_gameroom_info_musiclist_{0}", pMusicKey));
 
			txtTime.text = string.Empty;
        }
        else {

			txt = string.Format("{0} - {1}", pArtist, pSongName);
	
			// Splits seconds into minutes and remainder, e.g. 125 gives 2 and 5, shown as (02 :
			// 05).
			int minutes = pTime / 60;
			int sec = pTime - (minutes * 60);
	
	        txtTime.text = string.Format("({0:D2} : {1:D2})",minutes, sec);
		}
        txtMusic.text = txt;
	}

	private void SetTxtBpm( string pMusicKey , float pBpm )
	{
        string txt = string.Empty;
        if (pMusicKey.StartsWith("RND"))
        {
			txt = string.Empty;
        }
		else 
		{
			txt = string.Format("{0}BPM", Mathf.RoundToInt(pBpm));

		}

        // Text is assigned only when it differs, e.g. 127.6 becomes 128BPM, while RND keys leave
        // the field blank.
        if (!txtBpm.text.Equals(txt))
        {
            txtBpm.text = txt;
        }
	}
}
