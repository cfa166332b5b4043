/*
 * Picks a note skin once at Start, maps each skin key to its SkinInfo, and forwards preview data
 * to an array of preview boards. Once Hide clears isEnabled, every SetChabo call returns without
 * touching the boards. SetChabo with note strings decides which boards are in use, and
 * SetChaboShow later reopens only those boards.
 */
using GameLib;
using GameLib.ScriptableData;
using UnityEngine;
using System.Collections.Generic;

public class Story_ChaboPreview : MonoBehaviour
{
    public Story_ChaboPreviewBoard[] attackChaboPreviewBoard;

    public NoteSkinAsset[] noteSkins;
    public Dictionary<string, MusicStation_NoteSkin.SkinInfo> dicNoteSprite;

    public bool isEnabled = true;

    public void Hide()
    {
        isEnabled = false;
        gameObject.SetActive(false);
    }


    void Start()
    {
        SetDecoSkin();
    }

    void SetDecoSkin()
    {
        // No user, or a k skin of kn0001, gives noteSkins[1]; a default k skin gives noteSkins[0];
        // any other id is loaded as "<id>.asset".
        var recoSkin = NetManager.user == null ? noteSkins[1]
            : NetManager.user.IsDecoSkinId(UIHelper.PartsCostume.k, "kn0001") ? noteSkins[1]
            : NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.k) ? noteSkins[0]
            : ResourceManager.LoadDecoSkin<NoteSkinAsset>($"{NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.k)}.asset");
        // A failed load falls back to the first skin.
        if (recoSkin == null)
            recoSkin = noteSkins[0];

        // Add throws on a duplicate key, so the skin's keys must be unique; SetChabo with strings
        // reads this dictionary, so it must not run before Start.
        dicNoteSprite = new Dictionary<string, MusicStation_NoteSkin.SkinInfo>();
        for (int i = 0; i < recoSkin.noteSkin.skinInfos.Length; i++)
        {
            dicNoteSprite.Add(recoSkin.noteSkin.skinInfos[i].key, recoSkin.noteSkin.skinInfos[i]);
        }
    }

    public void SetChabo(string[] pChaboData)
    {
        if (!isEnabled) return;

        // Boards are indexed by data position, so the data array must not be longer than
        // attackChaboPreviewBoard.
        for(int i = 0; i < pChaboData.Length; i++)
        {
            if (pChaboData[i] == null)
            {
                attackChaboPreviewBoard[i].isEnabled = false;
                attackChaboPreviewBoard[i].Hide();
            }
            else
            {
                attackChaboPreviewBoard[i].isEnabled = true;
                attackChaboPreviewBoard[i].Show(pChaboData[i], dicNoteSprite);
            }
        }


    }

    public void SetChabo(int pChaboPreviewIndex, float pValue)
    {
        if (!isEnabled) return;

        // Indices at or past the board count are ignored.
        if(attackChaboPreviewBoard.Length > pChaboPreviewIndex)
            attackChaboPreviewBoard[pChaboPreviewIndex].Show(pValue);
    }

    public void SetChaboAttack(float pApplyValue)
    {
        if (!isEnabled) return;

        for (int i = 0; i < attackChaboPreviewBoard.Length; i++)
        {
            attackChaboPreviewBoard[i].Attack(pApplyValue);
        }
    }

    public void SetChaboHide()
    {
        if (!isEnabled) return;

        for (int i = 0; i < attackChaboPreviewBoard.Length; i++)
        {
            attackChaboPreviewBoard[i].Hide();
        }        
    }

    public void SetChaboShow()
    {
        if (!isEnabled) return;

        for (int i = 0; i < attackChaboPreviewBoard.Length; i++)
        {
            if (attackChaboPreviewBoard[i].isEnabled)
                attackChaboPreviewBoard[i].Show();
        }
    }

}
