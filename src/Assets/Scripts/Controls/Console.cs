using System.Collections.Generic;
using UnityEngine;

// The in-game debug console on "UI Root (2D)": while enabled it shows the last lines written to it.
public class Console : MonoBehaviour
{
	public UILabel output;

	/// <summary>
	/// Static, so Write works even when no console object exists.
	/// </summary>
	private static List<string> _lines = new List<string>();

	public static void Write(string line)
	{
		_lines.Add(line);
		// Keeps the last 20 lines; the oldest drops first.
		if (_lines.Count > 20)
			_lines.RemoveAt(0);
	}

	void Update()
	{
		if (output != null)
			output.text = string.Join("\n", _lines.ToArray());
	}

	void OnDisable()
	{
		if (output != null)
			output.text = string.Empty;
	}
}
