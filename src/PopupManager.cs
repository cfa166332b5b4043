/*
 * Manages a UI popup stack of one current popup plus one optional child popup above it, with the
 * shared prevent object placed just below whichever popup is on top in sibling order. To open a
 * popup it first asks PopObject for an instance keyed by type, then searches the manager's
 * children, and only then instantiates a prefab. The prefab name comes from the scene dictionary
 * picked in InitSceneOpen, with the type name as a fallback. WaitingPopup queues requests by type
 * and opens them one at a time, in order, once nothing is open and no scene change is running. A
 * separate store slot is tracked apart from the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using GameLib;
using UnityEngine;
using Random = UnityEngine.Random;

public class PopupManager : ObjectDictionaryModule<Type, UIBasePopup, PopupManager> {

    public GameObject prevent;
    [SerializeField] private UIBasePopup currentState = null;
    [SerializeField] private UIBasePopup childState = null;
    /// <summary>
    /// Queue of popup types waiting to open, in request order; duplicates are allowed and each
    /// waiting coroutine removes one entry.
    /// </summary>
    private List<Type> waitPopupList = new List<Type>();

    /// <summary>
    /// Active name table, pointed at one of the scene tables below by InitSceneOpen.
    /// </summary>
    private Dictionary<Type, string> prefabNameDic = null;
    private Dictionary<Type, string> prefabNameDic_PvP = null;
    private Dictionary<Type, string> prefabNameDic_Main = null;
    private Dictionary<Type, string> prefabNameDic_Garden = null;
    private Dictionary<Type, string> prefabNameDic_Tournament = null;

    private UIBasePopup storeState = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override Type GetKey(UIBasePopup pObj)
    {
        // The key is the exact runtime type, so an instance of a subclass is keyed under its own
        // type, not under a base type requested through typeof(T).
        return pObj.GetType();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
        // Coroutines are stopped together with clearing the queue so no waiting coroutine keeps
        // reading a list that no longer holds its entry.
        StopAllCoroutines();
        if (null != waitPopupList)
            waitPopupList.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitSceneOpen()
    {
        StopAllCoroutines();
        if (null != waitPopupList)
            waitPopupList.Clear();
        switch (UISceneController.Instance.MoveToScne)
        {
            case UISceneController.Scene.Main:
                prefabNameDic = prefabNameDic_Main;
                break;
            case UISceneController.Scene.PVPLobby:
                prefabNameDic = prefabNameDic_PvP;
                break;
            case UISceneController.Scene.Garden:
                prefabNameDic = prefabNameDic_Garden;
                break;
            case UISceneController.Scene.TournamentLobby:
                prefabNameDic = prefabNameDic_Tournament;
                break;
            default:
                // Scenes not listed get no name table.
                prefabNameDic = null;
                break;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WaitingPopup(Action<UIBasePopup> pCallback)
    {
        WaitingPopup<UIBasePopup>(pCallback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WaitingPopup<T>(Action<T> pCallback) where T : UIBasePopup
    {
        StartCoroutine(WaitingPopupIEnumerator(pCallback));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator WaitingPopupIEnumerator<T>(Action<T> pCallback) where T : UIBasePopup
    {
        Type popupType = typeof(T);
        T popup = null;

        // Enqueued before the first yield, so the queue order follows the call order of
        // WaitingPopup.
        waitPopupList.Add(popupType);
        popup = null;
        
        while (true)
        {
            yield return null;

            // Keeps waiting while any popup, current or child, is open or a scene change is
            // running.
            if (IsOpend() || UISceneController.Instance.IsChanging)
                continue;

            // Only the head of the queue may open. With queue [A, B], B's coroutine keeps looping
            // until A's coroutine removes A. With [A, A], the first coroutine to run opens A, and
            // the second then sees IsOpend true and keeps waiting.
            if (waitPopupList.ElementAt(0) != popupType)
                continue;

            waitPopupList.RemoveAt(0);
            // The callback still runs if OpenPopup returns null.
            popup = OpenPopup<T>();

            if (null != pCallback)
                pCallback(popup);

            break;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T OpenPopup<T>() where T : UIBasePopup
    {
        if (UISceneController.Instance.IsChanging)
            return null;

        // Lookup order is PopObject, then the first child component of type T, then a new prefab
        // instance in CreatePopup.
        UIBasePopup popup = PopObject(typeof(T));
        if (null == popup || false == (popup is T))
            popup = RecursiveFinder.FindChildComponent<T>(transform);
        T target = popup as T;
        target = CreatePopup<T>(target);
        if (null == target) return null;
        else
        {
            // SetPrevent runs before ChangePopup and uses the target's sibling index at that
            // moment.
            SetPrevent(target);
            ChangePopup(target);
            // Chat is resized to a fixed 426 by 181 anchored at the bottom left. It is restored in
            // ClosePopup only when the current popup, not a child, closes.
            UISceneController.Instance.chatRefer.ResizeChatWindow(ChatWindowBase.AnchorAndPivot.LeftBottom, Vector2.zero, new Vector2(426f, 181f));

        }

        return target;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public T OpenChildPopup<T>() where T : UIBasePopup
    {
        if (UISceneController.Instance.IsChanging)
            return null;

        UIBasePopup popup = PopObject(typeof(T));
        if (null == popup || false == (popup is T))
            popup = RecursiveFinder.FindChildComponent<T>(transform);
        T target = popup as T;
        // The current popup's index is captured before CreatePopup, which may add a new child. For
        // example, with the current popup at index 3 the blocker goes to 4 and the child to 5.
        var sibilingIndex = (null == currentState) ? 0 : currentState.rectTransform.GetSiblingIndex();
        target = CreatePopup<T>(target);
        if (null == target) return null;
        else
        {
            ShowPrevent(sibilingIndex + 1);
            target.rectTransform.SetSiblingIndex(sibilingIndex + 2);
            
            ShowChildPopup(target);
            UISceneController.Instance.chatRefer.ResizeChatWindow(ChatWindowBase.AnchorAndPivot.LeftBottom, Vector2.zero, new Vector2(426f, 181f));

        }

        return target;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private T CreatePopup<T>(T pComponent,bool pisDicCheck=true) where T : UIBasePopup
    {
        // A component that already exists is returned unchanged without touching its transform.
        if (null != pComponent) return pComponent;

        var tType = typeof(T);
        string tPrefabName;
        if (pisDicCheck)
        {
            tPrefabName = prefabNameDic.GetValue(tType);

        }
        else
        {
            // Fallback path: the prefab is looked up by the type's full name.
            tPrefabName = tType.ToString();
        }

        GameObject obj = ResourceManager.Instantiate(ResourceManager.InstantiateCommonPop(tPrefabName,pisDicCheck), transform);
        if (null == obj) {

            // On failure with the dictionary name, it retries once by type name. The retry passes
            // false, so it cannot recurse again.
            if (pisDicCheck)
            {
                pComponent = CreatePopup<T>(pComponent,false);

            }
            return pComponent;
        }

        pComponent = obj.GetComponent<T>();
        if (null == pComponent)
        {
            // An instance without a T component is destroyed at once and the method returns null.
            DestroyImmediate(obj);
            return null;
        }

        // The new popup takes the manager's layer and is reset to local origin and unit scale
        // under it.
        obj.layer = transform.gameObject.layer;
        pComponent.transform.localPosition = Vector3.zero;
        pComponent.transform.localScale = Vector3.one;

        return pComponent;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsOpend()
    {
        // 현재 화면 or 자식 화면
        return (null != childState) || (null != currentState);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsCurrentOpend<T>() where T : UIBasePopup
    {
        // The is check lets a subclass of T count as T.
        if (null == currentState || false == (currentState is T))
            return false;
        else
            return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T GetCurrentPopup<T>() where T : UIBasePopup
    {
        if (false == IsCurrentOpend<T>())
            return null;
        else
            return currentState as T;
    }

    /// <summary>
    /// 팝업 스택에서 나온 상태에서 보이지 않고 있어도, 해당 팝업이 활성화됐으면 true
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsOpendedPopupByType<T>() where T : UIBasePopup
    {
        // Unlike IsCurrentOpend, this also requires the popup's own GameObject to be active.
        if (null == currentState || false == (currentState is T))
            return false;
        else
            return currentState.gameObject.activeSelf;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClosePopup()
    {
        var isDisablePrevent = true;
        // The child closes first. The current popup closes only when no child was open.
        var isChildClosed = ClosePopupTarget(ref childState);
        if (isChildClosed)
        {
            // Moves the blocker back under the current popup. If there is no current popup,
            // SetPrevent returns false and the blocker gets hidden.
            isDisablePrevent = !SetPrevent(currentState);

        }
        else
        {
            isDisablePrevent = true;
            ClosePopupTarget(ref currentState);

        }

        if (null != prevent)
            prevent.SetActive(!isDisablePrevent);

        // Runs when no child closed, including when nothing was open at all.
        if (null != UISceneController.Instance.chatRefer && !isChildClosed)
            UISceneController.Instance.chatRefer.ReturnToOriginWindow();

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ClosePopupTarget(ref UIBasePopup pTarget)
    {
        if (null == pTarget) return false;

        // The closed popup is moved to sibling index 1 before OnLeave, and its slot is then
        // cleared through the ref.
        pTarget.rectTransform.SetSiblingIndex(1);
        pTarget.OnLeave();
        pTarget = null;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool SetPrevent(UIBasePopup pTarget)
    {
        if (null == pTarget) return false;

        var preventDepth = pTarget.rectTransform.GetSiblingIndex();
        // For a target at index 5 the blocker goes to 4. For a target at 0 the value -1 is clamped
        // to 0 in ShowPrevent.
        ShowPrevent(preventDepth - 1);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowPrevent(int preventDepth)
    {
        if (preventDepth < 0) preventDepth = 0;
        // Calling SetSiblingIndex shifts the other siblings, so indices taken before this call may
        // no longer match afterwards.
        prevent.GetComponent<RectTransform>().SetSiblingIndex(preventDepth);
        prevent.SetActive(true);
    }

    #region Child 포함하는 프로젝트 전용
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ChangePopup(UIBasePopup state)
    {
        ShowPopup(ref currentState, state);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowChildPopup(UIBasePopup state)
    {
        ShowPopup(ref childState, state);
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowPopup(ref UIBasePopup pCurPopup, UIBasePopup pNextPopup)
    {
        // Each slot holds one popup, so opening into a filled slot calls OnLeave on the previous
        // popup first.
        if (pCurPopup != null)
        {
            pCurPopup.OnLeave();
        }
        pCurPopup = pNextPopup;

        if (pCurPopup != null)
        {
            // The popup is activated before OnEnter so that OnEnter runs on a live object.
            pCurPopup.gameObject.SetActive(true);
            pCurPopup.OnEnter(); 
        }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T OpenStorePopup<T>(Transform pParent, int pSiblingIndex) where T : UIBasePopup
    {
        if (UISceneController.Instance.IsChanging)
            return null;

        // Inactive children are searched too, so a hidden store popup under pParent is reused.
        T target = pParent.GetComponentInChildren<T>(true);
        if (null == target){
            GameObject obj = MonoBehaviour.Instantiate(ResourceManager.InstantiateCommonPop(typeof(T).ToString(),false), pParent);
            target = obj.GetComponent<T>();
            if (null == target) GameObject.DestroyImmediate(obj);
        }

        if (null != target) {
            target.transform.SetSiblingIndex(pSiblingIndex);
            // The store slot does not touch the current or child popup, the blocker or the chat
            // window.
            storeState = target;
        }

        return target;
    }
    

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseStorePopup()
    {
        if (null == storeState) return;
        
        // Only the tracked store popup gets OnLeave. The instance stays under its parent.
        storeState.OnLeave();
        storeState = null;
    }


}
