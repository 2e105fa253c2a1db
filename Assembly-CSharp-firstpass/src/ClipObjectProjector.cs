/*
 * Each render pass, publishes clipTexture to shaders along with a clip matrix that combines this
 * object's world-to-local matrix with an orthographic box built from its camera.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ClipObjectProjector : MonoBehaviour {
	public Texture clipTexture;

public void OnRenderObject (){
    Shader.SetGlobalTexture ("_ClipTexture", clipTexture);
    // The box spans half of orthographicSize on each axis, so a size of 4 gives -2 to 2.
    float halfSize = camera.orthographicSize * 0.5f;
    float cameraNearPlane = camera.nearClipPlane;
    float cameraFarPlane = camera.farClipPlane;
    Matrix4x4 camProj = Matrix4x4.Ortho(-halfSize, halfSize, -halfSize, halfSize, cameraNearPlane, cameraFarPlane);
    Shader.SetGlobalMatrix ("_ClipTextureMatrix", transform.worldToLocalMatrix * camProj);
    
}
}
