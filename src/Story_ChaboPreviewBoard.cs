/*
 * Draws one result board: a row of up to ten note icons for a preview, then a clear or fail image,
 * with each change played as a flip on the X axis. Start builds the pooled icons under the preview
 * image, so the string Show must come after it. The no-argument Show and Hide restore or squash
 * the board's height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib.ScriptableData;

public class Story_ChaboPreviewBoard : MonoBehaviour
{
    const float NOTE_WITDH = 70f;
    const int NOTE_MAX_COUNT = 10;

    public Image clearLevel_Clear;
    public Image clearLevel_Fail;
    public Image clearLevel_Preview;

    public Image[] previewNotes;

    public bool isEnabled;
    public bool isClear;

    public int noteCount;

    void Start()
    {
        // Start replaces any array set in the inspector with ten new 70 by 70 icons, all hidden.
        previewNotes = new Image[NOTE_MAX_COUNT];
        for(int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            GameObject go = new GameObject("keynote", typeof(Image));
            previewNotes[i] = go.GetComponent<Image>();
            RectTransform rt = go.GetComponent<RectTransform>();

            rt.SetParent(clearLevel_Preview.transform);

            rt.localScale = Vector3.one;
            rt.sizeDelta = new Vector2(NOTE_WITDH, NOTE_WITDH);

            go.SetActive(false);
        }
    }

    public void Show(string pNoteData, Dictionary<string, MusicStation_NoteSkin.SkinInfo> pDicNoteSprites)
    {        
        isClear = false;

        var noteChars = pNoteData.ToCharArray();
        // noteCount keeps the full string length even when more than ten characters arrive and
        // only ten are drawn.
        noteCount = noteChars.Length;

        // Centres the row: four notes give -(2*70 - 35) = -105, so icons sit at -105, -35, 35 and
        // 105; three notes give -70, so -70, 0 and 70.
        float starWidthPos = -((noteChars.Length / 2) * NOTE_WITDH - (noteChars.Length % 2 != 0 ? 0 : (NOTE_WITDH / 2)));

        for (int i = 0; i < NOTE_MAX_COUNT; i++)
        {
            if(i < noteChars.Length)
            {
                // Each character must be a key in the dictionary, or the lookup throws.
                previewNotes[i].sprite = pDicNoteSprites[noteChars[i].ToString()].noteNormalSprite;
                previewNotes[i].gameObject.GetComponent<RectTransform>().localPosition = new Vector3(starWidthPos + i * NOTE_WITDH, 0, 0);
                previewNotes[i].gameObject.SetActive(true);
            }else
            {
                previewNotes[i].gameObject.SetActive(false);
            }
        }

        clearLevel_Fail.gameObject.SetActive(false);
        clearLevel_Preview.gameObject.SetActive(true);
        clearLevel_Clear.gameObject.SetActive(false);
        gameObject.SetActive(true);
        StartCoroutine(ChangeRotate());
    }

    public void Show(float pValue)
    {
        // Only the clear branch sets isClear; a fail leaves it as the string Show left it, which
        // is false.
        if(pValue >= 1f)
        {
            isClear = true;
            clearLevel_Fail.gameObject.SetActive(false);
            clearLevel_Preview.gameObject.SetActive(false);
            clearLevel_Clear.gameObject.SetActive(true);
        }else
        {
            clearLevel_Fail.gameObject.SetActive(true);
            clearLevel_Preview.gameObject.SetActive(false);
            clearLevel_Clear.gameObject.SetActive(false);
        }


        gameObject.SetActive(true);
        StartCoroutine(ChangeRotate());
    }

    public void Show()
    {
        // Show tweens only while the board is shrunk and Hide only at full height, so a Hide
        // during a growing tween is skipped.
        if (gameObject.transform.localScale.y >= 1f)
            return;

        LeanTween.scaleY(gameObject, 1f, 0.2f).setIgnoreTimeScale(true);
    }

    public void Hide()
    {
        if (gameObject.transform.localScale.y < 1f)
            return;

        LeanTween.scaleY(gameObject, 0f, 0.2f).setIgnoreTimeScale(true);        
    }

    public void Attack(float pApplyValue)
    {
    }

    public void SetBonusPoint(float pApplyValue)
    {
    }

    IEnumerator ChangeRotate()
    {
        var rt = GetComponent<RectTransform>();
        float lastValue = 0f;
        // Tilts from 0 to 90 degrees in 10-degree steps, one per frame, then back to 0 in 5-degree
        // steps, 29 frames in all.
        while (lastValue <= 90f)
        {
            rt.rotation = Quaternion.Euler(lastValue, 0, 0);
            lastValue += 10f;
            yield return null;
        }

        lastValue = 90;
        while(lastValue >= 0)
        {
            rt.rotation = Quaternion.Euler(lastValue, 0, 0);            
            lastValue -= 5f;
            yield return null;
        }
    }
}
