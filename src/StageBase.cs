/*
 * Runs one stage scene as a fixed sequence. Awake caps the frame rate, and Start, run by Unity as
 * a coroutine, reloads tables and calls the overridable setup hooks in a fixed order. It then
 * loads a disc for the current story param, waits, plays the music, waits for it to stop and
 * finally awaits ShowResult. Subclasses customize the stage by overriding the empty hooks.
 */
using UnityEngine;
using System.Collections;
using GameLib;


public class StageBase : MonoBehaviour
{
    public MusicStation musicStation;
    /// <summary>
    /// Passed to InsertDisc along with the disc.
    /// </summary>
    protected RandomIndexGenerator randomIndexer = new RandomIndexGenerator();
    public bool isWin;
    public bool isPlayerMode;
    public StageCameraController stageCamera;


    public virtual void Awake()
    {
        Application.targetFrameRate = 60;
    }

    public virtual IEnumerator Start()
    {
        NetTable.LoadForce(true);

        // Environment and avatars are set up before the music station, dance and play, so later
        // hooks can rely on them.
        InitEnvironment();
        InitAvatars();

        InitMusicStation();
        InitDance();
        InitPlay();
        InitUI();
        ShowIntro();

        StoryParam curParam = DynamicEnvironment.GetStoryParam();
        // The disc is built from the story param of the selected scenario, episode and stage,
        // so those must be set before the scene loads.
        musicStation.InsertDisc(new MusicStation.MusicStationDisc(curParam.music, curParam.mode, curParam.difficulty, 0), randomIndexer);
        // One second passes between inserting the disc and starting playback.
        yield return WaitSecond.Get(1.0f);

        musicStation.PlayMusic(CrownHelper.CrownType.s, false);
        // Checked once per frame, so the result appears on the first frame after playback ends.
        while (musicStation.isPlaying)
            yield return null;

        // Nesting StartCoroutine keeps Start running until the result coroutine completes.
        yield return StartCoroutine(ShowResult());
    }

    /// <summary>
    /// These hooks do nothing here; derived stages override the ones they need.
    /// </summary>
    public virtual void InitAvatars() { }

    public virtual void InitEnvironment() { }

    public virtual void InitDance() { }

    public virtual void InitMusicStation() { }

    public virtual void InitUI() { }

    public virtual void InitPlay() { }


    public virtual void ShowIntro() { }


    public virtual IEnumerator ShowUI()
    {
        yield return null;
    }

    public virtual IEnumerator HideUI()
    {
        yield return null;
    }

    public virtual IEnumerator ShowResult()
    {
        yield return null;
    }
}
