/*
 * Sends IRequest objects over HTTP from a coroutine and hands the reply bytes or the error back to
 * the request. A request with post data is POSTed with the stored headers; one without is fetched
 * with GET. After each reply, the game object receives an OnRemoteComplete message, and no
 * receiver is required.
 */
using System.Collections;
using UnityEngine;

public class RemoteManager : MonoBehaviour {
	public string url;

	/// <summary>
	/// Created in Awake, so AddHeader must not run before Awake. Hashtable.Add throws if a header
	/// name is added twice.
	/// </summary>
	private Hashtable _header;

	public void Awake ()
	{
		_header = new Hashtable ();
	}
	public void AddHeader (string name, string value)
	{
		_header.Add (name, value);
	}

	public void ClearHeaders ()
	{
		_header.Clear();
	}

	private IEnumerator sendRequest(IRequest request)
	{
		byte[] postData = request.parsePostData();
		WWW caller = null;

		if (postData != null) {
						caller = new WWW (url + request.prepareURL (), postData, _header);
				} else {
			caller = new WWW(url + request.prepareURL());
				}
		yield return caller;
		if (caller.error != null) {
						request.parseResponse (null, caller.error);
				} else {
						request.parseResponse (caller.bytes, null);
				}
		caller.Dispose ();
		gameObject.SendMessage ("OnRemoteComplete", null, SendMessageOptions.DontRequireReceiver);

	}

	public void Call(IRequest request)
	{
		StartCoroutine (sendRequest (request));
	}

}
