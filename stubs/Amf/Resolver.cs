// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
using System.Collections.Generic;
using System.Globalization;

namespace Amf
{
	public static class Resolver
	{
		// Walks the path through bodies, objects, arrays and dictionaries; null when anything is missing.
		public static object Resolve(object root, params string[] path)
		{
			object current = root;
			if (path == null)
				return current;
			foreach (string key in path)
			{
				if (current is AmfBody)
					current = ((AmfBody)current).Content;
				if (current == null || key == null)
					return null;
				current = Step(current, key);
			}
			return current;
		}

		private static object Step(object current, string key)
		{
			object value;
			Amf3Object obj = current as Amf3Object;
			if (obj != null)
				return obj[key];
			Amf3Array array = current as Amf3Array;
			if (array != null)
			{
				if (array.AssociativeArray.TryGetValue(key, out value))
					return value;
				int index;
				if (int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < array.DenseArray.Count)
					return array.DenseArray[index];
				return null;
			}
			IDictionary<string, object> dictionary = current as IDictionary<string, object>;
			if (dictionary != null && dictionary.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
