/*
 * Runs a two-level UI state machine: the host holds a current state, that state may hold one
 * child, and each state links through preve to the state it replaced. ChageState and
 * ChangeChildState stop the outgoing OnUpdate coroutines and call OnLeave, then call OnEnter on
 * the incoming state and start its coroutine when needUpdate is set. Back follows the preve links
 * one step at a time through ChildBack and StateBack, and Clear drops the current state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 상태 관리
/// 페이지 들을 만들수있는데
/// 페이지 들은 각각 상태를 가질수있다.
/// </summary>
namespace GameLib
{
    public abstract class UIBaseState : UIBehaviour
    {
        [SerializeField]
        public bool needUpdate = false;
        /// <summary>
        /// Read only by IsBackable; Back steps back whether or not it is set.
        /// </summary>
        [SerializeField]
        public bool backable = false;
        public bool doPrevOnLeave = false;
        [SerializeField]
        protected UIBaseState currentState = null;
        protected UIBaseState prevState = null;
        [SerializeField]
        protected UIBaseState childState = null;
        [SerializeField]
        protected UISceneController.Page page = 0;

        public UIBaseState current { get { return currentState; } }
        public UIBaseState preve { get { return prevState; } set { prevState = value; } }
        public UIBaseState child { get { return childState; } set { childState = value; } }
        public UISceneController.Page DEFINE_PAGE { get { return page; } }



        public abstract void OnEnter();
        public abstract void OnLeave();
        public virtual IEnumerator OnUpdate() { yield break; }

        public virtual void OnPrevLeave(System.Action onCallBack = null)
        {
            if (onCallBack != null) { onCallBack(); }
        }

        /// <summary>
        /// Coroutines are started and stopped by the name "OnUpdate", so each subclass override
        /// runs. A coroutine started any other way would not be stopped here. The outgoing child
        /// leaves before its parent, but the parent keeps its child link, so StateBack enters that
        /// child again if the parent is restored.
        /// </summary>
        protected virtual void ChageState(UIBaseState state, bool isPre)
        {
            if (currentState != null)
            {
                if (currentState.needUpdate == true)
                {
                    currentState.StopCoroutine("OnUpdate");
                }
                if (currentState.childState != null)
                {
                    if (currentState.childState.needUpdate == true)
                    {
                        currentState.childState.StopCoroutine("OnUpdate");
                    }
                    currentState.childState.OnLeave();
                }
                currentState.OnLeave();
            }

            // Null only empties the slot; nothing records the old state, so Back has nowhere to
            // go.
            if (state == null)
            {
                currentState = null;
                return;
            }


            // 이전 상태 저장
            if (isPre == true)
            {
                // 이전 상태를 기억
                state.preve = currentState;
            }
            // With isPre false, the incoming state keeps its old preve, so Back from it returns
            // there, or leaves no current state when that is null.
            currentState = state;
            currentState.childState = state.childState;
            currentState.OnEnter();
            if (currentState.needUpdate == true)
            {
                currentState.StartCoroutine("OnUpdate");
            }

            // The incoming state's own child is started here but gets no OnEnter call.
            if (currentState.childState != null && currentState.childState.needUpdate == true)
            {
                currentState.childState.StartCoroutine("OnUpdate");
            }
        }

        /// <summary>
        /// Does nothing without a current state. Unlike ChageState, it always records the outgoing
        /// child as the new child's preve: children A then B give B.preve = A, so ChildBack from B
        /// restores A.
        /// </summary>
        protected virtual void ChangeChildState(UIBaseState state)
        {
            if (currentState == null) { return; }

            if (currentState.childState != null)
            {
                if (currentState.childState.needUpdate == true)
                {
                    currentState.childState.StopCoroutine("OnUpdate");
                }
                currentState.childState.OnLeave();
            }

            // Null clears the child on both the current state and this host's childState field.
            if (state == null)
            {
                currentState.childState = null;
                childState = null;
                return;
            }

            state.preve = currentState.childState;
            currentState.childState = state;
            currentState.childState.OnEnter();
            if (currentState.childState.needUpdate == true)
            {
                currentState.childState.StartCoroutine("OnUpdate");
            }
        }

        /// <summary>
        /// The body empties currentState, so the loop runs at most once. Coroutines are stopped,
        /// but no OnLeave is called, and links held on the states themselves stay.
        /// </summary>
        public virtual void Clear()
        {
            while (currentState != null)
            {
                if (currentState.needUpdate == true) { currentState.StopCoroutine("OnUpdate"); }

                if (currentState.childState != null && currentState.childState.needUpdate == true)
                {
                    currentState.childState.StopCoroutine("OnUpdate");
                }

                currentState.childState = null;
                childState = null;
                currentState = null;
                prevState = null;
            }
        }

        /// <summary>
        /// Checks the deepest active state, which is the child if there is one and otherwise the
        /// current state: it must be backable and have a preve. A backable current state with a
        /// non-backable child gives false. Every branch returns on the first pass.
        /// </summary>
        public bool IsBackable()
        {
            while (currentState != null)
            {
                if (currentState.childState == null)
                {
                    if (currentState.backable == true)
                    {
                        return currentState.preve != null;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (currentState.childState.backable == true)
                    {
                        return currentState.childState.preve != null;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With a child, the child steps back first. If that child had no preve, the child slot
        /// becomes null and the current state also steps back. For example, S with child C where
        /// C.preve is null: C leaves, S leaves, and S.preve is entered.
        /// </summary>
        public virtual void Back()
        {
            while (currentState != null)
            {
                if (currentState.childState != null)
                {
                    ChildBack();

                    if (currentState.childState == null)
                    {
                        StateBack();
                    }
                    break;
                }
                else
                {
                    StateBack();
                    break;
                }
            }
        }

        /// <summary>
        /// Reads prevState, the field that preve exposes. The restored child gets OnEnter and its
        /// coroutine again.
        /// </summary>
        protected virtual void ChildBack()
        {
            if (currentState.childState == null) { return; }
            if (currentState.childState.needUpdate == true) { currentState.childState.StopCoroutine("OnUpdate"); }
            currentState.childState.OnLeave();
            currentState.childState = currentState.childState.prevState;
            if (currentState.childState != null)
            {
                currentState.childState.OnEnter();
                if (currentState.childState.needUpdate == true)
                {
                    currentState.childState.StartCoroutine("OnUpdate");
                }
            }
        }

        /// <summary>
        /// Expects a non-null currentState. Back calls it only inside its non-null loop, after any
        /// child is gone, so only the state itself leaves here.
        /// </summary>
        protected virtual void StateBack()
        {
            if (currentState.needUpdate == true) { currentState.StopCoroutine("OnUpdate"); }
            currentState.OnLeave();
            // A null prevState leaves the host with no current state.
            currentState = currentState.prevState;
            if (currentState != null)
            {
                currentState.OnEnter();
                if (currentState.needUpdate == true)
                {
                    currentState.StartCoroutine("OnUpdate");
                }
                // ChageState kept the child link when it left this state, so the child is entered
                // again with its parent.
                if (currentState.childState != null)
                {
                    currentState.childState.OnEnter();
                    if (currentState.childState.needUpdate == true)
                    {
                        currentState.childState.StartCoroutine("OnUpdate");
                    }
                }
            }
        }
    }
}
