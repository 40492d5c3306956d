/*
 * Extends the user record with the player's level, currency and life data, reading every field
 * itself from the AMF object rather than calling the base fillData.
 */
using UnityEngine;

using Amf;
using System;

public class PlayerVO : UserVO
{
	public int current_level;
	public int life_slots;
	public int overall_stars;
	public int coins;
	public int cash;
	public int lives;
	public float cash_difference;
	public float coins_difference;
	public Texture2D avatar = null;
	
	public PlayerVO() {}
	
	protected override void fillData (Amf3Object data)
	{
		overall_stars = 0;
		
		user_id = (string)data["userId"];
		username = (string)data["username"];
		photo_Path = (string)data["photoPath"];
		// The fixed sample photo URL is treated as no photo.
		if(photo_Path == "http://sample.pic")
			photo_Path = string.Empty;
		the_value = (int)data["value"];
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];
		hi_scores_stars = (string)data["highScores"];
		// max_level and current_level are both raised to at least 1.
		if(max_level < 1)
			max_level = 1;
		
		var stars_str = hi_scores_stars.Split(',');

		string score_entry = string.Empty;
		
		// Pairs are parsed only when highScores has more than one character, and their stars are
		// summed, so 500-3,200-1 gives overall_stars 4.
		if(hi_scores_stars.Length > 1)
			for(int i = 0; i < stars_str.Length; i++)
			{
				score_entry = stars_str[i];
				var hi_scores_stars_ar = score_entry.Split('-');
				
				hi_scores[i] = int.Parse(hi_scores_stars_ar[0]);
				stars[i] = int.Parse(hi_scores_stars_ar[1]);
				overall_stars += int.Parse(hi_scores_stars_ar[1]);
			}
		
		current_level = (int)data["currentLevel"];
		if(current_level < 1)
			current_level = 1;
	
		coins = (int)data["coins"];
		cash = (int)data["cash"];
	}
}
