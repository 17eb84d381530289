/*
 * Spawns the developer options prefab on a key press, optionally after a key sequence from
 * gameplay settings is entered, and disables itself once an instance exists.
 */
using Belvaren.Systems;
using UnityEngine;
using Belvaren.Data.GameplaySettings;

public class DeveloperOptionsInvoker : MonoBehaviour
{
    public GameObject DeveloperOptionsPrefab;
    public KeyCode SpawnKeyCode = KeyCode.F11;

    public bool IsUnlocked = false;
    public int CurrentPassChar = 0;

    private void Update()
    {
        // RawInstance avoids a scene search on every frame.
        if (DeveloperOptions.RawInstance != null)
        {
            enabled = false;
            return;
        }

        if (GameplaySettings.Instance.UsePassword && !IsUnlocked)
        {
            // Each correct key advances one step, and any other key resets to the start. Example
            // with the sequence A, B: A moves to 1, C resets to 0, then A and B unlock.
            if (Input.GetKeyDown(GameplaySettings.Instance.PasswordList[CurrentPassChar]))
            {
                CurrentPassChar++;
                if (CurrentPassChar >= GameplaySettings.Instance.PasswordList.Count)
                {
                    IsUnlocked = true;
                }
            }
            else if (Input.anyKeyDown)
            {
                CurrentPassChar = 0;
            }
        }
        else
        {
            if (Input.GetKeyDown(SpawnKeyCode))
            {
                Debug.LogWarning("Using Developer Options - Dev Ops - Enable");
                Instantiate(DeveloperOptionsPrefab);
                enabled = false;
            }
        }
    }
}
