/*
 * Defines string-keyed storage of string data: callback-based save and load, a synchronous load,
 * per-key delete and full clear.
 */
using System;

public abstract class AbstractSaveLoader
{
    public abstract void Save(string key, string data, Action onDoneCallback);
    public abstract void Load(string key, Action<string> onDoneCallback);

    public abstract string ForceLoad(string key);

    public abstract void Delete(string key);
    public abstract void Clear();
}
