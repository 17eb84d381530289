/*
 * A ScriptableObject listing weapon parts and looking them up by ID through a lazily built
 * dictionary. Every lookup first calls CheckRebuildDictionary, which rebuilds the map when it is
 * missing or its key count no longer equals Parts.Count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/WeaponPartGroup", fileName = "WeaponPartGroup")]
public class WeaponPartGroup : ScriptableObject, IDataManager<BaseWeaponPart>
{
	public string ID;
	 
    [NonSerialized] private Dictionary<string, BaseWeaponPart> _idToPartMap;
    
    private void CheckRebuildDictionary()
    {
        // The count check catches added or removed parts, but not an ID changed in place;
        // duplicate IDs make Add throw.
        if (_idToPartMap == null || _idToPartMap.Keys.Count != Parts.Count)
        {
            _idToPartMap = new Dictionary<string, BaseWeaponPart>();

            for (int i = 0; i < Parts.Count; i++)
            {
                _idToPartMap.Add(Parts[i].ID, Parts[i]);
            }
        }
    }

    public BaseWeaponPart GetByID(string id)
    {
        CheckRebuildDictionary();
        
        BaseWeaponPart element = null;
        // Leaves element null when the ID is absent.
        _idToPartMap.TryGetValue(id, out element);
        return element;
    }

    public List<string> GetIDs()
    {
        CheckRebuildDictionary();
        return new List<string>(_idToPartMap.Keys);
    }

    public UnityEngine.Object GetObjectByID(string id)
    {
        return GetByID(id);
    }
    
	public List<BaseWeaponPart> Parts = new List<BaseWeaponPart>();
	
}
