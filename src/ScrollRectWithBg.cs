/*
 * Scroll view that slides a background image along with the content, repeating the slide once for
 * every ItemsInBg items. It reports each new background index so the listener can swap the picture
 * through ChangeBg.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectWithBg : ScrollRectFlip
{
  public delegate void OnChangeBgCallback( int bgIdx );
  private OnChangeBgCallback onChangeBgCallback = null;

  [SerializeField] public RawImage imgBg = null;

  private int itemCount = 0;
  private float moveArea = 0;
  private int ItemsInBg = 0;
  private int nowMapIdx = 0;

  public override void SetBase(ScrollRectFlip.Flip pType, bool bPaging, int pSlotSize, int maxItemCount = 1)
  {
    base.SetBase(pType, bPaging, pSlotSize, maxItemCount);

    itemCount = maxItemCount;
    InitBgMovement();
  }

  public void SetChangeBgListener( OnChangeBgCallback callback )
  {
    onChangeBgCallback = callback;
  }

  public void SetItemsInBg( int count )
  {
    ItemsInBg = count;
  }

  public void ChangeBg( Texture texBg )
  {
    imgBg.texture = texBg;
    UpdateBgPosition();
  }

  private void InitBgMovement()
  {
    RectTransform parentRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
    float parentSize = vertical ? parentRect.sizeDelta.y : parentRect.sizeDelta.x;
    float bgSize = vertical ? imgBg.rectTransform.sizeDelta.y : imgBg.rectTransform.sizeDelta.x;
    // The image can shift by as much as it overhangs the canvas on the scroll axis.
    moveArea = bgSize - parentSize;
    UpdateBgPosition();
  }

  protected override void SetContentAnchoredPosition(Vector2 position)
  {
    // While items are being set up, position changes are ignored, so neither the content nor the
    // background moves.
    if (bInitItems)
      return;

    base.SetContentAnchoredPosition(position);
    UpdateBgPosition();
  }

  private void UpdateBgPosition()
  {
    float loopRatio = 0.0f;
    if( ItemsInBg != 0 && itemCount != 0 )
      loopRatio = 1.0f / ( (float)ItemsInBg / itemCount );

    if (float.IsNaN(loopRatio))
      loopRatio = 0;

    // Clamping below 1 keeps the index under the loop count: with 10 items and 5 per background,
    // position 0.6 gives 1.2, which is index 1 at offset 0.2, and position 1 gives index 1, not 2.
    float scrollValue = vertical ? Mathf.Clamp(verticalNormalizedPosition, 0.0f, 0.99999f) * loopRatio : Mathf.Clamp(horizontalNormalizedPosition, 0.0f, 0.99999f) * loopRatio;
    int currentMapIdx = Mathf.FloorToInt( scrollValue );
    float tempPos = scrollValue - currentMapIdx;

    // nowMapIdx starts at 0, so the first background never fires the callback.
    if (nowMapIdx != currentMapIdx && onChangeBgCallback != null)
    {
      nowMapIdx = currentMapIdx;
      onChangeBgCallback( currentMapIdx );
    }

    float posValue = moveArea * (tempPos % 1);

    Vector2 position = Vector2.zero;
    position.x = horizontal ? -posValue : imgBg.rectTransform.anchoredPosition.x;
    position.y = vertical ? posValue : imgBg.rectTransform.anchoredPosition.y;
    imgBg.rectTransform.anchoredPosition = position;
  }
}
