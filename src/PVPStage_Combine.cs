/*
 * Builds a versus stage in steps. A frame after Start it spawns the music station for the entered
 * stage mode, and two frames later the matching stage. Two frames after that it enables the props
 * manager and main camera, then destroys itself.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class PVPStage_Combine : MonoBehaviour
{
    public GameObject[] ctrlStage;
    public GameObject[] ctrlMusicStation;
    public StageCameraController stageMainCam;
    public PropsManager propsManager;

    void Start()
    {
        StartCoroutine(SpwanStage());
    }

    IEnumerator SpwanStage()
    {
        yield return WaitSecond.EndOfFrame;
        // This integer indexes both prefab arrays, so they must share one order and cover every
        // mode.
        int stageMode = (int)BaseStageForm<NetStageForm>.EnterTo.stageMode;
        Instantiate(ctrlMusicStation[stageMode]);
        yield return WaitSecond.EndOfFrame;
        yield return WaitSecond.EndOfFrame;
        Instantiate(ctrlStage[stageMode]);
        yield return WaitSecond.EndOfFrame;
        yield return WaitSecond.EndOfFrame;
        propsManager.gameObject.SetActive(true);
        stageMainCam.gameObject.SetActive(true);
        DestroyImmediate(gameObject);
    }
}
