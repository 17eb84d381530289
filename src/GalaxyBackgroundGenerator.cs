/*
 * Creates the current galaxy biome's background prefab under this object once, then runs the
 * GeneratorCompositeManager on that instance and passes the caller's callback on to it. Below the
 * minimum quality level the generation step is skipped, but the callback is still invoked so the
 * caller is not left waiting. Clear destroys the instance with Destroy in play mode and
 * DestroyImmediate in the editor, then drops the reference.
 */
using System;
using UnityEngine;

public class GalaxyBackgroundGenerator : MonoBehaviour {

	[Header("Run-Time")]
	public GameObject BackgroundInstance;

	[Header("Edit-Time")]
	public string EditTimeBiomeID = "Purple";

	public void Generate(Action masterCallback = null)
	{
		if (BackgroundInstance == null)
		{
			// With isRuntime fixed at true, the prefab always comes from the runtime manager's
			// current biome, and EditTimeBiomeID is not read.
			bool isRuntime = true;
			GameObject prefab;
			if (isRuntime)
			{
				prefab = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BackgroundData.MainPrefab;
			}
			else
			{
				prefab = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(EditTimeBiomeID).BackgroundData.MainPrefab;
			}

			// An existing instance is reused on later calls; a new one is created only when the
			// reference is empty.
			BackgroundInstance = Instantiate(prefab, transform);
		}

		var qualitySettingsLevel = QualitySettings.GetQualityLevel();
		if (qualitySettingsLevel < GalaxyHexDataManager.Instance.MinQualitySettingLevelForGalaxyBackground)
		{
			if (masterCallback != null)
			{
				masterCallback();
			}
			return;
		}
		
		BackgroundInstance.GetComponent<GeneratorCompositeManager>().Generate(masterCallback);
	}

	public void Clear()
	{
		if (BackgroundInstance)
		{
			if (Application.isPlaying)
			{
				Destroy(BackgroundInstance);
			}
			else
			{
				DestroyImmediate(BackgroundInstance);
				
			}

			// Clearing the reference makes the next Generate create a fresh instance.
			BackgroundInstance = null;
		}
	}
}
