/*
 * Lays out a string as a row of sprite Images, with one child per character, and re-applies the
 * layout whenever a property changes. maxCharLength rebuilds the slots and then runs the size,
 * alignment and text setters in turn. The other setters each update only their own part.
 * charImages must already exist before maxCharLength is set, because the setter reads its length.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public class SpriteText : MonoBehaviour
{
    public enum SPRITE_TEXT_ALIGN
    {
        LEFT=0,
        RIGHT=1,
        MID=2,
    }

    public Dictionary<string, Sprite> sprites;

    public Image[] charImages;
    public SPRITE_TEXT_ALIGN align;
    public int maxLength;
    public int padding;
    public int size;
    public string text;

	public int maxCharLength{
		get{
            return maxLength;
		}
		set{
            maxLength = value;

            // A count of zero or less, or an unchanged count, keeps the existing slots.
            if (maxLength > 0 && maxLength != charImages.Length)
            {
                for (int i = 0; i < charImages.Length; i++)
                {
                    if (charImages[i] != null)
                    {
                        // DestroyImmediate removes the old slots at once, so they do not linger
                        // next to the new ones for the rest of the frame.
                        Object.DestroyImmediate(charImages[i].gameObject);
                    }
                }

				charImages = new Image[maxLength];
				for (int i = 0; i < charImages.Length; i++) {
                    charImages[i] = new GameObject("char", new System.Type[] { typeof(Image) }).GetComponent<Image>();
                    charImages[i].rectTransform.SetParent(GetComponent<RectTransform>());
                    charImages[i].rectTransform.localScale = Vector3.one;
                }
				// The order matters: the new slots must be sized first, then positioned, then
				// given sprites. Each step goes through its property setter.
				fontSize = size;
				textAlign = align;
				spriteText = text;
            }
		
		}
	}


	public int fontSize{
		get{
			return size;
		}
		set{
			size = value;

			// With no slot count set, the new size is stored but nothing is resized.
			if (maxLength > 0)
			{
				for (int i = 0; i < charImages.Length; i++)
				{
                    charImages[i].rectTransform.sizeDelta = new Vector2(size, size);
                }
			}
		}
	}

	public int paddingSize{
		get{
			return padding;
		}
		set{
			padding = value;
            
            // Padding only affects positions, so it re-applies the current alignment to move the
            // slots.
            textAlign = align;
		}
	}


	public SPRITE_TEXT_ALIGN textAlign
	{
		get{
            return align;
		}
		set{
			align = value;

			if( align == SPRITE_TEXT_ALIGN.RIGHT)
			{
				for (int i = 0; i < charImages.Length; i++) {
                    // RIGHT places slot 0 at the origin and the rest leftward. LEFT and any other
                    // value except MID place them rightward at +i * padding.
                    charImages[i].rectTransform.localPosition = new Vector3(-i * padding, 0, 0);
                }

			}
			else if( align == SPRITE_TEXT_ALIGN.MID)
			{



			} 
			else
			{
				for (int i = 0; i < charImages.Length; i++) {
                    charImages[i].rectTransform.localPosition = new Vector3(i * padding, 0, 0);
                }
			}
		
		}
	}

	public string spriteText{
		get{
			return text;
		}

        set
        {
            text = value;
            char[] chars = text.ToCharArray();
            // shown is the number of characters that fit. For "12345" with 3 slots it is 3.
            int shown = Mathf.Min(chars.Length, charImages.Length);
            for (int i = 0; i < charImages.Length; i++)
            {
                if(chars.Length > i)
                {
                    // LEFT maps slots to the last shown characters in reading order, so "12345"
                    // gives '3','4','5'. The other alignments read backwards from the end, so slot
                    // 0 holds the last character, which suits RIGHT's leftward layout. sprites
                    // must be assigned before text is set.
                    int c = align == SPRITE_TEXT_ALIGN.LEFT ? chars.Length - shown + i : chars.Length - i - 1;
                    if (sprites.ContainsKey(chars[c].ToString()))
                    {
                        charImages[i].sprite = sprites[chars[c].ToString()];
                        charImages[i].gameObject.SetActive(true);
                    }
                    else
                        charImages[i].gameObject.SetActive(false);
                }
                else
                    charImages[i].gameObject.SetActive(false);
            }
        }
		
	}
}
