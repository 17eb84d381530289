/*
 * Lookup by string ID: list IDs, fetch a Unity Object, or typed T.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IDataManager {
	List<string> GetIDs();
	Object GetObjectByID(string id);
}

public interface IDataManager<T> : IDataManager {
	T GetByID(string id);
}
