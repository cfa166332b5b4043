/// <summary>
/// The scroll rect that the project's scroll controls extend.
/// </summary>
public class ScrollRectBase : UnityEngine.UI.ScrollRect { }
