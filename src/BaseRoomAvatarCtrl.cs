/*
 * Places the avatars of a room's players on six fixed slot pivots and keeps each slot's floor
 * circle, master mark, spotlight, pet and DJ box in step with the player's state. Init resets
 * counters, shifts spotlights for tall canvases and starts the RunSpwan coroutine. Once GetPlayers
 * is set, that coroutine waits for AddSpwan to raise the pending count, then asks NetManager for
 * avatar data on a list of player seqs. The reply goes to OnResultActivateAvatar, which builds and
 * places each avatar, and then OnCompleteSpwan frees the loop. OnRefreshROOM and the Update3D
 * methods redraw the decorations from the current player list, and OnLeave destroys the avatars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;
using static BaseRoom;

#region Handling of avatar
/// <summary> 部屋に居るキャラクターを出したりもどしたりする『だけ』 </summary>
public class BaseRoomAvatarCtrl<T> : UIBehaviour where T : PlayerInfo
{
    #region 定数
    /// <summary>
    /// Every per-slot table below holds six entries, matching MAX_SLOT_CNT, and is indexed by slot
    /// 0 to 5, which is the player's Slot minus 1. Entries come in left and right pairs for the
    /// front, middle and back rows.
    /// </summary>
    private static readonly float[] AVATAR_POSX = new float[] { // region - pivot for avater
        -33f, 33f, -33f, 33f,
        0f, 0f, // 6
    };
    private static readonly float[] AVATAR_POSY = new float[] {
        40, 40, 90, 90, 160, 160,
    };
    private static readonly float[] AVATAR_SCALE = new float[] {
        175f, 175f, 165f, 165f, 155f, 155f
    };
    private static readonly float[] AVATAR_ROTATION = new float[] {
        180f, 180f, 175f, 185f, 170f, 190f
    };
    /// <summary>
    /// Added to the current local z of both the avatar and its floor circle, so each row of slots
    /// sits at its own depth.
    /// </summary>
    private static readonly float[] AVATAR_POSADDZ = new float[] {
        179.86f, 179.86f, -63.14f, -63.14f, -305, -305
    };

    private static readonly float[] CIRCLE_POSX = new float[] { // region - pivot for lower circle
        -33, 33, -30, 30, 3, -3
    };
    private static readonly float[] CIRCLE_POSY = new float[] {
        30, 30, 80, 80, 150, 150
    };

    /// <summary> 最大プレイヤー数 </summary>
    private static readonly int MAX_SLOT_CNT = 6;

    /// <summary>
    /// Passed to avatarCanvas.SetAvatarCorrectionPos. Each left and right pair mirrors in x.
    /// </summary>
    private static readonly float[] AVATAR_CANVAS_POSX = new float[] { // region - avatar canvas 調整
        0.15f, -0.15f,
        0.5f, -0.5f,
        0.9f, -0.9f,
    };
    private static readonly float[] AVATAR_CANVAS_POSY = new float[] {
        0.45f, 0.45f,
        0.5f, 0.5f,
        0.55f, 0.55f,
    };
    /// <summary>
    /// When the canvas is taller than 720, every avatar, floor circle and master mark is raised by
    /// 30 in y.
    /// </summary>
    private static readonly int CANVAS_HEIGHT = 720;
    private static readonly float OVER_CANVAS_REVISE = 30f;
    /// <summary>
    /// Spotlight offsets for images at index 4 and above. Index 0 is used when ScreenFitScale is
    /// not 1 and the device is not an iPhone X, index 1 for iPhone X, and index 2 for a tall canvas
    /// at scale 1.
    /// </summary>
    private static readonly Vector2[] REVISE_SPOT_TEXTURE_POS = new Vector2[] {
        new Vector2(30f, 140f), new Vector2(40f, 130f), new Vector2(0f, 170f)
    };
    #endregion

    /// <summary>
    /// RunSpwan idles while this is null, and Init clears it, so it has to be assigned after Init.
    /// </summary>
    public GetPlayerList<T> GetPlayers;                    // キャラを返す委譲
    public BaseRoomStatus pvpRoomUI;      // UIの操作に必要

    public GameObject[] pivot = new GameObject[MAX_SLOT_CNT];   // キャラクターの配置用オブジェクト
    /// <summary>
    /// Update3D_SetMasterCircle instantiates index 3 once and reuses that object.
    /// </summary>
    public GameObject[] prb_circle = new GameObject[4];           // キャラクター配置用オブジェクト下の描画オブジェクト
    /// <summary>
    /// Indexed by slot. sprPin is indexed by the team value, or by 4 for NOT_PLAY.
    /// </summary>
    public Image[] spotTexture;       //スポットライトテクスチャー
    public Sprite[] sprPin;

    public RectTransform rectCanvas;

    #region PrivateValues
    /// <summary>
    /// Pending spawn passes. AddSpwan adds one, and each finished or empty pass takes one away,
    /// never going below zero.
    /// </summary>
    private int _needSpwanAmount = 0;                                               // 新規ロードの必要な数

    private int _maxSlotCnt = 0;

    /// <summary>
    /// Stays true from the server request until OnCompleteSpwan, so RunSpwan only ever has one
    /// request in flight.
    /// </summary>
    private bool _IsAvatarSpwaning = false;        // ロード中？

    /// <summary>
    /// A single master mark shared by all slots. It is moved to whichever slot holds the master.
    /// </summary>
    private GameObject _mCircle;                                                    // マスターのマスマークのプレイヤー
    private List<GameObject> _underCirlces = new List<GameObject>(new GameObject[MAX_SLOT_CNT]);    //スポットライトの下の円

    /// <summary>
    /// Maps a player Seq to the time until which a repeat removal notice for that player is
    /// suppressed.
    /// </summary>
    private Dictionary<long, DateTime> _fireMessageIsShowing = new Dictionary<long, DateTime>(); //放送コマンドによるidによる表示している時間
    private float reviseOverCanvasHeight;
    #endregion

    #region 初期化

    /// <summary> 初期化 </summary>
    public void Init()
    {
        //基本initの状態を保つ
        _maxSlotCnt = 0;
        _needSpwanAmount = 0;           // 新規ロードの必要な数

        _IsAvatarSpwaning = false;        // ロード中？

        GetPlayers = null;
        // For example, a sizeDelta.y of 800 gives a raise of 30, and a height of 720 or less gives
        // 0.
        bool isOverCanvas = rectCanvas.sizeDelta.y > CANVAS_HEIGHT;
        reviseOverCanvasHeight = isOverCanvas ? OVER_CANVAS_REVISE : 0; 

        for (int i = 0; i < spotTexture.Length; i++)
        {
            if (spotTexture[i] != null)
            {
                spotTexture[i].gameObject.SetActive(false);
                // Only spotlights from index 4 upward get an offset, and all of them start hidden.
                if (i > 3)
                {
                    Vector2 revisePos;
                    if (GameUtil.ScreenFitScale != 1f)
                    {
                        revisePos = GameUtil.IsIPhoneX ? REVISE_SPOT_TEXTURE_POS[1] : REVISE_SPOT_TEXTURE_POS[0];
                    }
                    else
                    {
                        revisePos = isOverCanvas ? REVISE_SPOT_TEXTURE_POS[2] : Vector2.zero;
                    }

                    if (revisePos != Vector2.zero)
                    {
                        // Even indices mirror the offset. With REVISE_SPOT_TEXTURE_POS[0],
                        // spotlight 4 goes to (-30, 140) and spotlight 5 to (30, 140).
                        if (i % 2 == 0)
                        {
                            revisePos.x *= -1;
                        }

                        spotTexture[i].GetComponent<RectTransform>().anchoredPosition = revisePos;
                    }
                }
            }
        }
        // Each call starts another RunSpwan. Its loop has no exit, so it runs until Unity stops
        // this behaviour's coroutines.
        StartCoroutine(RunSpwan());
    }

    /// <summary> 退室したら </summary>
    public void OnLeave()
    {
        // Each avatar leaves room mode and then its object is destroyed at once. Null players and
        // players without an avatar are skipped.
        List<T> players = GetPlayers();
        if (players == null) { return; }

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == null) { continue; }
            if (players[i].GetAvatar() == null) { continue; }
            players[i].GetAvatar().ExitRoomMode();
            DestroyImmediate(players[i].GetAvatar().gameObject);
        }
    }
    /// <summary>
    /// Finds the player by nickname and plays the motion without looping. It does nothing when the
    /// delegate, the list, the player or the avatar is missing.
    /// </summary>
    public void OnBeginAvtarMotionByChatMacro(string pNick, string pMotionID)
    {
        if (GetPlayers != null && GetPlayers() != null)
        {
            PlayerInfo info = PVPRoomHelper.GetPlayerInfo<T>(GetPlayers(), pNick);
            if (info == null || info.GetAvatar() == null) { return; }
            info.GetAvatar().MyMotion(pMotionID, false, false);
        }
    }
#endregion
    #region AvatarSpwan
    /// <summary> アバター作成日対応 </summary>
    private IEnumerator RunSpwan()
      {
        while (true)
        {
            // Polls once a frame until a player source is assigned.
            while (GetPlayers == null) { yield return WaitSecond.EndOfFrame; }
            if (_needSpwanAmount > 0 && !_IsAvatarSpwaning)
            {
                // If the list of seqs is empty, no request is sent and the pending count drops by
                // one.
                List<long> pAvatarSeqs = PVPRoomHelper.NotCreateAvatarSeqs<T>(GetPlayers());
                _IsAvatarSpwaning = pAvatarSeqs.Count > 0;
                if (_IsAvatarSpwaning)
                {
                    // When the object is inactive or the request fails, no avatar is made and the
                    // spawn ends at once, as OnResultActivateAvatar's own end does with no avatars.
                    NetManager.FriendsInqueryInformation(pAvatarSeqs, (e, o) => { 
                        if (gameObject.activeSelf && e == NetManager.ErrorCode.RETURN_OK) { StartCoroutine(OnResultActivateAvatar(o)); }
                        else { OnCompleteSpwan(); } }
                        );
                    // Blocks until OnCompleteSpwan clears the flag, whether the reply succeeded or
                    // failed.
                    while (_IsAvatarSpwaning) { yield return WaitSecond.EndOfFrame; }
                }
                else { _needSpwanAmount = Mathf.Max(0, _needSpwanAmount - 1); }
                yield return WaitSecond.EndOfFrame;
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Can be called several times. Each call adds one more spawn pass.
    /// </summary>
    public void AddSpwan() { _needSpwanAmount++; }

    /// <summary>
    /// Ends a spawn pass. It lowers the pending count, clamped at zero, and lets RunSpwan continue.
    /// </summary>
    private void OnCompleteSpwan()
    {
        _needSpwanAmount = Mathf.Max(0, _needSpwanAmount - 1);
        _IsAvatarSpwaning = false;
    }

    /// <summary>
    /// Handles one returned avatar per loop after waiting a frame. It re-reads the player list each
    /// time, since the list can change between frames. Avatars with no matching player Seq are
    /// skipped, and OnCompleteSpwan runs even when pAvatars is null.
    /// </summary>
    private IEnumerator OnResultActivateAvatar(List<Friend> pAvatars)
    {
        List<T> players = null;

        if (pAvatars != null)
        {
            for (int index = 0; index < pAvatars.Count; index++)
            {
                yield return WaitSecond.EndOfFrame;

                players = GetPlayers();
                int slot = -1;
                if (players != null)
                {
                    for (int p = 0; p < players.Count; p++)
                    {
                        if (players[p].Seq == pAvatars[index].GetSeq()) { slot = p; break; }
                    }
                }

                if (slot > -1)
                {
                    // The search found a list index. It is then replaced by the player's own Slot
                    // minus 1 for placement.
                    PlayerInfo info = GetPlayers()[slot];
                    AvatarController ctrl = AvatarFactory.CreateAvatar(new AvatarBase(pAvatars[index]), true);
                    info.RegAvatar(ctrl);
                    slot = (int)info.Slot - 1;

                    // Clamps the placement slot to 0 to 5. For example, Slot 0 gives -1, which
                    // becomes 0, and Slot 9 gives 8, which becomes 5.
                    slot = Mathf.Max(0, Mathf.Min(slot, 5));
                    SetAvatarPosition(ctrl, slot);

                    if (ctrl != null)
                    {
                        // When the avatar is the local user, its costume and top ranks are pushed
                        // to NetManager.
                        if (NetManager.user.user_seq == ctrl.avatarBase.GetSeq())
                        {
                            NetManager.SetUpdateCostume(ctrl.avatarBase.costume);
                            NetManager.SetUpdateIdoleStar(ctrl.avatarBase.GetTopIdoleRank());
                            NetManager.SetUpdateScoreBattleStar(ctrl.avatarBase.GetTopScoreMode(), ctrl.avatarBase.GetTopScoreRank());
                        }

                        pvpRoomUI.ShowEnterScoreBattleRanker(pAvatars[index].GetTopScoreMode(), pAvatars[index].GetTopScoreRank(), pAvatars[index].nickname);
                        Update3D_SetPet(ctrl);
                        // The DJ box is shown only for the room master.
                        Update3D_SetDjBox(ctrl, info.state == BaseRoom.UserState.MASTER);

                        Update3D_SetMasterCircle(ctrl, ((int)info.Slot) - 1, info.state);
                        Update3D_LightSpot(((int)info.Slot) - 1, info.team, info);
                        Update3D_AvatarProfileNAction(ctrl, ((int)info.Slot) - 1);

                        // A non-empty costume v value shows the vehicle, and an empty one hides
                        // it.
                        if (!string.IsNullOrEmpty(ctrl.avatarBase.costume.v)) { ctrl.ShowVehicle(); }
                        else { ctrl.HideVehicle(); }
                    }
                }

                yield return WaitSecond.EndOfFrame;
            }
        }
        OnCompleteSpwan();
    }
    #endregion
    #region 3D画像への適応
    /// <summary> マスターのUnderCircleの</summary>
    /// <param name="pPlayers"></param>
    public void Update3D_MasterCircles(List<T> pPlayers)
    {
        // Every call passes pIsShow as true, but Update3D_SetMasterCircle returns at once for any
        // state other than MASTER, so only the master's mark moves. Non-masters have their DJ box
        // hidden.
        for (int m = 0; m < pPlayers.Count; m++)
        {
            T player = pPlayers[m];
            AvatarController pAvatar = player.GetAvatar();
            if (pAvatar == null) { continue; }
            Update3D_SetMasterCircle(pAvatar, ((int)pPlayers[m].Slot) - 1, pPlayers[m].state, true);             // 1,2,3,4, ...
            Update3D_SetDjBox(pAvatar, pPlayers[m].state == UserState.MASTER);                             // 1,2,3,4, ...
        }
    }

    /// <summary> 表示される最大アバター数に変更の要求が来たときに呼び出す </summary>
    /// <param name="pMaxSlot"></param>
    public void OnRefreshSlotCount(int pMaxSlot)
    {
        // A repeated count is ignored. For example, pMaxSlot 4 activates pivots 0 to 3 and
        // deactivates 4 and 5. After Init the stored count is 0, so a first call with 0 changes
        // nothing.
        if (_maxSlotCnt == pMaxSlot) { return; }
        _maxSlotCnt = pMaxSlot;
        for (int i = 0; i < MAX_SLOT_CNT; i++)
        {
            bool pIsShow = i < _maxSlotCnt;
            pivot[i].SetActive(pIsShow);
        }
    }

    /// <summary> 人数の増減に関わらず更新する </summary>
    /// <param name="pAllowDj"></param>
    public void OnRefreshROOM(bool pAllowDj = true)
    {
        if (GetPlayers == null) { return; }
        List<T> players = GetPlayers();
        if (players == null) { return; }

        // Redraws every slot from the current list. The floor circle and spotlight are set even
        // for players without an avatar.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == null) { continue; }                                                        // nullは除外
            Update3D_SetUnderCircle(((int)players[i].Slot) - 1, players[i].state);         // 底辺の円

            bool pShowSpot = true;
            // EMPTY and LOCK seats keep their circle but get no spotlight.
            if (players[i].state == UserState.EMPTY || players[i].state == UserState.LOCK) { pShowSpot = false; }
            Update3D_LightSpot(((int)players[i].Slot) - 1, players[i].team, players[i], pShowSpot);       // スポットライト

            // Only players with an avatar get the master mark and DJ box steps.
            if (players[i].GetAvatar() == null) { continue; }
            Update3D_SetMasterCircle(players[i].GetAvatar(), ((int)players[i].Slot) - 1, players[i].state); // マスターマーク

            // With pAllowDj false, DJ boxes are left as they are.
            if (pAllowDj) { Update3D_SetDjBox(players[i].GetAvatar(), players[i].state == UserState.MASTER); }    // box
        }
    }

    /// <summary> プレイヤーの下の円の縁の動き </summary>
    /// <param name="pSlot"></param>   
    /// <param name="pIsShow"></param>
    public void Update3D_SetUnderCircle(int pSlot, UserState pState, bool pIsShow = true)
    {
        // _underCirlces holds one entry per slot, empty until the slot's circle is made.
        GameObject pObj = _underCirlces[pSlot];

        bool pResetPrefab = false;
        bool pCompleteDiffName = false;
        string pResetPrefabName = pState.ToString();
        // Every seated state shares the "BASE" prefab. Only EMPTY and LOCK have their own. The
        // object's name records which prefab it came from, so the circle is rebuilt only when that
        // changes.
        if (pState != UserState.EMPTY && pState != UserState.LOCK) { pResetPrefabName = "BASE"; }
        if (pObj == null) { pResetPrefab = true; }
        else if (!pObj.name.Equals(pResetPrefabName)) { pCompleteDiffName = true; }

        if (pCompleteDiffName)
        {
            pResetPrefab = true;
            // The old circle is destroyed before a new one is made, so each slot keeps at most one
            // circle.
            UnityEngine.Object.DestroyImmediate(pObj);
        }

        if (pResetPrefab)
        {
            int pUnderCirclePrefab = 0;
            if (pState == UserState.EMPTY) { pUnderCirclePrefab = 1; }
            else if (pState == UserState.LOCK) { pUnderCirclePrefab = 2; }

            // prb_circle indices are 0 = seated, 1 = EMPTY, 2 = LOCK, and 3 = master mark. So
            // prb_circle needs at least four entries.
            _underCirlces[pSlot] = GameObject.Instantiate(prb_circle[pUnderCirclePrefab]);
            _underCirlces[pSlot].name = pResetPrefabName;

            pObj = _underCirlces[pSlot];
            pObj.transform.parent = pivot[pSlot].transform;
            // The LOCK circle is drawn smaller, at 87 instead of 107.
            pObj.transform.localScale = pState != UserState.LOCK ? new Vector3(107f, 107f, 107f) : new Vector3(87f, 87f, 87f);
            // The z position is the prefab's own z plus the row's depth offset, matching the
            // avatar in SetAvatarPosition.
            pObj.transform.localPosition = new Vector3(CIRCLE_POSX[pSlot], CIRCLE_POSY[pSlot] + reviseOverCanvasHeight, pObj.transform.localPosition.z + AVATAR_POSADDZ[pSlot]);
            pObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }

    }

    /// <summary> プレイヤーの上の皇冠 </summary>
    /// <param name="pAvatar"></param>
    /// <param name="pIsShow"></param>
    public void Update3D_SetMasterCircle(AvatarController pAvatar, int pSlot, UserState pState, bool pIsShow = true)
    {
        // Only the master's state moves the mark. For other states it stays wherever it was.
        if (pState != UserState.MASTER) { return; }
        if (_mCircle == null)
        {
            // Created lazily on the first master call and kept from then on.
            _mCircle = GameObject.Instantiate(prb_circle[3]);
            _mCircle.name = "mCircle";
        }

        // A null avatar hides the mark and leaves its position unchanged.
        if (pAvatar == null) { _mCircle.SetActive(false); return; }

        _mCircle.transform.parent = pivot[pSlot].transform;
        _mCircle.transform.localScale = new Vector3(115f, 115f, 115f);
        // The z position is copied from the avatar, so the mark sits at the avatar's depth.
        _mCircle.transform.localPosition = new Vector3(CIRCLE_POSX[pSlot], CIRCLE_POSY[pSlot] + reviseOverCanvasHeight, pAvatar.transform.localPosition.z);
        _mCircle.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

        _mCircle.SetActive(pIsShow);
    }

    /// <summary> DJ BOX </summary>
    /// <param name="pAvatar"></param>
    /// <param name="pIsShow"></param>
    public void Update3D_SetDjBox(AvatarController pAvatar, bool pIsShow = true)
    {
        // When djboxBase is set, every call builds a new DJBox from its ID before showing or
        // hiding it.
        bool pSetUpDjBox = pAvatar.avatarBase.djboxBase != null;

        if (pSetUpDjBox) { pAvatar.SetDJBox(new DJBox(pAvatar.avatarBase.djboxBase.ID)); }

        if (pIsShow) { pAvatar.ShowDJBox(); }
        else { pAvatar.HideDJBox(); }
    }
    /// <summary> 飛行機 </summary>
    /// <param name="pAvatar"></param>
    /// <param name="pIsShow"></param>
    public void Update3D_SetVehicle(AvatarController pAvatar, bool pIsShow = true)
    {
        // With a vehicle costume, the DJ box is hidden whatever pIsShow says.
        if (string.IsNullOrEmpty(pAvatar.avatarBase.costume.v)) { Update3D_SetDjBox(pAvatar, pIsShow); }
        else { Update3D_SetDjBox(pAvatar, false); }
    }
    public void Update3D_SetPet(AvatarController pAvatar, bool pIsShow = true)
    {
        if (pAvatar == null) { return; }
        bool pSetUpPet = pAvatar.avatarBase.petBase != null;

        // Works the same way as the DJ box: a new Pet is built from petBase.ID when one is set,
        // then the pet is shown or hidden.
        if (pSetUpPet) { pAvatar.SetPet(new Pet(pAvatar.avatarBase.petBase.ID)); }

        if (pIsShow) { pAvatar.ShowPet(); }
        else { pAvatar.HidePet(); }
    }

    /// <summary> スポットライト </summary>
    /// <param name="pSlot"></param><param name="pTeam"></param><param name="pInfo"></param><param name="pIsShow"></param>
    public void Update3D_LightSpot(int pSlot, Team pTeam, PlayerInfo pInfo, bool pIsShow = true)
    {
        Image pImage = spotTexture[pSlot];
        bool pIsTeamNot = pTeam == Team.NOT_PLAY;
        // The sprite index is the team's integer value, except NOT_PLAY, which uses index 4.
        int pIcon = pIsTeamNot ? 4 : ((int)pTeam);

        pImage.sprite = sprPin[pIcon];
        pImage.gameObject.SetActive(pIsShow);

        // A shown NOT_PLAY spotlight is handled as the player being removed from the room, and a
        // notice is raised.
        if (pIsTeamNot)
        {
            if (pIsShow)
            {
                // Shows the notice at most once per Seq within the window. For example, a notice
                // at 10:00:00 stores 10:00:06, so a second call at 10:00:03 returns here.
                if (_fireMessageIsShowing.GetValue(pInfo.Seq, default(DateTime)) >= DateTime.Now) //確認中
                {
                    return;
                }
                _fireMessageIsShowing.AddCheck(pInfo.Seq, DateTime.Now.AddSeconds(6));
                bool pIsMine = pInfo.Seq == NetManager.user.user_seq;  // 私がバンされたか？
                if (pIsMine)
                {
                    // The local player gets a mode-specific alert and is sent back to main through
                    // GameTimer.CallInterval with 5.
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(NetTable.GetUITxt(GetBannedMessage())), null);
                    GameTimer.CallInterval(this, 5, UISceneController.Instance.BackToMain);
                }
                else if (pInfo != null && pInfo.GetAvatar() != null && pInfo.GetAvatar().avatarBase != null)//私以外がバンされた
                {
                    UISceneController.Instance.chatRefer.AddNotifyMsg(string.Format(NetTable.GetUITxt("pvp_room_deportation_leave_owner"), pInfo.GetAvatar().avatarBase.GetNickname()), false, ChatRefer.CHAT_TYPE.ALL);
                }
                // Clears the entry after the interval, so a later removal of the same player
                // notifies again.
                GameTimer.CallInterval(this, 6, () => { _fireMessageIsShowing.Remove(pInfo.Seq); });
            }
        }
    }


    private string GetBannedMessage()
    {
        // Picks the UI text key for family and couple battle party modes. Any other mode returns
        // an empty key.
        GameLib.UIHelper.PvpMode mode = pvpRoomUI.GetRoomInfo().GetMode;

        if (mode == GameLib.UIHelper.PvpMode.FAM_BATTLE_PARTY)
        {
            return "fambattleparty_deportation_leave_owner";
        }
        else if (mode == GameLib.UIHelper.PvpMode.COUPLE_BATTLE_PARTY)
        {
            return "couplebattleparty_deportation_leave_owner";
        }

        return string.Empty;
    }
    /// <summary> 3D Avatarの表示非表示 モーション等、いっぺんにしたい事を、ここで行っている </summary>
    public void Update3D_AvatarProfileNAction(AvatarController pAvatar, int pSlot, bool pIsShow = true)
    {
        if (pAvatar == null) { return; }
        // Showing also resets the avatar to idle. Hiding removes both the profile and the model.
        // The canvas correction is applied either way.
        if (pIsShow) { pAvatar.Show(); pAvatar.Idle(false); }
        else { pAvatar.HideProfile(); pAvatar.Hide(); }
        pAvatar.avatarCanvas.SetAvatarCorrectionPos(AVATAR_CANVAS_POSX[pSlot], AVATAR_CANVAS_POSY[pSlot]);
    }

    /// <summary> 表示非表示 modeによって設定を分けているが、モードによって表示非表示が変わらないのであれば使わない </summary>
    public void Update3D_SetShow(AvatarController pAvatar, int pSlot, UserState pState, PlayerInfo pInfo)
    {
        // Hides everything on one slot. The master mark only changes for a MASTER state, and a
        // hidden spotlight raises no removal notice.
        bool pIsShow = false;// 非表示がデフォルト

        Update3D_SetUnderCircle(pSlot, pState, pIsShow);
        Update3D_SetMasterCircle(pAvatar, pSlot, pState, pIsShow);
        Update3D_SetPet(pAvatar, pIsShow);
        Update3D_SetDjBox(pAvatar, pIsShow);

        Update3D_AvatarProfileNAction(pAvatar, pSlot, pIsShow);
        Update3D_LightSpot(pSlot, pInfo.team, pInfo, pIsShow);
    }
    #endregion
    #region //for BasicMethod
    /// <summary> 画面上にキャラを配置する </summary> 
    /// <param name="pSlot">スロット番号(基0)</param><param name="pAvatar">キャラクター</param>
    private void SetAvatarPosition(AvatarController pAvatar, int pSlot)
    {
        // The avatar is reparented first, so scale, position and rotation are in pivot space. For
        // example, slot 2 gets scale 165, position (-33, 90 plus the raise), and a y rotation of
        // 175.
        pAvatar.transform.SetParent(pivot[pSlot].transform);
        pAvatar.transform.localScale = Vector3.one * AVATAR_SCALE[pSlot];
        pAvatar.transform.localPosition = new Vector3(AVATAR_POSX[pSlot], AVATAR_POSY[pSlot] + reviseOverCanvasHeight, pAvatar.transform.localPosition.z + AVATAR_POSADDZ[pSlot]);
        pAvatar.transform.localRotation = Quaternion.Euler(new Vector3(0, AVATAR_ROTATION[pSlot], 0));
        pAvatar.SetScoreStarPvpEnter();
        pAvatar.ReadyRoomMode();
    }
    #endregion
}
#endregion
