/*
 * Holds the scene references and grid settings for a friend-invite popup: a slot prefab, a slot
 * container with a mask, up and down arrows and a select-all control, plus private state for the
 * popups controller, gift type, slot list and row count.
 */
using UnityEngine;
using System.Collections.Generic;

public class Invite : MonoBehaviour
{

    public GameObject pop_ups_controller_go;

    public GameObject label_txt;
    public GameObject close_btn;
    public GameObject send_btn;


    public GameObject description_txt_go;
    public GameObject friends_slots_container_go;
    public GameObject panel_mask_go;
    public GameObject arrow_up_go;
    public GameObject arrow_down_go;
    public GameObject select_all_go;

    public GameObject friend_invite_slot_pf;

    private PopUpsController _pop_ups_controller;

    private string _gift_type;

    private List<FriendInviteSlot> _friends_slotes;
    private int _rows_quantity;

    private float _start_x = -190;
    private float _start_y = 90;
    private int _slotes_per_row = 4;
    private int _slotes_per_column = 3;
    private float _row_height = 100;

}
