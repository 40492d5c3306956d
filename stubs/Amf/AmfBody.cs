// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
namespace Amf
{
	public class AmfBody
	{
		public string Target;
		public string Response;
		public object Content;

		public static AmfBody Read(AmfParser parser)
		{
			AmfBody body = new AmfBody();
			body.Target = parser.ReadUtf();
			body.Response = parser.ReadUtf();
			body.Content = parser.ReadAmf0Value(parser.ReadUInt32());
			return body;
		}
	}
}
