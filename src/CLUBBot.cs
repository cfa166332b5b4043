/*
 * Drives a group of bot avatars for a club stage through a coroutine state machine and collects
 * their votes and in-game choices. STATE_DEFAULT resets the result lists. STATE_ENTER adds a
 * ClubBotAvatar component to the child object for each ID in botIDs that lacks one, then switches
 * to ENTER_ROOM. STATE_READY_ROOM polls the scene until a ClubStage exists. Outside callers use
 * SetReady, SetExit and the vote and couple handlers; the two result requests pass the collected
 * data to the ClubStage stored in club, so that field must be set before either is called.
 * Partners are chosen by the parity of sequence numbers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CLUBBot : GameLib.ControllerBase<CLUBBOT_STATE>
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static CLUBBot Instance;
    public GameObject child;
    [System.NonSerialized]
    public long[] botIDs;

    /// <summary>
    /// Parallel lists: voteTo[i] is the target chosen by voteFrom[i]. OnReciveVote always adds to
    /// both together, which keeps them aligned.
    /// </summary>
    public  List<long> voteFrom;
    public  List<long> voteTo;

    public List<ClubStage.ChoiceResultExtend> inGameResult;

    public ClubBotAvatar[] botAvatars;
    public ClubStage     club;

    bool _isSendBotResult = false;
    public bool IsSendBotResult { get { return _isSendBotResult; } }

    void Awake() { Instance = this; }

    protected IEnumerator STATE_DEFAULT()
    {
        inGameResult = new List<ClubStage.ChoiceResultExtend>();
        voteFrom = new List<long>();
        voteTo = new List<long>();

        // Every state coroutine loops once per frame until the base class changes currentState.
        while (currentState == CLUBBOT_STATE.DEFAULT){ yield return WaitSecond.EndOfFrame; }
    }

    public void SetEnforceEnter() 
    {
        SetState(CLUBBOT_STATE.ENTER, true);
    }

    protected IEnumerator STATE_ENTER()
    {
        var exists = new List<ClubBotAvatar>(child.GetComponents<ClubBotAvatar>());
        botAvatars = new ClubBotAvatar[botIDs.Length];

        for (int i = 0; i < botIDs.Length; i++)
        {
            // A component is added only when no existing ClubBotAvatar on child has a matching
            // botIds. The yield below spreads the work over frames, handling one ID per frame.
            if(exists.FindIndex(comp => comp.botIds == botIDs[i]) < 0)
            {
                var botAvatar = child.AddComponent<ClubBotAvatar>();
                botAvatar.SetBot(botIDs[i]);
                botAvatars[i] = botAvatar;
            }

            yield return WaitSecond.EndOfFrame;
        }

        // Runs only after every ID has been processed.
        SetState(CLUBBOT_STATE.ENTER_ROOM);
        
        while (currentState == CLUBBOT_STATE.ENTER){ yield return WaitSecond.EndOfFrame; }
    }

    protected IEnumerator STATE_ENTER_ROOM()
    {
        while (currentState == CLUBBOT_STATE.ENTER_ROOM)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    protected IEnumerator STATE_READY_ROOM()
    {
        club = FindObjectOfType<ClubStage>();

        // Searches again every half second until a ClubStage is found. The coroutine then ends
        // while the state stays READY_ROOM.
        while (null == club)
        {
            club = FindObjectOfType<ClubStage>();
            yield return WaitSecond.Get(0.5f);
        }
    }

    /// <summary>
    /// 클럽 봇은 입장했다가 모든 봇이 준비완료됐을때 READY상태로 만든다
    /// </summary>
    public void SetReady(bool pIsReady)
    {
        // The avatars are read from child's components, not from botAvatars.
        ClubBotAvatar[] avatars = child.GetComponents<ClubBotAvatar>();

        for (int i = 0; i < avatars.Length; i++)
        {
            // Avatars at or below SPWAN are skipped, since they have not joined the room.
            if (avatars[i].currentState <= AVATAR_BOT_STATE.SPWAN)
                continue;

            avatars[i].SetReady(pIsReady);
        }

        //만약 입장 상태가 아니면? 다시 입장
        if (pIsReady == false)
        {
            SetState(CLUBBOT_STATE.ENTER_ROOM);
            return;
        }

        SetState(CLUBBOT_STATE.READY_ROOM);
    }

    public void SetExit()
    {
        ClubBotAvatar[] avatars = child.GetComponents<ClubBotAvatar>();

        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].currentState <= AVATAR_BOT_STATE.SPWAN)
                continue;

            avatars[i].SetExit();
        }
        // Going back to DEFAULT re-runs STATE_DEFAULT, which replaces the vote and in-game result
        // lists.
        SetState(CLUBBOT_STATE.DEFAULT);
    }


    public void SetExit(long pBotID)
    {
        ClubBotAvatar[] avatars = child.GetComponents<ClubBotAvatar>();

        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].botIds == pBotID) //해당 봇이 있다면
            {
                if (avatars[i].currentState > AVATAR_BOT_STATE.SPWAN)
                    avatars[i].SetExit();

                // Every component with a matching ID is removed. SetExit is sent only to avatars
                // whose state is past SPWAN.
                DestroyImmediate(avatars[i]);
            }
        }
    }

    public void OnReciveVote(long pFromSeq, long pToSeq)
    {
        // Each sender counts once, and at most four votes are kept. Votes beyond these are
        // ignored.
        if (voteFrom.Contains(pFromSeq))
            return;
        if (voteFrom.Count >= 4)
            return;

        voteFrom.Add(pFromSeq);
        voteTo.Add(pToSeq);
    }

    public void OnRequestVoteResult()
    {
        club.OnResultTotalVote(voteFrom.ToArray(), voteTo.ToArray());
    }

    public void OnReciveInGameCouple(
          int    pOrder,
          long   pFromSeq
        , long   pToSeq
        )
    {
        // A duplicate is an entry with the same pair of order and sender. The list is also capped
        // at four entries.
        if (inGameResult.FindIndex((info) => {
            return (info.index == pOrder) && (info.fromSeq == pFromSeq);
        }) > -1)
            return;

        if (inGameResult.Count >= 4)
            return;
        
        inGameResult.Add(new ClubStage.ChoiceResultExtend(pOrder, pFromSeq, pToSeq));
    }
    
    public void OnRequestInGameCouple()
    {
        // Pads the list to four entries with (-1, -1, -1) placeholders. For example, with one
        // recorded result, three placeholders are added before the list is handed to club.
        int dummyForBotCnt = Mathf.Max(0, 4 - inGameResult.Count);

        for (int i = 0; i < dummyForBotCnt; i++)
        {
            inGameResult.Add(new ClubStage.ChoiceResultExtend( -1, -1, -1));
        }

        club.OnReciveResultGameCoupleFromServer(inGameResult);
    }

    public bool SpwanCheck(long pBotId)
    {
        bool result = false;
        ClubBotAvatar[] avatars = child.GetComponents<ClubBotAvatar>();

        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].botIds == pBotId) //해당 봇이 있다면
            {
                result = true;
                break;
            }
        }

        return result;
    }

    public long GetToSeqIncludeUser(long pFromID)
    {
        long id = GetToSeq(pFromID);

        // If there is no local player or avatar controller, the result of GetToSeq is returned
        // unchanged.
        if (null == club.myPlayer || null == club.myPlayer.avatarController)
        {
            return id;
        }

        // An even pFromID counts as isMelee. If the local player's lowercased gender is not MALE,
        // Random.Range(0, 10) yields a value from 0 to 9, and a value of 6 to 9 (a 4 in 10 chance)
        // replaces the target with the local player's user_seq. The odd branch works the same way
        // but compares against FEMALE.
        bool isMelee = (0 == (pFromID % 2));

        //나와 다른성별일 경우
        if (isMelee)
        {
            var myGender = club.myPlayer.avatarController.avatarBase.GetGender().ToLower();
            if (myGender != GameLib.AVATAR_GENDER.MALE)
            {
                int random = Random.Range(0, 10);

                if (random > 5)
                {
                    id = club.myPlayer.user_seq;
                }
            }
        }
        else
        {
            var myGender = club.myPlayer.avatarController.avatarBase.GetGender().ToLower();

            if (myGender != GameLib.AVATAR_GENDER.FEMALE)
            {
                int random = Random.Range(0, 10);

                if (random > 5)
                {
                    id = club.myPlayer.user_seq;
                }
            }
        }

        return id;
    }

    public long GetToSeq(long pFromID)
    {
        List<long> pool;

        // Returns -1 when there is no player list. The pool excludes the sender's own sequence
        // number.
        if (null == club.inPlayers)
        {
            return -1;
        }

        pool = new List<long>();

        for (int i = 0; i < club.inPlayers.Count; i++)
        {
            if (club.inPlayers[i].user_seq != pFromID)
                pool.Add(club.inPlayers[i].user_seq);
        }

        return GetOtehrSexSeqs(pool, pFromID);
    }

    private long GetOtehrSexSeqs(List<long> pool, long own)
    {
        // Returns -1 if no entry differs in parity from own. Otherwise it picks random entries and
        // recurses until one differs. For example, with own 7 and pool {4, 9}, drawing 9 retries,
        // while drawing 4 returns 4. The check guarantees that a matching entry exists for the
        // retries to find.
        if (!pool.Exists(seq => (seq % 2) != (own % 2)))
            return -1;

        int                randomNum;
        int                poolSex = 0;
        int                ownSex  = 0;
        bool               sameSex = false;
        randomNum = Random.Range(0, pool.Count);
        poolSex   = (int)(pool[randomNum] % 2);
        ownSex    = (int)(own % 2);

        sameSex = poolSex == ownSex;

        if (sameSex)
            return GetOtehrSexSeqs(pool, own);

        return pool[randomNum];
    }
}
