/*
 * Scrolls the main texture offset of the target's mesh or skinned mesh material each frame, and
 * disables itself when there is no target or renderer.
 */
using UnityEngine;

public class UVAniOnlyOne : MonoBehaviour {

	public GameObject target;
	public float xspeed;
	public float yspeed;
	public Vector2	aaa = Vector2.zero;

	Material targetMaterial;

	void Start () {
		if(target == null)
		{
			enabled = false;		
		}else if(target.GetComponent<MeshRenderer>() != null)
		{
			targetMaterial = target.GetComponent<MeshRenderer>().material;
		}else if(target.GetComponent<SkinnedMeshRenderer>() != null)
		{
			targetMaterial = target.GetComponent<SkinnedMeshRenderer>().material;	
		}else
		{
			enabled = false;		
		}
	}	

	void Update ()
	{
		// Speeds are added once per frame, not per second, and Repeat wraps into [0,1); an xspeed
		// of 0.01 loops every 100 frames.
		targetMaterial.mainTextureOffset = new Vector2(Mathf.Repeat(targetMaterial.mainTextureOffset.x + xspeed, 1), Mathf.Repeat(targetMaterial.mainTextureOffset.y + yspeed, 1));
	}
	
}
