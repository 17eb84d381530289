/*
 * Developer panel that turns the weapon system prefabs in ItemDataManager into buttons and spawns
 * them as pickups near a reference transform, normally the first player. SetupOnce builds one
 * button per weapon in each group that passes the keyword filter, plus a handler that lays out
 * every weapon in a grid. Update adds keyboard shortcuts for single weapons. Every spawn path ends
 * in the two-argument SpawnWeaponItemListener.
 */
using StatSystem;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DeveloperPanelWeaponItems : DeveloperPanel
{
    [System.Serializable]
    public struct CustomWeaponShortcut
    {
        public KeyCode Key;
        public WeaponId ID;
    }

    [Header("Weapon Spawning Properties")]
    public RectTransform WeaponButtonParent;
    public Button OptionPrefabButton;

    public Button SpawnAllWeaponsButton;

    public Button SpawnWeaponItemButton;

    public Text SpawnWeaponItemText;
    [Header("Spawn Target")]
    public Vector3 SpawnWeaponItemOffset = new Vector3(5f, 0f, 0f);


    [Header("NoSpawn Filter Settings")]
    public bool UseSkipGroupKeywords = true;
    /// <summary>
    /// Each entry is matched as a substring of the lowercased group ID, so an entry only matches if
    /// it is written in lowercase.
    /// </summary>
    public List<string> SkipGroupKeywordList = new List<string>() { "enemy" };


    public bool TryGettingTransformTarget = true;
    public Transform SpawnReferenceTransform;
    /// <summary>
    /// This returns the reference transform's world position, or the origin when no transform is
    /// set; it is not an offset.
    /// </summary>
    public Vector3 SpawnReferenceOffset
    {
        get => SpawnReferenceTransform == null ? Vector3.zero : SpawnReferenceTransform.position;
    }

    [Header("Custom")]
    public CustomWeaponShortcut[] CustomShortcuts;

    private void Update()
    {
        if (CustomShortcuts != null)
        {
            for (int i = 0; i < CustomShortcuts.Length; i++)
            {
                if (Input.GetKeyDown(CustomShortcuts[i].Key))
                {
                    SpawnWeaponItemListener((string)CustomShortcuts[i].ID);
                }
            }
        }
    }

    public override void Activate()
    {
        base.Activate();
        // Refreshed on each activation so that spawns follow the current first player.
        SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
    }

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        SetupWeapons();
    }

    private bool IsGroupNameValid(string name)
    {
        if (UseSkipGroupKeywords)
        {
            string nameLower = name.ToLower();
            for (int i = 0; i < SkipGroupKeywordList.Count; i++)
            {
                if (nameLower.Contains(SkipGroupKeywordList[i]))
                    return false;
            }
        }
        return true;
    }

    private void SetupWeapons()
    {
        List<WeaponSystemGroupData> groupList = ItemDataManager.Instance.WeaponSystemPrefabsGroupList;

        for (int i = 0; i < groupList.Count; i++)
        {
            WeaponSystemGroupData group = groupList[i];

            if (!IsGroupNameValid(group.ID))
                continue;

            for (int j = 0; j < group.WeaponSystemPrefabsList.Count; j++)
            {
                Button cachedButton = Instantiate(OptionPrefabButton);

                RectTransform cachedRect = cachedButton.GetComponent<RectTransform>();
                // SetParent keeps the world scale by default, which changes the local scale under
                // a scaled canvas; the next line forces it back to one.
                cachedRect.SetParent(WeaponButtonParent);
                cachedRect.localScale = Vector3.one;

                Button button = cachedButton.GetComponent<Button>();

                Text buttonText = button.GetComponentInChildren<Text>();
                buttonText.text = group.WeaponSystemPrefabsList[j].ID;

                // Copied into a per-iteration local so that each click handler spawns its own
                // weapon instead of whatever j holds after the loop ends.
                string weaponID = group.WeaponSystemPrefabsList[j].ID;

                button.onClick.AddListener(() => SpawnWeaponItemListener(weaponID));
            }
        }

        SpawnAllWeaponsButton.onClick.AddListener(SpawnAllWeaponItems);
    }

    private void SpawnAllWeaponItems()
    {
        List<WeaponSystemGroupData> groupList = ItemDataManager.Instance.WeaponSystemPrefabsGroupList;

        int totalWeaponCount = 0;
        for (int i = 0; i < groupList.Count; i++)
        {
            totalWeaponCount += groupList[i].WeaponSystemPrefabsList.Count;
        }

        // Side length of a roughly square grid: 10 weapons give ceil(sqrt(10)) = 4 columns. The
        // total also counts groups that the filter skips below.
        int halfWeaponCount = Mathf.CeilToInt(Mathf.Sqrt(totalWeaponCount));

        int spawnCount = 0;
        for (int i = 0; i < groupList.Count; i++)
        {
            WeaponSystemGroupData group = groupList[i];

            if (!IsGroupNameValid(group.ID))
                continue;

            for (int j = 0; j < group.WeaponSystemPrefabsList.Count; j++)
            {
                string weaponID = group.WeaponSystemPrefabsList[j].ID;

                // Indices start at 1, so nothing lands on the reference point. With 4 columns,
                // spawnCount 5 gives column 2 and row 2, so the offset is (SpawnWeaponItemOffset.x
                // * 2, SpawnWeaponItemOffset.y * 2).
                int columnIndex = (spawnCount % halfWeaponCount) + 1;
                int rowIndex = (spawnCount / halfWeaponCount) + 1;

                Vector3 offset = SpawnWeaponItemOffset;
                offset.x *= columnIndex;
                offset.y *= rowIndex;

                // Uses SpawnReferenceTransform as Activate or the last single spawn left it; this
                // path does not refresh it.
                SpawnWeaponItemListener(weaponID, SpawnReferenceOffset + offset);
                spawnCount++;
            }
        }
    }

    private void SpawnWeaponItemListener(string weaponID)
    {
        // When this is enabled, each single spawn re-fetches the first player's transform, so the
        // item appears wherever that player is now.
        if (TryGettingTransformTarget)
        {
            SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
        }
        SpawnWeaponItemListener(weaponID, SpawnReferenceOffset + SpawnWeaponItemOffset);
    }

    private void SpawnWeaponItemListener(string weaponID, Vector3 position)
    {
        // Unknown IDs are ignored without a message. A known ID instantiates a fresh copy of its
        // prefab, which SpawnPickup places at position.
        if (ItemDataManager.Instance.WeaponSystemPrefabsGroupList != null && ItemDataManager.Instance.GetByID(weaponID) != null)
        {
            ItemDataManager.Instance.SpawnPickup(Instantiate(ItemDataManager.Instance.GetWeaponSystemPrefabByID(weaponID, true)), position);
        }
    }
}
