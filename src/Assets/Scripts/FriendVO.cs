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
			string[] temp = hi_scores_stars.Split(',');
			string temp2 = string.Empty;
			for(int i = 0; i < temp.Length; i++)
			{
				temp2 = temp[i];
				string[] temp3 = temp2.Split('-');
				hi_scores[i] = Int32.Parse(temp3[0]);
				stars[i] = Int32.Parse(temp3[1]);
			}
		}

		Debug.Log("FILL USERVO username = " + username + " | max_level = " + max_level);
    }
}
