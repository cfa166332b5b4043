/*
 * A Toggle that mirrors its on/off state onto extra visuals. It tints an optional image and text
 * white or grey, shows and hides two object arrays in opposite ways, and swaps a button sprite.
 * Awake registers the handler and moves showImage under the toggle's parent so its sibling order
 * can be changed.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System.Runtime.CompilerServices;

namespace UnityEngine.UI
{
    public class CustomToggle : Toggle
    {
        [SerializeField] private Image showImage;
        [SerializeField] private Text showText;
        [SerializeField] public GameObject[] activeObject;
        [SerializeField] public GameObject[] deactiveObject;

        public Image btnImage;
        public Sprite activeBtnImg;
        public Sprite deactiveBtnImg;

        public int Idx;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();
            CustomEvent();
            // showImage becomes a sibling of the toggle, which lets SetAsFirstSibling below place
            // it behind the toggle and its other siblings.
            if (showImage != null && showImage.transform.parent != this.transform.parent)
            { showImage.transform.parent = this.transform.parent; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImageColorChnage(bool pIsOn)
        {
            if (showImage)
            {
                showImage.color = pIsOn ? Color.white : Color.gray;
                if (pIsOn == false)
                {
                    // Moving it first draws it beneath later siblings while off; nothing here
                    // moves it forward again when turned on.
                    showImage.rectTransform.SetAsFirstSibling();
                }
            }
            // The double negation uses Unity's object-to-bool conversion, which is false for a
            // missing or destroyed Text.
            if (!!showText)
            {
                showText.color = pIsOn ? Color.white : Color.gray;
            }

            activeObject.ArrayEvent(go => go.SetActive(pIsOn));
            deactiveObject.ArrayEvent(go => go.SetActive(!pIsOn));
            // The sprite swap only happens when all three references are assigned.
            if ((btnImage != null) && (activeBtnImg != null) && (deactiveBtnImg != null))
            {
                btnImage.sprite = pIsOn ? activeBtnImg : deactiveBtnImg;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CustomEvent()
        {
            // Removing before adding keeps repeated calls to this public method from registering
            // the handler twice. It only registers the handler and does not apply the current isOn
            // value, so the visuals first update on a value change.
            onValueChanged.RemoveListener(ImageColorChnage);
            onValueChanged.AddListener(ImageColorChnage);
        }
    }
}
