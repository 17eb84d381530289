/*
 * Helpers for Dictionary, plus a serializable key/value struct that lets a dictionary be flattened
 * to an array with ToArray and rebuilt with ToDictionary. The implicit conversion from
 * KeyValuePair is what lets ToArray add each pair directly.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtension
{
	[Serializable]
	public struct SerializableKeyValuePair<T, Q>
	{
		public T Key;
		public Q Value;
		
		public static implicit operator SerializableKeyValuePair<T, Q>(KeyValuePair<T, Q> from)
		{
			return new SerializableKeyValuePair<T, Q>()
			{
				Key = from.Key,
				Value = from.Value
			};
		}

		public override string ToString()
		{
			return "SerializableKeyValuePair " + Key + " - " + Value;
		}
	}
	
	/// <summary>
	/// Returns the stored value, first inserting a new Q() when the key is missing, so the caller
	/// can change the returned reference-type value in place.
	/// </summary>
	public static Q GetOrAdd<T, Q>(this Dictionary<T, Q> dict, T key) where Q : new()
	{
		Q val;
		if (!dict.TryGetValue(key, out val))
		{
			val = new Q();
			dict.Add(key, val);
		}

		return val;
	}

	/// <summary>
	/// Returns true only when the key was new; an existing key has its value overwritten and the
	/// method returns false.
	/// </summary>
	public static bool AddOrSet<T, Q>(this Dictionary<T, Q> dict, T key, Q value)
	{
		if (dict.ContainsKey(key))
		{
			dict[key] = value;
			return false;
		}
		else
		{
			dict.Add(key, value);
			return true;
		}
	}

	public static SerializableKeyValuePair<T,Q>[] ToArray<T, Q>(this Dictionary<T, Q> dict)
	{
		var list = new List<SerializableKeyValuePair<T, Q>>(dict.Count);
		foreach (KeyValuePair<T,Q> pair in dict)
		{
			list.Add(pair);
		}

		return list.ToArray();
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated or null key, so an array that holds the same key twice
	/// cannot be converted.
	/// </summary>
	public static Dictionary<T, Q> ToDictionary<T, Q>(this SerializableKeyValuePair<T, Q>[] array)
	{
		var dict = new Dictionary<T, Q>(array.Length);
		for (int i = 0; i < array.Length; ++i)
		{
			dict.Add(array[i].Key, array[i].Value);
		}

		return dict;
	}
}
