/*
 * Maps each FontType to a Font from the fontsDummy array and routes text lookups to NetTable's
 * system or UI tables. Init fills the map and raises the completion flag that GetFont checks
 * before it answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameLib
{
    public class FontManager : SingletonWithMono<FontManager>
    {
        public enum FontType
        {
            BOLD = 0,
            REGULAR
        }


        public enum TableType
        {
            UI = 1,
            SYSTEM = 0,
        }

        #region Class
        private class CustomFontComparer : BaseEqualityComparer<FontType>
        {
        }
        #endregion

        /// <summary>
        /// Set only by Init; until then GetFont returns null.
        /// </summary>
        private Boolean _isComplete = false;

        public Font[] fontsDummy;

        // 폰트에 대한 Data Dictionary
        public Dictionary<FontType, Font> fonts = new Dictionary<FontType, Font>(new CustomFontComparer());

        public Boolean IsLoadComplete { get { return _isComplete; } }

        public void Init()
        {
            // Walks every FontType value and skips any value already in the map, so a repeated
            // Init keeps the first font stored for it.
            var        type  = (FontType[])Enum.GetValues(typeof(FontType));
            var        count = type.Length;
            FontType font;

            for (var i = 0; i < count; i++)
            {
                font = type[i];
                if (fonts.ContainsKey(font)) continue;

                fonts.Add(font, fontsDummy[font.Toint()]);
            }

            _isComplete = true;
        }

        public Font GetFont(FontType pType)
        {
            if (!_isComplete) return null;
            return fonts.GetValue(pType);
        }

        public string GetText(TableType tableType, string code)
        {
            // Only UI lookups wait for the table to load; SYSTEM codes go to NetTable even before
            // it has loaded.
            if (!NetTable.isLoadComplete && tableType == TableType.UI) return "Resource Table Not Load";
            if (tableType == TableType.SYSTEM) return NetTable.GetSystemTxt(code);
            return NetTable.GetUITxt(code);
        }

    }
}
