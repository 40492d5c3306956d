/*
 * Builds a dictionary, once in Start, of every scene GameObject whose name begins with "Level
 * Placeholder", keyed by that name.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelsContainer : MonoBehaviour
{

    private Dictionary<string, GameObject> levels;

    public LevelsContainer()
    {
    }

    void Start()
    {
        levels = new Dictionary<string, GameObject>();
        string obj_name = string.Empty;
        object[] world_arr = GameObject.FindSceneObjectsOfType(typeof(GameObject));
        foreach (object obj in world_arr)
        {
            GameObject go = (GameObject)obj;
            obj_name = go.name;

            if (obj_name.StartsWith("Level Placeholder"))
            {
                // Dictionary.Add throws on a duplicate key, so two placeholders with the same name
                // stop the scan.
                levels.Add(obj_name, go);
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
