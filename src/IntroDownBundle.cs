/*
 * A download screen state that hides its back button once the bundle download starts and, after
 * isDownTexture becomes true, cycles the background image every ROTATE_TIME seconds through
 * baseDownTexture and the loaded textures.
 */
using GameLib;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroDownBundle : IntroBundleBase
{
    public Image downTexture;
    public LocaleTextFiled txtMent;
    public Sprite baseDownTexture;
    public Button btnBack;
    private static readonly float ROTATE_TIME = 10f;

    protected override void Awake()
    {
        btnBack.onClick.AddListener(() => {
            UISceneController.Instance.ChangePage(UISceneController.Page.QUESTION_BUNDLE, false, true, false);
        });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        objBG.SetActive(false);
        StartCoroutine(OnRotateTexture());
    }

    public override void OnLeave()
    {
        // Stops the rotation coroutine, whose loop never ends on its own.
        StopAllCoroutines();
        base.OnLeave();
    }

    protected override void SetBundleDownload()
    {
        base.SetBundleDownload();
        btnBack.gameObject.SetActive(false);
    }

    private IEnumerator OnRotateTexture()
    {
        int textureAmount = 0;
        while (!isDownTexture)
        {
            yield return WaitSecond.EndOfFrame;
        }

        textureAmount = SingletonWithMono<BundleManager>.Instance.LoadDownTextureBundleAmount();
        // A zero count would make the modulo below divide by zero, so rotation ends here.
        if (textureAmount == 0) yield break;

        int textureNo = 0;
        WaitForSeconds wait = new WaitForSeconds(ROTATE_TIME);
        while (true)
        {
            // With 3 textures the index runs 1, 2, 0, 1, and so on; index 0 shows baseDownTexture
            // instead of a loaded one.
            textureNo = (++textureNo) % textureAmount;

            downTexture.sprite = textureNo == 0 ? baseDownTexture : ResourceManager.LoadDownBGTexture(textureNo);
            yield return wait;
        }
    }
}
