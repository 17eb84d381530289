/*
 * Builds a button for each buff pickup in BuffDataManager.BuffPickupDataList and spawns the
 * selected buff as a pickup near the first player. Clicks store the index in IndexToSpawn and go
 * through SpawnItemListener, which refreshes the player transform when TryGettingTransformTarget
 * is set. The spawn-all button lays every buff out in a grid. Both paths end in the two-argument
 * overload, which bounds-checks the index against the same list.
 */
using UnityEngine.UI;
using UnityEngine;
using StatSystem;
using System.Collections.Generic;

public class DeveloperPanelPickupItems : DeveloperPanel
{
    #region Properties

    [Header("Spawning Properties")]
    public RectTransform ItemButtonParent;
    public Button OptionPrefabButton;
    public Button SpawnAllItemsButton;
    public Button SpawnItemButton;
    public Text SpawnItemText;

    [HideInInspector]
    public Transform SpawnReferenceTransform;
    public int IndexToSpawn = -1;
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
        List<BuffPickupData> buffPickupDataList = StatSystem.BuffDataManager.Instance.BuffPickupDataList;

        for (int i = 0; i < buffPickupDataList.Count; i++)
        {
            var clone = Instantiate(OptionPrefabButton);

            RectTransform rectTransform = clone.GetComponent<RectTransform>();
            rectTransform.SetParent(ItemButtonParent);

            // The local scale is reset after SetParent because parenting keeps the world scale.
            rectTransform.localScale = Vector3.one;

            Button button = clone.GetComponent<Button>();
            Text text = button.GetComponentInChildren<Text>();

            text.text = buffPickupDataList[i].ID;

            // Per-iteration copy so each button's closure spawns its own list index.
            int index = i;
            button.onClick.AddListener(() =>
                                       {
                                           IndexToSpawn = index;
                                           SpawnItemListener(IndexToSpawn);
                                       });
        }

        SpawnAllItemsButton.onClick.AddListener(SpawnAllItemsListener);
    }
    #endregion

    #region Listeners

    /// <summary>
    /// Builds a grid of side ceil(sqrt(count)); the 1-based column and row multiply the x and y of
    /// SpawnItemOffset, z is not scaled, and the last found transform is reused. Example: 5 buffs
    /// give side 3; i = 4 has column 2 and row 2, so (5, 0, 0) becomes (10, 0, 0).
    /// </summary>
    private void SpawnAllItemsListener()
    {
        int count = StatSystem.BuffDataManager.Instance.BuffPickupDataList.Count;
        int sqrt = Mathf.CeilToInt(Mathf.Sqrt(count));

        for (int i = 0; i < count; i++)
        {
            int x = (i % sqrt) + 1;
            int y = (i / sqrt) + 1;

            Vector3 offset = SpawnItemOffset;
            offset.x *= x;
            offset.y *= y;

            SpawnItemListener(i, SpawnReferenceOffset + offset);
        }
    }

    private void SpawnItemListener(int value)
    {
        if (TryGettingTransformTarget)
        {
            SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
        }

        // A single click places the buff one SpawnItemOffset away from the player.
        SpawnItemListener(value, SpawnReferenceOffset + SpawnItemOffset);
    }

    private void SpawnItemListener(int value, Vector3 position)
    {
        // Out-of-range indexes do nothing; null is passed as the third SpawnPickup argument.
        if (StatSystem.BuffDataManager.Instance.BuffPickupDataList != null && StatSystem.BuffDataManager.Instance.BuffPickupDataList.Count > value)
        {
            StatSystem.BuffDataManager.Instance.SpawnPickup(StatSystem.BuffDataManager.Instance.BuffPickupDataList[value],
                                                            position,
                                                            null);
        }
    }
    #endregion
}
