// The example host: does the engine's part for the game's scripts on the engine stand-in (stubs/).
// It builds the game scene or the level-builder scene in code, wired as the game's scenes wire
// them, wakes it, and runs host commands from standard input (see README). Art is a blank
// placeholder: named sprites and clips. `prefs` shows the PelreVan library alone.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using PelreVan;
using PelreVan.CryptedPlayerPrefs;
using PelreVan.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        // Invariant culture makes float.Parse in Numbers and the "0.##" formats in Show use a dot
        // as the decimal separator on any machine, so "0.5" in a layout reads as one half.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // With no argument the game scene is built; "builder" reads its layout path from args[1].
        string mode = args.Length > 0 ? args[0] : "game";
        // "prefs" returns before Engine.Begin, so no scene is built or woken, and Engine.Quit does
        // not save PlayerPrefs.
        if (mode == "prefs")
        {
            Prefs();
            return;
        }
        if (mode == "builder")
            Builder(args[1]);
        else
            Game();
        // Begin must follow the build: it sends Awake to every script already in the scene, while
        // scripts added later get Awake as they are added. Prefab scripts get none, since
        // Engine.Prefab took them out of the scene.
        Engine.Begin();
        // ReadLine gives null at end of input, which ends the loop; every line, even a failing
        // one, goes through Do.
        for (string line; (line = Console.ReadLine()) != null;)
            Do(line);
        // Quit writes PlayerPrefs to PlayerPrefs.txt in the working directory, so settings carry
        // over to the next run.
        Engine.Quit();
    }

    /// <summary>The game scene, ready for Engine.Begin.</summary>
    public static void Game()
    {
        // Prefabs are registered before any script wakes; Engine.Prefab removes them from the
        // scene list, which keeps them out of show, Find and frames.
        Prefabs();
        Camera();
        GameObject controller = Make("GameController");
        GameController game = controller.AddComponent<GameController>();
        controller.AddComponent<LevelLoader>();
        // Sounds plays through GetComponent<AudioSource>() on its own object, so the AudioSource
        // added below must sit on this same controller. Adding it after Sounds is fine, because
        // the lookup happens only when a clip plays.
        Sounds sounds = controller.AddComponent<Sounds>();
        sounds.death = new AudioClip { name = "death" };
        sounds.rain = new AudioClip { name = "rain" };
        sounds.bounce = new AudioClip { name = "bounce" };
        controller.AddComponent<AudioSource>();
        // There are two sets of four frames: the visible ones, and the colliders that Frames tags
        // and gives a GameOverDetector.
        game.frames = Frames("Frame", false);
        game.colliderframes = Frames("ColliderFrame", true);
        game.ReferenceCameraWidth = 10;
        game.offsets = new[] { 3.1f, 3.1f, 3.1f, 3.1f };
        game.startLevelWaitFrame = 30;

        // Panels made with active false stay out of GameObject.Find and FindGameObjectsWithTag,
        // and get no Start or Update until activated. The stub's searches and frames skip objects
        // that are not active in the hierarchy.
        Transform canvas = Make("Canvas").transform;
        game.mainPanel = Make("MainPanel", canvas);
        game.levelCounterText = Label("LevelCounter", game.mainPanel.transform, "1");
        game.topPanel = Make("TopPanel", canvas, false);
        game.levelText = Label("LevelText", game.topPanel.transform, "1");
        game.skip = Make("Skip", game.topPanel.transform);
        game.skipAD = Make("SkipAD", game.topPanel.transform);
        game.nextPanel = Make("NextPanel", canvas, false);
        game.buyButton = Make("BuyButton", game.nextPanel.transform);
        game.settingsPanel = Make("SettingsPanel", canvas, false);
        // The Image sits on the SoundButton object itself. The sprites carry only names, so that
        // "show" can print which one is set.
        Settings settings = Make("SoundButton", game.settingsPanel.transform).AddComponent<Settings>();
        settings.image = settings.gameObject.AddComponent<Image>();
        settings.soundON = new Sprite { name = "soundON" };
        settings.soundOFF = new Sprite { name = "soundOFF" };
        game.PassedLastLevel = Make("PassedLastLevel", canvas, false);

        Make("LevelObjects");
        Make("OldLevelObjects");
        Make("Social").AddComponent<Social>();
        MenuShareScript share = Make("ShareMenu").AddComponent<MenuShareScript>();
        // Badge starts each sprite at alpha 0, and the text color below is transparent too, so all
        // of these begin invisible; "show" prints their alpha.
        share.levelLarge = Badge("LevelLarge", share.transform);
        share.levelMiddle = Badge("LevelMiddle", share.transform);
        share.levelSmall = Badge("LevelSmall", share.transform);
        share.levelText = Make("ShareLevelText", share.transform).AddComponent<TextMesh>();
        share.levelText.color = new Color(1, 1, 1, 0);
        share.levelTextBackground = Badge("ShareTextBackground", share.transform);
        share.deadCounter = Label("DeadCounter", share.transform, "");
        ReflectionTime.MoverRotator decoration = Make("Decoration").AddComponent<ReflectionTime.MoverRotator>();
        decoration.isRotate = decoration.isMovable = true;
        decoration.rotateSpeed = 5;
        decoration.moveSpeed = 1;
        // The end point is a root object of its own, not a child of the decoration. The stub's
        // Transform drags children along when a parent's position changes, so as a child it would
        // move with the decoration.
        decoration.endPos = Make("DecorationEnd").transform;
        decoration.endPos.position = new Vector3(0, 2, 0);
    }

    /// <summary>
    /// The level-builder scene with the objects of a layout: one a line, "TAG x y scale", then a
    /// Player's start force x and y and click force, or the object's speed and a Wall's rotation;
    /// each "| x y scale speed" after it is a path point T1, T2..., its scale relative to the object.
    /// </summary>
    public static void Builder(string layout)
    {
        Prefabs();
        Camera();
        LevelSerialize builder = Make("GeneratorController").AddComponent<LevelSerialize>();
        builder.frames = Frames("Frame", false);
        builder.colliderframes = Frames("ColliderFrame", true);
        builder.ReferenceCameraWidth = 10;
        builder.offsets = new[] { 0.5f, 0.5f, 0.5f, 0.5f };
        // Blank lines are skipped, and so are lines whose very first character is '#'. A '#' after
        // leading spaces does not mark a comment.
        foreach (string line in File.ReadAllLines(layout).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
        {
            string[] points = line.Split('|');
            // The tag is the first word and must name a prefab registered by Prefabs: Player,
            // Obstacle, ScoreObject or Wall.
            string tag = points[0].Split(' ', StringSplitOptions.RemoveEmptyEntries)[0];
            // For example, "Wall 1 2 0.5 3 45" gives v = [1, 2, 0.5, 3, 45]: position (1, 2),
            // scale 0.5, speed 3 and a 45 degree turn about z.
            float[] v = Numbers(points[0].Trim().Substring(tag.Length));
            GameObject obj = Object.Instantiate((GameObject)Resources.Load("Prefabs/" + tag), null);
            // Instantiate appends "(Clone)"; renaming back to the tag lets host commands address
            // the object as Wall, Wall#2 and so on.
            obj.name = tag;
            obj.transform.position = new Vector3(v[0], v[1], 0);
            obj.transform.localScale = Vector3.one * v[2];
            // A Player needs six numbers and takes no path. "Player 0 -3 1 2 5 1.5" sets
            // StartForce (2, 5) and clickForceScale 1.5, and anything after '|' is ignored.
            if (obj.GetComponent<PlayerControl>() is PlayerControl player)
            {
                player.StartForce = new Vector2(v[3], v[4]);
                player.clickForceScale = v[5];
                continue;
            }
            // Every non-Player prefab carries a LevelObjectControl from Body, so this lookup finds
            // one; the fifth number is optional.
            obj.GetComponent<LevelObjectControl>().intervalSpeed = v[3];
            if (v.Length > 4)
                obj.transform.localRotation = Quaternion.Euler(0, 0, v[4]);
            // This snapshots the prefab's own children before any path points are added; only
            // ScoreObject has any, its sparkles s1 to s3.
            Transform[] sparkles = Enumerable.Range(0, obj.transform.childCount).Select(obj.transform.GetChild).ToArray();
            for (int i = 1; i < points.Length; i++)
            {
                float[] p = Numbers(points[i]);
                // Path point i is named T plus i and made a child first; its position is then set
                // in world terms, since the stub's positions are world positions. Each point needs
                // four numbers: "| 4 2 1 2" puts T1 at (4, 2) with scale 1 and speed 2.
                GameObject target = Make("T" + i, obj.transform);
                target.transform.position = new Vector3(p[0], p[1], 0);
                target.transform.localScale = Vector3.one * p[2];
                target.AddComponent<TargetScript>().intervalSpeed = p[3];
            }
            // The path children come first, the sparkles after them, as Serialize counts on.
            foreach (Transform sparkle in sparkles)
            {
                // Setting parent to null and back removes each sparkle and appends it to the end
                // of the child list, so the T children end up ahead of it. The world position does
                // not change.
                sparkle.parent = null;
                sparkle.parent = obj.transform;
            }
        }
    }

    /// <summary>Runs one host command and prints what it did.</summary>
    public static void Do(string line)
    {
        // An empty or all-space line has no words, so FirstOrDefault gives null and nothing is
        // printed.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.FirstOrDefault())
            {
                case null:
                    return;
                // "send NAME METHOD [ARG]": Engine.Send converts a text ARG to the method's
                // parameter type. It reports false when no method of that name takes that many
                // arguments, and that becomes an error line.
                case "send":
                    if (!Engine.Send(Named(w[1]), w[2], w.Length > 3 ? w[3] : null))
                        throw new Exception("no method " + w[2] + " on " + w[1]);
                    Console.WriteLine("sent " + w[2] + " to " + w[1]);
                    break;
                // "frames N" steps N frames; a zero or negative N steps none but still prints.
                case "frames":
                    for (int i = int.Parse(w[1]); i > 0; i--)
                        Engine.Frame();
                    Console.WriteLine("stepped " + w[1] + " frames");
                    break;
                // The press is read only during the next Engine.Frame and is then cleared.
                case "tap":
                    Engine.Press(0);
                    Console.WriteLine("mouse button 0 is down for the next frame");
                    break;
                // The name is parsed against the stub's KeyCode enum, which has only None and
                // Space.
                case "key":
                    Engine.Press(Enum.Parse<KeyCode>(w[1]));
                    Console.WriteLine(w[1] + " is down for the next frame");
                    break;
                // Each side gets the other's Collider2D. When the other has none, the argument is
                // null, and Send looks for a parameterless OnTriggerEnter2D instead. The results
                // are not checked, so a pair with no handler still prints.
                case "trigger":
                    Engine.Send(Named(w[1]), "OnTriggerEnter2D", Named(w[2]).GetComponent<Collider2D>());
                    Engine.Send(Named(w[2]), "OnTriggerEnter2D", Named(w[1]).GetComponent<Collider2D>());
                    Console.WriteLine("trigger between " + w[1] + " and " + w[2]);
                    break;
                // The Collision2D carries only the other object.
                case "collide":
                    Engine.Send(Named(w[1]), "OnCollisionEnter2D", new Collision2D { gameObject = Named(w[2]) });
                    Engine.Send(Named(w[2]), "OnCollisionEnter2D", new Collision2D { gameObject = Named(w[1]) });
                    Console.WriteLine("collision between " + w[1] + " and " + w[2]);
                    break;
                case "show":
                    // Roots are the objects with no parent; ToList snapshots the list before
                    // printing. Prefabs are absent, since they were taken out of the scene.
                    foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null).ToList())
                        Show(root.transform, "");
                    break;
                default:
                    throw new Exception("unknown command " + w[0]);
            }
        }
        catch (Exception e)
        {
            // Any failure, such as a missing word, a bad number or an unknown name, prints its
            // message, and the host reads the next line.
            Console.WriteLine("error: " + e.Message);
        }
    }

    /// <summary>The object of that name, NAME#N the N-th of them.</summary>
    public static GameObject Named(string name)
    {
        // "Wall#2" picks the second object named Wall in creation order, inactive ones included,
        // and plain "Wall" picks the first. A count past the end, or "#0", gives null from
        // ElementAtOrDefault and so raises the exception.
        string[] parts = name.Split('#');
        return Engine.Objects.Where(g => g.name == parts[0]).ElementAtOrDefault(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0)
            ?? throw new Exception("no object " + name);
    }

    static void Show(Transform t, string indent)
    {
        GameObject g = t.gameObject;
        // Only the first component found, in the order Text, TextMesh, Image, SpriteRenderer, adds
        // detail to the line.
        string extra = g.GetComponent<Text>() is Text text ? $" text \"{text.text}\" alpha {text.color.a:0.##}"
            : g.GetComponent<TextMesh>() is TextMesh mesh ? $" text \"{mesh.text}\" alpha {mesh.color.a:0.##}"
            : g.GetComponent<Image>() is Image image ? " sprite " + image.sprite?.name
            : g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite ? $" alpha {sprite.color.a:0.##}" : "";
        // This prints one line per object, with children indented two more spaces; "0.##" prints
        // 3.1 as 3.1 and 2.0 as 2.
        Console.WriteLine($"{indent}{g.name}{(g.activeSelf ? "" : " (inactive)")} at ({t.position.x:0.##}, {t.position.y:0.##}) scale {t.localScale.x:0.##} z {t.eulerAngles.z:0.#}{extra}");
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent + "  ");
    }

    // The prefabs that LevelLoader instantiates, outside the scene: control script first.
    static void Prefabs()
    {
        // ScoreObject is built first, so its rainbow script's s1 to s3 exist as inactive children
        // before it is registered.
        GameObject score = Body<LevelObjectControl>("ScoreObject");
        rainbow sparkle = score.AddComponent<rainbow>();
        sparkle.s1 = Make("s1", score.transform, false);
        sparkle.s2 = Make("s2", score.transform, false);
        sparkle.s3 = Make("s3", score.transform, false);
        // Each prefab is registered under "Prefabs/" plus its tag, the same path that Builder
        // loads.
        foreach (GameObject prefab in new[] { Body<PlayerControl>("Player"), Body<LevelObjectControl>("Obstacle"), score, Body<LevelObjectControl>("Wall") })
            Engine.Prefab("Prefabs/" + prefab.tag, prefab);
    }

    static GameObject Body<T>(string tag) where T : MonoBehaviour, new()
    {
        GameObject body = Make(tag);
        body.tag = tag;
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<Collider2D>();
        body.AddComponent<T>();
        body.AddComponent<LevelObjectDestroy>();
        return body;
    }

    static Transform Camera()
    {
        GameObject camera = Make("Main Camera");
        // The MainCamera tag is what Camera.main searches for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        return camera.transform;
    }

    // Left, right, top and bottom; as colliders the sides are SideWalls and the bottom kills.
    static Transform[] Frames(string name, bool colliders)
    {
        Transform[] frames = new[] { "Left", "Right", "Top", "Bottom" }.Select(side => Make(name + side).transform).ToArray();
        if (colliders)
        {
            foreach (Transform frame in frames)
                frame.gameObject.AddComponent<Collider2D>();
            // The indices follow the side order above: 0 is Left, 1 is Right and 3 is Bottom.
            frames[0].gameObject.tag = frames[1].gameObject.tag = "SideWalls";
            frames[3].gameObject.AddComponent<GameOverDetector>();
        }
        return frames;
    }

    /// <summary>
    /// The parent is set before the active flag. An object made inactive stays out of the scene's
    /// searches and frames, and so do all its children.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.parent = parent;
        made.SetActive(active);
        return made;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static SpriteRenderer Badge(string name, Transform parent)
    {
        SpriteRenderer badge = Make(name, parent).AddComponent<SpriteRenderer>();
        badge.color = new Color(1, 1, 1, 0);
        return badge;
    }

    /// <summary>
    /// A word that is not a number throws. In Builder that happens outside Do's catch, so it ends
    /// the program.
    /// </summary>
    static float[] Numbers(string text)
    {
        return text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
    }

    // PelreVan alone: a key and salt of its own, each type stored and read back, a delete,
    // and Encrypt / Decrypt.
    static void Prefs()
    {
        // A fresh random key and salt are made each run, so nothing here depends on the game's own
        // key. The salt's length of 8 matches the game's eight-character salt.
        string key = CAntiUtils.GenerateRandomKey(16, 32), salt = CAntiUtils.GenerateRandomKey(8, 8);
        CAntiKeys.SetPrefsKeyAndSalt(key, salt);
        Console.WriteLine("key " + key + " salt " + salt);
        CAntiPrefs.SetInt("int", 42);
        CAntiPrefs.SetString("string", "hello");
        CAntiPrefs.SetFloat("float", 1.5f);
        CAntiPrefs.SetDouble("double", Math.PI);
        Console.WriteLine($"read back: {CAntiPrefs.GetInt("int")}, {CAntiPrefs.GetString("string")}, {CAntiPrefs.GetFloat("float")}, {CAntiPrefs.GetDouble("double")}");
        // Deleting "int" leaves "string" in place, as the next line prints.
        CAntiPrefs.DeleteKey("int");
        Console.WriteLine("after DeleteKey(\"int\"), HasKey(\"int\") is " + CAntiPrefs.HasKey("int") + ", HasKey(\"string\") is " + CAntiPrefs.HasKey("string"));
        // Encrypt and Decrypt take the key and salt directly as arguments.
        string secret = CAntiUtils.Encrypt("hello", key, salt);
        Console.WriteLine("Encrypt(\"hello\") gives " + secret + ", Decrypt gives " + CAntiUtils.Decrypt(secret, key, salt));
    }
}
