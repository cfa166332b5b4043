/*
 * Resolves game assets by name and loads them, either from asset bundles through
 * BundleManager.Instance or from Unity Resources folders, and clones prefabs. Bundle lookups use
 * full project paths with file extensions, while Resources lookups use folder-relative paths
 * without extensions, as Resources.Load requires. Costume part loaders share one folder rule: the
 * param's loadFolder, or the name of its convertParts enum value when loadFolder is empty. The
 * static animationLoader field is filled by the LoadAnimationLoader coroutine, and the animation
 * getters read it, so that coroutine must finish first. The Instantiate overloads chain into one
 * another and strip Unity's "(Clone)" suffix from the copy's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class ResourceManager
    {
        public static GameObject LoadPrefab(string pPath)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/{pPath}.prefab");
        }

        public static GameObject LoadAvatarBase()
        {
            return Resources.Load<GameObject>($"Base/Avatar");
        }

        /// <summary>
        /// An empty or null pFileName falls back to pParam.fileName. For example, with loadFolder
        /// empty, a file name "x" resolves to "Assets/Prefabs/Character/Parts/&lt;convertParts
        /// name&gt;/x.prefab". LoadHandtail and LoadCostumeEffect route through here with a
        /// rewritten file name.
        /// </summary>
        public static GameObject LoadParts(BaseCostumeParam pParam, string pFileName = null)
        {
            if (string.IsNullOrEmpty(pFileName))
            {
                pFileName = pParam.fileName;
            }

            string folderName;
            if (string.IsNullOrEmpty(pParam.loadFolder))
            {
                UIHelper.PartsCostume eParts = pParam.convertParts;
                folderName = eParts.ToString();
            }
            else
            {
                folderName = pParam.loadFolder;
            }

            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Character/Parts/{folderName}/{pFileName}.prefab");
        }


        /// <summary>
        /// Uses the same folder rule as LoadParts but appends "-1" to the file name, so "x" becomes
        /// "x-1.prefab". It checks that the asset exists before loading, so an absent sub part
        /// returns null instead of a failed load.
        /// </summary>
        public static GameObject LoadSubParts(BaseCostumeParam pParam, string pFileName = null)
        {
            if (string.IsNullOrEmpty(pFileName))
            {
                pFileName = pParam.fileName;
            }

            pFileName = pFileName + "-1";
            string folderName;

            if (string.IsNullOrEmpty(pParam.loadFolder))
            {
                UIHelper.PartsCostume eParts = pParam.convertParts;
                folderName = eParts.ToString();
            }
            else
            {
                folderName = pParam.loadFolder;
            }

            bool isHair = false;
            isHair = BundleManager.Instance.AssetExists($"Assets/Prefabs/Character/Parts/{folderName}/{pFileName}.prefab");
            if (isHair == false)
            {
                return null;
            }

            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Character/Parts/{folderName}/{pFileName}.prefab");
        }

        // 헨드테일 이펙트
        public static GameObject LoadHandtail(BaseCostumeParam pParam, string pFileName = null)
        {
            // Replace swaps every "a" in the name for "h", not only the first, so "ab_a1" becomes
            // "hb_h1". ExistHandTail builds the same name and must stay in step with this.
            string sfileName = (string.IsNullOrEmpty(pFileName) ? pParam.fileName : pFileName).Replace("a", "h");
            return LoadParts(pParam, sfileName);
        }

        public static bool ExistHandTail(BaseCostumeParam pParam, string pFileName = null)
        {
            // Builds the same path as LoadHandtail would reach through LoadParts, so a true result
            // means LoadHandtail will find a prefab at that path.
            string sfileName = (string.IsNullOrEmpty(pFileName) ? pParam.fileName : pFileName).Replace("a", "h");
            string loadFolder;
            if (string.IsNullOrEmpty(pParam.loadFolder))
            {
                UIHelper.PartsCostume eParts = pParam.convertParts;
                loadFolder = eParts.ToString();
            }
            else
            {
                loadFolder = pParam.loadFolder;
            }

            return BundleManager.Instance.AssetExists($"Assets/Prefabs/Character/Parts/{loadFolder}/{sfileName}.prefab");
        }


        // 코스튬 이펙트
        public static GameObject LoadCostumeEffect(BaseCostumeParam pParam)
        {
            // Only pParam.fileName is used, and every "a" becomes "b", so "a10" loads "b10" from
            // the part's folder through LoadParts.
            string sfileName = pParam.fileName.Replace("a", "b");
            return LoadParts(pParam, sfileName);
        }

        public static bool ExistPartsEffect(string pName)
        {
            return BundleManager.Instance.AssetExists($"Assets/Prefabs/Effect/Character/Parts/{pName}.prefab");
        }

        public static GameObject LoadPartsEffect(string pName)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Effect/Character/Parts/{pName}.prefab");
        }


        public static GameObject LoadIdoleStarEffect(int pRank, string pSeason)
        {
            // The rank and season are pasted in directly, so rank 2 and season "s1" give
            // "eff_nice_body2_s1.prefab".
            string sPath = $"Assets/Prefabs/Effect/wonderful/eff_nice_body{pRank}_{pSeason}.prefab";
            return BundleManager.Instance.LoadAsset<GameObject>(sPath);
        }
        
        
        public static GameObject LoadScoreStartEffect()
        {
            return Resources.Load<GameObject>($"Effect/eff_nice_body4");
        }
        
        public static GameObject LoadScoreStarPvpEnterEffect()
        {
            return Resources.Load<GameObject>($"Effect/eff_nice_body4_1");
        }

        public static GameObject LoadGardenEffect(string pID)
        {
            return Resources.Load<GameObject>($"Effect/{pID}");
        }

        /// <summary>
        /// Runs synchronously on its first step: the loop exits as soon as the load returns a
        /// non-null asset, and a null result logs and ends the coroutine with animationLoader still
        /// null. It never waits a frame, so one failed attempt is not retried.
        /// </summary>
        public static IEnumerator LoadAnimationLoader()
        {
            while (animationLoader == null)
            {
                animationLoader = BundleManager.Instance.LoadAsset<AvatarAnimationLoader>($"Assets/Prefabs/Character/AnimationGroup/animationLoader.asset");
                if (animationLoader == null)
                {
                    Debug.Log("문제있음......");
                    yield break;
                }
            }
        }



        /// <summary>
        /// Dereferences animationLoader directly, so LoadAnimationLoader must have succeeded first,
        /// or this throws NullReferenceException. The same holds for LoadAvatarAnimation and
        /// LoadBossAnimation.
        /// </summary>
        public static AnimationClip[] LoadAvatarAnimations(AvatarAnimationType pAniType, UIHelper.Gender pGender, List<string> pAniKeys)
        {
            return animationLoader.GetAnimationClips(pAniType, pAniKeys,pGender);
        }

        public static AnimationClip LoadAvatarAnimation(AvatarAnimationType pAniType, string pAniKey, string pGender)
        {
            // The gender string is converted to the enum, with Gender.a passed as the fallback
            // value for ConvertEnum.
            return animationLoader.GetAnimationClip(pAniType, pAniKey, GameUtil.ConvertEnum<UIHelper.Gender>(pGender, UIHelper.Gender.a));
        }

        public static AnimationClip LoadBossAnimation(string pPath)
        {
            // Boss clips are always requested with Gender.a.
            return animationLoader.GetAnimationClip(AvatarAnimationType.Boss, pPath, UIHelper.Gender.a); ;
        }



        public static GameObject LoadStage(string pStageKey)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Stage/{pStageKey}.prefab");
        }


        public static Sprite LoadSubMenu(string pBtnName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/Icon/subMenu/{pBtnName}.png");
        }

        /// <summary>
        /// isBuild chooses the source: true reads the clip from Resources "Music/", false reads it
        /// from the bundle as an .ogg through the private string overload.
        /// </summary>
        public static AudioClip LoadMusic(BaseMusicParam pMusicParam)
        {
            if (pMusicParam.isBuild)
            {
                return LoadLocalMusic(pMusicParam.key);
            }
            else
            {
                return LoadMusic(pMusicParam.key);
            }
        }

        // 리소스폴더에 공통으로 들어가있는음악(song_ready, song_goc 이런종류들)
        public static AudioClip LoadLocalMusic(string pMusicCode)
        {
            return Resources.Load<AudioClip>($"Music/{pMusicCode}");
        }

        private static AudioClip LoadMusic(string pMusicCode)
        {
            return BundleManager.Instance.LoadAudioAsset($"Assets/Prefabs/Music/{pMusicCode}.ogg");
        }

        /// <summary>
        /// Passes the bare music code, not the bundle path that LoadMusic builds.
        /// </summary>
        public static void UnLoadMusic(string pMusicCode)
        {
            BundleManager.Instance.UnLoadAudioAssets(pMusicCode);
        }

        public static AudioClip LoadUISound(SoundManager.SfxName pUISound)
        {
            return BundleManager.Instance.LoadAudioAsset($"Assets/Prefabs/UISound/{pUISound}.ogg");
        }

        /// <summary>
        /// Both branches fit the AsyncOperation return type: Resources.LoadAsync yields a
        /// ResourceRequest and the bundle branch an AssetBundleRequest. A caller must cast to the
        /// matching type to read the loaded asset.
        /// </summary>
        public static AsyncOperation LoadAsyncMusic(MusicParam pMusicParam)
        {
            if (pMusicParam.isBuild)
            {
                return Resources.LoadAsync<AudioClip>($"Music/{pMusicParam.key}");
            }
            else
            {
                return LoadAsyncMusic(pMusicParam.key);
            }
        }

        private static AssetBundleRequest LoadAsyncMusic(string pUISound)
        {
            return BundleManager.Instance.LoadAudioAssetAsync($"Assets/Prefabs/Music/{pUISound}.ogg");
        }

        public static TextAsset LoadSenario(string pTable)
        {
            return BundleManager.Instance.LoadAsset<TextAsset>($"Assets/Prefabs/GameTable/{pTable}.txt");
        }

        public static GameDataTable LoadGameTable()
        {
            return BundleManager.Instance.LoadAsset<GameDataTable>("Assets/Prefabs/GameTable/gamedatatable.asset");
        }
        public static TextAsset LoadResourceGameTable(string pTable)
        {
            return Resources.Load<TextAsset>($"GameTable/{pTable}");
        }

        public static Sprite LoadSpriteICO(string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/Icon/{pName}.png");
        }

        public static Texture LoadTextureICO(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/Icon/{pName}.png");
        }

        public static Sprite LoadPetICO(string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/Icon/pet/ingame/{pName}.png");
        }

        public static Sprite LoadSenarioTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/UIBackground/{pName}.jpg");
        }

        public static Texture LoadEpisodeBgTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/UIBackground/{pName}.jpg");
        }

        public static Texture LoadWeddingTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/UIBackground/{pName}.png");
        }

        public static Texture LoadGardenObjectTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/Garden/Object/{pName}.png");
        }

        public static Sprite LoadGardenObjectSprite(string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/Garden/Object/{pName}.png");
        }

        public static Sprite LoadGardenItemSprite(string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/Garden/Item/{pName}.png");
        }

        public static Texture LoadGardenBgTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/Garden/Map/{pName}.png");
        }

        public static Texture LoadSyncTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/SyncTexture/{pName}.png");
        }

        /// <summary>
        /// The sync type is appended with an underscore, so name "x" and type "y" load "x_y.png".
        /// </summary>
        public static Texture LoadSyncTexture(string pName, string pSyncType)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/SyncTexture/{pName}_{pSyncType}.png");
        }

        public static GameObject LoadPet(PetParam pPetBase)
        {
            // Unlike LoadParts, there is no fallback when loadFolder is empty, so an empty folder
            // yields a path with "Pet//".
            GameObject fb = BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Pet/{pPetBase.loadFolder}/{pPetBase.fileName}.prefab");
            return fb;
        }

        public static GameObject LoadDJBox(DJBoxParam pDJBoxBase)
        {
            GameObject fb = BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/DJBox/{pDJBoxBase.loadFolder}/{pDJBoxBase.fileName}.prefab");

            return fb;
        }

        public static T LoadScriptableObject<T>(string pName) where T : Object
        {
            return BundleManager.Instance.LoadAsset<T>($"Assets/Prefabs/ScriptableAsset/{pName}.asset");
        }

        /// <summary>
        /// No extension is appended here, so pName must already carry its file extension.
        /// </summary>
        public static T LoadDecoSkin<T>(string pName) where T : Object
        {
            return BundleManager.Instance.LoadAsset<T>($"Assets/Prefabs/DecoSkin/{pName}");
        }


        public static Sprite LoadCoupleDecoSprite(string pFolderName, string pName)
        {
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/CoupleDeco/{pFolderName}/{pName}.png");
        }


        /// <summary>
        /// Returns every GameObject under the scene's popup folder in Resources, or an empty array
        /// when none are found.
        /// </summary>
        public static GameObject[] GetUIPopups(string pScene)
        {
            return Resources.LoadAll<GameObject>($"UI/Pop/{pScene}");
        }

        /// <summary>
        /// When pisDicCheck is true the current scene name is prefixed, so scene "S" and name "P"
        /// read "UI/Pop/S/P". The prefab asset is returned as loaded, and no copy is made here.
        /// </summary>
        public static GameObject InstantiateCommonPop(string pName, bool pisDicCheck)
        {
            if (pisDicCheck)
            {
                pName = $"{UISceneController.Instance.GetCurScene()}/{pName}";
            }

            return Resources.Load<GameObject>($"UI/Pop/{pName}");
        }

        public delegate void callbackPackageProducts(Object[] pPackaged);
        /// <summary>
        /// Polls the bundle request once per WaitSecond.EndOfFrame until isDone, then hands every
        /// asset in it to the callback. If the request is null, the callback still runs, with a
        /// null array, so callers must handle null.
        /// </summary>
        public static IEnumerator LoadPackageProducts(callbackPackageProducts pCallback)
        {
            Object[] packaged = null;
            var req = BundleManager.Instance.LoadPackageAssetAsync("packageproductprefab.ad");
            if (req != null)
            {
                while (!req.isDone)
                {
                    yield return WaitSecond.EndOfFrame;
                }
                packaged = req.allAssets;
            }

            if (pCallback != null)
            {
                pCallback(packaged);
            }

            yield break;
        }

        public delegate void callbackEventRoulette(Object[] pPackaged);
        /// <summary>
        /// Follows the same polling and callback pattern as LoadPackageProducts, reading a
        /// different package.
        /// </summary>
        public static IEnumerator LoadEventRoulette(callbackEventRoulette pCallback)
        {
            Object[] packaged = null;
            var req = BundleManager.Instance.LoadPackageAssetAsync("eventrouletteprefab.ad");
            if (req != null)
            {
                while (!req.isDone)
                {
                    yield return WaitSecond.EndOfFrame;
                }
                packaged = req.allAssets;
            }

            if (pCallback != null)
            {
                pCallback(packaged);
            }

            yield break;
        }
        public static GameObject LoadPayEvent(string pName)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/PayEvent/{pName}.prefab");
        }

        public static Sprite LoadDownBGTexture(int idx)
        {
            // The D2 format pads to at least two digits, so 3 gives "assets_bg_03.jpg" and 123
            // gives "assets_bg_123.jpg".
            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/DownTexture/assets_bg_{idx:D2}.jpg");
        }

        public static Texture LoadActionEmotTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/Icon/actionEmot/{pName}.png");
        }

        public static Texture LoadEmotMaterialTexture(string pName)
        {
            return BundleManager.Instance.LoadAsset<Texture>($"Assets/Prefabs/EmotMaterial/{pName}.png");
        }

        public static GameObject LoadDecoEffect(string pName)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Effect/UI/{pName}.prefab");
        }

        public static GameObject LoadTrainerEffect(string pName)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Effect/Trainer/{pName}.prefab");
        }

        public static GameObject LoadAvatarCanvasEffect(string pName)
        {
            return BundleManager.Instance.LoadAsset<GameObject>($"Assets/Prefabs/Effect/UI/{pName}.prefab");
        }

        /// <summary>
        /// Thumbnail keys looked up when LoadDecoBackgroundSprite receives a null param, one for
        /// single and one for couple backgrounds.
        /// </summary>
        private static readonly string DEFAULT_SINGEL_BG = "Deco_UserBg000";
        private static readonly string DEFAULT_COUPLE_BG = "Deco_CoupleBg000";
        /// <summary>
        /// The size flag becomes a file suffix, 1 for normal and 2 otherwise, so fileName "x" at
        /// normal size loads "x_1.png". A null pParam is replaced by the default single or couple
        /// param from NetTable before the path is built.
        /// </summary>
        public static Sprite LoadDecoBackgroundSprite(DecoBackgroundParam pParam, bool pIsNormalSize, bool pIsSingle = true)
        {
            int folderIdx = pIsNormalSize ? 1 : 2;

            if (pParam == null)
            {
                pParam = NetTable.GetDecoBackgroundParamThumb(pIsSingle ? DEFAULT_SINGEL_BG : DEFAULT_COUPLE_BG);
            }

            return BundleManager.Instance.LoadAsset<Sprite>($"Assets/Prefabs/AvatarBackground/{pParam.loadFolder}/{pParam.fileName}_{folderIdx}.png");
        }

        /// <summary>
        /// A null source returns null instead of reaching GameObject.Instantiate. Every "(Clone)"
        /// occurrence in the copy's name is removed, so a prefab named "Box" yields a copy named
        /// "Box".
        /// </summary>
        public static GameObject Instantiate(GameObject pObj, Vector3 pPos, Quaternion pRot, Transform pParent = null)
        {
            if (pObj == null)
            {
                return null;
            }
            GameObject go = GameObject.Instantiate(pObj, pPos, pRot, pParent);
            if (go)
            {
                go.name = go.name.Replace("(Clone)", string.Empty);
            }

            return go;
        }

        /// <summary>
        /// Places the copy at the source's world position and rotation. With a parent given, that
        /// pose is in world space, not relative to the parent.
        /// </summary>
        public static GameObject Instantiate(GameObject pObj, Transform pParent = null)
        {
            if (pObj == null)
            {
                return null;
            }

            Transform objTr = pObj.transform;

            return Instantiate(pObj, objTr != null ? objTr.position : Vector3.zero, objTr != null ? objTr.rotation : Quaternion.identity, pParent);
        }

        /// <summary>
        /// Resets the copy's localPosition to the source's localPosition after parenting, so the
        /// copy sits at the prefab's offset relative to the new parent instead of the prefab's
        /// world position.
        /// </summary>
        public static GameObject InstantiateOriginPos(GameObject pObj, Transform pParent = null)
        {
            if (pObj == null)
            {
                return null;
            }

            Transform objTr = pObj.transform;

            GameObject go = Instantiate(pObj, pParent);
            if (go)
            {
                go.transform.localPosition = objTr.localPosition;
            }

            return go;
        }

        /// <summary>
        /// Returns null both when the source is null and when the copy lacks a T component, since
        /// GetComponent returns null for a missing component.
        /// </summary>
        public static T Instantiate<T>(GameObject pObj, Transform pParent = null) where T : MonoBehaviour
        {
            GameObject go = Instantiate(pObj, pParent);
            if (go == null)
            {
                return null;
            }

            return go.GetComponent<T>();
        }



        /// <summary>
        /// Shared by all callers and set only by LoadAnimationLoader. It stays null until that
        /// coroutine loads the asset.
        /// </summary>
        public static AvatarAnimationLoader animationLoader;
    }
}
