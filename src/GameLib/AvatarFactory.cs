using System.Linq;
using UnityEngine;

namespace GameLib
{
    public class AvatarFactory
    {
        public static AvatarController CreateAvatar(AvatarBase pAvatarBase, bool isImportNiceEffect = true)
        {
            var aCurrentAvatar = ResourceManager.Instantiate<AvatarController>(ResourceManager.LoadAvatarBase());
            aCurrentAvatar.Set(pAvatarBase, isImportNiceEffect);
            aCurrentAvatar.avatarCanvas.transform.Rotate(0, 180, 0);
            aCurrentAvatar.avatarCanvas.gameObject.SetActive(false);
            SetBasicAnimation(aCurrentAvatar);
            aCurrentAvatar.avatarAnimator.ani.Play();
            return aCurrentAvatar;
        }

        public static AvatarController SetBasicAnimation(AvatarController pAvatarController)
        {
#if !UNITY_EDITOR
            if (NetTable.IsMotionNull())
                NetTable.LoadForce(true);
#endif

            var aBasicMotionParam = NetTable.GetMotionList().Where(x => x.motion_type == MotionParam.MotionType.c).Select(x => x.motion_key).ToList();
            var aClips = ResourceManager.LoadAvatarAnimations(AvatarAnimationType.Basic, pAvatarController.avatarBase.GetGender().ConvertEnum(UIHelper.Gender.f), aBasicMotionParam);
            for (int i = 0; i < aClips.Length; ++i)
            {
                if (aClips[i] != null)
                {
                    pAvatarController.avatarAnimator.ani.AddClip(aClips[i], aClips[i].name.ToLower());
                    if (aClips[i].name.ToLower().IndexOf("animation_idle") >= 0)
                        pAvatarController.avatarAnimator.ani.clip = aClips[i];
                }
            }

            return pAvatarController;
        }
    }
}
