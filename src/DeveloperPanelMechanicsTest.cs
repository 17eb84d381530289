/*
 * Builds a developer panel that lists the prefabs of every game object theme passing the allow and
 * prohibit filters, gives each a button, and spawns prefabs through Pool.Instance near the first
 * player. SetupOnce wires the two sliders and fills _objects and the buttons. Activate refreshes
 * the player transform used as the spawn origin, and so does each single-item click when
 * TryGettingTransformTarget is set. Positions are SpawnReferenceOffset plus SpawnObjectItemOffset,
 * with OffsetSlider giving the grid spacing and CountSlider the number of copies a click makes.
 * Button i stores index i into _objects, so the two stay aligned only while _objects is not
 * rebuilt.
 */
using UnityEngine.UI;
using UnityEngine;
using Belvaren.Data.GameObjectTheme;
using System.Collections.Generic;
using Utilities;

public class DeveloperPanelMechanicsTest : DeveloperPanel
{
    #region Properties

    [Header("Weapon Spawning Properties")]
    public RectTransform ButtonParent;
    public Button OptionPrefabButton;
    public Button SpawnAllObjectsButton;
    public Button SpawnSelectedItemButton;
    public Text SpawnObjectItemText;
    public Slider CountSlider;
    public Text CountText;
    public Slider OffsetSlider;
    public Text OffsetText;

    [Header("Run-time Found Player's Transform")]
    public Transform SpawnReferenceTransform;

    /// <summary>
    /// Set to the clicked button's index; it stays -1 until any button is clicked.
    /// </summary>
    public int ObjectIndexToSpawn = -1;

    /// <summary>
    /// Position of SpawnReferenceTransform, or the world origin when no player transform was found.
    /// </summary>
    public Vector3 SpawnReferenceOffset
    {
        get
        {
            return SpawnReferenceTransform != null ? SpawnReferenceTransform.position : Vector3.zero;
        }
    }

    [Header("Spawn Target")]
    public Vector3 SpawnObjectItemOffset = new Vector3(10, 0, 0);
    public float InitialOffset = 5f;
    public int InitialCount = 1;
    public bool TryGettingTransformTarget = true;

    [Header("Filtering of object theme IDs")]
    public bool AllowAllIDs = true;
    public List<string> GameObjectThemeIDsAllowed = new List<string>();
    /// <summary>
    /// When true, GameObjectThemeIDsProhibited is never consulted and every theme that passed the
    /// allow check is added; the prohibited list only takes effect when this is false.
    /// </summary>
    public bool ProhibitAllIDs = true;
    public List<string> GameObjectThemeIDsProhibited = new List<string>();

    private List<GameObject> _objects = new List<GameObject>();

    #endregion

    #region Core

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        SetupObjects();
    }

    public override void Activate()
    {
        base.Activate();

        SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
    }

    #endregion

    #region Setup and Listeners

    private void SetupObjects()
    {
        // The listener ignores its argument and reads the slider directly; it is added before the
        // initial value is set, so that assignment updates the label too.
        OffsetSlider.onValueChanged.AddListener((f) =>
        {
            OffsetText.text = OffsetSlider.value.ToString("0");
        });

        OffsetSlider.value = InitialOffset;
        // Set explicitly because Slider raises onValueChanged only when the value changes, so an
        // initial value equal to the current one would leave the label unset.
        OffsetText.text = OffsetSlider.value.ToString("0");

        CountSlider.onValueChanged.AddListener((f) =>
        {
            CountText.text = CountSlider.value.ToString("0");
        });

        CountSlider.value = InitialCount;
        CountText.text = CountSlider.value.ToString("0");

        _objects = new List<GameObject>();

        var gameObjDataList = GameObjectThemeDataManager.Instance.GameObjectThemeDataList;

        for (int i = 0; i < gameObjDataList.Count; i++)
        {
            var obj = gameObjDataList[i];

            // A theme is skipped unless AllowAllIDs is set or its ThemeID is in the allow list.
            if (!(AllowAllIDs || GameObjectThemeIDsAllowed.Contains(obj.ThemeID)))
            {
                continue;
            }

            if (ProhibitAllIDs || !GameObjectThemeIDsProhibited.Contains(obj.ThemeID))
            {
                // Every prefab of an accepted theme is added in pair order, so button order
                // follows theme order, then pair order.
                var list = obj.GameObjectIDPairList;

                for (int j = 0; j < list.Count; j++)
                {
                    _objects.Add(list[j].GameObject);
                }
            }
        }

        for (int i = 0; i < _objects.Count; i++)
        {
            var buttonClone = Instantiate(OptionPrefabButton);

            RectTransform rectTransform = buttonClone.GetComponent<RectTransform>();
            // SetParent keeps the world transform, so the local scale is reset to one afterwards
            // to undo scaling from the parent.
            rectTransform.SetParent(ButtonParent);

            rectTransform.localScale = Vector3.one;

            Button button = buttonClone.GetComponent<Button>();
            Text text = button.GetComponentInChildren<Text>();

            text.text = _objects[i].name;

            // Copied per iteration because the lambda would otherwise capture the shared loop
            // variable, and every button would use its final value, _objects.Count.
            int index = i;
            button.onClick.AddListener(() =>
            {
                ObjectIndexToSpawn = index;
                SpawnItemListener(ObjectIndexToSpawn);
            });
        }

        SpawnAllObjectsButton.onClick.AddListener(SpawnAllItems);
    }

    #endregion

    #region Listeners

    /// <summary>
    /// Spawns one copy of each prefab in a square grid of side ceil(sqrt(count)), spaced by
    /// OffsetSlider, and reuses the last found transform instead of looking it up again. Example: 5
    /// prefabs give side 3; i = 0 lands at (-0.5, -0.5) times the spacing and i = 4 at (0.5, 0.5).
    /// </summary>
    private void SpawnAllItems()
    {
        float offset = OffsetSlider.value;
        int length = _objects.Count;

        int sqrt = Mathf.CeilToInt(Mathf.Sqrt(length));

        for (int i = 0; i < length; i++)
        {
            // Subtracting 1 here and adding 0.5 below puts column and row 0 half a spacing left of
            // and below the origin.
            int x = (i % sqrt) - 1;
            int y = (i / sqrt) - 1;

            Vector3 pos = SpawnReferenceOffset + SpawnObjectItemOffset + new Vector3(x + 0.5f, y + 0.5f) * offset;

            SpawnItemListener(i, pos);
        }
    }

    /// <summary>
    /// Spawns CountSlider copies of prefab index value in the same grid layout that SpawnAllItems
    /// uses, centred on the same origin.
    /// </summary>
    private void SpawnItemListener(int value)
    {
        if (TryGettingTransformTarget)
        {
            SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
        }

        float offset = OffsetSlider.value;
        int count = (int)CountSlider.value;

        Vector3 origin = SpawnReferenceOffset + SpawnObjectItemOffset;

        if (count > 1)
        {
            int sqrt = Mathf.CeilToInt(Mathf.Sqrt(count));

            for (int i = 0; i < count; i++)
            {
                int x = (i % sqrt) - 1;
                int y = (i / sqrt) - 1;

                Vector3 pos = origin + new Vector3(x + 0.5f, y + 0.5f) * offset;
                SpawnItemListener(value, pos);
            }
        }
        else
        {
            // A count of 0 or 1 still spawns exactly one copy, shifted along x by the spacing.
            SpawnItemListener(value, origin + new Vector3(offset, 0));
        }
    }

    private void SpawnItemListener(int value, Vector3 position)
    {
        // Indexes past the end do nothing; the prefab's transform is handed to the pool with no
        // rotation.
        if (_objects != null && _objects.Count > value)
        {
            Pool.Instance.Spawn(_objects[value].transform, position, Quaternion.identity);
        }
    }

    #endregion
}
