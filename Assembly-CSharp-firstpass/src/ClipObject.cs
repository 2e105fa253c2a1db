using UnityEngine;

[ExecuteInEditMode()]
public class ClipObject : MonoBehaviour {
	public Texture clipTexture;

public void OnRenderObject (){
    Shader.SetGlobalTexture ("_ClipTexture", clipTexture);

    float xx = transform.localScale.x * -1 * 0.5f;
    float xy = transform.localScale.x *  1 * 0.5f;
    // Span is localScale.x, so x scale 4 gives xx -2, xy 2, scale 0.25. Zero x scale divides by
    // zero.
    float scale = 1.0f / (xy - xx);
    Matrix4x4 camProj = Matrix4x4.TRS(new Vector3(xx * -1, 0, 0), Quaternion.identity, new Vector3(scale, scale, scale));
    Shader.SetGlobalMatrix ("_ClipTextureMatrix", transform.worldToLocalMatrix * camProj);
    
}
}
