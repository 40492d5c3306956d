/*
 * Fills six or seven slot objects with a leaderboard for one level each time the object is
 * enabled. Friends who have a high score for that level, plus the local player, are sorted and
 * given to the slots from the highest score down. Slots left over are filled from PlayerModel's
 * random friends in invite mode. Any slot still left is deactivated. The level key is LevelModel's
 * current_level minus one, and the same key is used for every hi_scores lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FriendsList : MonoBehaviour {
    private const int           MAX_SLOTS       = 7;

    public UILabel              topScores;

    public GameObject           slot_1;
    public GameObject           slot_2;
    public GameObject           slot_3;
    public GameObject           slot_4;
    public GameObject           slot_5;
    public GameObject           slot_6;
    public GameObject           slot_7;

    /// <summary>
    /// Rebuilt on every SetList call: slot_1 to slot_6 are always added and slot_7 only when
    /// assigned, so the count is 6 or 7.
    /// </summary>
    private List<GameObject>    _slots;
    private List<UserVO>        _friends;
    private Dictionary<string, UserVO> _random_friends = new Dictionary<string, UserVO>();//UserVO dictionary

    private void OnEnable() {
        SetList();
        if (topScores != null) {
            topScores.text = TextUtil.Instance.GetText("text_top");
        }
    }

    public void SetList() {
        _slots = new List<GameObject>();
        _slots.Add(slot_1);
        _slots.Add(slot_2);
        _slots.Add(slot_3);
        _slots.Add(slot_4);
        _slots.Add(slot_5);
        _slots.Add(slot_6);
        if (slot_7 != null) {
            _slots.Add(slot_7);
        }

        // For example, a current_level of 5 makes 4 the hi_scores key read below.
        int current_level   = LevelModel.Instance.current_level - 1;
        int i;
        List<UserVO> pre_friends = new List<UserVO>();
        bool is_current_player = false;
        // Only friends with a score for this level enter the ranking; is_current_player notes
        // whether the local player is already among them, so they are not added twice.
        foreach (KeyValuePair<string, UserVO> pair in PlayerModel.Instance.friends) {
            if (pair.Value.hi_scores.ContainsKey(current_level)) {
                pre_friends.Add(pair.Value);
                if(pair.Value.user_id == PlayerModel.Instance.player.user_id){
                    is_current_player = true;
                }
            }
        }
        if (!is_current_player) {
            // A missing score is written into the player's model as 0, so the OrderBy below can
            // index it, and the zero stays in PlayerModel afterwards.
            if (!PlayerModel.Instance.player.hi_scores.ContainsKey(current_level)) {
                PlayerModel.Instance.player.hi_scores[current_level] = 0;
            }
            pre_friends.Add(PlayerModel.Instance.player);
        }
        // The sort is ascending, so the loop below reads from the end; scores 300, 100 and 500
        // sort to 100, 300, 500 and slot 0 gets 500.
        _friends = pre_friends.OrderBy(o => o.hi_scores[current_level]).ToList();//SORT BY HI OF CURRENT LEVEL
        _random_friends = PlayerModel.Instance.random_friends;

        int random_iter = 0;
        
        for (i = 0; i < _slots.Count; i++) {
            FriendSlot cur_slot = _slots[i].GetComponent<FriendSlot>();
            UserVO item;
            if(i < _friends.Count){
                item = _friends[_friends.Count - (i + 1)];
                // Entries without is_friend, such as the local player, get PlayerMode instead of
                // FriendMode.
                if (item.is_friend) {
                    cur_slot.FriendMode(item, i);
                }else{
                    cur_slot.PlayerMode(item, i);
                }
            } else if(_random_friends.Count > random_iter) {
                // The key list is rebuilt for each slot, and random_iter walks it in the
                // dictionary's enumeration order, so each random friend is offered once.
                List<string> keyList = new List<string>(_random_friends.Keys);
                item = _random_friends[keyList[random_iter]];
                cur_slot.InviteMode(item,i);
                random_iter++;
            }else{
                cur_slot.Deactivate(i);
            }
        }        
    }
}
