// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
using System.Collections.Generic;

namespace Amf
{
	public class Amf3Array
	{
		public Amf3Array()
		{
			DenseArray = new List<object>();
			AssociativeArray = new Dictionary<string, object>();
		}

		public IList<object> DenseArray { get; private set; }
		public IDictionary<string, object> AssociativeArray { get; private set; }
	}
}
