/*
 * Hides mtarget while this component is enabled and shows it again when disabled.
 */
using UnityEngine;

public class ObjectHide : MonoBehaviour
{
	public GameObject mtarget;
	
	private void OnEnable()
	{
		mtarget.SetActive(false);
	}
	
	private void OnDisable()
	{
		mtarget.SetActive(true);
	}
}
