/*
 * ScriptableObject holding the Resources folder from which the encoder bulk-loads textures and
 * text assets, exposed as a lazily loaded singleton.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/TextureTextEncoderData", fileName = "TextureTextEncoderData")]
public class TextureTextEncoderData : ScriptableObject
{

    #region serialized

    [Header("Path to a folder with all special textures")]
    public string ResourceFolderPath = "SpecTextures";

    #endregion

    #region singleton

    private static TextureTextEncoderData _instance;

    /// <summary>
    /// Loads from Resources under ResourcePath on first access. If that fails, it warns and returns
    /// null on each access until an asset is found.
    /// </summary>
    public static TextureTextEncoderData Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = (TextureTextEncoderData)Resources.Load(ResourcePath);
    }

    public static string ResourcePath = "TextureTextEncoderData";

    #endregion
}
