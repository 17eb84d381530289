// Stand-in for Spine's ExposedList<T>: a list whose backing array (Items) and Count are public.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		public T[] Items;
		public int Count;

		public ExposedList() : this(4) { }
		/// <summary>
		/// A negative capacity gives an empty array here, whereas Spine's ExposedList throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public ExposedList(int capacity) { Items = new T[Math.Max(0, capacity)]; }

		public void Add(T item)
		{
			if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
			Items[Count++] = item;
		}

		public void Clear(bool clearArray = true)
		{
			if (clearArray) Array.Clear(Items, 0, Items.Length);
			Count = 0;
		}

		public int IndexOf(T item) { return Array.IndexOf(Items, item, 0, Count); }

		public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; i++) yield return Items[i]; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
