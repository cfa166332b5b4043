/*
 * Unity component that gives its Text a font and a localized string from FontManager, once
 * FontManager reports that its fonts are loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;


namespace GameLib
{
    [RequireComponent(typeof(Text))]
    public class LocaleTextFiled : MonoBehaviour
    {
        public FontManager.FontType fontType;
        public FontManager.TableType tableType = FontManager.TableType.UI;

        public string code;
        public Text   text;

        protected virtual void Awake()
        {
            text = GetComponent<Text>();
        }

        /// <summary>
        /// Load UI data management class complete check and set text, font
        /// </summary>
        /// <returns></returns>
        IEnumerator Start()
        {
            // Polls once per frame until FontManager.Init has run, so GetFont does not hand back
            // null.
            while (!FontManager.Instance.IsLoadComplete)
            {
                yield return WaitSecond.EndOfFrame;
            }

            AdjustContets();
        }

        public void AdjustContets()
        {
            // The font is set first; the text step returns early when no code is set, leaving the
            // existing string in place.
            LoadFont();
            LoadText();
        }

        private void LoadFont()
        {
            text.font = FontManager.Instance.GetFont(fontType);
        }

        private void LoadText()
        {
            if (String.IsNullOrEmpty(code)) return;
            
            text.text = FontManager.Instance.GetText(tableType, code);
        }

        public string SetCode
        {
            // Assigning a code reloads only the text, not the font.
            set
            {
                code = value;
                LoadText();
            }

        }
    }
}
