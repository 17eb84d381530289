/*
 * Fills a developer panel with one button per non-weapon item across all item groups in
 * ItemDataManager and spawns the chosen item as a pickup near the first player. Single clicks
 * refresh the player transform when TryGettingTransformTarget is set and place the item at
 * SpawnItemOffset from it. The spawn-all button lays out every item ID in a grid. Both paths end
 * in the two-argument SpawnItemListener, which checks the ID before spawning.
 */
using UnityEngine.UI;
using UnityEngine;
using StatSystem;
using System.Collections.Generic;

public class DeveloperPanelNonWeaponItems : DeveloperPanel
{
    #region Properties

    [Header("Spawning Properties")]
    public RectTransform ItemButtonParent;
    public Button OptionPrefabButton;
    public Button SpawnAllItemsButton;
    public Button SpawnItemButton;
    public Text SpawnItemText;

    /// <summary>
    /// Hidden from the Inspector because it is filled at run time, in Activate and before single
    /// spawns.
    /// </summary>
    [HideInInspector]
    public Transform SpawnReferenceTransform;
    public Vector3 SpawnReferenceOffset
    {
        get
        {
            return SpawnReferenceTransform != null ? SpawnReferenceTransform.position : Vector3.zero;
        }
    }

    [Header("Spawn Target")]
    public Vector3 SpawnItemOffset = new Vector3(5, 0, 0);
    public bool TryGettingTransformTarget = true;

    #endregion

    #region Core

    public override void Activate()
    {
        base.Activate();

        SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
    }

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        SetupItems();
    }

    #endregion

    #region Setup and Listeners

    private void SetupItems()
    {
        List<NonWeaponItemGroupData> groupDataList = ItemDataManager.Instance.NonWeaponItemDataGroupList;

        for (int i = 0; i < groupDataList.Count; i++)
        {
            NonWeaponItemGroupData data = groupDataList[i];

            for (int j = 0; j < data.ItemDataList.Count; j++)
            {
                var clone = Instantiate(OptionPrefabButton);

                RectTransform rectTransform = clone.GetComponent<RectTransform>();
                rectTransform.SetParent(ItemButtonParent);

                // Reset after parenting because SetParent keeps the world scale, which would
                // otherwise carry the parent's scaling into the clone.
                rectTransform.localScale = Vector3.one;

                Button button = clone.GetComponent<Button>();
                Text text = button.GetComponentInChildren<Text>();

                // Declared inside the loop so each button's lambda captures its own ID rather than
                // the last one.
                string id = data.ItemDataList[j].ID;
                string dispName = data.ItemDataList[j].DisplayName;

                // A null or empty display name falls back to the ID plus a marker, so the button
                // still identifies the item.
                if (string.IsNullOrEmpty(dispName))
                {
                    text.text = id + " [Missing Display Name]";
                }
                else
                {
                    text.text = dispName;
                }

                button.onClick.AddListener(() =>
                {
                    SpawnItemListener(id);
                });
            }
        }

        SpawnAllItemsButton.onClick.AddListener(SpawnAllItemsListener);
    }
    #endregion

    #region Listeners

    /// <summary>
    /// Uses GetAllItemIDs rather than the group lists the buttons were built from, and keeps the
    /// last found transform. The grid has side ceil(sqrt(count)); the 1-based column scales the x
    /// of SpawnItemOffset and the 1-based row scales its y, while z stays unscaled. Example: 10 IDs
    /// give side 4; i = 6 has column 3 and row 2, so the default (5, 0, 0) becomes (15, 0, 0).
    /// </summary>
    private void SpawnAllItemsListener()
    {
        List<string> idList = ItemDataManager.Instance.GetAllItemIDs();

        int count        = idList.Count;
        int sqrt         = Mathf.CeilToInt(Mathf.Sqrt(count));

        for (int i = 0; i < count; i++)
        {
            int x     = (i % sqrt) + 1;
            int y     = (i / sqrt) + 1;

            Vector3 offset = SpawnItemOffset;

            offset.x *= x;
            offset.y *= y;

            SpawnItemListener(idList[i], SpawnReferenceOffset + offset);
        }
    }

    private void SpawnItemListener(string idToSpawn)
    {
        if (TryGettingTransformTarget)
        {
            SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
        }

        SpawnItemListener(idToSpawn, SpawnReferenceOffset + SpawnItemOffset);
    }

    private void SpawnItemListener(string idToSpawn, Vector3 position)
    {
        // Spawns only when the group list exists and GetByID finds the ID; unknown IDs do nothing.
        if (ItemDataManager.Instance.NonWeaponItemDataGroupList != null && ItemDataManager.Instance.GetByID(idToSpawn) != null)
        {
            ItemDataManager.Instance.SpawnPickup(ItemDataManager.Instance.GetItemDataByID(idToSpawn, true), position);
        }
    }

    #endregion
}
