/*
 * Global registry of sprite themes, loaded on demand from a Resources asset. Lookups either search
 * every theme for a sprite ID or go to one named theme, with the theme's DefaultSprite and then
 * the manager's DefaultSprite as fallbacks. A change flows from ChangeSpriteInData to the theme
 * asset and back to UpdateSpriteInSceneObjects. That method searches the scene in the editor, or
 * hands off to RuntimeSpriteThemeDataManager during play. A duplicate check reports sprite IDs
 * that occur more than once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Data.SpriteTheme
{
    [CreateAssetMenu(menuName = "Manager/SpriteThemeDataManager", fileName = "SpriteThemeDataManager")]
    public class SpriteThemeDataManager : ScriptableObject, ICompositeDataManager<Sprite>
    {
        /// <summary>
        /// The path is relative to a Resources folder, so the asset must carry this name.
        /// </summary>
        public static string ResourcePath = nameof(SpriteThemeDataManager);
        private static SpriteThemeDataManager _instance;
        /// <summary>
        /// Tries a load on each access while the cached instance is null, and logs a warning when
        /// nothing is found.
        /// </summary>
        public static SpriteThemeDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    LoadInstance();
                }
                if (_instance==null)
                {
                    Debug.LogWarning("Instance is null");
                }
                return _instance;
            }
        }

        private static void LoadInstance()
        {
            _instance = Resources.Load<SpriteThemeDataManager>(ResourcePath);
        }

        public Sprite DefaultSprite;
        public List<SpriteThemeData> SpriteThemeDataList = new List<SpriteThemeData>();

        /// <summary>
        /// Returns the first theme whose ID matches (string Equals is ordinal and case-sensitive),
        /// or null.
        /// </summary>
        public SpriteThemeData GetThemeDataByID(string themeID)
        {
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                if (SpriteThemeDataList[i].ThemeID.Equals(themeID))
                {
                    return SpriteThemeDataList[i];
                }
            }
            return null;
        }

        public List<string> GetGroupIDs()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                result.Add(SpriteThemeDataList[i].ThemeID);
            }
            return result;
        }
        /// <summary>
        /// An unknown theme gives an empty list rather than null.
        /// </summary>
        public List<string> GetIDs(string themeID)
        {
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                if (SpriteThemeDataList[i].ThemeID.Equals(themeID))
                {
                    return SpriteThemeDataList[i].GetSpriteIDs();
                }
            }
            return new List<string>();
        }
        /// <summary>
        /// Concatenates every theme's IDs in list order, so an ID shared by several themes appears
        /// more than once.
        /// </summary>
        public List<string> GetIDs()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                result.AddRange(SpriteThemeDataList[i].GetSpriteIDs());
            }
            return result;
        }
        /// <summary>
        /// Every occurrence after the first counts, including repeats within a single theme.
        /// Example: an ID present once in theme A and twice in theme B logs two warnings that name
        /// A first, and the final count is 2.
        /// </summary>
        public void CheckForDuplicatesAll()
        {
            Dictionary<string, string> checkDict = new Dictionary<string, string>();
            Debug.Log("Started checking duplicate IDs...");
            int duplicateCount = 0;
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                string ThemeID = SpriteThemeDataList[i].ThemeID;
                var ids = SpriteThemeDataList[i].GetSpriteIDs();
                for (int j = 0; j < ids.Count; j++)
                {
                    var id = ids[j];
                    if (checkDict.ContainsKey(id))
                    {
                        Debug.LogWarning($"Duplicate ID [{id}] found first in ThemeID [{checkDict[id]}] and in ThemeID [{ThemeID}]");
                        duplicateCount += 1;
                    }
                    else
                    {
                        checkDict.Add(id, ThemeID);
                    }
                }
            }
            Debug.Log($"Finished checking duplicate IDs - {duplicateCount} duplicates found.");
        }
        public Object GetObjectByID(string id)
        {
            return GetByID(id);
        }
        public Object GetObjectByID(string group, string id)
        {
            return GetByID(group, id);
        }

        

        /// <summary>
        /// Returns the sprite from the first theme in list order that has the ID; later themes with
        /// the same ID are never reached. The manager's DefaultSprite applies only when no theme
        /// has the ID.
        /// </summary>
        public Sprite GetByID(string spriteID)
        {
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                if (SpriteThemeDataList[i].HasID(spriteID))
                {
                    return SpriteThemeDataList[i].GetSpriteByID(spriteID);
                }
            }
            Debug.LogWarning($"Sprite with the id \"{spriteID}\" not found, returning default manager sprite " + (DefaultSprite == null ? "null" : DefaultSprite.name));
            return DefaultSprite;
        }
        /// <summary>
        /// If the theme exists but lacks the sprite, the theme's own DefaultSprite is returned. The
        /// manager's DefaultSprite applies only when no theme has this ID.
        /// </summary>
        public Sprite GetByID(string themeID, string spriteID)
        {
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                if (SpriteThemeDataList[i].ThemeID.Equals(themeID))
                {
                    return SpriteThemeDataList[i].GetSpriteByID(spriteID);
                }
            }
            Debug.LogWarning($"Theme with the id \"{themeID}\" not found, returning default manager sprite " + (DefaultSprite == null ? "null" : DefaultSprite.name));
            return DefaultSprite;
        }

        /// <summary>
        /// Unlike the lookups, this changes every theme with a matching ID, not only the first.
        /// </summary>
        public void ChangeSpriteInData(string themeID, string spriteID, Sprite newSprite)
        {
            for (int i = 0; i < SpriteThemeDataList.Count; i++)
            {
                if (SpriteThemeDataList[i].ThemeID.Equals(themeID))
                {
                    SpriteThemeDataList[i].ChangeSprite(spriteID, newSprite);
                }
            }
        }

        /// <summary>
        /// Outside play mode the scene is searched, so each active matching control is refreshed
        /// whether registered or not. In play mode, only controls registered with the runtime
        /// manager receive the sprite.
        /// </summary>
        public void UpdateSpriteInSceneObjects(string themeID, string spriteID, Sprite newSprite) 
        {
            if (!Application.isPlaying)
            {
                SpriteThemeControlBase[] sceneObjects = FindObjectsOfType<SpriteThemeControlBase>();
                for (int i = 0; i < sceneObjects.Length; i++)
                {
                    SpriteThemeControlBase themeController = sceneObjects[i];
                    // Matches the same way as the runtime registry: all-sprites controls by sprite
                    // ID alone, theme controls by theme ID and sprite ID.
                    if (themeController.UseAllSprites || themeController.ThemeID.Equals(themeID))
                    {
                        if (themeController.SpriteID.Equals(spriteID))
                        {
                            themeController.ApplyExplicitSprite(newSprite);
                        }
                    }
                }
            }
            else
            {
                RuntimeSpriteThemeDataManager.Instance.UpdateSprite(themeID, spriteID, newSprite);
            }
        }

        /// <summary>
        /// The result is false only if loading throws. Resources.Load returns null for a missing
        /// asset, which leaves the result true. The callback runs in either case and receives this
        /// object.
        /// </summary>
        public bool Initialize(System.Action<IDataManager> onFinishedCallback = null)
        {
            bool result = true;
            if (_instance == null)
            {
                try
                {
                    LoadInstance();
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                    result = false;
                }
            }
            if (onFinishedCallback != null)
            {
                onFinishedCallback(this);
            }
            return result;
        }
    }
}
