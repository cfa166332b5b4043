/*
 * Writes tintColor into the material's "_TintColor" every frame, and the component turns itself
 * off when no material can be found.
 */
using UnityEngine;

public class Art_Shader_Ani_Tween : MonoBehaviour {

	public Material thisMaterial;
	public Color tintColor = Color.black;
	
	// Use this for initialization
	void Start () 
	{
		// Disabling stops Update, so no further lookups happen.
		if(mat == null)this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		RefreshColor();
	}
	
	public void RefreshColor()
	{
		if(mat!=null)mat.SetColor ("_TintColor", tintColor);
	}
	
	public Material mat
	{
		get
		{
			if(thisMaterial == null)
			{	
				Renderer r = GetComponent<Renderer>();
				if(r==null) return null;
				
				thisMaterial = r.material;
			}
			return thisMaterial;
		}
		
		
	}
}
