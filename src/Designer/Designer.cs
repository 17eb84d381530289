/*
 * Serializable data holders filled in the Inspector: named lists of game objects, named lists of
 * sprite entries with sorting order, scale and tint, and button records that tie a UI button and
 * label to list indices and a spawned object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Designer
{
    [System.Serializable]

    public class DesignerGameObjectList
    {
        public string Name;
        public List<GameObject> ObjectList;
    }

	[System.Serializable]

	public class DesignerSpriteData
	{
		public Sprite Sprite;
        public int SortingOrder;
        public float Scale = 1;
        public Color Color = Color.white;
	}

	[System.Serializable]
	public class DesignerSpriteList
	{
		public string Name;
		public List<DesignerSpriteData> SpriteList;
	}
 
    [System.Serializable]
    public class ButtonData
    {
        public Button Button;
        public Text Text;
        public int ObjectIndex;
        public int InnerListIndex;
        public int MasterListIndex;
        public GameObject SpawnedGameObject;
    }
}
