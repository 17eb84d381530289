/*
 * Holds named layer masks in a Resources asset and resolves them by string ID. The asset is loaded
 * lazily through Instance or PreloadInstance. Lookups go through a dictionary built from the
 * serialized Layers list, and when IDs repeat the first entry wins. A missing ID yields an empty
 * mask, or leaves a container untouched.
 */
using System.Collections.Generic;
using UnityEngine;

using Belvaren.Data.LM;

namespace Belvaren.Data.LM
{
	[CreateAssetMenu(menuName = "Manager/CommonLayerMaskDataManager", fileName = "CommonLayerMaskDataManager")]
	public class CommonLayerMaskDataManager : ScriptableObject, IDataManager<LayersData>
	{
		////////////////////////////////////////
		// VARS
		////////////////////////////////////////
		public static string ResourcePath = "CommonLayerMaskDataManager";
		/// <summary>
		/// Cached asset that stays null until a Resources load succeeds, so each Instance access
		/// retries the load and warns while the asset is missing.
		/// </summary>
		static CommonLayerMaskDataManager _instance;

		public List<LayersData> Layers = new List<LayersData> ();

		////////////////////////////////////////
		// PRIVATE VARS
		////////////////////////////////////////
		Dictionary<string, LayersData> _dictLayers = new Dictionary<string, LayersData>();

		////////////////////////////////////////
		// GETTERS/SETTERS
		////////////////////////////////////////
		public static CommonLayerMaskDataManager Instance
		{
			get
			{
				if(_instance == null)
				{
					LoadInstance();
					// Only a fresh load through Instance rebuilds the lookup here; a preloaded
					// instance gets its dictionary built later by GetByID.
					if (_instance != null) {
						_instance.CheckRebuildDictionary();
					}
				}
				if (_instance == null) {
					Debug.LogWarning ("Instance is null");
				}
				return _instance;
			}
		}

		////////////////////////////////////////
		// METHODS
		////////////////////////////////////////
		public static void PreloadInstance()
		{
			if(_instance == null)
			{
				LoadInstance();
			}
		}

		private static void LoadInstance()
		{
			_instance = Resources.Load(ResourcePath) as CommonLayerMaskDataManager;
		}

		////////////////////////////////////////
		// PRIVATE METHODS
		////////////////////////////////////////
		void CheckRebuildDictionary()
		{
			// Starts from a new dictionary, so repeated calls never keep stale entries; for a
			// duplicate ID the first entry is kept and later ones only log an error.
			_dictLayers = new Dictionary<string, LayersData>();
			for (int i = 0; i < Layers.Count; i++) 
			{
				LayersData Layer = Layers [i];
				if (_dictLayers.ContainsKey (Layer.ID)) 
				{
					Debug.LogError ("CommonLayerMaskDataManager already contains ID \"" + Layer.ID + "\"");
				}
				else 
				{
					_dictLayers.Add (Layer.ID, Layer);
				}
			}
		}

		void CheckBuildDictionary(bool force = true)
		{
			// Rebuilds when the dictionary is empty or its size differs from Layers, e.g. after
			// the list grows at runtime. Duplicate IDs keep the sizes unequal (3 entries, 2 keys),
			// so every lookup then rebuilds and logs again.
			if (_dictLayers == null ||
				_dictLayers.Keys.Count == 0 || 
				Layers.Count != _dictLayers.Keys.Count) 
			{
				if (_dictLayers == null) 
				{
					_dictLayers = new Dictionary<string, LayersData>();
				}
				else 
				{
					_dictLayers.Clear ();
					for (int i = 0; i < Layers.Count; i++) {
						LayersData Layer = Layers [i];
						if (_dictLayers.ContainsKey (Layer.ID)) {
							Debug.LogError ("Duplicate layer id " + Layer.ID);
						}
						else {
							_dictLayers.Add (Layer.ID, Layer);
						}
					}
				}
			}
		}

		#region IDataManager implementation

		/// <summary>
		/// Lists IDs in list order, duplicates included, without using the dictionary.
		/// </summary>
		public List<string> GetIDs ()
		{
			List<string> IDs = new List<string> ();

			for (int i = 0; i < Layers.Count; i++) 
			{
				IDs.Add (Layers [i].ID);
			}

			return IDs;
		}

		/// <summary>
		/// Ignores id and returns this manager itself, the asset that holds every layer.
		/// </summary>
		public Object GetObjectByID (string id)
		{
			return this;
		}

		#endregion

		////////////////////////////////////////
		// PUBLIC METHODS
		////////////////////////////////////////
		public LayersData GetByID (string id)
		{
			LayersData Layer = null;

			CheckBuildDictionary ();

			if (_dictLayers.ContainsKey (id)) {
				Layer = _dictLayers [id];
			}

			return Layer;
		}

		public LayerMask GetLayerMaskForID (string id)
		{
			LayersData Layer = GetByID (id);
			if (Layer != null) {
				return Layer.LayerMask;
			}

			// A default LayerMask has value 0, so an unknown ID matches no layers.
			return new LayerMask ();
		}

		public void SetLayerMaskForContainer (ILayerMaskContainer layermaskContainer, string id)
		{
			LayersData Layer = GetByID (id);
			// An unknown ID leaves the container's current mask unchanged.
			if (Layer != null) {
				layermaskContainer.SetLayerMask (Layer.LayerMask);
			}
		}

	}

	[System.Serializable]
	public class LayersData
	{
		public string ID;
		public LayerMask LayerMask;
	}

	[System.Serializable]
	public struct LayerMaskMessageId {
		public string ID;

		public LayerMaskMessageId(string id)
		{
			ID = id;
		}

		/// <summary>
		/// Lets an id struct be passed straight to GetByID or GetLayerMaskForID.
		/// </summary>
		public static implicit operator string (LayerMaskMessageId id) {
			return id.ID;
		}
	}

}
