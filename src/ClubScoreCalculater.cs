/*
 * Turns each tempo judgment from the music station into a score gain and pet state for the club's
 * own player, then reports them through onResultScore. Ready must run first to bind the ClubStage
 * and reset the success counter. The handler reads that stage's music station, note board and
 * avatar bonuses, and it never writes the score itself.
 */
using UnityEngine;


public class ClubScoreCalculater : MonoBehaviour
{
    ClubStage club;
    /// <summary>
    /// Adds a weight for each judgment made outside the finish phase; at 30 or more the pet turns
    /// HAPPY and the count restarts.
    /// </summary>
    int successPoint;

    // ****************************************
    public void Ready(ClubStage pClub)
    {
        club = pClub;
        successPoint = 0;
    }

    // ****************************************
    // ****************************************
    public void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        // When the station reports finish, the level term uses LEVEL_SCORES[0] and the finish and
        // note-chance multiplier replaces 1 in the score formula.
        bool isNote = club.musicStation.isFinish;

        // 이번 곡의 점수 제곱
        float level_power = GameLib.AvatarTeamBase.LEVEL_SCORES[!isNote ? club.musicStation.keynoteParams[club.musicStation.currentCHABO - 1].level : 0];
        // Judge 별 획득점수
        string judgeKey;
        // PERFECT keys carry the combo clamped to 1..6, so combo 0 gives "PERFECT1" and combo 9
        // gives "PERFECT6"; other judgments use the bare enum name.
        if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            judgeKey = pResultJudge.ToString() + Mathf.Clamp(club.musicStation.comboPerfect, 1, 6).ToString();
        else
            judgeKey = pResultJudge.ToString();
        float judckValue = GameLib.AvatarTeamBase.CHABO_JUDGE_COE[judgeKey];
        // 총 Note 수
        float totalNote = club.musicStation.prop_NoteBoard.GetTotalCorrectCount();
        // Bunus 
        float statusBonus = 0;
        // Bonuses are percentages: a value of 10 scales the score by 1.1. On finish, FINISH_INC
        // 20, ChanceRank 2 and three note chances scale it by 1.2 and 1.6 more. The note board
        // bonus is added before the result is truncated to int.
        switch (pResultJudge)
        {

            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT: statusBonus = club.myPlayer.avatarController.avatarBase.PERFECT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT: statusBonus = club.myPlayer.avatarController.avatarBase.GREAT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL: statusBonus = club.myPlayer.avatarController.avatarBase.COOL_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD: statusBonus = club.myPlayer.avatarController.avatarBase.BAD_INC; break;
            default: statusBonus = 0; break;
        }

        // 획득한 점수는
        // 곡의 점수단계^2 * Judge별 점수 * 총 노트수 * status 비율(어빌) * 노트찬스
        int addScore = (int)(level_power * judckValue * totalNote * (1 + statusBonus * 0.01f) * (!isNote ? 1 : (1 + club.myPlayer.avatarController.avatarBase.FINISH_INC * 0.01f) * (1f + club.musicStation.ChanceRank * 0.1f * club.musicStation.countNoteChance)) + club.musicStation.prop_NoteBoard.GetBunusScore(pResultJudge));
        // -------------------------
        if (!isNote)
        {
            // Six PERFECTs (6 × 5) reach the HAPPY threshold.
            if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT) successPoint += 5;
            else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT) successPoint += 3;
            else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL) successPoint += 2;
            else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD) successPoint += 1;
        }

        // 곡이 끝났을 때
        // 곡이 끝났으면 펫이 클리어
        if (club.musicStation.musicInfo.totalChabo - 1 == club.musicStation.currentCHABO)
        {
            // On the last chabo a MISS leaves petState as it was.
            if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                club.myPlayer.petState = (int)AVATAR_PET_STATE.CLEAR;
        }
        // 곡의 중간 chabo일 때
        else if (club.musicStation.isFinish)
        {
            // The finish phase of a chabo that is not the last one.
            if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                club.myPlayer.petState = (int)AVATAR_PET_STATE.NOTE_CLEARED;
            else
                club.myPlayer.petState = (int)AVATAR_PET_STATE.NOTE_MISSED;
        }
        // 곡이 끝나지 않았을 때
        else
        {
            // 성공횟수가 일정 수 이상이면 HAPPY
            if (successPoint >= 30)
            {
                club.myPlayer.petState = (int)AVATAR_PET_STATE.HAPPY;
                // After the reset, HAPPY needs another 30 points.
                successPoint = 0;
            }
            else
            {
                club.myPlayer.petState = (int)AVATAR_PET_STATE.IDLE;
            }
        }

        // Sends the raw score plus this gain, with success meaning any judgment other than MISS.
        if (onResultScore != null)
            onResultScore(club.myPlayer.score.RawValue + addScore, !(pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS), (int)pResultJudge, club.musicStation.comboPerfect, club.myPlayer.petState, club.musicStation.currentCHABO, pisBomb);
    }

    // ****************************************
    // ****************************************
    public delegate void OnCallBackReqPlayScore(int pScore, bool pIsSuccess, int pLastestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb);
    // 점수 보정 계산은 별도로 돌림
    public OnCallBackReqPlayScore onResultScore = null;

}
