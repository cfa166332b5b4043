using UnityEngine;

/// <summary>
/// 게임 프레임과 UIBaseState가 
/// 연결을 이렇게!
/// </summary>
public abstract class UIPageState : GameLib.UIBaseState
{

}
