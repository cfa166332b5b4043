/*
 * Drives one note on the music board: Show sets its sprite, size, defence markers, chance
 * mirroring and sequence, and can start a one-shot wave and light flash. The arguments of each
 * Show that saves state are stored so ReShow can redraw the same note later. Hit effects are
 * skipped when the hit flag is off or DynamicEnvironment.isQualityTypeCheck returns true. Update
 * pulses the background scale every frame while the note is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class MusicStation_Prop_Note : MonoBehaviour
{
    public string key;
    public bool isSpecial;
    public bool isPassed;
    public bool isSuccess;
    public bool isFinish;
    public int seq;
    public bool isChance;
    public Image noteBG;
    public Image noteWave;
    public Image noteFeverWave;
    public Image noteCoupleWave;
    public Image noteLight;
    public GameObject noteDefendDot;
    public GameObject noteDefendEffect;
    public GameObject noteBoardChanceEffect;

    /// <summary>
    /// Arguments of the last Show call that saved state, replayed by ReShow.
    /// </summary>
    private Sprite save_Sprite;
    private bool save_AttachHitEffect;
    private float save_Size;
    private int save_Seq;
    private bool save_Chance;

    public void ReShow()
    {
        // Stopping by name works only because ShowWave and ShowLight are started by name as well.
        StopCoroutine("ShowWave");
        StopCoroutine("ShowLight");
        Show(save_Sprite, save_AttachHitEffect,  save_Size, save_Seq, save_Chance, false);
    }

    public void Show(Sprite pSprite, bool pAttachHitEffect, float pSize, int pSeq, bool pChance = false, bool pStateSave = true)
    {
        if(pStateSave == true)
        {
            save_Sprite = pSprite;
            save_AttachHitEffect = pAttachHitEffect;
            save_Size = pSize;
            save_Seq = pSeq;
            save_Chance = pChance;
        }

        Clear();
        noteBG.sprite = pSprite;
        noteBG.rectTransform.sizeDelta = new Vector2(pSize, pSize);
        noteBG.gameObject.SetActive(true);

        if(noteDefendEffect != null)
        {
            // Defence markers follow the global MusicStation_Defender.isDenfenceOn flag at the
            // time of each Show.
            var _IsActive = MusicStation_Defender.isDenfenceOn;
            noteDefendEffect.SetActive(_IsActive);
            noteDefendDot.SetActive(_IsActive);
        }

		if (pAttachHitEffect == true && DynamicEnvironment.isQualityTypeCheck() == false)
		{
            // This reads isChance as left by the previous Show, since the new pChance is stored
            // further down.
            ShowChanceEffect(isChance && isSuccess && noteBoardChanceEffect != null);

            // The note activates itself only at the end of Show, so a note that starts hidden gets
            // no wave or light on this call.
            if (gameObject.activeInHierarchy == true)
            {
                StartCoroutine("ShowWave");
                StartCoroutine("ShowLight");
            }
        }
        else
        {
            noteWave.gameObject.SetActive(false);
            noteFeverWave.gameObject.SetActive(false);
            noteCoupleWave.gameObject.SetActive(false);
            noteLight.gameObject.SetActive(false);

            if (noteBoardChanceEffect != null)
            {
                noteBoardChanceEffect.SetActive(false);
            }
        }

        // A negative pSeq keeps the current seq.
        if(pSeq >= 0)
        {
            seq = pSeq;
        }

        isChance = pChance;
        RectTransform root = base.gameObject.GetComponent<RectTransform>();
        // Chance notes are mirrored by a 180 degree turn around Y.
        root.rotation = pChance == false ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(0, 180f, 0);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Wave images and the chance effect are left as they are.
    /// </summary>
    public void Clear()
    {
        noteBG.gameObject.SetActive(false);
        noteLight.gameObject.SetActive(false);
        if (noteDefendEffect != null)
        {
            noteDefendEffect.SetActive(false);
        }

        if (noteDefendDot != null)
        {
            noteDefendDot.SetActive(false);
        }
    }

    public void Hide()
    {
        Clear();
        gameObject.SetActive(false);
    }

    IEnumerator ShowWave()
    {
        // Couple mode takes priority over fever, and fever over the normal wave.
        var _WaveImg = !MusicStation.isCoupleMode ? (!MusicStation.isFever ? noteWave : noteFeverWave) : noteCoupleWave;
        
        _WaveImg.rectTransform.sizeDelta = new Vector2(0,0);
        _WaveImg.gameObject.SetActive(true);
        
        for(int i = 0; i < 30; i++)
        {
            // Closes a share of the gap to 300 each frame; at 60 fps the 424-unit distance falls
            // below 10 after about 21 frames, within the 30-frame cap.
            _WaveImg.rectTransform.sizeDelta = Vector2.Lerp(_WaveImg.rectTransform.sizeDelta, new Vector2(300f,300f), 10 * Time.deltaTime);
            if(Vector2.Distance(_WaveImg.rectTransform.sizeDelta, new Vector2(300f,300f)) < 10)
            {
                break;
            }
            yield return WaitSecond.EndOfFrame;
        }
        
        _WaveImg.gameObject.SetActive(false);
        yield break;
    }

    public void ShowChanceEffect(bool pIsShowHideEffect)
    {
        if (pIsShowHideEffect == false) return;

        // The template stays hidden; a clone under the same parent, with the same local scale and
        // position, plays and is destroyed after one second.
        var _InstanceEffect = Instantiate(noteBoardChanceEffect.gameObject);
        _InstanceEffect.transform.parent = noteBoardChanceEffect.transform.parent;
        _InstanceEffect.transform.localScale = noteBoardChanceEffect.transform.localScale;
        _InstanceEffect.transform.localPosition = noteBoardChanceEffect.transform.localPosition;
        _InstanceEffect.transform.parent = noteBoardChanceEffect.transform.parent;
        _InstanceEffect.SetActive(true);
        Destroy(_InstanceEffect, 1);

    }

    IEnumerator ShowLight()
    {
        noteLight.gameObject.SetActive(true);
        var _Alpha = 0.0f;
        // PingPong fades the alpha from 0 up to 1 and back to 0 over about 21 steps of 0.1.
        while(_Alpha <= 2f)
        {
            noteLight.color = new Color(1, 1, 1, Mathf.PingPong(_Alpha,1));

            yield return WaitSecond.Get(0.01f);

            _Alpha += 0.1f;
        }

        noteLight.gameObject.SetActive(false);
    }

    void Update()
    {
        // Shrinks x and y by up to 3 times the smoothed frame time, and z by exactly that; at 60
        // fps x and y stay between about 0.95 and 1.
        noteBG.transform.localScale = Vector3.one - (new Vector3(Mathf.Abs(Mathf.Sin(Time.time * 10f)), Mathf.Abs(Mathf.Sin(Time.time * 10f)), 1f) * Time.smoothDeltaTime * 3f);
    }
}
