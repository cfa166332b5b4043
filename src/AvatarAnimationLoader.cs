/*
 * Stores an editor-configured list of animation entries and finds clips by animation type, name
 * and gender. An entry whose gender is UIHelper.Gender.a matches any requested gender. The single
 * lookup returns the first match in list order or null, and the batch lookup returns every match.
 */
using GameLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvatarAnimationLoader : ScriptableObject {

    [System.Serializable]
    public class AnimationInfo {
        public AvatarAnimationType animationType;
        public string animationName;
        public UIHelper.Gender gender;

        public AnimationClip animationClips;
    }

    public List<AnimationInfo> animationList;

    /// <summary>
    /// Names are compared ordinally, so the match is case-sensitive. If several entries match, the
    /// earliest in animationList wins, whether it has the exact gender or the wildcard gender.
    /// </summary>
    public AnimationClip GetAnimationClip(AvatarAnimationType pAnimationType, string pName, UIHelper.Gender pGender) {
        IEnumerable<AnimationClip> _searchResult = from animationinfo in animationList
                                                   where animationinfo.animationType == pAnimationType
                                                    && (animationinfo.gender == pGender || animationinfo.gender == UIHelper.Gender.a)
                                                    && string.CompareOrdinal(pName, animationinfo.animationName) == 0
                                                   select animationinfo.animationClips;
        return _searchResult.Any() ? _searchResult.First() : null;
    }

    /// <summary>
    /// Results follow animationList order, not pNameList order. Names with no entry add nothing. A
    /// name repeated in pNameList still yields each matching entry once, but two matching entries
    /// yield two clips.
    /// </summary>
    public AnimationClip[] GetAnimationClips(AvatarAnimationType pAnimationType, List<string> pNameList, UIHelper.Gender pGender) {
        IEnumerable<AnimationClip> _searchResult = from animationinfo in animationList
                                                   where animationinfo.animationType == pAnimationType
                                                    && (animationinfo.gender == pGender || animationinfo.gender == UIHelper.Gender.a)
                                                    && pNameList.Contains(animationinfo.animationName)
                                                   select animationinfo.animationClips;
        return _searchResult.ToArray();
    }
}
