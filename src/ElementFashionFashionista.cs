/*
 * Shows up to five ranked players of a fashion ranking as 3D avatars with vote counts, plus a list
 * of three past themes. InitData fills the theme texts and the ranker slots, OnEnter wires the
 * buttons, and OnLeave destroys every avatar and hides the panel. The rankers list and the
 * rankerSeqs array are shared state that UpdateRankerList rebuilds. Ranker buttons read rankerSeqs
 * to fetch a user's details for the detail callback. Past-theme buttons fetch that theme's
 * ranking, then rebuild the slots and the selected-theme header.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ElementFashionFashionista : BaseElementFashion
{
    // Callback
    private MainUIFashionRank.OnDetailCallback onDetailCallback;

    // Constants
    private static readonly Vector3 AVATAR_SCALE = new Vector3(160f, 160f, 160f);
    private static readonly Vector3 AVATAR_POSITION = Vector3.zero;
    private static readonly Quaternion AVATAR_ROTATION = Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f));
    private static readonly int MAX_RANKER_CNT = 5;

    // UI
    public Text[] txtThemes;
    public Text[] txtPeriods;
    public Text[] txtVoteCnts;
    public Button[] btnRankers;
    public Button[] btnLastThemes;
    public Button btnLastTheme;
    public Transform[] avatarParents;
    public GameObject[] dummyAvatars;
    public GameObject objThemeList;
    public GameObject objOverlap;

    // Ranker datas
    private List<AvatarController> rankers = new List<AvatarController>();
    /// <summary>
    /// rankerSeqs is indexed by slot, not fill order, so a button's index matches its rank minus
    /// one.
    /// </summary>
    private List<User> rankerList;
    private List<Fashionistas.Rank> rankInfoList;
    private long[] rankerSeqs = new long[MAX_RANKER_CNT];

    public void SetDetailListener(MainUIFashionRank.OnDetailCallback callback)
    {
        onDetailCallback = callback;
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        objOverlap.SetActive(true);
        SetInteraction();
    }

    public override void OnLeave()
    {
        DestoryAllAvatar();
        objThemeList.SetActive(false);
        objOverlap.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Listeners are cleared before being added, so calling OnEnter again does not stack handlers.
    /// The loops copy i into idx so each lambda keeps its own index. btnRankers may have at most
    /// MAX_RANKER_CNT entries, the size of rankerSeqs.
    /// </summary>
    private void SetInteraction()
    {
        for (int i = 0; i < btnRankers.Length; i++)
        {
            int idx = i;
            btnRankers[idx].onClick.RemoveAllListeners();
            btnRankers[idx].onClick.AddListener(() =>
            {
                // A seq of 0 marks a slot with no rank entry, so the click does nothing.
                if (rankerSeqs[idx] > 0L)
                {
                    OnRankerInfo(rankerSeqs[idx]);
                }
            });
        }

        btnLastTheme.onClick.RemoveAllListeners();
        btnLastTheme.onClick.AddListener(() => objThemeList.SetActive(!objThemeList.activeInHierarchy));

        for (int i = 0; i < btnLastThemes.Length; i++)
        {
            int idx = i;
            btnLastThemes[i].onClick.RemoveAllListeners();
            btnLastThemes[idx].onClick.AddListener(() => OnLastRankers(idx));
        }
    }

    public void InitData(FashionTopic pLastThemeList, Fashionistas pFashionistaList)
    {
        UpdateThemeList(pLastThemeList);
        UpdateRankerList(pFashionistaList);
    }

    private void UpdateThemeList(FashionTopic pLastThemeList)
    {
        // The three entries map to rows 0 to 2 of txtThemes and txtPeriods, so both arrays need at
        // least three entries here.
        string[] pDescIDs = new string[] 
        { 
            pLastThemeList.weeks_ago_1, 
            pLastThemeList.weeks_ago_2, 
            pLastThemeList.weeks_ago_3, 
        };
        
        for (int i = 0; i < pDescIDs.Length; i++)
        {
            // An empty ID or a failed lookup shows the lack text with an empty period.
            // OnLastRankers treats that empty period as unselectable.
            MissionTxtParam param = string.IsNullOrEmpty(pDescIDs[i]) ? null : NetTable.GetMissionTxtParam(pDescIDs[i]);
            txtThemes[i].text = param == null ? NetTable.GetUITxt("fashionista_rank_season_lack") : param.title;
            txtPeriods[i].text = param == null ? string.Empty : param.des;
        }

        // Force Update First Theme
        UpdateSelectTheme(0);
    }

    /// <summary>
    /// Clears the old avatars first so rankers never holds avatars from a previous ranking.
    /// </summary>
    private void UpdateRankerList(Fashionistas pFashionistaList)
    {
        DestoryAllAvatar();
        rankInfoList = pFashionistaList.rank_info;
        rankerList = pFashionistaList.rank_list;
        // Sorts the caller's rank_info list in place.
        rankInfoList.Sort((x, y) => x.rank.CompareTo(y.rank));

        for (int i = 0; i < MAX_RANKER_CNT; i++)
        {
            int pRank = i + 1;
            Fashionistas.Rank rankInfo = null;
            // Linear search for the entry whose rank equals the slot's rank. A missing rank, such
            // as none with rank 4, leaves slot 3 empty.
            for (int j = 0; j < rankInfoList.Count; j++)
            {
                if (rankInfoList[j].rank == pRank)
                {
                    rankInfo = rankInfoList[j];
                    break;
                }
            }

            User userInfo = null;
            bool hasRankerSeq = (rankInfo != null);
            // A slot with no rank gets 0, which leaves its button inert.
            rankerSeqs[i] = hasRankerSeq ? rankInfo.user_seq : 0L;
            if (hasRankerSeq)
            {
                for (int j = 0; j < rankerList.Count; j++)
                {
                    if (rankerList[j].user_seq == rankInfo.user_seq)
                    {
                        userInfo = rankerList[j];
                        break;
                    }
                }
            }

            // A rank entry whose user is absent from rank_list still stores its seq, so the button
            // stays clickable. The slot, however, shows the dummy avatar and a vote count of 0.
            bool hasUserInfo = hasRankerSeq && (userInfo != null);

            long voteCnt = hasUserInfo ? rankInfo.fashion : 0;
            dummyAvatars[i].SetActive(!hasUserInfo);
            avatarParents[i].gameObject.SetActive(hasUserInfo);
            if (hasUserInfo)
            {
                UpdateRankerInfo(i, userInfo);
            }
            UpdateVoteCnt(i, voteCnt);
        }
    }

    /// <summary>
    /// Avatars are appended in fill order, and the rank passed to ReadyRankingMode is the slot's
    /// own rank. For example, if rank 2 is empty, the rank-3 avatar still gets 3.
    /// </summary>
    private void UpdateRankerInfo(int pRankerIdx, User pUserInfo)
    {
        int lastRankerIdx = 0;
        rankers.Add(AvatarFactory.CreateAvatar(new AvatarBase(pUserInfo), true));
        lastRankerIdx = rankers.Count - 1;
        rankers[lastRankerIdx].transform.SetParent(avatarParents[pRankerIdx]);
        rankers[lastRankerIdx].transform.localPosition = AVATAR_POSITION;
        rankers[lastRankerIdx].transform.localScale = AVATAR_SCALE;
        rankers[lastRankerIdx].transform.localRotation = AVATAR_ROTATION;
        rankers[lastRankerIdx].HidePet();
        rankers[lastRankerIdx].HideDJBox();
        rankers[lastRankerIdx].RideMotion(rankers[lastRankerIdx].avatarBase.costume.v);
        rankers[lastRankerIdx].Show();
        rankers[lastRankerIdx].ReadyRankingMode(RANKING_MODE.NICE, new AvatarController[] { rankers[lastRankerIdx] }, pRankerIdx + 1, string.Empty, true);
        rankers[lastRankerIdx].UnsetIdoleStarEffect(); 
        rankers[lastRankerIdx].UnsetScoreStarEffect();
    }

    /// <summary>
    /// Empty slots pass 0, which still goes through the same formatter.
    /// </summary>
    private void UpdateVoteCnt(int pIdx, long pCnt = 0L)
    {
        txtVoteCnts[pIdx].text = UIHelper.GetType_CntStr(pCnt);
    }

    /// <summary>
    /// The header row sits just past the selectable rows: with three theme buttons it is
    /// txtThemes[3], so txtThemes and txtPeriods need more entries than btnLastThemes.
    /// </summary>
    private void UpdateSelectTheme(int pIdx)
    {
        int curIdx = btnLastThemes.Length;
        txtThemes[curIdx].text = txtThemes[pIdx].text;
        txtPeriods[curIdx].text = txtPeriods[pIdx].text;
    }

    private void OnLastRankers(int pIdx)
    {
        if (string.IsNullOrEmpty(txtPeriods[pIdx].text))
            return;

        UISceneController.Instance.TCPLoader(true);
        // Row i is requested as -(i+1), so the first row sends -1 and the third sends -3. The
        // loader is shown before the call and hidden on every response.
        NetManager.ReqInqueryFashionistas(-(pIdx + 1), (pFashioninstasError, pFashionistaList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pFashioninstasError == NetManager.ErrorCode.NONE)
            {
                // A successful reply with a null list or null fields changes nothing and shows no
                // alert, and the theme list stays open.
                if (pFashionistaList != null && 
                    pFashionistaList.rank_info != null && pFashionistaList.rank_list != null)
                {
                    UpdateRankerList(pFashionistaList);
                    // The header is updated only after the new ranking is applied, so a failed
                    // request leaves both unchanged.
                    UpdateSelectTheme(pIdx);
                    objThemeList.SetActive(false);
                }
            }
            else
            {
                ShowErrCode(pFashioninstasError);
            }
        });
    }

    private void OnRankerInfo(long pUserSeq)
    {
        List<long> seqs = new List<long>();
        UISceneController.Instance.TCPLoader(true);
        seqs.Add(pUserSeq);
        // Only one seq is sent, and only the first returned entry reaches the detail callback.
        // Nothing happens if the callback is unset or the result is empty.
        NetManager.FriendsInqueryInformation(seqs, (pError, pData) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pError == NetManager.ErrorCode.NONE)
            {
                if (onDetailCallback != null && pData.Count > 0)
                {
                    onDetailCallback(pData[0]);
                }
            }
            else
            {
                ShowErrCode(pError);
            }
        });
    }

    private void ActivateAvatars(bool pShow)
    {
        for (int i = 0; i < rankers.Count; i++)
        {
            if (pShow)
            {
                rankers[i].Show();
                rankers[i].ReadyRankingMode(RANKING_MODE.NICE, new AvatarController[] { rankers[i] }, i + 1, string.Empty, true);
            }
            else
            {
                rankers[i].ExitRankingMode();
                rankers[i].Hide();
            }
        } 
    }

    /// <summary>
    /// Ranking mode is exited before each avatar is destroyed. The list is then cleared so later
    /// fills index from 0.
    /// </summary>
    private void DestoryAllAvatar()
    {
        int idx = 0;
        while (idx < rankers.Count)
        {
            rankers[idx].ExitRankingMode();
            DestroyImmediate(rankers[idx].gameObject);
            idx++;
        }
        rankers.Clear();
    }

    private void ShowErrCode(NetManager.ErrorCode errCode)
    {
        // The error code's enum name serves as the key for the system text shown in the alert.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(700f, 400f),
                NetTable.GetSystemTxt(errCode.ToString())));
    }
}
