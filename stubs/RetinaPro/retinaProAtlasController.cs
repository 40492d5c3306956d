// Stand-in for Retina Pro's atlas controller: the name of the device's resolution (its folder of images), from the screen.
// An Android device is named by the resolution nearest its short side: "android640", "android800" or "android1200"
// (halfway goes to the larger); the screen comes from the engine's settings (1280x800 → "android800").
using System;
using UnityEngine;

public static class retinaProAtlasController
{
	public static string realDeviceName
	{
		get
		{
			int side = Math.Min(Screen.width, Screen.height), best = 640;
			foreach (int size in new[] { 800, 1200 })
				if (Math.Abs(side - size) <= Math.Abs(side - best))
					best = size;
			return "android" + best;
		}
	}
}
