/*
 * Fits four screen-edge frames to the camera, starts a level's objects when Space is pressed, and
 * writes the tagged objects of a scene into a binary level file. Awake and Update call SetFrames
 * to keep the frame transforms on the visible edges. The first Space press launches every Player
 * through PlayerControl and gives each Obstacle, ScoreObject and Wall its waypoint path through
 * ObjectStartAnim. Serialize is static and reads the same tags into LevelData records, one per
 * object, where index 0 of each array is the object itself and later indices are its child
 * waypoints. PlayerControl fills the ScoreObjects list when no GameController is present.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
/// <summary>
/// One serialized object record; which fields are filled depends on ObjectType, as Serialize writes
/// them.
/// </summary>
[System.Serializable]
public class LevelData
{
    public enum Type
    {
        Player,
        Obstacle,
        ScoreObject,
        Wall
    };

    /// <summary>
    /// Index 0 is the object's own world position and later indices are its child waypoints in
    /// child order; pos_y, speed and scale use the same layout.
    /// </summary>
    public float[] pos_x;
    public float[] pos_y;
    /// <summary>
    /// Left null for players, which Serialize gives only positions and scale.
    /// </summary>
    public float[] speed;
    /// <summary>
    /// Waypoint entries are the child's local x scale times the parent's, so a parent at 2 and a
    /// child at 0.5 give 1.
    /// </summary>
    public float[] scale;
    /// <summary>
    /// Set only for walls, from the z component of the local rotation quaternion rather than an
    /// angle in degrees.
    /// </summary>
    public float rotation;

    /// <summary>
    /// Set only for players, copied from PlayerControl.clickForceScale and StartForce.
    /// </summary>
    public float clickForceScale;
    public float startForceX;
    public float startForceY;


    public Type ObjectType;
}
/// <summary>
/// Wraps the record list so that BinaryFormatter writes one root object per level file.
/// </summary>
[System.Serializable]
public class LevelDatas
{
    public List<LevelData> levelData = new List<LevelData>();
}
public class LevelSerialize : MonoBehaviour {

    public int Level;
    /// <summary>
    /// SetFrames indexes these as left, right, top and bottom, so it needs at least four; offsets
    /// follows the same order.
    /// </summary>
    public Transform[] frames;
    /// <summary>
    /// Placed only once, in Awake, unlike frames, which Update moves every frame.
    /// </summary>
    public Transform[] colliderframes;
    /// <summary>
    /// Score objects the player has touched; PlayerControl fills this when no GameController exists
    /// and compares its count with the stored target.
    /// </summary>
    [HideInInspector]
    public List<GameObject> ScoreObjects = new List<GameObject>();
    public float ReferenceCameraWidth;
    public float[] offsets;
    /// <summary>
    /// Cleared after the first Space press so the start sequence runs only once.
    /// </summary>
    [HideInInspector]
    public bool canStart = true;
    void Awake()
    {
        // Both sets are fitted before the first Update, so the collider frames are in place from
        // the start.
        SetFrames(frames);
        SetFrames(colliderframes);
    }
    // Update is called once per frame
    void Update () {
        // Refitted every frame to follow changes in screen size or camera position.
        SetFrames(frames);
		if(Input.GetKeyDown(KeyCode.Space) && canStart)
        {
            foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                // Each player grows to its current x scale and is then pushed by its own
                // StartForce, as PlayerControl.PlayerAnim does.
                player.GetComponent<PlayerControl>().StartPlayerObject(player.GetComponent<PlayerControl>().StartForce, player.transform.localScale.x);
            }
            // Obstacles, score objects and walls each get their waypoint path, so every one needs
            // a LevelObjectControl and T-named children that carry a TargetScript.
            foreach (GameObject Obstacle in GameObject.FindGameObjectsWithTag("Obstacle"))
            {
                ObjectStartAnim(Obstacle);
            }

            foreach (GameObject ScoreObject in GameObject.FindGameObjectsWithTag("ScoreObject"))
            {
                ObjectStartAnim(ScoreObject);
            }


            foreach (GameObject Wall in GameObject.FindGameObjectsWithTag("Wall"))
            {
                ObjectStartAnim(Wall);
            }

            canStart = false;
        }
	}
    /// <summary>
    /// Collects the object's path from its children (positions, x scales relative to the parent,
    /// and speeds), hands it to LevelObjectControl, then destroys those children. Only children
    /// named T... are the path, placed before any other; each needs a TargetScript and the object
    /// needs a LevelObjectControl.
    /// </summary>
    public void ObjectStartAnim(GameObject obj)
    {
        // A child with an empty name makes Substring throw here.
        int targets = 0;
        for (int j = 0; j < obj.transform.childCount; j++)
            if (obj.transform.GetChild(j).name.Substring(0, 1) == "T")
                targets++;
        // Slot 0 is the object itself, so two waypoints give three entries: object, child 0, child
        // 1.
        float[] pos_x = new float[targets + 1];
        pos_x[0] = obj.transform.position.x;
        for (int j = 1; j < pos_x.Length; j++)
        {
            pos_x[j] = obj.transform.GetChild(j - 1).transform.position.x;
        }
        float[] pos_y = new float[targets + 1];
        pos_y[0] = obj.transform.position.y;
        for (int j = 1; j < pos_y.Length; j++)
        {
            pos_y[j] = obj.transform.GetChild(j - 1).transform.position.y;
        }
        float[] scale = new float[targets + 1];
        scale[0] = obj.transform.localScale.x;
        for (int j = 1; j < scale.Length; j++)
        {
            // Stored as absolute scales: an object x scale of 2 and a child local x scale of 0.5
            // store 1.
            scale[j] = obj.transform.GetChild(j - 1).transform.localScale.x * obj.transform.localScale.x;
        }
        float[] speed = new float[targets + 1];
        speed[0] = obj.GetComponent<LevelObjectControl>().intervalSpeed;
        for (int j = 1; j < speed.Length; j++)
        {
            speed[j] = obj.transform.GetChild(j - 1).GetComponent<TargetScript>().intervalSpeed;
        }

        // StartObject gets the arrays before the children are removed; Destroy takes effect only
        // at the end of the frame, so GetChild(j) below still reaches each waypoint in turn.
        obj.GetComponent<LevelObjectControl>().StartObject(obj.transform.localScale.x, pos_x, pos_y, scale, speed);
        for (int j = 0; j < targets; j++)
        {
            Destroy(obj.transform.GetChild(j).gameObject);
        }
    }
    /// <summary>
    /// Places the four frames just outside the visible camera rectangle, centred on the camera
    /// along the other axis.
    /// </summary>
    void SetFrames(Transform[] frames)
    {
        // Needs a camera tagged MainCamera; the two screen corners converted to world space give
        // the visible rectangle.
        Vector2 ScreenUpperRightWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector2 ScreenLowerLeftWorldPoint = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // A visible width of 10 units with a ReferenceCameraWidth of 5 gives a scaleWidth of 2.
        float scaleWidth = (ScreenUpperRightWorldPoint - ScreenLowerLeftWorldPoint).x / ReferenceCameraWidth;
        Vector2 visibleSize = ScreenUpperRightWorldPoint - ScreenLowerLeftWorldPoint;
        // Each offset is divided by ReferenceCameraWidth and pushes its frame outward: the left
        // and bottom frames subtract it, the right and top frames add it.
        frames[0].position = new Vector3(ScreenLowerLeftWorldPoint.x - offsets[0] / ReferenceCameraWidth, Camera.main.transform.position.y, 0);
        frames[1].position = new Vector3(ScreenUpperRightWorldPoint.x + offsets[1] / ReferenceCameraWidth, Camera.main.transform.position.y, 0);
        frames[2].position = new Vector3(Camera.main.transform.position.x, ScreenUpperRightWorldPoint.y + offsets[2] / ReferenceCameraWidth, 0);
        frames[3].position = new Vector3(Camera.main.transform.position.x, ScreenLowerLeftWorldPoint.y - offsets[3] / ReferenceCameraWidth, 0);
        // The x scale is scaleWidth for all four frames; the y scale is the visible height for the
        // side frames and the visible width for the top and bottom frames.
        frames[0].localScale = new Vector3(scaleWidth, visibleSize.y, 1);
        frames[1].localScale = new Vector3(scaleWidth, visibleSize.y, 1);
        frames[2].localScale = new Vector3(scaleWidth, visibleSize.x, 1);
        frames[3].localScale = new Vector3(scaleWidth, visibleSize.x, 1);
    }
    /// <summary>
    /// Reads every object tagged Player, Obstacle, ScoreObject and Wall, in that order, and writes
    /// them as one LevelDatas file for the given level number; level 3 gives Level3.bytes.
    /// </summary>
    public static void Serialize(int Level)
    {

        BinaryFormatter bf = new BinaryFormatter();
        LevelDatas datas = new LevelDatas();
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // Players store single-entry arrays plus their click force and start force; speed stays
        // null.
        for (int i = 0; i < players.Length; i++)
        {
            LevelData levelData = new LevelData();
            levelData.ObjectType = LevelData.Type.Player;
            levelData.clickForceScale = players[i].GetComponent<PlayerControl>().clickForceScale;
            levelData.pos_x = new float[1];
            levelData.pos_x[0] = players[i].transform.position.x;
            levelData.pos_y = new float[1];
            levelData.pos_y[0] = players[i].transform.position.y;
            levelData.scale = new float[1];
            levelData.scale[0] = players[i].transform.localScale.x;
            levelData.startForceX = players[i].GetComponent<PlayerControl>().StartForce.x;
            levelData.startForceY = players[i].GetComponent<PlayerControl>().StartForce.y;

            datas.levelData.Add(levelData);
        }
        GameObject[] Obstacle = GameObject.FindGameObjectsWithTag("Obstacle");
        for (int i = 0; i < Obstacle.Length; i++)
        {
            LevelData levelData = new LevelData();
            levelData.ObjectType = LevelData.Type.Obstacle;
            // Every child counts as a waypoint here, with no check on a T... name, so each child
            // needs a TargetScript.
            levelData.pos_x = new float[Obstacle[i].transform.childCount + 1];
            levelData.pos_x[0] = Obstacle[i].transform.position.x;
            for (int j = 1; j < levelData.pos_x.Length; j++)
            {
                levelData.pos_x[j] = Obstacle[i].transform.GetChild(j - 1).transform.position.x;
            }
            levelData.pos_y = new float[Obstacle[i].transform.childCount + 1];
            levelData.pos_y[0] = Obstacle[i].transform.position.y;
            for (int j = 1; j < levelData.pos_y.Length; j++)
            {
                levelData.pos_y[j] = Obstacle[i].transform.GetChild(j - 1).transform.position.y;
            }
            levelData.speed = new float[Obstacle[i].transform.childCount + 1];
            levelData.speed[0] = Obstacle[i].GetComponent<LevelObjectControl>().intervalSpeed;
            for (int j = 1; j < levelData.speed.Length; j++)
            {
                levelData.speed[j] = Obstacle[i].transform.GetChild(j - 1).GetComponent<TargetScript>().intervalSpeed;
            }
            levelData.scale = new float[Obstacle[i].transform.childCount + 1];
            levelData.scale[0] = Obstacle[i].transform.localScale.x;
            for (int j = 1; j < levelData.scale.Length; j++)
            {
                levelData.scale[j] = Obstacle[i].transform.GetChild(j - 1).transform.localScale.x * Obstacle[i].transform.localScale.x;
            }
            datas.levelData.Add(levelData);
        }
        GameObject[] ScoreObject = GameObject.FindGameObjectsWithTag("ScoreObject");
        for (int i = 0; i < ScoreObject.Length; i++)
        {
            print(ScoreObject.Length);
            LevelData levelData = new LevelData();
            levelData.ObjectType = LevelData.Type.ScoreObject;
            // These arrays are the child count minus two long, and only T... children fill their
            // slots while the rest stay 0; with 5 children the arrays hold 3 entries and only
            // children 0 and 1 are examined.
            levelData.pos_x = new float[ScoreObject[i].transform.childCount - 2];
            levelData.pos_x[0] = ScoreObject[i].transform.position.x;
            for (int j = 1; j < levelData.pos_x.Length; j++)
            {
                if (ScoreObject[i].transform.GetChild(j - 1).name.Substring(0, 1) == "T")
                {
                    print(ScoreObject[i].transform.GetChild(j - 1).name.Substring(0, 1));
                    levelData.pos_x[j] = ScoreObject[i].transform.GetChild(j - 1).transform.position.x;                }
            }
            levelData.pos_y = new float[ScoreObject[i].transform.childCount- 2];
            levelData.pos_y[0] = ScoreObject[i].transform.position.y;
            for (int j = 1; j < levelData.pos_y.Length; j++)
            {
                if (ScoreObject[i].transform.GetChild(j - 1).name.Substring(0, 1) == "T")
                {
                    levelData.pos_y[j] = ScoreObject[i].transform.GetChild(j - 1).transform.position.y;
                }
            }
            levelData.speed = new float[ScoreObject[i].transform.childCount - 2];
            levelData.speed[0] = ScoreObject[i].GetComponent<LevelObjectControl>().intervalSpeed;
            for (int j = 1; j < levelData.speed.Length; j++)
            {
                if (ScoreObject[i].transform.GetChild(j - 1).name.Substring(0, 1) == "T")
                {
                    levelData.speed[j] = ScoreObject[i].transform.GetChild(j - 1).GetComponent<TargetScript>().intervalSpeed;
                }
            }
            levelData.scale = new float[ScoreObject[i].transform.childCount - 2];
            levelData.scale[0] = ScoreObject[i].transform.localScale.x;
            for (int j = 1; j < levelData.scale.Length; j++)
            {
                if (ScoreObject[i].transform.GetChild(j - 1).name.Substring(0, 1) == "T")
                {
                    levelData.scale[j] = ScoreObject[i].transform.GetChild(j - 1).transform.localScale.x * ScoreObject[i].transform.localScale.x;
                }
            }
            datas.levelData.Add(levelData);
        }
        GameObject[] Wall = GameObject.FindGameObjectsWithTag("Wall");
        for (int i = 0; i < Wall.Length; i++)
        {
            LevelData levelData = new LevelData();
            levelData.rotation = Wall[i].transform.localRotation.z;
            levelData.ObjectType = LevelData.Type.Wall;
            // Walls, like obstacles, take every child as a waypoint.
            levelData.pos_x = new float[Wall[i].transform.childCount + 1];
            levelData.pos_x[0] = Wall[i].transform.position.x;
            for (int j = 1; j < levelData.pos_x.Length; j++)
            {
                levelData.pos_x[j] = Wall[i].transform.GetChild(j - 1).transform.position.x;
            }
            levelData.pos_y = new float[Wall[i].transform.childCount + 1];
            levelData.pos_y[0] = Wall[i].transform.position.y;
            for (int j = 1; j < levelData.pos_y.Length; j++)
            {
                levelData.pos_y[j] = Wall[i].transform.GetChild(j - 1).transform.position.y;
            }
            levelData.speed = new float[Wall[i].transform.childCount + 1];
            levelData.speed[0] = Wall[i].GetComponent<LevelObjectControl>().intervalSpeed;
            for (int j = 1; j < levelData.speed.Length; j++)
            {
                levelData.speed[j] = Wall[i].transform.GetChild(j - 1).GetComponent<TargetScript>().intervalSpeed;
            }
            levelData.scale = new float[Wall[i].transform.childCount + 1];
            levelData.scale[0] = Wall[i].transform.localScale.x;
            for (int j = 1; j < levelData.scale.Length; j++)
            {
                levelData.scale[j] = Wall[i].transform.GetChild(j - 1).transform.localScale.x * Wall[i].transform.localScale.x;
            }
            datas.levelData.Add(levelData);
        }
        // The path is relative to the working directory, which in the editor is the project root,
        // and File.Create overwrites an existing file for the same level.
        using (FileStream file = File.Create("Assets/CHN Games/Bouncy Jump/Resources/Levels/Level" + Level.ToString() + ".bytes"))
        {
            bf.Serialize(file, datas);
            file.Close();
        }
    }
}
