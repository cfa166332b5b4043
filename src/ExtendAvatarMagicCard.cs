/*
 * Shows a teacher NPC avatar dressed in randomly chosen magic-card reward parts. OnEnter picks the
 * male or female NPC key from the user's sex and builds an AvatarBase from that NPC's table
 * parameters. It then passes that AvatarBase to the overridden SetAvatarObject and calls
 * EquipRandomItem. SetAvatarObject replaces any earlier avatar, places the new one under this
 * window, and ends with AvatarShow. AvatarShow lifts the gesture block that SetAvatarObject set at
 * its start.
 */
using UnityEngine;
using System;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class ExtendAvatarMagicCard : BaseAvatarWindow {

    readonly string MALE_NPC = "npc_teacher_man_100001";
    readonly string FEMALE_NPC = "npc_teacher_girl_100001";

    
    public override void OnEnter() {
        base.OnEnter();
        string npcKey;
        // Any sex value other than the name of Gender.m selects FEMALE_NPC.
        if (GameLib.NetManager.user.sex.Equals(Gender.m.ToString()))
            npcKey = MALE_NPC;
        else
            npcKey = FEMALE_NPC;

        NPCParam param = GameLib.NetTable.GetNPCParam(npcKey);
        AvatarBase avatarBae = new AvatarBase(param);
        avatarBae.Reset();
        this.SetAvatarObject(avatarBae);
        EquipRandomItem();
    }


    

    
    /// <summary>
    /// Handles five part kinds in turn: c as pet, d as DJ box, b and a as costumes, and o as
    /// costume effect. For each, it picks one entry from the table's obtainable list, and an empty
    /// list leaves that part untouched. Random.Range with int bounds excludes the upper bound, so a
    /// list of 4 yields an index from 0 to 3.
    /// </summary>
    void EquipRandomItem() {
        var partsKey = PartsCostume.c;
        var petPartsList = GameLib.NetTable.GetMagicCardObtainPartsList(partsKey);
        if (petPartsList.Count > 0) {
            var randomIndex = UnityEngine.Random.Range(0, petPartsList.Count);
            var key = petPartsList[randomIndex].id;
            this.avatarController.SetPet(new GameLib.NetData.Pet(key));
        }

        partsKey = PartsCostume.d;
        var jobbyGetList = GameLib.NetTable.GetMagicCardObtainPartsList(partsKey);
        if (jobbyGetList.Count > 0) {
            var randomIndex = UnityEngine.Random.Range(0, jobbyGetList.Count);
            var key = jobbyGetList[randomIndex].id;
            this.avatarController.SetDJBox(new GameLib.NetData.DJBox(key));
        }

        partsKey = PartsCostume.b;
        var bodyPartsList = GameLib.NetTable.GetMagicCardObtainPartsList(partsKey);
        if (bodyPartsList.Count > 0) {
            var randomIndex = UnityEngine.Random.Range(0, bodyPartsList.Count);
            var key = bodyPartsList[randomIndex].id;
            this.avatarController.Equip(new GameLib.NetData.Costume(key));
        }

        partsKey = PartsCostume.a;
        var faceList = GameLib.NetTable.GetMagicCardObtainPartsList(partsKey);
        if (faceList.Count > 0) {
            var randomIndex = UnityEngine.Random.Range(0, faceList.Count);
            var key = faceList[randomIndex].id;
            this.avatarController.Equip(new GameLib.NetData.Costume(key));
        }

        partsKey = PartsCostume.o;
        var effectPartsList = GameLib.NetTable.GetMagicCardObtainPartsList(partsKey);
        if (effectPartsList.Count > 0) {
            var randomIndex = UnityEngine.Random.Range(0, effectPartsList.Count);
            var key = effectPartsList[randomIndex].id;
            var costumeEffect = new CostumeEffect(key);
            if (costumeEffect != null) {
                // Clears the current effect before setting the new one, so effects do not stack.
                avatarController.NewShowHandTail(0);
                this.avatarController.UnsetCostumeEffect();
                this.avatarController.SetConstumeEffect(costumeEffect);
            }
        }

        
    }


    protected override void SetAvatarObject(AvatarBase baseAvatar) {
        // Blocks gestures while the old avatar is destroyed and the new one created; AvatarShow
        // lifts the block at the end.
        this.SetPreventGesture(true);
        if (this.avatarController != null) {
            // Destroyed immediately so two avatars never sit under this window at once.
            UnityEngine.Object.DestroyImmediate(avatarController.gameObject);
            this.avatarController = null;
        }
        this.avatarController = AvatarFactory.CreateAvatar(baseAvatar);
        this.avatarController.transform.parent = this.transform;
        // Fixed position in this window's local space.
        this.avatarController.transform.localPosition = new Vector3(-237f, -222f, 1f);
        avatarController.SetUIDefaultAvatarTransform();
        // Points ownBaseAvatar at the controller's own avatarBase, so later changes go through the
        // same object.
        ownBaseAvatar = this.avatarController.avatarBase;

        // Retargets the gesture handler, when present, to the new controller.
        if (this.gesture != null) this.gesture.avatar = this.avatarController;
        AvatarShow();

    }

    /// <summary>
    /// 아바타를 보여주지 않기
    /// </summary>
    public void AvatarHide() {
        // Only hides; the gesture block is left as it is.
        this.avatarController.Hide();
        
    }
    /// <summary>
    /// 아바타를 보여주기
    /// </summary>
    public void AvatarShow() {
        this.avatarController.Show();
        // Plays the jump-down entrance and the avatar's own motion before gestures are allowed
        // again.
        avatarController.JumpDownAndMyMotion(true);
        SetPreventGesture(false);
    }

}
