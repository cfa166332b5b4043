/*
 * Carries the settings of a score battle stage: mode level, play sequence, stage and music keys,
 * reward and boss index. It also holds up to three avatars, for the player, the enemy and the
 * boss. Each avatar setter marks the assigned avatar with DontDestroyOnLoad, so it survives scene
 * loads until ClearAvatar explicitly takes it out of versus mode and destroys it.
 */
using System;
using UnityEngine;
using GameLib;


[Serializable]
public class ScoreBattleStageForm : BaseStageForm<ScoreBattleStageForm>
{
    public int modeLevel;

    public long play_seq;
    public string stageKey;
    public string musicID;
    public string rewardGem;
    public string bonusKeynote;

    public int BossIdx;
    public bool isGradeOn;

    private AvatarController _avatar;
    public AvatarController ownPlayer
    {
        get { return _avatar; }
        // Assigning null skips DontDestroyOnLoad and simply forgets the previous avatar without
        // destroying it.
        set
        {
            _avatar = value;
            if (ownPlayer != null)
                UnityEngine.Object.DontDestroyOnLoad(ownPlayer);
        }
    }

    private AvatarController _enemyAvatar;
    public AvatarController enemyAvatar
    {
        get { return _enemyAvatar; }
        set
        {
            _enemyAvatar = value;
            if (_enemyAvatar != null)
                UnityEngine.Object.DontDestroyOnLoad(_enemyAvatar);
        }
    }

    private AvatarController _bossAvatar;
    public AvatarController bossAvatar
    {
        get { return _bossAvatar; }
        set
        {
            _bossAvatar = value;
            if (_bossAvatar != null)
                UnityEngine.Object.DontDestroyOnLoad(_bossAvatar);
        }
    }

    /// <summary>
    /// The fields are not reset afterwards. Unity's overloaded null comparison treats destroyed
    /// objects as null, though, so a second call skips all three avatars.
    /// </summary>
    public void ClearAvatar()
    {
        if (_avatar != null)
        {
            _avatar.ExitVersusMode();
            // DestroyImmediate removes the whole GameObject within this call rather than at the
            // end of the frame.
            UnityEngine.Object.DestroyImmediate(_avatar.gameObject);
        }

        if (_enemyAvatar != null)
        {
            _enemyAvatar.ExitVersusMode();
            UnityEngine.Object.DestroyImmediate(_enemyAvatar.gameObject);
        }

        if (_bossAvatar != null)
        {
            _bossAvatar.ExitVersusMode();
            UnityEngine.Object.DestroyImmediate(_bossAvatar.gameObject);
        }
    }
}
