/*
 * Maps avatar genders to one-letter codes and costume slots to UIHelper.PartsCostume values.
 * GetParts turns a slot index from 0 to 6 into a part in a fixed order: hair, jacket, pants,
 * shoes, face, hand accessory, back accessory. SET and VEHICLE are never returned by index.
 */
namespace GameLib {
    public class AVATAR_GENDER {

        public static readonly string MALE = "m";
        public static readonly string FEMALE = "f";
        /// <summary>
        /// Uses the same letter as UIHelper.Gender.a, which the animation loader treats as matching
        /// either gender.
        /// </summary>
        public static readonly string NONE = "a";
    }

    public class AVATAR_PARTS {

        public static readonly UIHelper.PartsCostume SET = UIHelper.PartsCostume.t;
        public static readonly UIHelper.PartsCostume FACE = UIHelper.PartsCostume.f;
        public static readonly UIHelper.PartsCostume HAND_ACC = UIHelper.PartsCostume.a;
        public static readonly UIHelper.PartsCostume BACK_ACC = UIHelper.PartsCostume.b;
        public static readonly UIHelper.PartsCostume VEHICLE = UIHelper.PartsCostume.v;

        /// <summary>
        /// With no initializer, this holds the enum's default value, the member whose underlying
        /// value is zero.
        /// </summary>
        public static readonly UIHelper.PartsCostume HAIR;
        public static readonly UIHelper.PartsCostume JACKET = UIHelper.PartsCostume.x;
        public static readonly UIHelper.PartsCostume PANTS = UIHelper.PartsCostume.y;
        public static readonly UIHelper.PartsCostume SHOES = UIHelper.PartsCostume.z;

        /// <summary>
        /// Equals the number of indices GetParts handles, 0 through 6.
        /// </summary>
        public const int costumesKey_Length = 7;

        public static UIHelper.PartsCostume GetParts(int idx) {
            switch (idx) {
                case 0:
                    return HAIR;
                case 1:
                    return JACKET;
                case 2:
                    return PANTS;
                case 3:
                    return SHOES;
                case 4:
                    return FACE;
                case 5:
                    return HAND_ACC;
                case 6:
                    return BACK_ACC;
            }

            // Any other index, including negatives, falls through to here, so GetParts(7) returns
            // none.
            return UIHelper.PartsCostume.none;
        }
    }
}
