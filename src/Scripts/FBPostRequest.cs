using UnityEngine;

// A post to send once Facebook allows it.
public class FBPostRequest
{
	public string Url;
	public WWWForm Data;

	/// <summary>
	/// Stores both references as given; neither is checked for null.
	/// </summary>
	public FBPostRequest(string url, WWWForm data)
	{
		Url = url;
		Data = data;
	}
}
