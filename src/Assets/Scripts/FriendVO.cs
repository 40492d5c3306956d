/*
 * Fills a UserVO from a friend's AMF data and marks is_friend. Score and max level use TryParse,
 * which leaves 0 on bad input.
 */
using Amf;
using System;
using UnityEngine;

public class FriendVO : UserVO
{
    protected override void fillData(Amf3Object data)
    {
        is_friend = true;

        user_id = (string)data["userId"];
        username = (string)data["username"];
        photo_Path = (string)data["photoPath"];
		int.TryParse(data["overallScore"].ToString(), out overall_score);
		int.TryParse(data["maxLevel"].ToString(), out max_level);
		hi_scores_stars = data["highScores"].ToString();

		if(!String.IsNullOrEmpty(hi_scores_stars))
		{
			// highScores holds comma-separated score-stars pairs; "1200-3,800-2" gives
			// hi_scores[0]=1200, stars[0]=3, hi_scores[1]=800, stars[1]=2.
			string[] scoreEntries = hi_scores_stars.Split(',');
			string scoreEntry = string.Empty;
			for(int i = 0; i < scoreEntries.Length; i++)
			{
				scoreEntry = scoreEntries[i];
				string[] scoreAndStars = scoreEntry.Split('-');
				hi_scores[i] = Int32.Parse(scoreAndStars[0]);
				stars[i] = Int32.Parse(scoreAndStars[1]);
			}
		}

		Debug.Log("FILL USERVO username = " + username + " | max_level = " + max_level);
    }
}
