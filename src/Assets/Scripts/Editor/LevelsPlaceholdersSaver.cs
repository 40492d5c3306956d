using UnityEngine;
using System.IO;
using UnityEditor;

public class LevelsPlaceholdersSaver : MonoBehaviour
{
    public void SaveLevels()
    {
        var container = GameObject.Find("Levels Container");
        if (container == null) 
        {
            Debug.LogError("Cannot find container");
            return;
        }

        var j_root = new JSONObject(JSONObject.Type.ARRAY);
        var lvls = container.GetComponentsInChildren<LevelPlaceholder>();
        int num = 1;
        
        foreach (var l in lvls)
        {
            var j_lvl = new JSONObject(JSONObject.Type.OBJECT);
            j_lvl.AddField("num", num);
            j_lvl.AddField("x", Mathf.RoundToInt(l.gameObject.transform.localPosition.x));
            j_lvl.AddField("y", Mathf.RoundToInt(l.gameObject.transform.localPosition.y));
            
            j_root.Add(j_lvl);
            num++;
        }
        
        var saver_json = new JSONObject(JSONObject.Type.OBJECT);
        saver_json.AddField("levels", j_root);
        
        var basePath = Application.persistentDataPath;
        var fullPath = Path.Combine(basePath, "levels.txt");
        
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
        var lvls = container.GetComponentsInChildren<Gate>();
        int num = 1;
        
        foreach (var l in lvls)
        {
            var j_lvl = new JSONObject(JSONObject.Type.OBJECT);
            j_lvl.AddField("num", num);
            j_lvl.AddField("x", Mathf.RoundToInt(l.gameObject.transform.localPosition.x));
            j_lvl.AddField("y", Mathf.RoundToInt(l.gameObject.transform.localPosition.y));
            
            var gateSprite = l.gate.GetComponent<UISprite>();
            j_lvl.AddField("sprite", gateSprite.spriteName);
            
            j_root.Add(j_lvl);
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
        var lvls = container.GetComponentsInChildren<Chest>();
        int num = 1;
        
        foreach (var l in lvls)
        {
            var j_lvl = new JSONObject(JSONObject.Type.OBJECT);
            j_lvl.AddField("num", num);
            j_lvl.AddField("x", Mathf.RoundToInt(l.gameObject.transform.localPosition.x));
            j_lvl.AddField("y", Mathf.RoundToInt(l.gameObject.transform.localPosition.y));
            
            j_root.Add(j_lvl);
            num++;
        }
        
        var saver_json = new JSONObject(JSONObject.Type.OBJECT);
        saver_json.AddField("chests", j_root);
        
        var basePath = Application.persistentDataPath;
        var fullPath = Path.Combine(basePath, "chests.txt");
        
        File.WriteAllText(fullPath, saver_json.print());
    }
}
