/*
 * Lists every prefab in PassiveAbilityDataManager.PassiveAbilityPrefabList as a button and spawns
 * the chosen passive ability as a pickup near the first player. Button i spawns list index i
 * through SpawnItemListener, which refreshes the player transform when TryGettingTransformTarget
 * is set. The spawn-all button places each entry along a line from that transform. Every path ends
 * in the two-argument overload, which bounds-checks the index before calling SpawnPickup.
 */
using StatSystem;
using UnityEngine;
using UnityEngine.UI;

public class DeveloperPanelPassiveAbilityItems : DeveloperPanel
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
    /// <summary>
    /// Set to the clicked button's index; it stays -1 until a button is clicked.
    /// </summary>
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
        var passiveDataManager = PassiveAbilityDataManager.Instance;

        var list = passiveDataManager.PassiveAbilityPrefabList;

        // Buttons are created in list order and labelled with each entry's ID, so a button's
        // captured index matches its list position.
        for (int i = 0; i < list.Count; i++)
        {
            var clone = Instantiate(OptionPrefabButton);
            clone.GetComponent<RectTransform>().SetParent(ItemButtonParent);

            RectTransform rectTransform = clone.GetComponent<RectTransform>();
            rectTransform.SetParent(ItemButtonParent);

            // Reset after parenting because SetParent keeps the world scale, which would otherwise
            // rescale the clone under its parent.
            rectTransform.localScale = Vector3.one;

            Button button = clone.GetComponent<Button>();
            Text text = button.GetComponentInChildren<Text>();

            text.text = list[i].ID;

            // Copied so each closure keeps its own index instead of the loop variable's final
            // value.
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
    /// Places entry i at (i + 1) times SpawnItemOffset on every axis, so the entries form one line;
    /// with the default (5, 0, 0), entry 2 lands 15 units along x. The stored transform is reused
    /// without a fresh lookup.
    /// </summary>
    private void SpawnAllItemsListener()
    {
        var passiveDataManager = PassiveAbilityDataManager.Instance;

        var list = passiveDataManager.PassiveAbilityPrefabList;

        for (int i = 0; i < list.Count; i++)
        {
            Vector3 offset = SpawnItemOffset;

            offset.x *= (1 + i);
            offset.y *= (1 + i);
            offset.z *= (1 + i);

            SpawnItemListener(i, SpawnReferenceOffset + offset);
        }
    }

    private void SpawnItemListener(int value)
    {
        if (TryGettingTransformTarget)
        {
            SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
        }

        // A single click places the ability one SpawnItemOffset away from the player.
        SpawnItemListener(value, SpawnReferenceOffset + SpawnItemOffset);
    }

    private void SpawnItemListener(int value, Vector3 position)
    {
        var passiveDataManager = PassiveAbilityDataManager.Instance;

        // Indexes at or past the list count do nothing; null is passed as the last argument to
        // SpawnPickup.
        if (passiveDataManager.PassiveAbilityPrefabList != null && passiveDataManager.PassiveAbilityPrefabList.Count > value)
        {
            passiveDataManager.SpawnPickup(passiveDataManager.PassiveAbilityPrefabList[value],
                                           position,
                                           null);
        }
    }
    #endregion
}
