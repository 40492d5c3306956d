/*
 * Exports the local positions of scene objects under three named containers to JSON text files in
 * the persistent data folder. Each Save method works the same way. It finds its container by name
 * and, if there is none, logs an error and writes nothing. It numbers the children from 1 in the
 * order GetComponentsInChildren returns them and overwrites one file (levels.txt, gates.txt or
 * chests.txt) holding an object with one array.
 */
using UnityEngine;
using System.IO;
using UnityEditor;

public class LevelsPlaceholdersSaver : MonoBehaviour
{
    public void SaveLevels()
    {
        // GameObject.Find returns only an active object with this exact name; an inactive
        // container counts as missing.
        var container = GameObject.Find("Levels Container");
        if (container == null) 
        {
            Debug.LogError("Cannot find container");
            return;
        }

        var j_root = new JSONObject(JSONObject.Type.ARRAY);
        // GetComponentsInChildren also includes the container itself if it has the component, and
        // by default skips inactive children.
        var lvls = container.GetComponentsInChildren<LevelPlaceholder>();
        // The number written is the position in the search order, not a value stored on the
        // object, so reordering the hierarchy renumbers the entries.
        int num = 1;
        
        foreach (var l in lvls)
        {
            var j_lvl = new JSONObject(JSONObject.Type.OBJECT);
            j_lvl.AddField("num", num);
            // Positions are relative to the parent and rounded to whole units: 12.6 becomes 13 and
            // -3.4 becomes -3.
            j_lvl.AddField("x", Mathf.RoundToInt(l.gameObject.transform.localPosition.x));
            j_lvl.AddField("y", Mathf.RoundToInt(l.gameObject.transform.localPosition.y));
            
            j_root.Add(j_lvl);
            num++;
        }
        
        var saver_json = new JSONObject(JSONObject.Type.OBJECT);
        saver_json.AddField("levels", j_root);
        
        var basePath = Application.persistentDataPath;
        var fullPath = Path.Combine(basePath, "levels.txt");
        
        // WriteAllText replaces any existing file of the same name.
        File.WriteAllText(fullPath, saver_json.print());
    }

    public void SaveGates()
    {
        var container = GameObject.Find("Gates Container");
        if (container == null) 
        {
            Debug.LogError("Cannot find container");
            return;
        }

        var j_root = new JSONObject(JSONObject.Type.ARRAY);
        var gates = container.GetComponentsInChildren<Gate>();
        int num = 1;
        
        foreach (var gate in gates)
        {
            var j_gate = new JSONObject(JSONObject.Type.OBJECT);
            j_gate.AddField("num", num);
            j_gate.AddField("x", Mathf.RoundToInt(gate.gameObject.transform.localPosition.x));
            j_gate.AddField("y", Mathf.RoundToInt(gate.gameObject.transform.localPosition.y));
            
            // Gates also store the sprite name from the UISprite on their gate object, which must
            // exist.
            var gateSprite = gate.gate.GetComponent<UISprite>();
            j_gate.AddField("sprite", gateSprite.spriteName);
            
            j_root.Add(j_gate);
            num++;
        }
        
        var saver_json = new JSONObject(JSONObject.Type.OBJECT);
        saver_json.AddField("gates", j_root);
        
        var basePath = Application.persistentDataPath;
        var fullPath = Path.Combine(basePath, "gates.txt");
        
        File.WriteAllText(fullPath, saver_json.print());
    }

    public void SaveChests()
    {
        var container = GameObject.Find("Chests Container");
        if (container == null) 
        {
            Debug.LogError("Cannot find container");
            return;
        }

        var j_root = new JSONObject(JSONObject.Type.ARRAY);
        // Chests are exported like levels, with number and rounded position only.
        var chests = container.GetComponentsInChildren<Chest>();
        int num = 1;
        
        foreach (var chest in chests)
        {
            var j_chest = new JSONObject(JSONObject.Type.OBJECT);
            j_chest.AddField("num", num);
            j_chest.AddField("x", Mathf.RoundToInt(chest.gameObject.transform.localPosition.x));
            j_chest.AddField("y", Mathf.RoundToInt(chest.gameObject.transform.localPosition.y));
            
            j_root.Add(j_chest);
            num++;
        }
        
        var saver_json = new JSONObject(JSONObject.Type.OBJECT);
        saver_json.AddField("chests", j_root);
        
        var basePath = Application.persistentDataPath;
        var fullPath = Path.Combine(basePath, "chests.txt");
        
        File.WriteAllText(fullPath, saver_json.print());
    }
}
