/*
 * Holds the story dialog settings as a ScriptableObject that is loaded lazily from Resources and
 * reached through the static Instance. Other dialog components read their timing and text values
 * from it. GetFinalSpeakerID swaps in an alternate speaker ID once a progression flag is set.
 * GetDialogUnlockDataForID looks up unlock entries through a dictionary that is built on demand
 * from the serialized list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StoryDialogDataManager", menuName = "Data/Story Dialog/Story Dialog Data Manager")]
public class StoryDialogDataManager : ScriptableObject
{
  /// <summary>
  /// This path is passed to Resources.Load, so the asset must sit in a Resources folder under this
  /// name.
  /// </summary>
  public static string ResourcePath = "StoryDialogDataManager";

  private static StoryDialogDataManager _instance;

  [Header("Override flags")]
  public bool OverridePreventDialogs;
  public bool OverridePreventCinematics;

  /// <summary>
  /// Unity does not serialize a Dictionary, so each loaded instance starts with this null until
  /// CheckBuildDialogIDUnlockDict fills it.
  /// </summary>
  private Dictionary<string, DialogIDUnlockData> DialogIDUnlockDict;

  public bool AllowCancellingDialog = true;

  [Header("Setup Settings")]
  public float WaitForCameraTrackingSetupTime = 1.0f;

  [Header("Speaker Settings")]
  public float SpeakerImageAppearTime = 0.5f;
  public float SpeakerEmotionChangeTime = 0.25f;

  [Header("Text Writer Settings")]
  public float TextSpeed = 10.0f; // chars per sec
  public float PunctuationPause = 0.25f; // seconds on first punctuation mark
  /// <summary>
  /// Unrevealed characters are wrapped in this colour, so with zero alpha they are invisible but
  /// still take up space.
  /// </summary>
  public Color HiddenTextColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

  [Header("General Text Settings")]
  public int SuggestedMaximumLineLength = 240;

  [Header("Daniel Hologram Speaker")]
  public string DanielNormalSpeakerID = "Daniel";
  public string DanielHologramSpeakerID = "Daniel_Hologram";
  public string PresentFlagToTriggerHologram = "VoidDies1stTime";

  [Header("Dialog Triggers Galaxy")]
  public List<StoryDialogTriggerData> GalaxyEnterTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxyCellEnterTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxySectorEnterTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxyPortalActivateTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxyPortalDiscoverTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxyKeyPickupDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> GalaxySectorClearDataList = new List<StoryDialogTriggerData>();

  [Header("Dialog Triggers Enter Screen - once per tag per session")]
  public StoryDialogCustomTagList GalaxyEnemyEnterScreenDataList = new StoryDialogCustomTagList();
  public StoryDialogCustomTagList GalaxyEnemyDiedSpecificDataList = new StoryDialogCustomTagList();

  [Header("Dialog Triggers Lobby")]
  public List<StoryDialogTriggerData> LobbyEnterTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> LobbyHallwayTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> LobbyOutsideTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> LobbyShipAcceptTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> LobbyPilotAcceptTriggerDataList = new List<StoryDialogTriggerData>();

  [Header("Dialog Triggers Tutorial")]
  public List<StoryDialogTriggerData> TutorialPlayerDownTriggerDataList = new List<StoryDialogTriggerData>();
  public List<StoryDialogTriggerData> TutorialComponentSpentTriggerDataList = new List<StoryDialogTriggerData>();

  [Header("Dialog ID Unlock Data")]
  public List<DialogIDUnlockData> DialogIDUnlockData = new List<DialogIDUnlockData>();

  public static StoryDialogDataManager Instance
  {
    get
    {
      // Unity's overloaded == also treats a destroyed or unloaded asset as null, so that case
      // triggers a reload too.
      if (_instance == null)
      {
        LoadInstance();
        if (_instance == null)
        {
          // When loading fails it logs the error and returns null, and the next access tries to
          // load again.
          Debug.LogError("StoryDialogDataManager instance is null!");
        }
      }
      return _instance;
    }
  }

  private static void LoadInstance()
  {
    // A missing asset gives null. An asset of another type at this path makes the cast throw
    // InvalidCastException.
    _instance = (StoryDialogDataManager)Resources.Load(ResourcePath);
  }

  public string GetFinalSpeakerID(string speakerID)
  {
    // Only this one configured ID is ever remapped, and every other ID is returned unchanged.
    if (speakerID == DanielNormalSpeakerID)
    {
      if (AccountReferenceManager.Instance.GlobalProgressionManager.Data.HasProgressionFlag(PresentFlagToTriggerHologram))
      {
        return DanielHologramSpeakerID;
      }
    }
    return speakerID;
  }

  private void CheckBuildDialogIDUnlockDict()
  {
    // The rebuild check only compares entry counts, so an entry whose DialogID changes while the
    // count stays the same keeps its old key.
    if (DialogIDUnlockDict == null || DialogIDUnlockDict.Keys.Count != DialogIDUnlockData.Count)
    {
      if (DialogIDUnlockDict == null)
      {
        DialogIDUnlockDict = new Dictionary<string, DialogIDUnlockData>();
      }
      else
      {
        DialogIDUnlockDict.Clear();
      }
      for (int i = 0; i < DialogIDUnlockData.Count; i++)
      {
        // Add throws on a duplicate DialogID and leaves the dictionary partly filled. Its count
        // then differs from the list, so the next call tries the rebuild again.
        DialogIDUnlockDict.Add(DialogIDUnlockData[i].DialogID, DialogIDUnlockData[i]);
      }
    }
  }

  public List<UnlockData> GetDialogUnlockDataForID(string id)
  {
    CheckBuildDialogIDUnlockDict();
    DialogIDUnlockData result = null;
    // A null id makes TryGetValue throw ArgumentNullException. An unknown id returns null rather
    // than an empty list.
    if (DialogIDUnlockDict.TryGetValue(id, out result))
    {
      return result.UnlockDataList;
    }
    return null;
  }
}
