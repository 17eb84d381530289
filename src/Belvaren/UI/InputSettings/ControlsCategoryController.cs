/*
 * Fills one input-settings category with key-binding rows. Setup writes the title, then hands each
 * KeyBindingDefinition to a row made from KeyBindingPrefab under ContentParent. Refresh later asks
 * every row held in _options to update itself. Rows are reused by position across repeated Setup
 * calls, so a later Setup only creates rows for definitions beyond the current count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belvaren.UI.InputSettings
{
    public class ControlsCategoryController : MonoBehaviour
    {
        public Text CategoryTitle;
        public Transform ContentParent;

        public KeyBindingOptionController KeyBindingPrefab;

        public ToggleGroup Group;

        /// <summary>
        /// This list only grows and is never cleared here. After a Setup with fewer definitions,
        /// the extra rows keep their previous binding, and Refresh still reaches them.
        /// </summary>
        private System.Collections.Generic.List<KeyBindingOptionController> _options = new System.Collections.Generic.List<KeyBindingOptionController>();

        public void Setup(string categoryName, int player, RectTransform mouseBlocker, InputSettingsSubstate substate, params KeyBindingDefinition[] definitions)
        {
            // Passing gameObject as the log context lets the Unity console highlight the object
            // that is missing its title.
            if (CategoryTitle != null)
                CategoryTitle.text = categoryName;
            else
                Debug.LogError("Category title text component is null and you're trying to set its text!", gameObject);


            for (int i = 0; i < definitions.Length; i++) 
            { 
                KeyBindingOptionController option;
                
                if(i >= _options.Count)
                { 
                    option = Instantiate(KeyBindingPrefab, ContentParent); 
                    option.transform.localScale = Vector3.one;
                    _options.Add(option);
                }
                else
                    option = _options[i];
                
                option.Setup(player, Group, mouseBlocker, definitions[i], substate);

            }
        }

        public void Refresh()
        {
            for(int i = 0; i < _options.Count; i++) 
            { 
                _options[i].Refresh();
            }
        }
    }
}
