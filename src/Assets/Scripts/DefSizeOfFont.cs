using UnityEngine;

// The default size of the font on this object, which Login scales to the screen.
public class DefSizeOfFont : MonoBehaviour
{
	/// <summary>
	/// 24 unless set per object in the inspector.
	/// </summary>
	public int size = 24;
}
