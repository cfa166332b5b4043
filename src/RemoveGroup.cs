using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 오브젝트를 그룹짓기위한 용
/// - GameObject(Object)
/// </summary>
public class RemoveGroup : MonoBehaviour
{
    // 입력하고 Remove하는 리스트
    private List<GameObject> removeList = new List<GameObject>();

    /// <summary>
    /// 그룹에 값추가
    /// </summary>
    /// <param name="pGo"></param>
    public void AddGroup(GameObject pGo)
    {
        // Duplicates are ignored so each object is destroyed only once.
        if (!this.removeList.Contains(pGo))
        {
            this.removeList.Add(pGo);
        }
    }

    /// <summary>
    /// 기록된 그룹을 보여줌
    /// </summary>
    // 숨김 그룹 콜백
    public delegate void OnCallbackRemoveList(List<GameObject> pRemoveList);
    // 숨김 그룹을 콜백에 전달
    public void HideRemoveGroup(OnCallbackRemoveList pCallback)
    {
        if (pCallback != null)
        {
            // The live list is passed, not a copy, so changes made by the callback affect what
            // OnDestroy destroys.
            pCallback(this.removeList);
        }
    }

    /// <summary>
    /// 그룹 오브젝트 삭제 후 Null 처리
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < this.removeList.Count; i++)
        {
            // Destroying the owner also destroys every recorded object; Destroy is deferred to the
            // end of the frame.
            Destroy(this.removeList[i]);
        }
        this.removeList.Clear();

        this.removeList = null;
    }
}
