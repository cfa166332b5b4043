/*
 * Switches loader overlays, indexed by Type, that block extra clicks while server work runs.
 * Showing the TCP loader starts a watchdog that checks every half second. If that loader stays up
 * longer than MAX_WAIT seconds with no alert open and isServerProgress false, the watchdog calls
 * UISceneController's TCPLoader(false) and RestartApp. Disabling the component hides every loader.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 서버작업중 추가클릭에 의해 오동작하는것을 막기 위한 로더.
/// </summary>
public class PreventLoader : MonoBehaviour
{
    public enum Type
    {
        /// <summary>
        /// SetShow ignores None; every other value doubles as an index into loaderObj, so the array
        /// order must match the enum.
        /// </summary>
        None = -1,
        TCP = 0,
        UDP,
        COMPUTE,
        COMPUTE_BLACK,
    }

    public GameObject[] loaderObj;
    readonly float MAX_WAIT = 20f;
    public bool isServerProgress = false;

    private void OnDisable()
    {
        StopCoroutine(CheckTCPLoader());
        HideAll();
    }

    public void SetShow(Type pType, bool pActive)
    {
        if (pType == Type.None) { return; }

        int idx = (int)pType;
        loaderObj[idx].SetActive(pActive);
        if (pType == Type.TCP)
        {
            if (pActive)
            {
                StartCoroutine(CheckTCPLoader());
            }
        }
    }

    public bool IsShowing(Type pType)
    {
        return loaderObj[(int)pType].activeInHierarchy;
    }

    private void HideAll()
    {
        if (loaderObj == null) { return; }
        for (int i = 0; i < loaderObj.Length; i++)
        {
            if (loaderObj[i] != null)
            {
                loaderObj[i].SetActive(false);
            }
        }
    }

    public bool IsAynShowing
    {
        get
        {
            bool isShowing = false;
            if (loaderObj == null || loaderObj.Length <= 0) return false;
            for (int i = 0; i < loaderObj.Length; i++) {
                if (loaderObj[i].activeSelf) {
                    isShowing = true;
                    break;
                }
            }

            return isShowing;
        }
    }

    private IEnumerator CheckTCPLoader()
    {
        int idx = 0;
        // Real time is used so the timeout ignores Time.timeScale.
        float currentTime = Time.realtimeSinceStartup;
        float diffTime = 0f;
        while (gameObject.activeInHierarchy && loaderObj != null)
        {
            // The watchdog stops once the TCP loader at index 0 is hidden or destroyed.
            if (loaderObj[idx] == null || !loaderObj[idx].activeInHierarchy)
            {
                break;
            }

            // While an alert is showing, the start time keeps resetting, so the 20-second count
            // begins again only after the alert closes.
            if (UISceneController.Instance.IsShowAlert())
            {
                currentTime = Time.realtimeSinceStartup;
            }
            else
            {
                diffTime = Time.realtimeSinceStartup - currentTime;
            }

            if (diffTime > MAX_WAIT && isServerProgress == false)
            {
                //강제 재접속
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.RestartApp();
            }
            yield return WaitSecond.Get(0.5f);
        }
    }
}
