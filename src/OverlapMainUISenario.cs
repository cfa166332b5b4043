/*
 * Holds references for a scenario page overlay: episode number and name, quest text, progress
 * slider and reward, normal, elite and master buttons with highlights, paging, tutorial and clear
 * ticket buttons, a level blocker, and an episode-opening effect with its own number and name
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlapMainUISenario : MonoBehaviour
{
    public Text txtEpisodeNum;
    public Text txtEpisodeName;
    public Text txtQuest;
    public Text txtQuestValue;
    public Text txtRewardAmount;
    public Text txtGetReward;
    public Text txtPrevent;
    public Image imgQuestReward;
    public Image imgNormalHighLight;
    public Image imgEliteHighLight;
    public Image imgMasterHighLight;
    public Image imgTitleBg;
    public Slider sliderQuestProress;
    public Button btnNormal;
    public Button btnElite;
    public Button btnMaster;
    public Button btnGet;
    public Button btnPrev;
    public Button btnNext;
    public Button btnTutorial;
    public Button btnClearTicket;

    public GameObject objPreventLevel;

    public GameObject objOpenEpisode;
    public RectTransform rtOpenEpiTop;
    public Text txtSfxEpiNum;
    public Text txtSfxEpiName;
}
