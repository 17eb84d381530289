/*
 * Shows a given texture on this renderer through its own copy of the material, so other renderers
 * that share the original material are unaffected.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class PrewarmTextureRenderer : MonoBehaviour {
    public MeshRenderer Renderer;

    private bool _initialized;
    private int _textureID;
    private Material _materialDuplicate;

    private void Reset() {
        Renderer = GetComponent<MeshRenderer>();
    }

    public void DisplayTexture(Texture texture) {
        if (!_initialized) {
            _textureID = Shader.PropertyToID("_MainTex");

            // The copy is made on the first call only; later calls just swap the texture on it,
            // and OnDestroy destroys it.
            _materialDuplicate = new Material(Renderer.sharedMaterial);
            Renderer.sharedMaterial = _materialDuplicate;

            _initialized = true;
        }

        _materialDuplicate.SetTexture(_textureID, texture);
    }

    private void OnDestroy() {
        if (_materialDuplicate != null) {
            Destroy(_materialDuplicate);
            _materialDuplicate = null;
        }
    }
}
