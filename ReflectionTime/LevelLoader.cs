/*
 * Builds a level from a binary-serialized LevelDatas held in the TextAsset
 * Resources/Levels/Level<n>. It creates one prefab per entry under "LevelObjects", each starting
 * at zero scale while PlayerControl or LevelObjectControl takes over with the stored positions,
 * scales and speeds. It also tracks the "leveld" pref, and when no asset exists it shows the
 * passed-last-level screen.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
public class LevelLoader : MonoBehaviour {

    
    public void Load(int level)
    {
        // leveld becomes level + 1 only when it is unset or equals level. With leveld 0, Load(3)
        // stores 4 and Load(4) then stores 5, while a later Load(2) keeps 5.
        if (PlayerPrefs.GetInt("leveld") == level ||
            PlayerPrefs.GetInt("leveld") == 0)
            PlayerPrefs.SetInt("leveld", level + 1);


        TextAsset levelAsset = Resources.Load("Levels/Level" + level.ToString()) as TextAsset;
        BinaryFormatter bf = new BinaryFormatter();
        Stream stream;
        // A missing level resource leaves levelAsset null and throws here; that is treated as the end
        // of the levels. The counter goes back one and the passed-last-level screen shows.
        try {
             stream = new MemoryStream(levelAsset.bytes);
        }
        catch {
            GameObject.Find("GameController").GetComponent<GameController>().PassedLastLevel.SetActive(true);
            PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("maxlevel", PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel") - 1);
            return; }
        LevelDatas datas = bf.Deserialize(stream) as LevelDatas;
        Transform objects = GameObject.Find("LevelObjects").transform;
        // Set here too, so any caller of Load gets PLAYING once the level asset is found.
        GameController.CurrentState = GameController.States.PLAYING;
        foreach (LevelData data in datas.levelData)
        {
            switch (data.ObjectType)
            {
                case LevelData.Type.Player:
                    Transform player = Instantiate((GameObject)Resources.Load("Prefabs/Player"), objects).transform;
                    // The player uses only the first entry of pos_x, pos_y and scale.
                    player.GetComponent<PlayerControl>().StartPlayerObject(new Vector2(data.startForceX, data.startForceY), data.scale[0]);
                    player.GetComponent<PlayerControl>().clickForceScale = data.clickForceScale;
                    player.position = new Vector3(data.pos_x[0], data.pos_y[0], 0);
                    player.localScale = Vector3.zero;
                    break;
                case LevelData.Type.Obstacle:
                    Transform obst = Instantiate((GameObject)Resources.Load("Prefabs/Obstacle"), objects).transform;
                    obst.position = new Vector3(data.pos_x[0], data.pos_y[0], 0);
                    // Non-player objects get the whole path arrays, whose entry 0 matches the
                    // start position and first target scale.
                    obst.GetComponent<LevelObjectControl>().StartObject(data.scale[0], data.pos_x, data.pos_y, data.scale, data.speed);
                    obst.localScale = Vector3.zero;
                    break;
                case LevelData.Type.ScoreObject:
                    Transform scoreObj = Instantiate((GameObject)Resources.Load("Prefabs/ScoreObject"), objects).transform;
                    scoreObj.position = new Vector3(data.pos_x[0], data.pos_y[0], 0);
                    scoreObj.GetComponent<LevelObjectControl>().StartObject(data.scale[0], data.pos_x, data.pos_y, data.scale, data.speed);
                    scoreObj.localScale = Vector3.zero;
                    break;
                case LevelData.Type.Wall:
                    Transform wall = Instantiate((GameObject)Resources.Load("Prefabs/Wall"), objects).transform;
                    wall.position = new Vector3(data.pos_x[0], data.pos_y[0], 0);
                    wall.localRotation = Quaternion.Euler(0, 0, data.rotation * 115); 
                    wall.GetComponent<LevelObjectControl>().StartObject(data.scale[0], data.pos_x, data.pos_y, data.scale, data.speed);
                    wall.localScale = Vector3.zero;
                    break;
            }
        }
    }
}
