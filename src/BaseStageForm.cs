/*
 * Keeps a lazily created, shared instance for each derived form type. Any instance created through
 * EnterTo is also recorded in one static list that all form types share. Assigning null to EnterTo
 * drops the current instance from that list and clears it, so the next read builds a fresh one.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BaseStageForm
{
    public bool isAutoKeyNote;

    /// <summary>
    /// Created on the first Push. Duplicates are allowed, and Remove drops only the first match.
    /// </summary>
    private static List<BaseStageForm> activeList;


    public static BaseStageForm Push(BaseStageForm pForm)
    {
        if (activeList == null)
            activeList = new List<BaseStageForm>();

        activeList.Add(pForm);
        return pForm;
    }

    public static void Remove(BaseStageForm pForm)
    {
        if (activeList == null)
            return;

        activeList.Remove(pForm);
    }
}

[Serializable]
public class BaseStageForm<T> : BaseStageForm where T : BaseStageForm<T>, new()
{
    protected static T mEnterTo;
    /// <summary>
    /// Reading this creates and registers a new T when none is held. Use Check() to test for an
    /// instance without creating one.
    /// </summary>
    public static T EnterTo
    {
        get
        {
            var current = mEnterTo;
            if (current == null)
            {
                current = Push(new T()) as T;
                mEnterTo = current;
            }

            return current;
        }
        set
        {
            // Only a null assignment unregisters. Assigning a non-null value replaces the instance
            // without adding it to the list.
            if (value == null)
                Remove(mEnterTo);

            mEnterTo = value;
        }
    }

    public static bool Check()
    {
        return mEnterTo != null;
    }

    public static void Release()
    {
        EnterTo = null;
    }
}
