/*
 * Searches a transform hierarchy depth-first. The single-result methods first test the root and
 * then recurse into each child in order, stopping at the first hit. The list methods visit every
 * descendant, leaving out the root, and collect matches in pre-order.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecursiveFinder
{
    private delegate Transform FindTransform(Transform root, string nameToFind);

    private delegate T FindTransform<T>(Transform root);

    /// <summary>
    /// The cached delegate is set once, so later searches reuse it.
    /// </summary>
    private static FindTransform ods;

    /// <summary>
    /// 查尋子物件
    /// </summary>
    /// <param name="root">根物件</param>
    /// <param name="nameToFind">名稱</param>
    public static Transform FindChild(Transform root, string nameToFind)
    {
        // Find only matches direct children or a slash path, so the root itself is never matched
        // by name; for root A, child B and grandchild C, A.Find("C") fails and the recursion into
        // B finds C.
        Transform find = root.Find(nameToFind);
        if (find == null)
        {
            if (ods == null) ods = FindChild;
            return FindFromChild(root, nameToFind, ods);
        }

        return find;
    }

    private static Transform FindFromChild(Transform root, string nameToFind, FindTransform findFunc)
    {
        // Children are tried in index order, so the shallowest match in the first matching branch
        // wins, not the shallowest overall.
        for (int i = 0; i < root.childCount; i++)
        {
            // 在新父物件中遞歸尋找
            Transform child = findFunc(root.GetChild(i), nameToFind);
            if (child != null)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// 查尋子物件
    /// </summary>
    /// <param name="root">根物件</param>
    /// <param name="nameToFind">名稱(包含)</param>
    public static List<Transform> FindChildsContainName(Transform root, string nameToFind)
    {
        List<Transform> list = new List<Transform>();
        FhildChildrenByContainName(root, nameToFind, list);
        return list;
    }

    private static void FhildChildrenByContainName(Transform root, string nameToFind, List<Transform> findOutChildren)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            // The match is a case-sensitive substring test, so an empty nameToFind adds every
            // descendant.
            if (child.name.Contains(nameToFind))
            {
                findOutChildren.Add(child);
            }

            // 在新父物件中遞歸尋找
            FhildChildrenByContainName(root.GetChild(i), nameToFind, findOutChildren);
        }
    }

    /// <summary>
    /// 查尋子物件上的組件
    /// </summary>
    /// <param name="root">根物件</param>
    public static T FindChildComponent<T>(Transform root)
    {
        // Unlike the name search, the root's own component counts as a match.
        var comp = root.GetComponent<T>();
        if (comp == null)
        {
            // Passing FindChildComponent itself makes each child run the same root-first test.
            return FindFromChildComponent<T>(root, FindChildComponent<T>);
        }

        return comp;
    }

    private static T FindFromChildComponent<T>(Transform root, FindTransform<T> findFunc)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            // 在新父物件中遞歸尋找
            T component = findFunc(root.GetChild(i));
            if (component != null)
            {
                return component;
            }
        }

        return default(T);
    }

    /// <summary>
    /// 查尋子物件上的組件
    /// </summary>
    /// <param name="root">根物件</param>
    public static List<T> FindChildsContainComponent<T>(Transform root)
    {
        List<T> list = new List<T>();
        FindChildrenByContainComponent(root, list);
        return list;
    }

    private static void FindChildrenByContainComponent<T>(Transform root, List<T> findOutChildren)
    {
        // A child that matches is added before its own descendants, giving parent-before-child
        // order.
        for (int i = 0; i < root.childCount; i++)
        {
            var component = root.GetChild(i).GetComponent<T>();
            if (component != null)
            {
                findOutChildren.Add(component);
            }

            // 在新父物件中遞歸尋找
            FindChildrenByContainComponent(root.GetChild(i), findOutChildren);
        }
    }
}
