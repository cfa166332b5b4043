/*
 * Extension helpers for avatar costume data. One builds or refreshes a costume sub-part object
 * from an expiring item. The Add overloads append NetData.Costume entries to a list, skipping
 * empty strings and keys absent from the inventory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using BasePart = GameLib.AvatarAnimator.BaseSubPartsAvatarObject;
using UnityEngine;

namespace GameLib
{
    public static class CostumeBaseExtension
    {
        /// <summary>
        /// Handles three cases: with no part yet it creates a new K; with a different item ID it
        /// replaces the key, thumb and instantiated object; with the same ID but a missing object
        /// it only re-instantiates. With the same ID and an existing object nothing is rebuilt.
        /// Callers must use the returned object, because a newly created part is not visible
        /// through the argument.
        /// </summary>
        public static K ChangeSubParts<T, K>(this K pPartsObj, NetData.ExpireItem<T> pItem, Func<T, GameObject> pFunc, Transform pParent, Vector2 pLocalPos) where T : BaseCostumeParam where K: BasePart, new()
        {
            if (pPartsObj == null)
            {
                K newPart = new K();
                newPart.key = pItem.ID;
                newPart.thumb = pItem.THUMB;
                newPart.partsObject = ResourceManager.Instantiate(pFunc(pItem.param)).gameObject;

                pPartsObj = newPart;
            }
            else if (!pPartsObj.key.Equals(pItem.ID))
            {
                pPartsObj.key = pItem.ID;
                pPartsObj.thumb = pItem.THUMB;
                
                if(pPartsObj.partsObject != null)
                {
                    // The old object is destroyed before the new one is instantiated, so the part
                    // is not left with two copies.
                    UnityEngine.Object.DestroyImmediate(pPartsObj.partsObject);
                }
                pPartsObj.partsObject = ResourceManager.Instantiate(pFunc(pItem.param)).gameObject;              
            }
            else if(pPartsObj.partsObject == null)
            {
                pPartsObj.partsObject = ResourceManager.Instantiate(pFunc(pItem.param)).gameObject;
            }

            pPartsObj.partsObject.transform.SetParent(pParent, pLocalPos);
            return pPartsObj;
        }

        public static void Add(this List<NetData.Costume> list, params string[] pTexts)
        {
            for (int i = 0; i < pTexts.Length; i++)
            {
                // Resolves to the single-string overload, so null or empty entries are dropped.
                Add(list, pTexts[i]);
            }
        }

        public static void Add(this List<NetData.Costume> list, string pText)
        {
            if (string.IsNullOrEmpty(pText))
            {
                return;
            }

            list.Add(new NetData.Costume(pText));
        }

        public static void Add(this List<NetData.Costume> list, AvatarCostumeInv pInv, params UIHelper.PartsCostume[] pKeys)
        {
            for (int i = 0; i < pKeys.Length; i++)
            {
                list.Add(pInv, pKeys[i]);
            }
        }

        public static void Add(this List<NetData.Costume> list, AvatarCostumeInv pInv, UIHelper.PartsCostume pKey)
        {
            // Keys missing from the inventory are skipped rather than looked up.
            if (!pInv.ContainsKey(pKey))
            {
                return;
            }

            list.Add(pInv[pKey]);
        }
    }
}
