/*
 * Acts as the edit overlay for one selected garden tile. InitTargetObject moves it, its button bar
 * and its remaining-time label under the tile, and OnFinishTileGesture moves them back and hides
 * it. OnDrag turns pointer movement into candidate grid cells and offers each new cell to the
 * check-position listener. UpdateTargetLocation records a cell and shows whether it is allowed.
 * Button clicks become ButtonAction values whose meaning depends on the dummy flag. Set both
 * listeners before InitTargetObject, because it already reports the starting cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using static GameLib.NetData;

public class GardenGesture : EventTrigger, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

	public enum ButtonAction {
		DELETE = 0,
		CONFIRM,
		TURN,
		STORAGE,
		BUY,
		CANCEL,
		INSTALL
	}
		
	public delegate void OnButtonActionCallback (ButtonAction action);
	public delegate void OnChangePositionCallback (GameLib.GardenItemParam item, int posX, int posY);
	OnButtonActionCallback onButtonActionCallback;
	OnChangePositionCallback onCheckPositionCallback;

	/// <summary>
	/// objAble and objDisable are always toggled opposite each other by UpdateTargetLocation.
	/// </summary>
	GameObject objAble;
	GameObject objDisable;
	GameObject objRemain;

	RectTransform rectTrans;
	RectTransform rectBtns;
	RectTransform rectRemain;

	Button btnTurn;
	Button btnDelete;
	Button btnConfirm;
	Button btnStorage;

	Text txtRemain;

	GardenTileItem targetItem;

	/// <summary>
	/// Grid cell last set by UpdateGestureLocation or UpdateTargetLocation; OnDrag only reads it.
	/// </summary>
	int posX, posY;

	/// <summary>
	/// Pixel origin of the tile when targeting began; ResetTargetObject restores the tile to it.
	/// </summary>
	Vector2 startPosition;
	Vector2 movedPosition;
	Quaternion rotateValue;
	bool bMovable = false;

	bool bControllDummy = false;
	bool bIsInventoryItem = false;

	public void SetButtonActionListener ( OnButtonActionCallback pCallback ) {
		onButtonActionCallback = pCallback;
	}

	public void SetCheckPositionListener ( OnChangePositionCallback pCallback ) {
		onCheckPositionCallback = pCallback;
	}

	/// <summary>
	/// Each null check makes a child lookup run only once. Clearing listeners first leaves exactly
	/// one click handler per button.
	/// </summary>
	void InitComponent () {
		if (rectTrans == null) {
			rectTrans = GetComponent<RectTransform> ();
		}

		if (objAble == null) {
			objAble = transform.Find ("imgAble").gameObject;
		}

		if (objDisable == null) {
			objDisable = transform.Find ("imgDisable").gameObject;
		}

		if (rectRemain == null)
		{
			rectRemain = transform.Find ("imgTxtBG").GetComponent<RectTransform> ();
			objRemain = rectRemain.gameObject;
		}

		if (txtRemain == null) {
			txtRemain = rectRemain.Find ("txtRemain").GetComponent<Text> ();
		}

		if (rectBtns == null) {
			rectBtns = transform.Find ("objBtns").GetComponent<RectTransform> ();
		}

		if (btnTurn == null) {
			btnTurn = rectBtns.Find("btnTurn").GetComponent<Button>();
			btnTurn.onClick.RemoveAllListeners();
			btnTurn.onClick.AddListener(ActionTurn);
		}

		if (btnConfirm == null) {
			btnConfirm = rectBtns.Find("btnConfirm").GetComponent<Button>();
			btnConfirm.onClick.RemoveAllListeners();
			btnConfirm.onClick.AddListener(ActionConfirm);
		}
			
		if (btnDelete == null) {
			btnDelete = rectBtns.Find("btnDelete").GetComponent<Button>();
			btnDelete.onClick.RemoveAllListeners();
			btnDelete.onClick.AddListener(ActionDelete);
		}

		if (btnStorage == null) {
			btnStorage = rectBtns.Find("btnStorage").GetComponent<Button>();
			btnStorage.onClick.RemoveAllListeners();
			btnStorage.onClick.AddListener(ActionStorage);
		}
	}

	/// <summary>
	/// Becomes true after any drag that changes the accumulated position, since
	/// UpdateGestureLocation sets both vectors equal.
	/// </summary>
	public bool IsMovedObject () {
		return !startPosition.Equals (movedPosition);
	}

	public void InitTargetObject (bool pIsControllDummy, bool pIsInventoryItem, GardenTileItem pTile) {
		if (pTile == null) {
			return;
		}

		if (targetItem != null) {
			ResetTargetObject ();
		}

		// Must follow ResetTargetObject, which can deactivate this object through
		// OnFinishTileGesture.
		gameObject.SetActive (true);

		InitComponent ();

		bControllDummy = pIsControllDummy;

		bIsInventoryItem = pIsInventoryItem;

		UpdateTargetObject (pTile);

		// A dummy tile gets simulated pointer enter and down events, as if it were already being
		// pressed.
		if (bControllDummy) {
			PointerEventData evt = new PointerEventData (EventSystem.current);
			ExecuteEvents.Execute<IPointerEnterHandler>(targetItem.gameObject, evt, ExecuteEvents.pointerEnterHandler);
			ExecuteEvents.Execute<IPointerDownHandler>(targetItem.gameObject, evt, ExecuteEvents.pointerDownHandler);
		}

		// Reports the starting cell so the listener can set the able or disable state before any
		// drag.
		if (onCheckPositionCallback != null) {
			onCheckPositionCallback (targetItem.GardenItem, posX, posY);
		}

		UpdateBtnStatus ();


		GameLib.GardenHelper.SkillType skillType = pTile.GardenItem.skill.ConvertEnum<GameLib.GardenHelper.SkillType>( GameLib.GardenHelper.SkillType.CLOSE_GARDEN );
		// The remaining-days label shows only for non-dummy items whose skill is GET_DN or GET_RB.
		objRemain.SetActive ( !pIsControllDummy && skillType.ContainEqualss<GameLib.GardenHelper.SkillType>( GameLib.GardenHelper.SkillType.GET_DN, GameLib.GardenHelper.SkillType.GET_RB ));
		if (objRemain.activeInHierarchy) {
			GardenProduct product = GameLib.NetManager.gardenInfo.GetGardenProduct( pTile.GardenItem.item_id );
			// With no product found, txtRemain keeps the text it showed before.
			if(product != null) {
				txtRemain.text = string.Format( GameLib.NetTable.GetUITxt("garden_shop_notice_tree_00"), (product.expiration_time - GameLib.NetManager.ServerTime).Days );
			}
		}
	}

	/// <summary>
	/// Rebinds without restoring the previous tile and resets both drag positions to the new tile's
	/// cell.
	/// </summary>
	public void UpdateTargetObject ( GardenTileItem pTile) {
		targetItem = pTile;

		UpdateTransform ();

		UpdateGestureLocation ( targetItem.Location);
	}

	/// <summary>
	/// The button bar and label were reparented under the tile, so they must be moved back here or
	/// they would stay on it.
	/// </summary>
	public void OnFinishTileGesture( ) {
		targetItem = null;

		rectBtns.SetParent(rectTrans);
		rectRemain.SetParent(rectTrans);

		gameObject.SetActive (false);
	}

	void UpdateBtnStatus () {
		// Delete stays usable for a dummy, where it acts as cancel. Otherwise the user's couple
		// level must reach the grade's level: a required level of 3 against a user level of 2
		// disables it.
		GameLib.GardenItemParam gardenParam = GameLib.NetTable.GetGardenItemParamSkillAndCoupleGradeNotNull ( targetItem.GardenItem.skill );
		btnDelete.interactable = bControllDummy || (gardenParam != null && (GameLib.CoupleHelper.GetCoupleGradeLvl(gardenParam.couple_grade ) <= GameLib.NetManager.user.couple_lvl ));
		btnStorage.interactable = !bControllDummy && GameLib.GardenHelper.ConvertToObjectType(targetItem.GardenItem.objectType) == GameLib.GardenHelper.ObjectType.LANDSCAPE;
		btnTurn.interactable = GameLib.GardenHelper.IsTurnable ( targetItem.GardenItem.item_id );
	}

	/// <summary>
	/// This overlay sits at sibling index 1 inside the tile, while the button bar and label go last
	/// so they draw above the tile's other children.
	/// </summary>
	void UpdateTransform () {
		SetTransform ( rectTrans, 1 );

		SetTransform ( rectBtns );
		rectBtns.SetParent(targetItem.transform);
		rectBtns.SetAsLastSibling();
		rectRemain.SetParent(targetItem.transform);
		rectRemain.SetAsLastSibling();
	}

	/// <summary>
	/// Fits the transform exactly over the tile: no offset, unit scale, no rotation and the tile's
	/// size. A null index places it last.
	/// </summary>
	void SetTransform (RectTransform pTargetTrans, int? pSiblingIndex = null) {
		pTargetTrans.SetParent(targetItem.transform);
		pTargetTrans.localScale = Vector3.one;
		
		pTargetTrans.anchoredPosition = Vector2.zero;
		pTargetTrans.localRotation = Quaternion.identity;
		
		pTargetTrans.sizeDelta = targetItem.sizeDelta;

		if (pSiblingIndex != null) {
			pTargetTrans.SetSiblingIndex ( (int)pSiblingIndex );
		} else {
			pTargetTrans.SetAsLastSibling();
		}
	}

	/// <summary>
	/// An existing tile goes back to its start cell and the overlay hides. A dummy only raises
	/// CANCEL and leaves teardown to the listener.
	/// </summary>
	void ResetTargetObject () {
		if (false == bControllDummy) {
			targetItem.ResetPosition ( startPosition );
			OnFinishTileGesture();
		} else {
			if (onButtonActionCallback != null) {
				onButtonActionCallback (ButtonAction.CANCEL);
			}
		}
	}

	/// <summary>
	/// The tile takes the new cell even when it is not movable; only Confirm and the able or
	/// disable image reflect the result.
	/// </summary>
	public void UpdateTargetLocation (bool pMovable, int pMoveX, int pMoveY) {
		bMovable = pMovable;

		posX = pMoveX;
		posY = pMoveY;

		btnConfirm.interactable = bMovable;
		targetItem.Location = new GameLib.GardenHelper.Location { x = posX, y = posY };
		objAble.SetActive (bMovable);
		objDisable.SetActive (!bMovable);
	}

	public void UpdateGestureLocation (GameLib.GardenHelper.Location pLocation) {
		GameLib.GardenHelper.Location location = pLocation;

		posX = location.x;
		posY = location.y;

		// startPosition, movedPosition Setting
		startPosition = movedPosition = new Vector2 (posX * GameLib.GardenHelper.TILE_WIDTH, posY * GameLib.GardenHelper.TILE_HEIGHT);
	}

	/// <summary>
	/// Rounds to the nearest cell: with a width of 100, 249 gives 2 and 251 gives 3.
	/// </summary>
	int GetPosition ( bool pHorizon, float pPos ) {
		float basePos = pHorizon ? GameLib.GardenHelper.TILE_WIDTH : GameLib.GardenHelper.TILE_HEIGHT;
		return Mathf.RoundToInt ( pPos / basePos );
	}

	public override void OnDrag (PointerEventData eventData)
	{
		Vector2 delta = eventData.delta;

		if (targetItem == null) {
			return;
		}
		else {
			Vector2 moveDelta = rotateValue * delta;
			// Accumulating in floats keeps small deltas from being lost between events.
			movedPosition += moveDelta;
			int nxtPosX = GetPosition (true, movedPosition.x);
			int nxtPosY = GetPosition (false, movedPosition.y);

			// posX and posY change only when the listener answers, so an unanswered move is
			// reported again on every drag event.
			if ( (nxtPosX != posX || nxtPosY != posY) && onCheckPositionCallback != null) {
				onCheckPositionCallback (targetItem.GardenItem, nxtPosX, nxtPosY);
			}
		}
	}

	void ActionTurn () {
		if (onButtonActionCallback != null) {
			onButtonActionCallback ( ButtonAction.TURN );
		}
	}

	void ActionConfirm () {
		if (onButtonActionCallback != null) {
			// A dummy confirms as INSTALL when it comes from the inventory and as BUY otherwise.
			// An existing tile confirms as CONFIRM.
			onButtonActionCallback ( bControllDummy ? (bIsInventoryItem ? ButtonAction.INSTALL : ButtonAction.BUY) : ButtonAction.CONFIRM );
		}
	}

	void ActionDelete () {
		if (onButtonActionCallback != null) {
			onButtonActionCallback ( bControllDummy ? ButtonAction.CANCEL : ButtonAction.DELETE );
		}
	}

	void ActionStorage () {
		// Storage is ignored for dummies, matching the button that UpdateBtnStatus disables for
		// them.
		if (false == bControllDummy) {
			if (onButtonActionCallback != null) {
				onButtonActionCallback ( ButtonAction.STORAGE );
			}
		}
	}
}
