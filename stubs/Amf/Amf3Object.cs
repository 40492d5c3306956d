// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
using System.Collections.Generic;

namespace Amf
{
	// Anonymous (dynamic) AMF3 object; typed objects read from the wire land here too, members only.
	public class Amf3Object
	{
		public Amf3Object()
		{
			Properties = new Dictionary<string, object>();
		}

		public IDictionary<string, object> Properties { get; private set; }

		public object this[string key]
		{
			get
			{
				object value;
				return key != null && Properties.TryGetValue(key, out value) ? value : null;
			}
			set { Properties[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return key != null && Properties.ContainsKey(key);
		}
	}
}
