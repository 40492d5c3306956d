/*
 * Builds one AMF message for a remote call and turns the raw reply into an AMFResponse, reporting
 * through the success and fail events. parsePostData writes a version, one header and one body
 * that targets service.method. The header comes from values set by addCustomHeader on this
 * request, or else from static values that addGlobalHeader sets for every request. A static
 * counter numbers the response slot of each body across all requests.
 */
using Amf;
using System;
using System.IO;
using UnityEngine;

public class AMFRequest : IRequest {

	private static bool _gRequired = false;
	private static object _gHeaderData = null;
	/// <summary>
	/// Shared by all instances and increased after each serialization, so the first message gets
	/// response "/1" and the next gets "/2".
	/// </summary>
	protected static int _current = 1;
	private string _cOperation;
	private bool _cRequired = false;
	private object _cHeaderData;
	private bool _customHeader = false;
	private static string _gOperation = string.Empty;

	private string _service;
	private string _method;
	/// <summary>
	/// Written as the leading int16 of the message.
	/// </summary>
	private int _type = 3;
	private object _bodyData;
	private AMFResponse _response;

	public event OnResponseDelegate successHandler;
	public event OnResponseDelegate failHandler;

	public AMFRequest(string service, string method, object data = null)
	{
		_service = service;
		_method = method;
		_bodyData = data;

	}

	public static void addGlobalHeader(string operation, bool required, object data)
	{
		_gOperation = operation;
		_gRequired = required;
		_gHeaderData = data;
	}

	/// <summary>
	/// Once this is called, parsePostData uses these values for this request instead of the global
	/// header.
	/// </summary>
	public void addCustomHeader(string operation = "", bool required = false, object data = null)
	{
		_cOperation = operation;
		_cRequired = required;
		_cHeaderData = data;

		_customHeader = true;
	}

	public string prepareURL()
	{
		// Returns an empty string, so the caller posts to its base url unchanged.
		return string.Empty; 
	}
	public bool handleError()
	{  
		return true; 
	}

	public byte[] parsePostData()
	{
		if (_service == null || _method == null)
			throw new UnityException ("Need to define propper caller");

		MemoryStream stream = new MemoryStream ();
		AmfWriter writer = new AmfWriter (stream);

		// Exactly one header is always written. If no header was set, it carries the static
		// defaults: an empty name and a null value.
		AmfHeader header = new AmfHeader ();

		if (_customHeader) {
						header.Name = _cOperation;
						header.Required = _cRequired;
						header.Value = _cHeaderData;
				} else {
						header.Name = _gOperation;
						header.Required = _gRequired;
						header.Value = _gHeaderData;
				}
		AmfBody body = new AmfBody ();
		// Example: service "Game" and method "save" give the target "Game.save".
		body.Target = _service + "." + _method;
		body.Response = "/" + _current;
		body.Content = _bodyData;


		writer.WriteInt16 ((short)_type);
		// headers - write number
		writer.WriteInt16 ((short)1);
		// headers
		writer.Write (header);
		// body - write number
		writer.WriteInt16 ((short)1);
		// body - writer
		writer.Write (body);

		// Increased after writing, so every call to parsePostData takes a new number, even
		// repeated calls on the same request.
		_current++;

		byte[] output = stream.ToArray();
		stream.Close();

		return output;
	}

	/// <summary>
	/// Transport errors and parse exceptions both reach failHandler as a message string. Only a
	/// reply that is read fully reaches successHandler.
	/// </summary>
	public void parseResponse(byte[] data, string error)
	{
		if (error != null) {
						if (failHandler != null)
							failHandler.Invoke(error);
						return;
				}

		// The same object is reused across calls, so a second reply overwrites its fields.
		if (_response == null)
			_response = new AMFResponse ();

		try
				{
						_response.readData (data);
				} 
		catch (Exception e)
		{
			if(failHandler != null)
				failHandler.Invoke (e.Message);

						return;
				}

		if(successHandler != null)
			successHandler.Invoke (_response);
		
	}

	public string service
	{
		set { _service = value; }
		get{ return _service; }
	}

	public string method
	{
		set { _method = value; }
		get{ return _method; }
	}

	public int type
	{
		set { _type = value; }
		get { return _type; }
	}

	public AMFResponse response
	{
		set{ _response = value; }
		get{ return _response; }
	}
}
