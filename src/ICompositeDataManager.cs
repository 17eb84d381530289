/*
 * Adds a group level to IDataManager ID lookup, so objects are found by group and object ID; the
 * generic form returns them as T.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ICompositeDataManager : IDataManager {
	List<string> GetGroupIDs();
	List<string> GetIDs(string groupId);
	Object GetObjectByID(string groupId, string objectId);
}

public interface ICompositeDataManager<T> : ICompositeDataManager, IDataManager<T> {
	T GetByID(string groupId, string objectId);
}
