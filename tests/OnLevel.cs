using System;
using UnityEngine;
using Xunit;

// What the level tests read and do in the level scene: its deck, table, open card and score, ranks around a face,
// the screen's objects and labels, clicks and time going by.
static class OnLevel
{
	public static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

	public static Deck TheDeck { get { return GameObject.Find("Game/deck").GetComponent<Deck>(); } }
	public static TableWithCards Table { get { return GameObject.Find("Game/table").GetComponent<TableWithCards>(); } }
	public static Card[] Cards { get { return Table._tcc_cs._cards; } }
	/// <summary>
	/// The first of the open card values is the open card.
	/// </summary>
	public static string Open { get { return TheDeck.OpenCardsValues()[0]; } }
	public static int Score { get { return LevelModel.Instance.score; } }

	// the face "by" ranks away, round the ranks
	public static string Rank(string face, int by)
	{
		// Adding 13 keeps the index from going negative for "by" down to -13: Rank("A", -1) = (0 -
		// 1 + 13) % 13 = 12, which is "K".
		return Ranks[(Array.IndexOf(Ranks, face) + by + 13) % 13];
	}

	public static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	public static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	public static void Wait(float seconds)
	{
		// Time passes in 1/30 s frames, so Wait(1f) takes about 30 steps.
		for (float t = 0f; t < seconds; t += 1f / 30f)
			Engine.Step(1f / 30f);
	}

	public static void Click(string name)
	{
		Play.Click(name);
	}
}
