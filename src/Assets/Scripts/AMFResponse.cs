/*
 * Parses an AMF reply into its version, one header and one body. If a count is above one, only the
 * first entry of that kind is read. If a count is zero, the matching field keeps its previous
 * value. Parser exceptions propagate to the caller, which is AMFRequest.parseResponse.
 */
using Amf;
using System.IO;

public class AMFResponse
{
	protected AmfHeader _header;
	protected AmfBody _body;
	protected int _type;

	public AMFResponse()
	{
	}

	public void readData(byte[] data)
	{
		MemoryStream stream = new MemoryStream (data);
		AmfParser reader = new AmfParser (stream);  
		
		_type = reader.ReadInt16 ();
		short numHeaders = reader.ReadInt16 ();
		
		if (numHeaders > 0) {
						_header = AmfHeader.Read (reader);  
				}
		short numBodies = reader.ReadInt16 ();
		
		if (numBodies > 0) {
						_body = AmfBody.Read (reader);
				}
		
		stream.Close ();
	}

	public AmfHeader header
	{
		get{ return _header; }
	}

	public AmfBody body
	{
		get{ return _body; }
	}

	public int type
	{
		get{ return _type; }
	}
}
