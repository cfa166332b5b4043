/*
 * Shows a PVP score panel for two or three teams. InitTeam lays out the team icons, score texts
 * and background for the team count, and Show sums player scores per team, writes them and
 * highlights the leader before making the panel visible. Slots 0, 1 and 2 in every array stand for
 * TEAM_A, TEAM_B and any other group.
 */
using GameLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PVPStage_TeamScorePanel : MonoBehaviour
{
    public enum TEAM_SCORE_TAG
    {
        BLUE,
        RED,
        GREEN,
    }

    /// <summary>
    /// X positions for the two-team layout: index 0 goes to the lower-numbered remaining slot,
    /// index 1 to the other.
    /// </summary>
    private readonly float[] TEAM_2_POS = new float[2] { 165f, -165f };
    private readonly float[] TEAM_3_POS = new float[3] { -249, 3f, 240f };
    /// <summary>
    /// Index 0 of this and the side width is the three-team layout, index 1 the two-team layout.
    /// </summary>
    private readonly float[] BG_CENTER_WIDTH = new float[2] { 313, 172 };
    private readonly float[] BG_SIDE_WIDTH = new float[2] { 150, 256 };

    public int[] teamScore;
    public Text[] txtTeamScore;
    public RectTransform[] imgTeam;
    public RectTransform background;
    public RectTransform backgroundSide;



    /// <summary>
    /// Guards on length so a panel with fewer texts still starts, though InitTeam and Show index
    /// all three.
    /// </summary>
    void Start()
    {
        if (txtTeamScore.Length > 0)
            txtTeamScore[0].text = "0";
        if (txtTeamScore.Length > 1)
            txtTeamScore[1].text = "0";
        if (txtTeamScore.Length > 2)
            txtTeamScore[2].text = "0";
    }

    /// <summary>
    /// Reactivates all three slots first so a slot hidden by an earlier two-team call is shown
    /// again.
    /// </summary>
    public void InitTeam(int TeamCount, NET_PLAYER_GROUP NotIncludeTeam)
    {
        imgTeam[0].gameObject.SetActive(true);
        imgTeam[1].gameObject.SetActive(true);
        imgTeam[2].gameObject.SetActive(true);
        txtTeamScore[0].gameObject.SetActive(true);
        txtTeamScore[1].gameObject.SetActive(true);
        txtTeamScore[2].gameObject.SetActive(true);

        // With more than two teams NotIncludeTeam is ignored and every slot keeps its own x
        // position.
        if (TeamCount > 2)
        {
            imgTeam[0].localPosition = new Vector3(TEAM_3_POS[0], imgTeam[0].localPosition.y, imgTeam[0].localPosition.z);
            imgTeam[1].localPosition = new Vector3(TEAM_3_POS[1], imgTeam[1].localPosition.y, imgTeam[1].localPosition.z);
            imgTeam[2].localPosition = new Vector3(TEAM_3_POS[2], imgTeam[2].localPosition.y, imgTeam[2].localPosition.z);

            txtTeamScore[0].transform.localPosition = new Vector3(TEAM_3_POS[0], txtTeamScore[0].transform.localPosition.y, txtTeamScore[0].transform.localPosition.z);
            txtTeamScore[1].transform.localPosition = new Vector3(TEAM_3_POS[1], txtTeamScore[1].transform.localPosition.y, txtTeamScore[1].transform.localPosition.z);
            txtTeamScore[2].transform.localPosition = new Vector3(TEAM_3_POS[2], txtTeamScore[2].transform.localPosition.y, txtTeamScore[2].transform.localPosition.z);

            background.sizeDelta = new Vector2(BG_CENTER_WIDTH[0], background.sizeDelta.y);
            backgroundSide.sizeDelta = new Vector2(BG_SIDE_WIDTH[0], backgroundSide.sizeDelta.y);

            return;
        }

        int TargetTeamNum = 0, newTeamNum1 = 0, newTeamNum2 = 0;

        // Example: TEAM_B hides slot 1, slot 0 moves to x 165 and slot 2 to x -165. Any group
        // other than TEAM_A or TEAM_B hides slot 2.
        switch (NotIncludeTeam)
        {
            case NET_PLAYER_GROUP.TEAM_A:
                TargetTeamNum = 0;
                newTeamNum1 = 1;
                newTeamNum2 = 2;
                break;
            case NET_PLAYER_GROUP.TEAM_B:
                TargetTeamNum = 1;
                newTeamNum1 = 0;
                newTeamNum2 = 2;
                break;
            default:
                TargetTeamNum = 2;
                newTeamNum1 = 0;
                newTeamNum2 = 1;
                break;
        }

        imgTeam[TargetTeamNum].gameObject.SetActive(false);
        txtTeamScore[TargetTeamNum].gameObject.SetActive(false);

        imgTeam[newTeamNum1].localPosition = new Vector3(TEAM_2_POS[0], imgTeam[newTeamNum1].localPosition.y, imgTeam[newTeamNum1].localPosition.z);
        imgTeam[newTeamNum2].localPosition = new Vector3(TEAM_2_POS[1], imgTeam[newTeamNum2].localPosition.y, imgTeam[newTeamNum2].localPosition.z);

        txtTeamScore[newTeamNum1].transform.localPosition = new Vector3(TEAM_2_POS[0], txtTeamScore[newTeamNum1].transform.localPosition.y, txtTeamScore[newTeamNum1].transform.localPosition.z);
        txtTeamScore[newTeamNum2].transform.localPosition = new Vector3(TEAM_2_POS[1], txtTeamScore[newTeamNum2].transform.localPosition.y, txtTeamScore[newTeamNum2].transform.localPosition.z);

        background.sizeDelta = new Vector2(BG_CENTER_WIDTH[1], background.sizeDelta.y);
        backgroundSide.sizeDelta = new Vector2(BG_SIDE_WIDTH[1], backgroundSide.sizeDelta.y);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(NetPlayer[] pNetPlayer)
    {
        // Totals restart at zero on each call, so they reflect only the players passed in.
        if (teamScore == null)
            teamScore = new int[3];

        teamScore[0] = teamScore[1] = teamScore[2] = 0;

        for (int i = 0; i < pNetPlayer.Length; ++i)
        {
            // Players in any group other than TEAM_A or TEAM_B count toward slot 2.
            if (pNetPlayer[i].group == NET_PLAYER_GROUP.TEAM_A)
                teamScore[0] += pNetPlayer[i].score.RawValue;
            else if (pNetPlayer[i].group == NET_PLAYER_GROUP.TEAM_B)
                teamScore[1] += pNetPlayer[i].score.RawValue;
            else
                teamScore[2] += pNetPlayer[i].score.RawValue;
        }

        // Prints at least one digit with group separators, so 0 shows as "0" and 1234567 as
        // "1,234,567" under a comma-grouping culture.
        txtTeamScore[0].text = string.Format("{0:###,###,##0}", teamScore[0]);
        txtTeamScore[1].text = string.Format("{0:###,###,##0}", teamScore[1]);
        txtTeamScore[2].text = string.Format("{0:###,###,##0}", teamScore[2]);

        // Every text is reset to the small scale before the leader is enlarged, so a previous
        // leader does not stay large.
        Vector3 SmallScale = new Vector3(0.45f, 0.5f, 0.5f);

        txtTeamScore[0].rectTransform.localScale = SmallScale;
        txtTeamScore[1].rectTransform.localScale = SmallScale;
        txtTeamScore[2].rectTransform.localScale = SmallScale;

        // The strict comparison keeps the lowest slot on a tie, so {50, 80, 80} highlights slot 1,
        // and all-zero scores highlight slot 0.
        int score = 0;
        int highScoreTeam = 0;
        for (int i = 0; i < teamScore.Length; ++i)
        {
            if (teamScore[i] > score)
            {
                score = teamScore[i];
                highScoreTeam = i;
            }
        }

        // The leader is stretched only vertically, 0.6 against 0.5.
        txtTeamScore[highScoreTeam].rectTransform.localScale = new Vector3(0.45f, 0.6f, 0.5f);

        this.gameObject.SetActive(true);
    }
}
