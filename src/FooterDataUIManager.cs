/*
 * Fills footer slots with action labels, keyboard text and gamepad icons, and shows one icon per
 * connected controller. Setup remembers the last FooterData, works out whether the PC mapping is
 * in use, fills as many slots as both the data and the slots allow, and hides the rest. Controller
 * icons are built on the first Setup only. While the component is enabled, joystick connect and
 * disconnect events rerun Setup with the remembered data and rebuild the controller icons.
 */
using UnityEngine;
using UnityEngine.UI; 
using System.Collections.Generic;

public class FooterDataUIManager : AbstractDataManager
{
    [Header("Mappings")]
    public FooterUIEntityDisplay [] ActionsData;
    [Tooltip("Default is loading only mapped devices")]
    public bool ShowMappingForAllDevices = false;

    [Header("Gamepad indicators")]
    public bool ShowPCControllerIcon;
    public Transform ControllersParent;
    public FooterUIControllerDisplay ControllerPrefab;
    /// <summary>
    /// Grows as needed and is never shrunk; entries beyond the current count are hidden instead.
    /// </summary>
    public List<FooterUIControllerDisplay> ConnectedGamepads;

    public Sprite XboxControllerIcon;
    public Sprite PSControllerIcon;
    public Sprite PCControlelrIcon;

    /// <summary>
    /// Set by LoadActivePcMapping; decides whether keyboard text is shown.
    /// </summary>
    private bool _isPcMappingUsed;
    private bool _isXboxMappingUsed;

    private FooterData _lastFooterData;

    private bool _isConnectedGamepadsInitialized = false;

    void OnEnable()
    {
        InputManager.OnJoystickConnected.AddListener(ResetupFooterData);
        InputManager.OnJoystickDisconnected.AddListener(ResetupFooterData);
        
    }

    void OnDisable()
    {
        InputManager.OnJoystickConnected.RemoveListener(ResetupFooterData);
        InputManager.OnJoystickDisconnected.RemoveListener(ResetupFooterData);
    }

    public override void Setup(AbstractData data)
    {
        if (data is FooterData)
        {
            FooterData footerData = (FooterData)data;
            _lastFooterData = footerData;              

            if (footerData.Data != null && ActionsData != null)
            {
                LoadActivePcMapping();
                // For example, 3 entries and 5 slots fill slots 0 to 2 and hide slots 3 and 4.
                int minCount = footerData.Data.Length > ActionsData.Length ? ActionsData.Length : footerData.Data.Length;

                for (int i = 0; i < ActionsData.Length; i++)
                {
                    if (i < minCount)
                    {
                        string keyboardMapping = InputHelper.GetKeyboardActionString(footerData.Data[i].ActionToDisplay, footerData.Data[i].Axis, "/");
                        List<GamepadInputTypeDisplayData> xboxPsSpritePair = InputHelper.GetAllGamepadActionSprites(footerData.Data[i].ActionToDisplay, footerData.Data[i].Axis);

                        // Index 0 of the returned list goes to the Xbox image and index 1 to the
                        // PS image; a missing entry gives a null sprite and a hidden icon.
                        ActionsData[i].SetIconsAndText(footerData.Data[i].InputActionText,
                                                        keyboardMapping, 
                                                        xboxPsSpritePair.Count > 1 ? xboxPsSpritePair[1].DisplaySprite : null, 
                                                        xboxPsSpritePair.Count > 0 ? xboxPsSpritePair[0].DisplaySprite : null);

                        if (!ActionsData[i].Parent.activeSelf)
                        {
                            ActionsData[i].Parent.SetActive(true);
                        }

                        // Keyboard text never shows on console platforms.
                        ActionsData[i].SetActiveIcons(_isPcMappingUsed && !Application.isConsolePlatform,
                                                      xboxPsSpritePair.Count > 1,
                                                      xboxPsSpritePair.Count > 0);
                    }
                    else
                    {
                        ActionsData[i].Parent.SetActive(false);
                    }
                }
            }

            // After the first Setup, controller icons are refreshed only through
            // ResetupFooterData.
            if (!_isConnectedGamepadsInitialized)
            {
                SetGamepadsIcons();
                _isConnectedGamepadsInitialized = true;
            }

        }
    }

    private void ResetupFooterData(int joystickId = 0)
    {
        // Reuses the last data; before any Setup this is null, the type check in Setup then skips
        // slot filling, and only the controller icons are rebuilt.
        Setup(_lastFooterData);
        SetGamepadsIcons();
    }

    private void LoadActivePcMapping()
    {
        // Without any gamepads only the PC mapping is used.
        if (InputManager.GamepadCount > 0)
        {
            List<int> connectedPlayersJoystickIds = null;
            // With no active players every connected controller counts, just as with
            // ShowMappingForAllDevices.
            if (ShowMappingForAllDevices || PlayerReferenceManager.Instance.ActivePlayerCount == 0)
            {
                connectedPlayersJoystickIds = new List<int>(InputManager.GetConnectedControllers().Keys);
            }
            else
            {
                connectedPlayersJoystickIds = new List<int>(InputManager.GetPlayerControllers().Keys);
            }

            // Joystick id 0 is read as the PC mapping. Ids {0} give PC only, {0, 2} give PC and
            // Xbox, and {3} gives Xbox only.
            _isPcMappingUsed = connectedPlayersJoystickIds.Contains(0);
            _isXboxMappingUsed = (!_isPcMappingUsed && connectedPlayersJoystickIds.Count > 0) || connectedPlayersJoystickIds.Count > 1;

            // Check if eyerybody used gamepad in this case mapp keyboard on the first hapenss
            if (connectedPlayersJoystickIds.Count == 0)
            {
                // An empty id list forces the PC mapping on, which leaves Xbox off.
                _isPcMappingUsed = true;
                _isXboxMappingUsed = !_isPcMappingUsed && InputManager.GamepadCount > 1;
            }
        }
        else
        {
            _isPcMappingUsed = true;
            _isXboxMappingUsed = false;
        }
    }

    /// <summary>
    /// Applies the stored flags with the PS icon always off.
    /// </summary>
    private void SetActiveMapping (FooterUIEntityDisplay actionsData)
    {
        actionsData.SetActiveIcons(_isPcMappingUsed, false, _isXboxMappingUsed);
    }

    private void SetGamepadsIcons(int joystickId = 0)
    {
        // For example, 3 gamepads with the PC icon give slots 0 to 2, with slot 0 showing the PC
        // icon; without the PC icon they give 2 slots, both showing the gamepad icon.
        int gamepadsCount = InputManager.GamepadCount;

        if (ShowPCControllerIcon)
        {
            CreateGamepadsObjects(gamepadsCount);
        }
        else
        {
            // Without a PC icon, one fewer slot is created, and the loop below indexes only those slots.
            gamepadsCount = gamepadsCount - 1;
            CreateGamepadsObjects(gamepadsCount);
        }
        

        for (int i = 0; i < gamepadsCount; i++)
        {
            if (i == 0 &&  ShowPCControllerIcon)
            {
                ConnectedGamepads[i].SetIcons(PCControlelrIcon);
                ConnectedGamepads[i].SetActiveGamepad(true);
            }
            else
            {
                ConnectedGamepads[i].SetIcons(GetGamepadSprite());
                ConnectedGamepads[i].SetActiveGamepad(true);
            }
        }
    }

    /// <summary>
    /// Adds prefab clones under ControllersParent until there are count entries; when there are
    /// already enough, entries from index count on are hidden, not destroyed.
    /// </summary>
    private void CreateGamepadsObjects(int count)
    {
        if (ConnectedGamepads == null)
        {
            ConnectedGamepads = new List<FooterUIControllerDisplay>();
        }

        if (ConnectedGamepads.Count < count)
        {
            for (int i = ConnectedGamepads.Count; i < count; i++)
            {
                var clone = Instantiate(ControllerPrefab);

                clone.transform.SetParent(ControllersParent);
                // Scale is reset because SetParent keeps world scale by default.
                clone.transform.localScale = Vector2.one;
                ConnectedGamepads.Add(clone);
            }
        }
        else
        {
            for (int i = count; i < ConnectedGamepads.Count; i++)
            {
                ConnectedGamepads[i].SetActiveGamepad(false);
            }
        }
    }

    /// <summary>
    /// Returns the Xbox icon for every gamepad.
    /// </summary>
    private Sprite GetGamepadSprite()
    {
        return XboxControllerIcon;
    }
}
