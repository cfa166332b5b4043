/*
 * Scrolls the Image material's texture offset every frame by xSpeed and ySpeed, wrapping each axis
 * into [0,1).
 */
using UnityEngine;
using UnityEngine.UI;

public class Art_UV_ForuGUI : MonoBehaviour {
    public Image target;
    public float xSpeed;
    public float ySpeed;

    private float x;
    private float y;

    private void Start() {

        if (target.material != null) return;
        target.material = new Material(Shader.Find("Au/Unlit Alpha"));
    }

    // Update is called once per frame
    void Update()
    {
        Material mat = target.material;
        // Repeat wraps the running offset, so 0.9 plus a speed of 0.2 gives 0.1; a zero or
        // negative speed pins that axis at 0.
        var _x = x = xSpeed > 0 ? Mathf.Repeat(x += xSpeed, 1) : 0;
        var _y = y = ySpeed > 0 ? Mathf.Repeat(y += ySpeed, 1) : 0;
        mat.mainTextureOffset = new Vector2(_x, _y);
    }
}
