using UnityEngine;

/// <summary>
/// Going by its own description, OnUpdateItem's itemCount is the element's index, not a count.
/// </summary>
public interface IScrollSetup
{
    /// <summary>
    /// 화면으로 진입할 때 호출되는 함수. (초기화)
    /// </summary>
    void OnEnter();
	
    /// <summary>
    /// OnUpdateItem 후에 호출되는 함수. (이후처리)
    /// </summary>	
    void OnPostSetupItems();
	
    /// <summary>
    /// 리스트의 아이템이 갱신될 때 호출되는 함수.
    /// </summary>
    /// <param name="itemCount">리스트 요소에 대한 인덱스</param>
    /// <param name="obj">리스트의 요소에 붙어있는 겜오브젝트</param>    	
    void OnUpdateItem(int itemCount, GameObject obj);    
}
