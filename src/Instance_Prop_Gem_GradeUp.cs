/*
 * Animates a set of UI images: each flies to its own middlePos slot while growing, pauses, spins,
 * then flies to targetPos while shrinking and is hidden. ShowEff sets targetCount and starts one
 * GotoSocket coroutine per image; each coroutine increments completeCount when it finishes, and
 * isComplete reports when the count reaches targetCount. middlePos needs at least as many entries
 * as images passed in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Instance_Prop_Gem_GradeUp : MonoBehaviour
{
    public Transform[] middlePos;
    public Transform targetPos;

    public int targetCount;
    public int completeCount;

	IEnumerator Start()
	{
        yield break;
    }

    void Update()
    {

    }

    public void ShowEff(Image[] pImages)
    {
        targetCount = pImages.Length;
        for (int i = 0; i < targetCount; i++)
        {
            StartCoroutine(GotoSocket(pImages[i], i));
        }
    }

    public bool isComplete { get { return targetCount <= completeCount; } }

    IEnumerator GotoSocket(Image pImage, int pCount)
    {
        var tgtSize = new Vector3(4.0f, 4.0f, 4.0f);
        var baseSize = new Vector3(0.2f, 0.2f, 0.2f);

        // Staggers the starts: image i waits 0.15 seconds per index, e.g. the image at index 2
        // waits 0.3 seconds.
        yield return WaitSecond.Get(pCount * 0.15f);

        while(true)
        {
            if(Vector3.Distance (pImage.transform.position, middlePos[pCount].position) > 0.2f)
            {
                // Moving 20% of the remaining distance per frame only approaches the slot, so the
                // 0.2 distance threshold is what ends this phase.
                pImage.transform.position = Vector3.Lerp(pImage.transform.position, middlePos[pCount].position, 0.2f);
                pImage.transform.localScale = Vector3.Lerp(pImage.transform.localScale, tgtSize, 0.1f);
                yield return WaitSecond.EndOfFrame;
                continue;
            }

            yield return WaitSecond.Get(0.5f);
            break;
        }

        // The spin lasts 15 steps per image, e.g. with 4 images each one spins 60 steps, turning
        // i/2 degrees more each step.
        for (int i = 0; i < 15 * targetCount; i++)
        {
            yield return WaitSecond.Get(0.01f);
            pImage.transform.Rotate(0, 0, i / 2.0f);
        }

        while (true)
        {
            if (Vector3.Distance(pImage.transform.position, targetPos.transform.position) > 0.1f)
            {
                pImage.transform.position = Vector3.Lerp(pImage.transform.position, targetPos.transform.position, 0.3f);
                pImage.transform.localScale = Vector3.Lerp(pImage.transform.localScale, baseSize, 0.1f);
                pImage.transform.Rotate(0, 0, 20);
                yield return WaitSecond.EndOfFrame;
                continue;
            }

            pImage.gameObject.SetActive(false);
            completeCount++;
            break;
        }
    }
}
