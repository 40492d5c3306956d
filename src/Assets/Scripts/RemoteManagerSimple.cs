/*
 * Fetches url once per Call, posting form when it is set. It passes the response text to
 * SuccesHandler, or the error string to FailHandler.
 */
using System.Collections;
using UnityEngine;

public class RemoteManagerSimple : MonoBehaviour {

	public string url;
	/// <summary>
	/// When this is null, Call sends a GET request.
	/// </summary>
	public WWWForm form;

    public delegate void SendResponse(string response);
    
    public event SendResponse SuccesHandler;
    public event SendResponse FailHandler;


    public void Call()
    {
        StartCoroutine(GetResponse());
    }

    IEnumerator GetResponse() 
    {
        WWW res;
        if (form == null)
            res = new WWW(url);
        else
            res = new WWW(url, form);

        yield return res;

        if (res.error != null)
        {
           FailHandler(res.error);
        }
        else
        {
           SuccesHandler(res.text);
        }
    }
}
