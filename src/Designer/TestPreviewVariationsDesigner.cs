/*
 * Builds a runtime preview tool that spawns and swaps visual variants under SpawnObjectTransform.
 * Setup makes one button per object list and one per sprite list. Each button shows and spawns the
 * list's first entry, and each click cycles to the next entry. Two more buttons spawn a grid with
 * every combination of one entry from each list, and clear everything spawned. Object lists are
 * always ordered before sprite lists. GetObjectCount, CreatePermutation and CreateObject all
 * depend on that order to map a permutation number to one index per list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Designer
{
    public class TestPreviewVariationsDesigner : MonoBehaviour
    {
        public Transform SpawnObjectTransform;

        [Header("UI")]
        public RectTransform ButtonParent;
        public GameObject ButtonPrefab;

        [Header("Run-Time")]
        public List<ButtonData> ButtonDataList = new List<ButtonData>();

        [Header("Edit-Time Data")]
        public List<DesignerGameObjectList> MasterObjectList = new List<DesignerGameObjectList>();
        public List<DesignerSpriteList> MasterSpriteList = new List<DesignerSpriteList>();


        [Header("Spawn All Properties")]
        public Vector2 SpawnOffset = new Vector2(5,5);
        public int ObjectCountInRow = 3;

        private void Awake()
        {
            Setup();
        }

        private void Setup()
        {

            // The two fixed action buttons are created first, so they sit above the variation
            // buttons under ButtonParent.
            GameObject spawnAllObj = Instantiate(ButtonPrefab, ButtonParent);
            Button spawnAllButton = spawnAllObj.GetComponent<Button>();
            spawnAllButton.onClick.AddListener(SpawnAllPermutations);
            spawnAllButton.GetComponentInChildren<Text>().text = "Spawn All Permutations";

            GameObject clearAllChildren = Instantiate(ButtonPrefab, ButtonParent);
            Button clearAllChildrenButton = clearAllChildren.GetComponent<Button>();
            clearAllChildrenButton.onClick.AddListener(ClearChildren);
            clearAllChildrenButton.GetComponentInChildren<Text>().text = "Clear All Children";

            // MasterListIndex 0 marks a prefab list, and InnerListIndex picks which list. The
            // label and the first spawn read entry 0, so every ObjectList needs at least one
            // element.
            for (int i = 0; i < MasterObjectList.Count; i++)
            {
                GameObject obj = Instantiate(ButtonPrefab, ButtonParent);
                ButtonData data = new ButtonData();
                data.Button = obj.GetComponent<Button>();
                data.Text = obj.GetComponentInChildren<Text>();
                data.ObjectIndex = 0;
                data.MasterListIndex = 0;
                data.InnerListIndex = i;
                data.Text.text = MasterObjectList[data.InnerListIndex].Name + " " + MasterObjectList[data.InnerListIndex].ObjectList[0].name;
                GameObject spawned = Instantiate(MasterObjectList[data.InnerListIndex].ObjectList[data.ObjectIndex]);
                spawned.transform.SetParent(SpawnObjectTransform);
                data.SpawnedGameObject = spawned;
                // Each listener is bound to the entry built in this iteration, so every button
                // cycles only its own list.
                ButtonData capture = data;
                data.Button.onClick.AddListener(() => {
                    OnObjectButtonClick(capture);
                });
                ButtonDataList.Add(data);
            }

            for (int i = 0; i < MasterSpriteList.Count; i++)
            {
                GameObject obj = Instantiate(ButtonPrefab, ButtonParent);
                ButtonData data = new ButtonData();
                data.Button = obj.GetComponent<Button>();
                data.Text = obj.GetComponentInChildren<Text>();
                data.ObjectIndex = 0;
                data.MasterListIndex = 1;
                data.InnerListIndex = i;
                data.Text.text = MasterSpriteList[data.InnerListIndex].Name + " " + MasterSpriteList[data.InnerListIndex].SpriteList[0].Sprite.name;
                // Sprite variants have no prefab. Instead a GameObject is built with a
                // SpriteRenderer configured from the DesignerSpriteData. Scale multiplies the
                // local scale after parenting.
                GameObject spawned = new GameObject("Sprite ");
                SpriteRenderer renderer = spawned.AddComponent<SpriteRenderer>();
                DesignerSpriteData sprite = MasterSpriteList[data.InnerListIndex].SpriteList[data.ObjectIndex];
                renderer.sprite = sprite.Sprite;
                renderer.sortingOrder = sprite.SortingOrder;
                renderer.color = sprite.Color;
                spawned.transform.SetParent(SpawnObjectTransform);
                spawned.transform.localScale *= sprite.Scale;
                data.SpawnedGameObject = spawned;
                ButtonData capture = data;
                data.Button.onClick.AddListener(() => {
                    OnObjectButtonClick(capture);
                });
                ButtonDataList.Add(data);
            }
        }

        /// <summary>
        /// Advances to the next entry and wraps around. For example, with 3 entries, index 2
        /// becomes (2+1)%3 = 0. The previous preview is destroyed before its replacement is
        /// spawned, so each button owns at most one live preview.
        /// </summary>
        private void OnObjectButtonClick(ButtonData data)
        {
            if (data.MasterListIndex == 0)
            {
                data.ObjectIndex = (data.ObjectIndex + 1) % MasterObjectList[data.InnerListIndex].ObjectList.Count;
                data.Text.text = MasterObjectList[data.InnerListIndex].Name + " " + MasterObjectList[data.InnerListIndex].ObjectList[data.ObjectIndex].name;
                Destroy(data.SpawnedGameObject);
                GameObject spawned = Instantiate(MasterObjectList[data.InnerListIndex].ObjectList[data.ObjectIndex]);
                spawned.transform.SetParent(SpawnObjectTransform);
                data.SpawnedGameObject = spawned;
            }else
            {
                data.ObjectIndex = (data.ObjectIndex + 1) % MasterSpriteList[data.InnerListIndex].SpriteList.Count;
                data.Text.text = MasterSpriteList[data.InnerListIndex].Name + " " + MasterSpriteList[data.InnerListIndex].SpriteList[data.ObjectIndex].Sprite.name;
                Destroy(data.SpawnedGameObject);
                GameObject spawned = new GameObject("Sprite ");
                SpriteRenderer renderer = spawned.AddComponent<SpriteRenderer>();
                DesignerSpriteData sprite = MasterSpriteList[data.InnerListIndex].SpriteList[data.ObjectIndex];
                renderer.sprite = sprite.Sprite;
                renderer.sortingOrder = sprite.SortingOrder;
                renderer.color = sprite.Color;
                spawned.transform.SetParent(SpawnObjectTransform);
                spawned.transform.localScale *= sprite.Scale;
                data.SpawnedGameObject = spawned;
            }
        }

        /// <summary>
        /// Multiplies the lengths of all lists. For example, object lists of 2 and 3 with one
        /// sprite list of 4 give 2*3*4 = 24 permutations. Any empty list makes the result 0, and
        /// then Spawn All creates nothing.
        /// </summary>
        public int GetObjectCount()
        {
            int startCount = 1;
            for(int i = 0; i < MasterObjectList.Count; i++)
            {
                startCount *= MasterObjectList[i].ObjectList.Count;
            }

            for (int i = 0; i < MasterSpriteList.Count; i++)
            {
                startCount *= MasterSpriteList[i].SpriteList.Count;
            }
            return startCount;
        }

        public void SpawnAllPermutations()
        {
            int objectCount = GetObjectCount();
            for(int i = 0; i < objectCount;i++)
            {
                // Lays the permutations out row by row. For example, with ObjectCountInRow 3 and
                // SpawnOffset (5,5), i = 4 gives column 1 and row 1, which is position (5,5,0).
                CreatePermutation(i, SpawnOffset.x * Vector3.right * (i % ObjectCountInRow) + SpawnOffset.y * Vector3.up* (i / ObjectCountInRow));
            }
        }

        /// <summary>
        /// Decodes index as a mixed-radix number in which each list is one digit whose base is that
        /// list's length. For example, with list lengths 2 and 3, index 5 gives 5%2 = 1, then 5/2 =
        /// 2 and 2%3 = 2, so the indices are [1,2]. Every index from 0 to GetObjectCount()-1 maps
        /// to a distinct combination.
        /// </summary>
        public void CreatePermutation(int index, Vector3 position)
        {
            List<int> indices = new List<int>();
            for(int i = 0; i < MasterObjectList.Count; i++)
            {
                int listLength = MasterObjectList[i].ObjectList.Count;
                int chosenObjectIndex = index % listLength;
                indices.Add(chosenObjectIndex);
                index /= listLength;
            }

            for (int i = 0; i < MasterSpriteList.Count; i++)
            {
                int listLength = MasterSpriteList[i].SpriteList.Count;
                int chosenObjectIndex = index % listLength;
                indices.Add(chosenObjectIndex);
                index /= listLength;
            }

            CreateObject(indices, position);
        }
        /// <summary>
        /// Places every part of one permutation at the same world position, so the parts overlap
        /// into a single composed preview. The position is set after parenting, so it is a world
        /// position.
        /// </summary>
        private void CreateObject(List<int> indices, Vector3 position)
        {
            for (int i = 0; i < MasterObjectList.Count; i++)
            {
                GameObject spawned = Instantiate(MasterObjectList[i].ObjectList[indices[i]]);
                spawned.transform.SetParent(SpawnObjectTransform);
                spawned.transform.position = position;
            }

            // Sprite indices follow the object indices in the list, in the same order
            // CreatePermutation appended them.
            int spriteIndexOffset = MasterObjectList.Count;
            for (int i = 0; i < MasterSpriteList.Count; i++)
            {
                DesignerSpriteData sprite = MasterSpriteList[i].SpriteList[indices[i+spriteIndexOffset]];
                GameObject spawned = new GameObject("Sprite " + sprite.Sprite.name);
                SpriteRenderer renderer = spawned.AddComponent<SpriteRenderer>();
                renderer.sprite = sprite.Sprite;
                renderer.sortingOrder = sprite.SortingOrder;
                renderer.color = sprite.Color;
                spawned.transform.SetParent(SpawnObjectTransform);
                spawned.transform.localScale *= sprite.Scale;
                spawned.transform.SetParent(SpawnObjectTransform);
                spawned.transform.position = position;
            }
        }

        /// <summary>
        /// Counts down from the last child, which removes both the permutation grid and the button
        /// previews, because all of them are parented under SpawnObjectTransform.
        /// </summary>
        public void ClearChildren()
        {
            for (int i = SpawnObjectTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(SpawnObjectTransform.GetChild(i).gameObject);
            }
        }
    }
}
