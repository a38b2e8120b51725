// Stand-in for UnityScript's runtime (UnityScript.Lang): the growable Array and the length helper
// that the converted scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();

		public Array() { }

		/// <summary>A built-in array's elements; null gives an empty Array.</summary>
		public static implicit operator Array(System.Array builtin)
		{
			var result = new Array();
			if (builtin != null) foreach (var item in builtin) result.Add(item);
			return result;
		}

		public void Add(object item) => items.Add(item);

		/// <summary>A built-in array of the given element type.</summary>
		public System.Array ToBuiltin(System.Type type)
		{
			var result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
			return result;
		}

		public IEnumerator GetEnumerator() => new List<object>(items).GetEnumerator();
	}

	public static class Extensions
	{
		public static int get_length(System.Array array) => array.Length;
	}
}
