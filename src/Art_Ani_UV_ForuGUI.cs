/*
 * Scrolls a UI Image's material texture on both axes, creating a material from a named shader if
 * the image has none.
 */
using UnityEngine;
using UnityEngine.UI;

public class Art_Ani_UV_ForuGUI: MonoBehaviour {
	public Image target;
	private float x = default(float);
	private float y;
	public float xSpeed;
	public float ySpeed;
	
	void Start()
	{
		if(target.material == null)
		{
			target.material = new Material(Shader.Find("Au/Unlit Alpha"));
		}
	}
	
	void Update ()
	{
		// Speeds are added once per frame, not per second; Mathf.Repeat wraps each axis into
		// [0,1), so 0.9 plus 0.2 gives 0.1.
		target.material.mainTextureOffset = new Vector2(x = Mathf.Repeat(x += xSpeed, 1), y = Mathf.Repeat(y += ySpeed, 1));
	}
}
