/*
 * Declares an abstract UI behaviour whose subclasses must implement OnEnter and OnLeave.
 */
using UnityEngine.EventSystems;

public abstract class BaseElementFashion : UIBehaviour
{
	public abstract void OnEnter();

	public abstract void OnLeave();
}
