/*
 * Shows progress toward a maximum on sliders: a maximum of at most 5 fills the first slider alone,
 * while larger maximums fill the second slider for the first 5 and the third for the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAccumulateReward : MonoBehaviour
{
    public AccumulateRewardItem[] items;
    public Slider[]               slProgress;
    public Text                   txtTicket;
    public Text                   txtRemain;

    public void SetSlider(float pCur, float pMax)
    {
        switch (0)
        {
            case 0:
                if (pMax <= 5.0f)
                {
                    slProgress[0].value = pCur / pMax;
                    break;
                }

                if (pCur <= 5.0f)
                {
                    slProgress[1].value = pCur / 5.0f;
                    slProgress[2].value = 0.0f;
                    break;
                }

                slProgress[1].value = 1.0f;
                // With pCur 8 and pMax 10, the second bar is full and the third reads (8-5)/(10-5)
                // = 0.6.
                slProgress[2].value = (pCur - 5.0f) / (pMax - 5.0f);
                break;
        }
    }
}
