/*
 * Shows a chat emoticon, either an animated texture sheet or a static sprite, and can keep it
 * pinned beside an avatar's head for a set time. The timed overload finds the head bone, then a
 * coroutine projects the head from the world camera into the UI camera each frame until time runs
 * out or the head disappears.
 */
using System.Collections;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class Props_Speech_Emoticon : MonoBehaviour
{
    public Camera worldCamera;
    public Camera uiCamera;
    public Image imgEmoticon;
    public UVAnimator aniEmoticon;
    public Transform headTransform;
    public AvatarController avatarController;

    private void OnEnable()
    {
        // Falls back to the camera tagged WORLD_CAM; ShowRun needs it for projection.
        if (worldCamera == null)
        {
            worldCamera = GameObject.FindGameObjectWithTag("WORLD_CAM")
                .GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Activates the object only once the image is found; on an unknown key or missing texture or
    /// sprite it returns without changing the active state.
    /// </summary>
    public void Show(string pEmoticonKey)
    {
        if (NetTable.IsEmoticonListNull())
        {
            NetTable.LoadForce(true);
        }

        EmoticonParam param = NetTable.GetEmoticonParamValue(pEmoticonKey);
        if (param == null) return;

        // A positive max_frame marks an animated emoticon played by the UVAnimator; otherwise a
        // single sprite goes into the Image.
        if (param.max_frame > 0)
        {
            Texture texture = ResourceManager.LoadActionEmotTexture(pEmoticonKey);
            if (texture == null) return;

            gameObject.SetActive(true);
            aniEmoticon.gameObject.SetActive(true);
            imgEmoticon.gameObject.SetActive(false);
            aniEmoticon.InitData(param.max_frame, param.fps, texture, 4, 4);
        }
        else
        {
            Sprite sprite = null;
            // Takes the sprite from the chat UI when a UISceneController exists in the scene, else
            // loads it under Emoticon/ by the param's value.
            if (Object.FindObjectOfType<UISceneController>() != null)
            {
                sprite = UISceneController.Instance
                    .chatRefer.GetEmoticon(param.key);
            }
            else
            {
                sprite = ResourceManager
                    .LoadSpriteICO($"Emoticon/{param.value}");
            }
            if (sprite != null)
            {
                imgEmoticon.sprite = sprite;
                imgEmoticon.gameObject.SetActive(true);
                aniEmoticon.gameObject.SetActive(false);
                gameObject.SetActive(true);
            }
        }
    }

    public void Show(string pEmoticonKey, AvatarController pAvatarController, float  pLifeTime)
    {
        // Deactivating first lets the activeSelf check below tell whether Show displayed anything.
        gameObject.SetActive(false);
        Show(pEmoticonKey);
        if (!gameObject.activeSelf) return;

        avatarController = pAvatarController;
        // Searches the whole avatar hierarchy for Bip01 HeadNub; if none matches, headTransform
        // keeps its previous value.
        Transform[] tfs = avatarController.transform
            .GetComponentsInChildren<Transform>();
        for (int i = 0; i < tfs.Length; ++i)
        {
            if(tfs[i].name.Equals("Bip01 HeadNub"))
            {
                headTransform = tfs[i];
                break;
            }
        }

        gameObject.SetActive(true);
        // Restarts the lifetime instead of running two follow loops.
        StopAllCoroutines();
        StartCoroutine(ShowRun(pLifeTime));
    }
    
    IEnumerator ShowRun(float  pLifeTime)
    {
        float    lifeTimer = 0.0f;
        float    offsetX   = 0.0f;

        // A lifetime of zero still runs one frame, since the timer starts at zero and the test is
        // inclusive.
        while (lifeTimer <= pLifeTime)
        {
            // A missing or inactive head ends the loop at once, hiding the emoticon.
            if (headTransform != null && headTransform.gameObject.activeSelf)
            {
                if (worldCamera.orthographic)
                {
                    // The x offset flips with the camera's side of the z origin; a perspective
                    // camera uses 0.2 instead of 0.5 on the negative side.
                    offsetX = (worldCamera.transform.position.z >= 0f) ? -0.5f : 0.5f;
                    // Head position goes to screen pixels through the world camera, back into
                    // UI-camera space, then z is flattened to zero.
                    transform.position = uiCamera
                        .ScreenToWorldPoint(
                        worldCamera.WorldToScreenPoint(
                            headTransform.position + new Vector3(offsetX, 0f, 0f)));

                    transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
                }
                else
                {
                    offsetX = (worldCamera.transform.position.z >= 0f) ? -0.5f : 0.2f;
                    transform.position = uiCamera
                        .ScreenToWorldPoint(
                        worldCamera.WorldToScreenPoint(
                            headTransform.position + new Vector3(offsetX, 0f, 0f)));
                    transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
                }
            }
            else
            {
                lifeTimer = pLifeTime + 1000f;
                break;
            }

            lifeTimer += Time.deltaTime;

            yield return WaitSecond.EndOfFrame;
        }

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
} 
