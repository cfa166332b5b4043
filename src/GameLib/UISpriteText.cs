/*
 * Draws a string as a row of sprite images, one reused Image child per character, for UI text such
 * as numbers. Awake builds a fixed pool of hidden character slots and a lookup from each key
 * string to its sprite. SetText must run after Awake, because it reads both. It fills the slots
 * from the end of the string, so the text is right-aligned on this object's origin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace GameLib
{
    public class UISpriteText : MonoBehaviour
    {
        public bool isEnable;
        public List<TextSprite> textSprites;
        public Dictionary<string, TextSprite> dicTextSprite;
        public Image[] charImages;
        public int CHAR_MAX_LEGTH = 10;

        public float CHAR_WIDTH;
        public float CHAR_PADDING;

        [System.Serializable]
        public class TextSprite
        {
            public string key;
            public Sprite sprite;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            MakeCharacterImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MakeCharacterImage()
        {
            // The pool size is read once here, so changing CHAR_MAX_LEGTH after Awake has no
            // effect on the slot count.
            charImages = new Image[CHAR_MAX_LEGTH];

            for (int i = 0; i < charImages.Length; i++)
            {
                charImages[i] = new GameObject("t_" + i, new System.Type[] { typeof(Image) }).GetComponent<Image>();
                charImages[i].transform.SetParent(transform);
                charImages[i].rectTransform.localScale = Vector3.one;
                // Each slot is a square CHAR_WIDTH on each side, and starts hidden until SetText
                // gives it a sprite.
                charImages[i].rectTransform.sizeDelta = new Vector2(CHAR_WIDTH, CHAR_WIDTH);
                charImages[i].gameObject.SetActive(false);
            }

            
            dicTextSprite = new Dictionary<string, TextSprite>();
            for (int i = 0; i < textSprites.Count; i++)
            {
                // Dictionary.Add throws when two entries share a key, so every key in textSprites
                // must be unique.
                dicTextSprite.Add(textSprites[i].key, textSprites[i]);
            }
            
            isEnable = true;
        }

        public void SetText(string pValue)
        {
            char[] chars = pValue.ToCharArray();
            for (int i = 0; i < charImages.Length; i++)
            {
                // Slots past the end of the string are hidden. If the string is longer than the
                // pool, only its last charImages.Length characters are shown.
                if (chars.Length <= i)
                {
                    charImages[i].gameObject.SetActive(false);
                }
                else
                {
                    // Slot i takes the i-th character counted from the end and sits at x = -i *
                    // CHAR_PADDING. For "123" with padding 20, slots 0, 1 and 2 show '3' at 0, '2'
                    // at -20 and '1' at -40.
                    if (dicTextSprite.ContainsKey(chars[chars.Length - i - 1].ToString()))
                    {
                        charImages[i].sprite = dicTextSprite[chars[chars.Length - i - 1].ToString()].sprite;
                        charImages[i].rectTransform.localPosition = new Vector3(-i * CHAR_PADDING, 0, 0);
                        charImages[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        // A character with no sprite leaves its slot hidden while the other slots
                        // keep their places, so it shows as a gap.
                        charImages[i].gameObject.SetActive(false);
                    }
                }
            }
        }

    }
}
