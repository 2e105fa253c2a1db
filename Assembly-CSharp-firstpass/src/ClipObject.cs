using UnityEngine;

[ExecuteInEditMode()]
public class ClipObject : MonoBehaviour {
	public Texture clipTexture;

public void OnRenderObject (){
    Shader.SetGlobalTexture ("_ClipTexture", clipTexture);

    float xMin = transform.localScale.x * -1 * 0.5f;
    float xMax = transform.localScale.x *  1 * 0.5f;
    // Span is localScale.x, so x scale 4 gives xMin -2, xMax 2, scale 0.25. Zero x scale divides
    // by zero.
    float scale = 1.0f / (xMax - xMin);
    Matrix4x4 camProj = Matrix4x4.TRS(new Vector3(xMin * -1, 0, 0), Quaternion.identity, new Vector3(scale, scale, scale));
    Shader.SetGlobalMatrix ("_ClipTextureMatrix", transform.worldToLocalMatrix * camProj);
    
}
}
