/*
 * Plays a pet's idle routine on its legacy Animation component: the stand clip three times, then
 * one randomly chosen clip, after which it reschedules itself. Clip names come from the pet
 * parameters looked up by petID. The cycle starts 0.1 s after enabling and its pending call is
 * cancelled on disable.
 */
using System;
using UnityEngine;

public class PetController : MonoBehaviour
{
    private string lastAniName = String.Empty;
    private Animation ani;
    public string petID;

    // Use this for initialization
    private void Start()
    {
        if (ani == null)
        {
            ani = GetComponent<Animation>();
        }

        if (ani != null)
        {
            ani.Stop();
        }
        else
        {
            // Without an Animation component the pet does nothing; disabling also cancels the
            // pending RefreshAni.
            enabled = false;
        }
    }

    private void OnEnable()
    {
        Invoke("RefreshAni", 0.1f);
    }

    private void OnDisable()
    {
        CancelInvoke("RefreshAni");
    }

    /// <summary>
    /// pet animation controller 
    /// 
    /// stand
    /// walk
    /// unique1
    /// unique2
    /// </summary>
    private void RefreshAni()
    {
        float time = 0f;
        var pet = GameLib.NetTable.GetPetParam(petID);
        if (pet != null && ani[pet.ani_stand] != null)
        {
            ani[pet.ani_stand].wrapMode = WrapMode.Once;
            time += ani[pet.ani_stand].length * 3;
            ani.CrossFade(pet.ani_stand);
            ani.CrossFadeQueued(pet.ani_stand);
            ani.CrossFadeQueued(pet.ani_stand);

            // Random.Range with int bounds excludes the maximum, so the index is 0, 1 or 2.
            lastAniName = (new[] { pet.ani_walk, pet.ani_unique1, pet.ani_unique2 })[UnityEngine.Random.Range(0, 3)];
           
            if (ani[lastAniName])
            {
                ani[lastAniName].wrapMode = WrapMode.Loop;
                time += ani[lastAniName].length;
                ani.CrossFadeQueued(lastAniName, 0.05f);
            }

            // The next round starts 0.05 s before the queued clips run out; with a 1 s stand clip
            // and a 2 s walk, time is 5 and the call comes at 4.95. If the pet parameter or stand
            // clip is missing, nothing is rescheduled until the component is enabled again.
            Invoke("RefreshAni", time - 0.05f);
        }

        return;
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
