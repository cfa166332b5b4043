/*
 * Shows a judgement title from perfect to miss, an optional combo count and a crown burst effect
 * above an avatar's head. Set clones a prefab, attaches the clone to the avatar's "Bip01 Head"
 * bone, skins its titles and leaves it inactive. Show then reveals one title and schedules a hide,
 * while Update keeps the clone tracking the head every frame.
 */
using UnityEngine;
using System;
using GameLib;

public class Avatar_Judge_Effect : MonoBehaviour
{
    /// <summary>
    /// Each entry's numeric value indexes judgeTitles, so NONE matches slot 0 and MISS matches slot
    /// 5.
    /// </summary>
    public enum JUDGE_INDEX
    {
        NONE,
        PERFECT,
        GREAT,
        COOL,
        BAD,
        MISS
    }

    public DecoSkinAsset judgeEffSkin;
    public GameObject[] judgeTitles;
    public TextMesh comboCount;
    Transform avatarParent;
    GameObject bombEffect;
    int showSerial;

    /// <summary>
    /// The clone is returned even if no head bone is found; it is then not skinned, not deactivated
    /// and not given a bomb effect.
    /// </summary>
    public static Avatar_Judge_Effect Set(AvatarController pAvatarController, Avatar_Judge_Effect pSrc, MUSICSTATION_NOTE_SKIN pSkinType = MUSICSTATION_NOTE_SKIN.NORMAL)
    {
        Avatar_Judge_Effect node;
        Transform[] children = pAvatarController.transform.GetComponentsInChildren<Transform>();
        node = ((GameObject)Instantiate(pSrc.gameObject)).GetComponent<Avatar_Judge_Effect>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name.Equals("Bip01 Head"))
            {
                node.SetDecoSkin(pAvatarController, pSkinType);
                node.gameObject.SetActive(false);
                node.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                node.transform.rotation = Quaternion.identity;
                node.avatarParent = children[i];
                node.bombEffect = GameLib.ResourceManager.Instantiate(GameLib.ResourceManager.LoadTrainerEffect("eff_crown_boom"), node.transform);
                node.bombEffect.transform.localPosition = Vector3.up * 2.5f;
                break;
            }
        }
        return node;
    }

    /// <summary>
    /// The HEART skin, and avatars with the default costume deco skin, use the serialized
    /// judgeEffSkin. Other avatars load an asset named by their deco skin id plus ".asset", and
    /// fall back to judgeEffSkin if that load yields null. Only slots 1 to 5 get textures, so slot
    /// 0 keeps whatever the prefab had.
    /// </summary>
    private void SetDecoSkin(AvatarController pAvatarController, MUSICSTATION_NOTE_SKIN pSkinType)
    {
        DecoSkinAsset decoSkin;
        switch (pSkinType)
        {
            case MUSICSTATION_NOTE_SKIN.HEART: decoSkin = judgeEffSkin; break;
            default:
                if (pAvatarController.avatarBase.IsDefaultDecoSkinId(UIHelper.PartsCostume.g))
                    decoSkin = judgeEffSkin;
                else
                    decoSkin = GameLib.ResourceManager.LoadDecoSkin<GameLib.DecoSkinAsset>(pAvatarController.avatarBase.GetDecoSkinId(UIHelper.PartsCostume.g) + ".asset");
                break;
        }
        if (decoSkin == null)
            decoSkin = this.judgeEffSkin;
        judgeTitles[1].GetComponent<MeshRenderer>().material.mainTexture = decoSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGE_PERFECT).targetObj as Texture;
        judgeTitles[2].GetComponent<MeshRenderer>().material.mainTexture = decoSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGE_GREATE).targetObj as Texture;
        judgeTitles[3].GetComponent<MeshRenderer>().material.mainTexture = decoSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGE_COOL).targetObj as Texture;
        judgeTitles[4].GetComponent<MeshRenderer>().material.mainTexture = decoSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGE_BAD).targetObj as Texture;
        judgeTitles[5].GetComponent<MeshRenderer>().material.mainTexture = decoSkin.decoSkin.GetSkinPrefab(UIHelper.SkinDetailType.JUDGE_MISS).targetObj as Texture;
    }

    /// <summary>
    /// The combo text is not touched here, so it shows only if the three-argument overload ran
    /// since the last hide.
    /// </summary>
    public void Show(JUDGE_INDEX pJudgeIndex, bool pisBomb)
    {
        for (int i = 0; i < judgeTitles.Length; i++)
            if (((int)pJudgeIndex) == i)
                judgeTitles[i].SetActive(true);
            else
                if (judgeTitles[i] != null)
                judgeTitles[i].SetActive(false);
        bombEffect.SetActive(pisBomb);
        gameObject.SetActive(true);
        // Hides everything again one timer interval after the latest call; an earlier call's hide is skipped.
        int serial = ++showSerial;
        GameLib.GameTimer.Instance.Interval(this, 1, () =>
        {
            if (serial != showSerial)
                return;
            judgeTitles[(int)pJudgeIndex].SetActive(false);
            bombEffect.SetActive(false);
            gameObject.SetActive(false);
            comboCount.transform.gameObject.SetActive(false);
        });
    }

    public void Show(JUDGE_INDEX pJudgeIndex, int pCombo, bool pisBomb)
    {
        // The display is one less than the passed value; for example, pCombo 5 shows "x4".
        comboCount.text = string.Format("x{0}", pCombo - 1);
        comboCount.transform.gameObject.SetActive(true);
        this.Show(pJudgeIndex, pisBomb);
    }

    /// <summary>
    /// The offset is 0.4 up and 0.1 along world z, and the rotation stays the identity set in Set.
    /// </summary>
    void Update()
    {
        if (avatarParent != null)
            transform.position = avatarParent.position + new Vector3(0, 0.4f, 0.1f);
    }
}
