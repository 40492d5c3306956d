// Stand-in for the AMF library the game used: AMF0 envelopes with AMF3 values, written from the game's calls.
namespace Amf
{
	public class AmfHeader
	{
		public string Name;
		public bool Required;
		public object Value;

		public static AmfHeader Read(AmfParser parser)
		{
			AmfHeader header = new AmfHeader();
			header.Name = parser.ReadUtf();
			header.Required = parser.ReadByte() != 0;
			header.Value = parser.ReadAmf0Value(parser.ReadUInt32());
			return header;
		}
	}
}
