// What RemoteManager.Call sends: the body (null for a GET), the URL's suffix, then the answer or the error.
public interface IRequest
{
	byte[] parsePostData();
	string prepareURL();
	void parseResponse(byte[] data, string error);
	bool handleError();
}
