using UnityEngine;
using System.Collections.Generic;
using GameLib;

[System.Serializable]
public class EventStoryForm {
    public string musicID;
    public string musicEnd;
    public string heroine;
    public int stageIndex;

    public int play_seq;
    public int hero1;            //나의 인트로 영웅
    public int hero2;            //적의 인트로 영웅
    public string	difficulty_mode;
    public bool isBossStage;        //보스스테이지 여부
    public bool isCrownAuto;        //크라운 자동 여부

    public bool isAutoKeyNote;

    public int defenseCount;
    public int curDefenseCount;     //현재 수비횟수
    
    /// <summary>
    /// The chance that attacks succeed all the way up to triggering the pet bomb.
    /// </summary>
    public float percentAttackBomb;        //펫 폭탄발동까지 공격성공할 확률 

    public List<EventStoryParam> eventParams;
    public AvatarTeamBase myTeam = new AvatarTeamBase();
    public AvatarTeamBase enemyTeam = new AvatarTeamBase();

	//이번 게임에서 각 멤버가 획득한 점수 {my 1, my 2, my 3 , My 4, my 5 }
	public int[] myMemberScores = new int[]{0,0,0,0,0};
	//이번 게임에서 각 멤버가 획득한 점수 {ene. 1, ene. 2, ene. 3 , ene. 4, ene. 5 }
	public int[] enemyMemberScores = new int[]{0,0,0,0,0};

    /// <summary>
    /// Holds the entry data for the next run of this mode. Check() reports whether it has been set.
    /// </summary>
    public static EventStoryForm EnterTo = null;

    public EventStoryParam  GetParam()
    {
        // Only the first parameter set is used. Throws if eventParams is empty.
        return this.eventParams[0];
    }

    public static bool Check(){
        return EnterTo != null;
    }
}
