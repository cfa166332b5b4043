/*
 * Fills four text fields with a song's title, singer, BPM with difficulty, and play time, using
 * localized format strings, then plays the object's Animation. Show is a coroutine, so a caller
 * that yields on it resumes only after the animation finishes. Turn shows or hides the whole
 * object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLib;

public class MusicStation_Prop_Display_MusicInfo : MonoBehaviour
{
    private Animation thisAnimation;

    public bool Turn { set { if (value) { gameObject.SetActive(true); } else { gameObject.SetActive(false); } } }   // 표시 상태 프로퍼티

    public Text displayMusicTitle;
    public Text displaySinger;
    public Text displayMusicInfo1;
    public Text displayMusicInfo2;

    // 전달 받은 곡 정보 표시
    public IEnumerator Show(string pMusicTitle, string pArtist, string pLyricists, string pComposer, string pDifficulty, float pBpm, float pTime)
    {        
        displayMusicTitle.text = string.Format(NetTable.GetUITxt("ingame_sing_title"), pMusicTitle);
        displaySinger.text = string.Format(NetTable.GetUITxt("ingame_singer"), pArtist);
        // Mathf.RoundToInt rounds halves to even, so a BPM of 127.5 shows as 128.
        displayMusicInfo1.text = string.Format(NetTable.GetUITxt("ingame_sing_write"), Mathf.RoundToInt(pBpm), pDifficulty);
        // pTime is in seconds, so 125.7 splits into 2 minutes and 5 seconds and shows as 02:05.
        displayMusicInfo2.text = string.Format(NetTable.GetUITxt("ingame_sing_composition"), string.Format("{0:00}:{1:00}", (int)(pTime / 60f), (int)(pTime % 60f)));

        thisAnimation = gameObject.GetComponent<Animation>();
        // Stopping first makes Play restart the clip from its beginning if it is already running.
        thisAnimation.Stop();
        thisAnimation.Play();

        while(thisAnimation.isPlaying)
        {
            yield return null;
        }
    }
}
