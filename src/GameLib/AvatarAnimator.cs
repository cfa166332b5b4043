/*
 * Dresses and animates an avatar built on a legacy Animation component. Set keeps one
 * gender-specific skeleton and then syncs the costume from an AvatarBase. For each changed part,
 * ChangeParts instantiates a prefab, rebinds its skinned mesh to this skeleton by bone name,
 * attaches bone effects and records it in partsObjectList by part key and thumb. Pets and DJ boxes
 * go through a shared sub-part helper instead. The play methods load clips lazily by key and
 * gender, so Set must run first because it sets gender and the skeleton that aniBonesDictionary is
 * filled from.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public partial class AvatarAnimator : MonoBehaviour
    {
        /// <summary>
        /// Suffix for the effect on the second bone of a two-sided part: an id of "c01_a" becomes
        /// "c01_a-1".
        /// </summary>
        public const string LEFT_EFFECT_KEY = "{0}-1";
        /// <summary>
        /// Effect id for set costumes, built as fileName_parts; for example fileName "c01" with
        /// part a gives "c01_a".
        /// </summary>
        public const string LEFT_EFFECT_PARTS = "{0}_{1}";

        #region social dance

        /// <summary>
        /// Holds one entry per part key, with the loaded thumb and its instance; lookups by key or
        /// thumb are linear scans that return the first match.
        /// </summary>
        public List<AvatarPartsObject> partsObjectList;

        public AvatarPetObject petObject;
        public AvatarDJBoxObject djboxObject;
        public AvatarVehicleObject vehicleObject;
        #endregion

        /// <summary>
        /// Index 0 is used when gender equals AVATAR_GENDER.MALE and index 1 otherwise; Set
        /// destroys the one not chosen.
        /// </summary>
        public Transform[] aniRootbones;
        public Transform aniRootBone;
        /// <summary>
        /// Maps bone name to transform for every transform under aniRootBone. ChangeParts fills it
        /// only while it is empty, so it is built once; a duplicate bone name makes Add throw,
        /// which ChangeParts' catch absorbs.
        /// </summary>
        public Dictionary<string, Transform> aniBonesDictionary = new Dictionary<string, Transform>();


        /// <summary>
        /// Stays unset unless the dictionary already holds the head bone name when Set finishes.
        /// </summary>
        public Transform HeadBone { get; private set; }

        /// <summary>
        /// Taken from the AvatarBase in Set; every lazy clip load passes it, so clips are chosen
        /// per gender.
        /// </summary>
        public string gender;
        #region	-*-*-*-	 애니메이션 관련	 -*-*-*-

        /// <summary>
        /// The play methods index this without a null check, so they depend on it being assigned;
        /// only isPlaying and IsPlaying test for null.
        /// </summary>
        public Animation ani;

        #endregion

        /// <summary>
        /// Bone names that parts and their effects attach to; arrays with two names put a second
        /// object on the opposite side of the body.
        /// </summary>
        private static string[] PARTS_BIP_DEFAULT = new string[] { "Bip01 Pelvis" };
        private static string[] PARTS_BIP_FW = new string[] { "Bip01 Head" };
        private static string[] PARTS_BIP_A = new string[] { "Bip01 R Hand", "Bip01 L Hand" };
        private static string[] PARTS_BIP_TXB = new string[] { "Bip01 Spine1" };
        private static string[] PARTS_BIP_Y = new string[] { "Bip01 R Thigh", "Bip01 L Thigh" };
        private static string[] PARTS_BIP_Z = new string[] { "Bip01 R Toe0", "Bip01 L Toe0" };


        public void Set(AvatarBase pAvatarBase)
        {
            gender = pAvatarBase.GetGender();

            // A null gender throws here, before either skeleton is touched.
            if (gender.Equals(AVATAR_GENDER.MALE))
            {
                aniRootBone = aniRootbones[0];
                DestroyImmediate(aniRootbones[1].gameObject);
            }
            else
            {
                aniRootBone = aniRootbones[1];
                DestroyImmediate(aniRootbones[0].gameObject);
            }

            // Both skeleton variants end up with the same root name, whichever one was kept.
            aniRootBone.name = "Bip01";
            aniRootBone.gameObject.SetActive(true);

            // Runs before the head bone lookup because the dictionary is only filled inside
            // ChangeParts; if no part needed loading, it is still empty and HeadBone is left
            // unset.
            SyncToAvatarAnimator(pAvatarBase);

            // Part f maps to PARTS_BIP_FW, so this looks up "Bip01 Head".
            string[] boneNames = GetParentBoneNames(UIHelper.PartsCostume.f);
            if (boneNames.Length > 0)
            {
                string boneName = boneNames[0];
                if (aniBonesDictionary.ContainsKey(boneName))
                {
                    HeadBone = aniBonesDictionary[boneName];
                }
            }
        }

        #region social dance


        /// <summary>
        /// avatarBase정보와 현재 정보중 변경된 부분의 리소스를 갱신한다.
        /// </summary>
        public void SyncToAvatarAnimator(AvatarBase pAvatarBase)
        {
            // A null avatar leaves everything as it is.
            if (pAvatarBase != null)
            {
                // The five base parts are reloaded only when their thumb differs; the detail parts
                // below can also be unloaded when the avatar has none.
                CheckCostume(pAvatarBase, AVATAR_PARTS.HAIR);
                CheckCostume(pAvatarBase, AVATAR_PARTS.JACKET);
                CheckCostume(pAvatarBase, AVATAR_PARTS.PANTS);
                CheckCostume(pAvatarBase, AVATAR_PARTS.SHOES);
                CheckCostume(pAvatarBase, AVATAR_PARTS.FACE);
                CheckCostumeDetail(pAvatarBase, AVATAR_PARTS.HAND_ACC);
                CheckCostumeDetail(pAvatarBase, AVATAR_PARTS.BACK_ACC);
                CheckCostumeDetail(pAvatarBase, AVATAR_PARTS.VEHICLE);


                // Pet and DJ box are only touched when their change flag is set; a null base with
                // the flag set removes the current object.
                if (pAvatarBase.isChangedPet)
                {
                    if (pAvatarBase.petBase != null)
                    {
                        ChangePet(pAvatarBase.petBase);
                    }
                    else
                    {
                        //이값은 Constume역할이 아니라서... 아에 종료하자...
                        UnloadPet();
                    }
                }

                if (pAvatarBase.isChangedDJBox)
                {
                    if (pAvatarBase.djboxBase != null)
                    {
                        ChangeDJBox(pAvatarBase.djboxBase);
                    }
                    else
                    {
                        //이값은 Constume역할이 아니라서... 아에 종료하자...
                        UnloadDJBox();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the part when there is no entry for the key yet or its thumb differs from the
        /// wanted one. Param is used without a null check, so the avatar must return a parameter
        /// for these keys.
        /// </summary>
        private void CheckCostume(AvatarBase pAvatarBase, UIHelper.PartsCostume pKey)
        {
            AvatarCostumeParam param = pAvatarBase.GetCostumeParam(pKey);
            AvatarPartsObject avatarPartsObject = GetPartsObject(pKey);
            if (avatarPartsObject == null || !avatarPartsObject.thumb.Equals(param.thumbs))
            {
                ChangeParts(param);
            }
        }

        /// <summary>
        /// Optional parts: a non-empty thumb loads or replaces the part, while a null parameter or
        /// empty thumb removes an existing entry. For example, BACK_ACC with thumbs "" and a loaded
        /// entry is unloaded; with no entry nothing happens.
        /// </summary>
        private void CheckCostumeDetail(AvatarBase pAvatarBase, UIHelper.PartsCostume pKey)
        {
            AvatarCostumeParam param = pAvatarBase.GetCostumeParam(pKey);
            AvatarPartsObject avatarPartsObject = GetPartsObject(pKey);

            if (param != null && !string.IsNullOrEmpty(param.thumbs))
            {
                if (avatarPartsObject == null || !avatarPartsObject.thumb.Equals(param.thumbs))
                {
                    ChangeParts(param);
                }
            }
            else if (avatarPartsObject != null && (param == null || string.IsNullOrEmpty(param.thumbs)))
            {
                UnloadParts(avatarPartsObject);
            }
        }

        /// <summary>
        /// Returns the first entry whose key matches, or null if none does.
        /// </summary>
        private AvatarPartsObject GetPartsObject(UIHelper.PartsCostume key)
        {
            for (int i = 0; i < partsObjectList.Count; i++)
            {
                AvatarPartsObject obj = partsObjectList[i];
                if (obj.key == key)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry whose thumb equals the given one; an entry with a null thumb
        /// would throw here.
        /// </summary>
        private AvatarPartsObject GetPartsObjectThumb(string thumbs)
        {
            AvatarPartsObject obj;
            for (int i = 0; i < partsObjectList.Count; i += 1)
            {
                obj = partsObjectList[i];
                if (obj.thumb.Equals(thumbs))
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the costume in pParam and binds it to the animator skeleton. It returns the entry
        /// now recorded for the part key, creating it if needed and replacing its instance
        /// otherwise.
        /// </summary>
        public AvatarPartsObject ChangeParts(BaseCostumeParam pParam)
        {
            AvatarPartsObject targetPartsInfo = null;
            GameObject go = null;

            // For a set costume whose thumb is already loaded, the existing instance gets the
            // effects again and is recorded under this part key without loading a new prefab.
            if (pParam.isSet)
            {
                AvatarPartsObject findPartsObject = GetPartsObjectThumb(pParam.thumbs);
                targetPartsInfo = GetPartsObject(pParam.parts);

                if (findPartsObject != null)
                {
                    AddCostumeEffect(findPartsObject.partsObject, pParam);
                    return SetTargetPartsInfo(pParam, targetPartsInfo, findPartsObject.partsObject);
                }
            }

            try
            {
                // Builds the bone map on first use from the kept skeleton root.
                if (aniBonesDictionary.Count <= 0)
                {
                    foreach (Transform t in aniRootBone.GetComponentsInChildren<Transform>())
                    {
                        aniBonesDictionary.Add(t.name, t);
                    }
                }

                go = AddPartObject(pParam);

                // The vehicle is kept inactive while it is being set up and shown again at the end
                // of the try block.
                if (pParam.parts == UIHelper.PartsCostume.v)
                {
                    vehicleObject.vehicleObject = go;

                    if (vehicleObject.vehicleObject != null)
                    {
                        //보여줄 필요가 없는데 혹시 부모에 SetActive생기면 보이기때문에 껐다가 필요할때 보이게처리
                        vehicleObject.vehicleObject.SetActive(false);
                    }
                }

                SkinnedMeshRenderer smr = null;
                PartsInfo partsInfo = null;

                if (go != null)
                {
                    smr = go.GetComponentInChildren<SkinnedMeshRenderer>();
                    partsInfo = go.GetComponent<PartsInfo>();

                    AddCostumeEffect(go, pParam);

                    if (smr != null)
                    {
                        // This changes the shared material, so every renderer using the same
                        // material turns white too.
                        smr.sharedMaterial.color = Color.white;
                    }
                }


                if (smr != null && smr.sharedMaterial != null)
                {
                    // The material's shader is replaced unless PartsInfo asks to keep its own;
                    // shaders whose name starts with "Au" are left alone, and "Legacy
                    // Shaders/Diffuse" is the fallback when "Au/Unlit Texture" is not found.
                    if (partsInfo == null || !partsInfo.bUseWantShader)
                    {
                        if (!smr.sharedMaterial.shader.name.StartsWith("Au"))
                        {
                            Shader sd = Shader.Find("Au/Unlit Texture");
                            if (sd == null)
                            {
                                sd = Shader.Find("Legacy Shaders/Diffuse");
                            }
                            smr.sharedMaterial.shader = sd;
                        }
                    }
                }

                if (partsInfo != null && smr != null)
                {
                    // Rebinds bones by index to this skeleton's transforms of the same name; a
                    // name missing from the map leaves a null slot in the array.
                    Transform[] targetBones = new Transform[partsInfo.BoneNames.Length];
                    for (int i = 0; i < partsInfo.BoneNames.Length; i += 1)
                    {
                        string boneName = partsInfo.BoneNames[i];
                        if (aniBonesDictionary.ContainsKey(boneName))
                        {
                            targetBones[i] = aniBonesDictionary[boneName];
                        }
                    }
                    string rootBoneName = partsInfo.RootboneName;
                    if (aniBonesDictionary.ContainsKey(rootBoneName))
                    {
                        smr.rootBone = aniBonesDictionary[rootBoneName];
                    }
                    smr.bones = targetBones;
                    // Keeps the mesh updating when its original bounds are off screen, since its
                    // bones now move with a different skeleton.
                    smr.updateWhenOffscreen = true;
                }

                // Looked up again so that the entry for this key gets the new instance.
                targetPartsInfo = GetPartsObject(pParam.parts);
                targetPartsInfo = SetTargetPartsInfo(pParam, targetPartsInfo, go);

                //vehicle object show
                if (pParam.parts == UIHelper.PartsCostume.v)
                {
                    if (vehicleObject.vehicleObject != null)
                    {
                        vehicleObject.vehicleObject.SetActive(true);
                    }
                }

            }
            catch (Exception e)
            {
                // After logging, an empty GameObject is recorded with the new thumb. The next sync
                // then sees a matching thumb and does not retry the failed load.
                if (pParam != null)
                {
                    Debug.LogErrorFormat("{0}({1}) : {2}", pParam.ID, pParam.parts, e.Message);
                }
                else
                {
                    Debug.LogError(e.Message);
                }

                targetPartsInfo = SetTargetPartsInfo(pParam, GetPartsObject(pParam.parts), new GameObject());
            }

            return targetPartsInfo;
        }

        /// <summary>
        /// With no entry, a new one is appended; otherwise the old instance is destroyed
        /// immediately and the entry takes the new thumb and instance.
        /// </summary>
        private AvatarPartsObject SetTargetPartsInfo(BaseCostumeParam pParam, AvatarPartsObject targetPartsInfo, GameObject partsObject)
        {
            if (targetPartsInfo == null)
            {
                partsObjectList.Add(targetPartsInfo = new AvatarPartsObject(pParam.parts, pParam.thumbs, partsObject));
            }
            else
            {
                DestroyImmediate(targetPartsInfo.partsObject);

                targetPartsInfo.thumb = pParam.thumbs;
                targetPartsInfo.partsObject = partsObject;
            }
            return targetPartsInfo;
        }

        /// <summary>
        /// Removes the entry from the list and destroys its instance; null is ignored.
        /// </summary>
        public void UnloadParts(AvatarPartsObject pParts)
        {
            if (pParts == null)
            {
                return;
            }

            partsObjectList.Remove(pParts);
            DestroyImmediate(pParts.partsObject);
        }

        /// <summary>
        /// thumb names the resource that was loaded and partsObject is its instance.
        /// </summary>
        public class BaseAvatarObject
        {
            public string thumb;
            public GameObject partsObject;
        }

        [Serializable]
        public partial class AvatarPartsObject : BaseAvatarObject
        {
            public UIHelper.PartsCostume key;

            public AvatarPartsObject(UIHelper.PartsCostume pKey, string pThumb, GameObject pPartsObject)
            {
                key = pKey;
                thumb = pThumb;
                partsObject = pPartsObject;
            }
        }

        /// <summary>
        /// Sub-parts keep their holder object and just clear it, so Clear empties key and thumb and
        /// destroys the instance.
        /// </summary>
        public class BaseSubPartsAvatarObject : BaseAvatarObject
        {
            public string key;


            public void Clear()
            {
                key = string.Empty;
                thumb = string.Empty;
                DestroyImmediate(partsObject);
            }
        }

        [Serializable]
        public class AvatarPetObject : BaseSubPartsAvatarObject
        {
            /// <summary>
            /// Alias for partsObject.
            /// </summary>
            public GameObject petObject
            {
                get { return partsObject; }
                set { partsObject = value; }
            }
        }

        [Serializable]
        public class AvatarDJBoxObject : BaseSubPartsAvatarObject
        {
            /// <summary>
            /// Alias for partsObject.
            /// </summary>
            public GameObject djboxObject
            {
                get { return partsObject; }
                set { partsObject = value; }
            }
        }

        [Serializable]
        public class AvatarVehicleObject : BaseSubPartsAvatarObject
        {
            /// <summary>
            /// Alias for partsObject; ChangeParts assigns the vehicle instance through it.
            /// </summary>
            public GameObject vehicleObject
            {
                get { return partsObject; }
                set { partsObject = value; }
            }
        }

        /// <summary>
        /// Passes LoadPet, this transform and an offset of half a unit on x to the shared sub-part
        /// helper and keeps the object it returns. The pet's controller then gets the stored key as
        /// its id.
        /// </summary>
        public void ChangePet(NetData.Pet pPetBase)
        {
            petObject = CostumeBaseExtension.ChangeSubParts<PetParam, AvatarPetObject>(petObject, pPetBase, ResourceManager.LoadPet, transform, Vector3.right * 0.5f);

            PetController petController = petObject.petObject.GetorAddComponent<PetController>();
            petController.petID = petObject.key;
        }

        /// <summary>
        /// Clears the pet in place; the holder object is kept.
        /// </summary>
        public void UnloadPet()
        {
            if (petObject == null)
            {
                return;
            }

            petObject.Clear();
        }

        /// <summary>
        /// Same as ChangePet with LoadDJBox and an offset of 0.2 units forward, without any
        /// controller.
        /// </summary>
        public void ChangeDJBox(NetData.DJBox pDJBoxBase)
        {
            djboxObject = CostumeBaseExtension.ChangeSubParts<DJBoxParam, AvatarDJBoxObject>(djboxObject, pDJBoxBase, ResourceManager.LoadDJBox, transform, Vector3.forward * 0.2f);
        }

        /// <summary>
        /// Clears the DJ box in place; the holder object is kept.
        /// </summary>
        public void UnloadDJBox()
        {
            if (djboxObject == null)
            {
                return;
            }

            djboxObject.Clear();
        }

        #endregion

        /// <summary>
        /// Maps a part to its attach bones: w and f to the head, a to both hands, x, t and b to
        /// Spine1, y to both thighs, z to both toes, and anything else to the pelvis.
        /// </summary>
        private static string[] GetParentBoneNames(UIHelper.PartsCostume pParts)
        {
            switch (pParts)
            {
                case UIHelper.PartsCostume.w:
                case UIHelper.PartsCostume.f:
                    return PARTS_BIP_FW;

                case UIHelper.PartsCostume.a:
                    return PARTS_BIP_A;

                case UIHelper.PartsCostume.x:
                case UIHelper.PartsCostume.t:
                case UIHelper.PartsCostume.b:
                    return PARTS_BIP_TXB;

                case UIHelper.PartsCostume.y:
                    return PARTS_BIP_Y;

                case UIHelper.PartsCostume.z:
                    return PARTS_BIP_Z;


                default:
                    return PARTS_BIP_DEFAULT;
            }
        }

        /// <summary>
        /// Non-set parameters use convertParts through the other overload. Set parameters use parts
        /// with the same mapping, except that t is not listed here, so a set with part t gets the
        /// pelvis.
        /// </summary>
        private static string[] GetParentBoneNames(BaseCostumeParam pParam)
        {
            if (!pParam.isSet)
            {
                return GetParentBoneNames(pParam.convertParts);
            }

            switch (pParam.parts)
            {
                case UIHelper.PartsCostume.w:
                case UIHelper.PartsCostume.f:
                    return PARTS_BIP_FW;

                case UIHelper.PartsCostume.a:
                    return PARTS_BIP_A;

                case UIHelper.PartsCostume.x:
                case UIHelper.PartsCostume.b:
                    return PARTS_BIP_TXB;

                case UIHelper.PartsCostume.y:
                    return PARTS_BIP_Y;

                case UIHelper.PartsCostume.z:
                    return PARTS_BIP_Z;

                default:
                    return PARTS_BIP_DEFAULT;
            }
        }

        /// <summary>
        /// Attaches the part's effect to the first attach bone and, for two-sided parts, to the
        /// second bone too. For a set with fileName "c01" on part a, this loads "c01_a" on the
        /// right hand and "c01_a-1" on the left; a non-set item loads "c01" and "c01-1".
        /// </summary>
        public void AddCostumeEffect(GameObject pPartsObject, BaseCostumeParam pParam)
        {
            string[] boneNames = GetParentBoneNames(pParam);

            string id = pParam.isSet ? string.Format(LEFT_EFFECT_PARTS, pParam.fileName, pParam.parts) : null;

            CreateCostumeEffect(pPartsObject, pParam, boneNames[0], id);

            if (boneNames.Length > 1)
            {
                CreateCostumeEffect(pPartsObject, pParam, boneNames[1], string.Format(LEFT_EFFECT_KEY, (id ?? pParam.fileName)));
            }
        }

        /// <summary>
        /// Instantiates the part prefab. Vehicles and prefabs without an Animation component go
        /// under the avatar root; others go under the first attach bone of convertParts. For
        /// two-sided parts, a sub-part prefab goes on the second bone and is registered with the
        /// main object's RemoveGroup.
        /// </summary>
        public GameObject AddPartObject(BaseCostumeParam pParam)
        {
            GameObject targetObject = Instantiate(ResourceManager.LoadParts(pParam, null));

            if (pParam.parts == UIHelper.PartsCostume.v || targetObject.GetComponent<Animation>() == null)
            {
                Extension.SetParentStateDefalut(targetObject.transform, transform);
            }
            else
            {
                string[] boneNames = GetParentBoneNames(pParam.convertParts);
                string boneName = boneNames[0];
                // If the bone is not in the map, the instance keeps no parent at all.
                if (aniBonesDictionary.ContainsKey(boneName))
                {
                    Extension.SetParentStateDefalut(targetObject.transform, aniBonesDictionary[boneName]);
                }

                if (boneNames.Length > 1)
                {
                    GameObject subObject = ResourceManager.LoadSubParts(pParam, null);
                    if (subObject != null)
                    {
                        GameObject secondTargetObject;
                        RemoveGroup removeGroup = targetObject.GetorAddComponent<RemoveGroup>();

                        secondTargetObject = Instantiate(subObject);
                        if (secondTargetObject)
                        {
                            string secondBoneName = boneNames[1];
                            if (aniBonesDictionary.ContainsKey(secondBoneName))
                            {
                                Extension.SetParentStateDefalut(secondTargetObject.transform, aniBonesDictionary[secondBoneName]);
                            }

                            removeGroup.AddGroup(secondTargetObject);
                        }
                    }
                }
            }

            return targetObject;
        }

        /// <summary>
        /// Does nothing when no effect resource exists for the name. The effect starts inactive and
        /// is only shown once it is parented to the bone; if the bone is missing it stays inactive
        /// but is still added to the part's RemoveGroup.
        /// </summary>
        private void CreateCostumeEffect(GameObject pPartsObject, BaseCostumeParam pParam, string pBoneName, string pResName = null)
        {
            pResName = pResName ?? pParam.fileName;

            if (!ResourceManager.ExistPartsEffect(pResName))
            {
                return;
            }

            GameObject objEffect = Instantiate(ResourceManager.LoadPartsEffect(pResName));
            if (objEffect == null)
            {
                return;
            }

            objEffect.SetActive(false);

            RemoveGroup removeGroup = pPartsObject.GetorAddComponent<RemoveGroup>();
            string effectBoneName = pBoneName;
            if (aniBonesDictionary.ContainsKey(effectBoneName))
            {
                Extension.SetParentStateDefalut(objEffect.transform, aniBonesDictionary[effectBoneName]);
                objEffect.SetActive(true);
            }

            removeGroup.AddGroup(objEffect);
        }

        /// <summary>
        /// False when there is no Animation component.
        /// </summary>
        public bool isPlaying { get { return ani != null && ani.isPlaying; } }

        public bool IsPlaying(string pAniName) { return ani != null && ani.IsPlaying(pAniName); }

        #region 파츠 애니에 의한 탈것 업데이트

        /// <summary>
        /// Schedules a rewind of the avatar and vehicle animations after pTime seconds, only when
        /// the vehicle is active and animated. A new call stops the pending one, so only the latest
        /// delay counts. The active check is there because Unity cannot start coroutines on an
        /// inactive object.
        /// </summary>
        void VehicleSync(float pTime)
        {
            if (vehicleObject.vehicleObject == null)
            {
                return;
            }

            if (!vehicleObject.vehicleObject.activeSelf || vehicleObject.vehicleObject.GetComponent<Animation>() == null)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (syncCoroutine != null)
            {
                StopCoroutine(syncCoroutine);
            }

            syncCoroutine = StartCoroutine(SyncVehicleDelayTime(pTime));
        }

        /// <summary>
        /// The pending vehicle sync, kept so it can be stopped.
        /// </summary>
        Coroutine syncCoroutine;

        public IEnumerator SyncVehicleDelayTime(float pTime)
        {
            yield return WaitSecond.Get(pTime);

            SyncToVehicle();
        }

        /// <summary>
        /// Rewinds the avatar animation and the vehicle animation together so both start from time
        /// zero.
        /// </summary>
        public void SyncToVehicle()
        {
            if (vehicleObject.vehicleObject == null)
            {
                return;
            }

            ani.Rewind();

            Animation vani = vehicleObject.vehicleObject != null ? vehicleObject.vehicleObject.GetComponent<Animation>() : null;
            if (vani != null)
            {
                vani.Rewind();
            }
        }

        #endregion

        #region	-*-*-*- 애니매이션 관련 函數 -*-*-*-

        /// <summary>
        /// Plays "{key}_ready" once and queues "{key}_loop" behind it; "dance" gives "dance_ready"
        /// then "dance_loop". With pIsAfterIdle the loop runs once and idle is queued after it.
        /// </summary>
        public void PlayAfterQueued(AvatarAnimationType pAniType, string pMainpKey, float pSpeed = 1.0f, bool pIsAfterIdle = false)
        {
            Play(pAniType, string.Format("{0}_ready", pMainpKey), 1.0f, WrapMode.Once, false);
            CrossFadeQueued(pAniType, string.Format("{0}_loop", pMainpKey), 1.0f, !pIsAfterIdle ? WrapMode.Loop : WrapMode.Once, pIsAfterIdle);
        }
        /// <summary>
        /// Like PlayAfterQueued but fades into the ready clip; the loop clip is always loaded with
        /// type Basic, whatever pAniType is.
        /// </summary>
        public void CrossFadeAfterQueued(AvatarAnimationType pAniType, string pMainpKey, float pSpeed = 1.0f, bool pIsAfterIdle = false)
        {
            CrossFade(pAniType, string.Format("{0}_ready", pMainpKey), 1.0f, WrapMode.Once, false);
            CrossFadeQueued(AvatarAnimationType.Basic, string.Format("{0}_loop", pMainpKey), 1.0f, !pIsAfterIdle ? WrapMode.Loop : WrapMode.Once, pIsAfterIdle);
        }

        /// <summary>
        /// Fades in directly when nothing is playing, otherwise queues the clip behind the current
        /// one.
        /// </summary>
        public float CheckIsPlay(AvatarAnimationType pAniType, string pAniKey, float pSpeed, WrapMode pWarpMode)
        {
            return !ani.isPlaying ? CrossFade(pAniType, pAniKey, pSpeed, pWarpMode) : CrossFadeQueued(pAniType, pAniKey, pSpeed, pWarpMode);
        }

        /// <summary>
        /// Adds the clip on first use, then plays it. Returns the clip length in seconds, not
        /// scaled by pSpeed, or 0 if anything throws, including a load that returns no clip.
        /// </summary>
        public float Play(AvatarAnimationType pAniType, string pAniKey, float pSpeed, WrapMode pWarpMode, bool pIsAfterIdle = false, bool pSyncVehicle = false)
        {
            try
            {
                if (ani[pAniKey] == null)
                {
                    ani.AddClip(ResourceManager.LoadAvatarAnimation(pAniType, pAniKey, gender), pAniKey);
                }

                ani[pAniKey].speed = pSpeed;
                ani[pAniKey].wrapMode = pWarpMode;
                ani.Play(pAniKey);

                if (pIsAfterIdle)
                {
                    CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
                }

                if (pSyncVehicle)
                {
                    VehicleSync(ani[pAniKey].length);
                }
            }
            catch (Exception )
            {
                return 0.0f;
            }

            return ani[pAniKey].length;
        }

        /// <summary>
        /// Same as Play but blends in over 0.3 seconds instead of switching at once.
        /// </summary>
        public float CrossFade(AvatarAnimationType pAniType, string pAniKey, float pSpeed = 1.0f, WrapMode pWarpMode = WrapMode.Loop, bool pIsAfterIdle = false, bool pSyncVehicle = false)
        {
            try
            {
                if (ani[pAniKey] == null)
                {
                    ani.AddClip(ResourceManager.LoadAvatarAnimation(pAniType, pAniKey, gender), pAniKey);
                }

                ani[pAniKey].speed = pSpeed;
                ani[pAniKey].wrapMode = pWarpMode;
                ani.CrossFade(pAniKey, 0.3f);

                if (pIsAfterIdle)
                {
                    CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
                }

                if (pSyncVehicle)
                {
                    VehicleSync(ani[pAniKey].length);
                }
            }
            catch (Exception )
            {
                return 0.0f;
            }

            return ani[pAniKey].length;
        }

        /// <summary>
        /// Queues the clip to fade in over 0.3 seconds after the current one and returns the queued
        /// state's length, or 0 on any exception.
        /// </summary>
        public float CrossFadeQueued(AvatarAnimationType pAniType, string pAniKey, float pSpeed = 1.0f, WrapMode pWarpMode = WrapMode.Loop, bool pIsAfterIdle = false)
        {
            try
            {
                if (ani[pAniKey] == null)
                {
                    ani.AddClip(ResourceManager.LoadAvatarAnimation(pAniType, pAniKey, gender), pAniKey);
                }

                ani[pAniKey].speed = pSpeed;
                ani[pAniKey].wrapMode = pWarpMode;
                var result = ani.CrossFadeQueued(pAniKey, 0.3f).length;

                if (pIsAfterIdle)
                {
                    CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
                }

                return result;
            }
            catch (Exception )
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Preloads clips by key so later plays do not load them; keys already present are skipped,
        /// and a null or empty list does nothing.
        /// </summary>
        public void CheckAndAddAnimation(AvatarAnimationType pAniType, params string[] pAniKey)
        {
            if (pAniKey == null || pAniKey.Length == 0)
            {
                return;
            }

            for (int i = 0; i < pAniKey.Length; ++i)
            {
                if (ani[pAniKey[i]] != null)
                {
                    continue;
                }

                ani.AddClip(ResourceManager.LoadAvatarAnimation(pAniType, pAniKey[i], gender), pAniKey[i]);
            }
        }

        /// <summary>
        /// Same preload with a caller-supplied loader, which receives each key that is not yet
        /// present.
        /// </summary>
        public void CheckAndAddAnimation(Func<string, AnimationClip> pLoadAction, params string[] pAniKey)
        {
            if (pAniKey == null || pAniKey.Length == 0 || pLoadAction == null)
            {
                return;
            }

            for (int i = 0; i < pAniKey.Length; ++i)
            {
                if (ani[pAniKey[i]] != null)
                {
                    continue;
                }

                ani.AddClip(pLoadAction(pAniKey[i]), pAniKey[i]);
            }
        }

        /// <summary>
        /// Converts gender to UIHelper.Gender, falling back to Gender.a, loads the clips for each
        /// key list and hands every clip with the Animation to the callback.
        /// </summary>
        public void EventAnimations(AvatarAnimationType pType, Action<Animation, AnimationClip> pCallback, params List<string>[] pAniKeys)
        {
            if (pAniKeys.Length == 0 || pCallback == null)
            {
                return;
            }

            var genderType = gender.ConvertEnum<UIHelper.Gender>(UIHelper.Gender.a);
            for (int i = 0; i < pAniKeys.Length; ++i)
            {
                AnimationClip[] clips = ResourceManager.LoadAvatarAnimations(pType, genderType, pAniKeys[i]);
                for (int j = 0; j < clips.Length; ++j)
                {
                    pCallback(ani, clips[j]);
                }
            }
        }

        /// <summary>
        /// Adds each loaded clip under its own name unless a clip with that name exists; missing or
        /// destroyed objects are skipped by Unity's bool conversion.
        /// </summary>
        public void AddAnimations(AvatarAnimationType pType, params List<string>[] pAniKeys)
        {
            EventAnimations(pType, (a, c) =>
            {
                if (a && c && a[c.name] == null)
                {
                    a.AddClip(c, c.name);
                }

            }, pAniKeys);
        }

        /// <summary>
        /// For each key list, loads the idle variant and the ready variant of every key and passes
        /// the idle clips to the callback before the ready ones.
        /// </summary>
        public void EventAnimationsByReadyAndIdle(AvatarAnimationType pType, Action<Animation, AnimationClip> pCallback, params List<string>[] pAniKeys)
        {
            if (pAniKeys.Length == 0 || pCallback == null)
            {
                return;
            }

            var genderType = gender.ConvertEnum<UIHelper.Gender>(UIHelper.Gender.a);
            for (int i = 0; i < pAniKeys.Length; ++i)
            {
                AnimationClip[] psClips = ResourceManager.LoadAvatarAnimations(pType, genderType, pAniKeys[i].ConvertAll<string>(AvatarAnimationKey.GetAnimationIdleKey));
                AnimationClip[] ppClips = ResourceManager.LoadAvatarAnimations(pType, genderType, pAniKeys[i].ConvertAll<string>(AvatarAnimationKey.GetAnimationReadyKey));

                for (int j = 0; j < psClips.Length; ++j)
                {
                    pCallback(ani, psClips[j]);
                }

                for (int j = 0; j < ppClips.Length; ++j)
                {
                    pCallback(ani, ppClips[j]);
                }
            }
        }

        /// <summary>
        /// Adds the loaded idle and ready clips under their own names; unlike AddAnimations it does
        /// not check for a null Animation or clip.
        /// </summary>
        public void AddAnimationsByReadyAndIdle(AvatarAnimationType pType, params List<string>[] pAniKeys)
        {
            EventAnimationsByReadyAndIdle(pType, (a, c) =>
            {
                if (a[c.name] == null)
                {
                    a.AddClip(c, c.name);
                }

            }, pAniKeys);
        }


        #endregion
    }
}
