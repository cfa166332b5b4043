/*
 * One deco background row whose bundle file name is its thumb field.
 */
using System;

namespace GameLib
{
    [Serializable]
    public class DecoBackgroundParam : BundleBaseDivision
    {
        public string deco_id;
        public string thumb;
        public string effect_prefab;

        public override string fileName { get { return thumb; } }
    }
}
