using UnityEngine;

// The card-rank rules of tri-peaks: a table card goes on an open card one rank above or below it, the ranks
// wrap round (K and A are neighbours) and a joker goes on anything and takes anything. Faces are the sprite
// names of CardFace: "A", "2" ... "10", "J", "Q", "K", and "JO" for the joker.
public class CardOperations
{
	public const string JOKER = "JO";

	private static readonly string[] FACES = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};

	// Can table_face be played on open_face? An empty face (an empty slot) takes nothing.
	public bool CompareCards(string open_face, string table_face)
	{
		if(string.IsNullOrEmpty(open_face) || string.IsNullOrEmpty(table_face))
		{
			return false;
		}
		if(open_face == JOKER || table_face == JOKER)
		{
			return true;
		}
		int open_rank = IntForFace(open_face);
		int table_rank = IntForFace(table_face);
		if(open_rank < 1 || table_rank < 1)
		{
			return false;
		}
		int distance = Mathf.Abs(open_rank - table_rank);
		return distance == 1 || distance == FACES.Length - 1;
	}

	// n random suits: 0 pik, 1 trefl, 2 karo, 3 kier (CardFace.ApplyColor)
	public int[] generateRandomColors(int quantity)
	{
		int[] colors = new int[Mathf.Max(quantity, 0)];
		for(int i = 0; i < colors.Length; i++)
		{
			colors[i] = Random.Range(0, 4);
		}
		return colors;
	}

	// n random ranks A..K
	public string[] generateRandomFaces(int quantity)
	{
		string[] faces = new string[Mathf.Max(quantity, 0)];
		for(int i = 0; i < faces.Length; i++)
		{
			faces[i] = FACES[Random.Range(0, FACES.Length)];
		}
		return faces;
	}

	// The rank of a face, "A" = 1 ... "K" = 13; 0 for the joker or anything else.
	public int IntForFace(string face)
	{
		for(int i = 0; i < FACES.Length; i++)
		{
			if(FACES[i] == face)
			{
				return i + 1;
			}
		}
		return 0;
	}
}
