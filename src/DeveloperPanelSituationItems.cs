/*
 * Builds a developer panel that lists each build scene whose path contains "Situation" and loads
 * those scenes additively into the running game. A single button waits SceneSpawnDelay and loads
 * its scene at one spot beside the reference point. The spawn-all button staggers the loads and
 * lays the scenes out on a square grid, with the slider value as the cell size. After each load,
 * root objects named in GameObjectNamesToDestroyList are destroyed and the remaining roots are
 * shifted to the chosen position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utilities;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using Belvaren.Data;

public class DeveloperPanelSituationItems : DeveloperPanel
{
	[Header("Spawning Properties")]
	public RectTransform ItemButtonParent;
	public Button OptionPrefabButton;
	
	public Button SpawnAllItemsButton;
	
	public Slider SizeSlider;
	public Text SizeText;
   
	[Header("Spawn Target")]
	public Vector3 SpawnItemOffset = new Vector3(5f, 0f, 0f);
	public float InitialSpacing = 100f;
	/// <summary>
	/// Seconds before a load starts. Spawn-all multiplies it by each scene's order, so with 1
	/// second the third scene starts loading after 2 seconds.
	/// </summary>
	public float SceneSpawnDelay = 1f;
	
	[Header("Scene Modification")]
	public List<string> GameObjectNamesToDestroyList = new List<string>()
	{
		"Camera",
		"EventSystem"
	};
   
	/// <summary>
	/// The index into this array is passed directly to LoadScene as the build index.
	/// </summary>
	private string[] _sceneNames;
	
	/// <summary>
	/// Array indexes of the situation scenes in list order; spawn-all walks this list.
	/// </summary>
	private List<int> _situationSceneIndexes;
	
	public bool TryGettingTransformTarget = true;
	[HideInInspector]
	public Transform SpawnReferenceTransform;
	public Vector3 SpawnReferenceOffset
	{
		get
		{
			return SpawnReferenceTransform == null ? Vector3.zero : SpawnReferenceTransform.position;
		}
	}
   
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
	
	private void SetupItems()
	{
		int count = 0;
		
		// The listener is added before the value is set, so the first assignment also updates the
		// label when it changes the slider. The "0" format rounds, so 100.4 shows as "100".
		SizeSlider.onValueChanged.AddListener((float f) => { SizeText.text = SizeSlider.value.ToString("0"); });
		SizeSlider.value = InitialSpacing;
		
		_sceneNames = SceneNamesList.Instance.GetSceneNames();
		_situationSceneIndexes = new List<int>();

		for(int i = 0; i < _sceneNames.Length; i++)
		{
			if(_sceneNames[i].Contains("Situation"))
			{
				Button newOption = Instantiate(OptionPrefabButton);
				newOption.GetComponent<RectTransform>().SetParent(ItemButtonParent);
				
				RectTransform rect = newOption.GetComponent<RectTransform>();
				rect.SetParent(ItemButtonParent);
				rect.SetSiblingIndex(i);
				rect.localScale = Vector3.one;
				
				Button button = newOption.GetComponent<Button>();
				
				Text text = button.GetComponentInChildren<Text>();
				// Keeps the file name without folders or extension:
				// "Assets/Scenes/SituationA.unity" gives "SituationA".
				string[] components = _sceneNames[i].Split('/');
				components = components[components.Length - 1].Split('.');
				text.text = components[0];
				
				int index = i;
				
				button.onClick.AddListener
				(
					() =>
					{
						int ind = index;
						SpawnItemListener(ind, count++, SceneSpawnDelay);
					}
				);
				
				_situationSceneIndexes.Add(i);
			}
		}
		
		SpawnAllItemsButton.onClick.AddListener(SpawnAllItems);
	}
	
	private void SpawnAllItems()
	{
		if(TryGettingTransformTarget)
		{
			SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
		}
		
		float size = SizeSlider.value;
		
		int count = _situationSceneIndexes.Count;
		// Columns are the rounded-up square root. With 5 scenes there are 3 columns, and scene i
		// goes to column i%3 and row i/3, each shifted by -1 and then +0.5 cells. Scene 0 sits at
		// (-0.5,-0.5)*size and scene 4 at (0.5,0.5)*size, relative to the reference plus
		// SpawnItemOffset.
		int squareRootCount = Mathf.CeilToInt(Mathf.Sqrt(count));
		int x, y;
		
		for(int i = 0; i < count; i++)
		{
			x = (i % squareRootCount) - 1;
			y = (i / squareRootCount) - 1;
			Vector3 position = SpawnReferenceOffset + SpawnItemOffset + new Vector3(x + 0.5f, y + 0.5f) * size;
			
			SpawnItemListener(_situationSceneIndexes[i], position, SceneSpawnDelay * i);
		}
	}
	
	private void SpawnItemListener(int value, int situationIndex, float delay)
	{
		if(TryGettingTransformTarget)
		{
			SpawnReferenceTransform = DeveloperOptions.Instance.TryGetFirstPlayerTransform();
		}
		
		// Single loads sit one slider value along x from the reference plus SpawnItemOffset. With
		// the slider at 100 and the player at the origin, that gives (105,0,0).
		Vector3 start = SpawnReferenceOffset + SpawnItemOffset + new Vector3(SizeSlider.value, 0f);
		SpawnItemListener(value, start, delay);
	}
	
	private void SpawnItemListener(int value, Vector3 position, float delay)
	{
		StartCoroutine(SpawnSceneAt(value, position, delay));
	}
	
	/// <summary>
	/// Waits, starts the additive load, finds the scene slot with that build index, waits until the
	/// scene reports loaded, then destroys or moves its root objects. If no slot matches, it logs
	/// an error and stops without moving anything.
	/// </summary>
	private IEnumerator SpawnSceneAt(int sceneIndex, Vector3 relativePosition, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SceneManager.LoadScene(sceneIndex, LoadSceneMode.Additive);
		Scene scene = new Scene();
		
		int count = SceneManager.sceneCount;
		int lastIndex = -1;
		// Keeps the last match in the scene list, so when the same scene is open more than once
		// the latest added slot is the one processed.
		for(int i = 0; i < count; i++)
		{
			if(SceneManager.GetSceneAt(i).buildIndex == sceneIndex)
			{
				lastIndex = i;
			}
		}
		
		if(lastIndex != -1)
		{
			scene = SceneManager.GetSceneAt(lastIndex);
		}
		else
		{
			Debug.LogError("Scene with the build index " + sceneIndex + " not found in the active scenes");
			yield break;
		}
		
		// LoadScene completes on a later frame, so the coroutine yields each frame until the scene
		// is loaded and its roots can be read.
		while(!scene.isLoaded)
		{
			yield return null;
		}
		
		GameObject[] gos = scene.GetRootGameObjects();
		
		for(int i = 0; i < gos.Length; i++)
		{
			if(GameObjectNamesToDestroyList.Contains(gos[i].name))
			{
				Destroy(gos[i]);
			}
			else
			{
				// Only root objects are moved, so each child keeps its layout relative to its
				// root.
				gos[i].transform.position += relativePosition;
			}
		}
	}
}
