/*
 * Plain serializable data for one sub-menu entry, holding a type, two sprite names, a mark id and
 * three integers, with no logic.
 */
using System;
namespace GameLib
{
    [Serializable]
    public class SubMenuParam
    {
        public string menu_type;
        public string enable_sprite;
        public string disable_sprite;
        public string contents_mark_id;

        public int index;
        public int limit_level;
        public int event_story_num;
    }
}
