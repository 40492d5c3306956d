/*
 * Flips the check mark on each MarkMe call and returns the new state, which starts unmarked.
 */
using UnityEngine;

public class SelectAll : MonoBehaviour {
    public GameObject   check_mark_go;

    private bool        _is_marked;

    public bool MarkMe() {
        _is_marked      = ! _is_marked;
        NGUITools.SetActive(check_mark_go, _is_marked);
        return _is_marked;
    }
}
