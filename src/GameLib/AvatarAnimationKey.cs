/*
 * Defines fixed animation names and format templates, with helpers that build derived keys by
 * appending a suffix to a base key.
 */
namespace GameLib {

    public struct AvatarAnimationKey {

        public const string animation_idle = "animation_idle";
        public const string animation_couple_idle = "animation_couple_idle";
        public const string animation_intro_in = "animation_intro_in";
        public const string animation_fail = "animation_fail";

        /// <summary>
        /// The key is substituted for {0}, so "jump" becomes "jump_ready".
        /// </summary>
        public const string animationReadyKey = "{0}_ready";
        public const string animationIdleKey = "{0}_idle";
        public const string animationLoopKey = "{0}_loop";

        public static string GetAnimationReadyKey(string pKey) {
            return string.Format(animationReadyKey, pKey);
        }

        /// <summary>
        /// For example, "dance" becomes "dance_idle".
        /// </summary>
        public static string GetAnimationIdleKey(string pKey) {
            return string.Format(animationIdleKey, pKey);
        }
    }
}
