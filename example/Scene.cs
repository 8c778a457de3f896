/*
 * Builds the whole game scene from code and lets the console driver and the tests drive it. Load
 * hands the constructor to Engine.LoadScene, which first clears the engine's static state, then
 * builds, then sends Awake and Start. So every field set here, private ones through Set included,
 * is in place before any script wakes. The constructor creates the camera, the ad object, a
 * GPServices object, the UI, two levels, two weapons and four ragdoll fighters, and wires them
 * into the GameController last. Wait then moves time on in 60 Hz frames, and Status reads back
 * what is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the scene file would hold it.
/// </summary>
public class Scene
{
    public GameController game;
    public PostEffects ads;
    public GameCamera gameCamera;
    public CameraRotator cameraRotator;
    public GameObject gameUI, pauseButton, pausePanel, endPanel;
    public Text gameTimer, roundsText, killsText, countdown, winText;
    public GameObject[] levels;
    public List<GameObject> fighters = new List<GameObject>();
    public List<Weapon> weapons = new List<Weapon>();

    /// <summary>
    /// Starts the engine's stand-in afresh and loads the scene, as a launch of the game does.
    /// </summary>
    public static Scene Load()
    {
        return Engine.LoadScene(() => new Scene());
    }

    private Scene()
    {
        var camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        gameCamera = camera.AddComponent<GameCamera>();
        cameraRotator = camera.AddComponent<CameraRotator>();
        // Index 0 is the resting angle and index 1 a 10° tilt about z; the camera test selects
        // index 1 and expects z near 10.
        cameraRotator.rotationAngles = new[] { Vector3.zero, new Vector3(0, 0, 10) };
        // rotationSpeed is not public, so it is written by reflection like the other serialized
        // private fields.
        Set(cameraRotator, "rotationSpeed", 5f);
        ads = new GameObject("Ads").AddComponent<PostEffects>();
        new GameObject("GPServices").AddComponent<GPServices>();

        gameUI = Panel("GameUI");
        // These two are plain hidden objects with no CanvasGroup, so Status lists them without an
        // alpha.
        pauseButton = Hidden(new GameObject("PauseButton"));
        pausePanel = Hidden(new GameObject("PausePanel"));
        endPanel = Panel("EndPanel");
        gameTimer = Label("Timer");
        roundsText = Label("Rounds");
        killsText = Label("Kills");
        countdown = Label("Countdown");
        // The Timer writes its countdown into this same label's Text, which Status then shows
        // under the name Countdown.
        countdown.gameObject.AddComponent<Timer>();
        winText = Label("Winner");
        winText.gameObject.AddComponent<WinText>();
        // Only Level1 starts shown. LevelChanger starts at index 0, so its first ChangeLevel gives
        // (0 + 1) % 2 = 1 and swaps to Level2.
        levels = new[] { new GameObject("Level1"), Hidden(new GameObject("Level2")) };
        var levelChanger = new GameObject("LevelChanger").AddComponent<LevelChanger>();
        Set(levelChanger, "levels", levels);
        var sticks = new[] { new GameObject("Joystick").AddComponent<Stick>(), new GameObject("JoystickAim").AddComponent<Stick>() };
        for (int i = 0; i < 2; i++)
        {
            // The tag lets FindGameObjectsWithTag("Weapon") find them; the loop places them at x =
            // -4 and x = 4.
            var weapon = new GameObject("Weapon" + (i + 1)) { tag = "Weapon" };
            weapon.transform.position = new Vector3(i * 8 - 4, 0, 0);
            weapons.Add(weapon.AddComponent<Weapon>());
        }
        string[] names = { "Player", "Red", "Green", "Blue" };
        for (int i = 0; i < 4; i++)
        {
            // Positions work out to x = -6, -2, 2, 6; only index 0, the Player, gets isAI false.
            fighters.Add(Fighter(names[i], new Vector3(i * 4 - 6, 0, 0), i > 0));
        }

        game = new GameObject("GameController").AddComponent<GameController>();
        // The first fighter must be the player, because game.player takes fighters[0].
        game.player = fighters[0];
        // characters is the same List object as fighters, not a copy, so a change made through
        // either name shows in both.
        game.characters = fighters;
        game.gameEndUI = endPanel.AddComponent<GameEndUI>();
        game.androidJoystick = sticks[0];
        game.androidJoystickAim = sticks[1];
        // Set reaches the [SerializeField] private fields that the controller has no public setter
        // for.
        Set(game, "levelChanger", levelChanger);
        Set(game, "timer", countdown.GetComponent<Timer>());
        Set(game, "GameUI", gameUI.GetComponent<FadeGroup>());
        Set(game, "pauseButton", pauseButton);
        Set(game, "gameTimer", gameTimer);
        Set(game, "roundsText", roundsText);
        Set(game, "killsText", killsText);
        Set(game, "pausePanel", pausePanel);
    }

    /// <summary>
    /// A ragdoll: a root and eleven parts at a stick figure's offsets.
    /// </summary>
    private static GameObject Fighter(string name, Vector3 position, bool isAI)
    {
        // All four roots carry the Player tag, the AI fighters too.
        var root = new GameObject(name) { tag = "Player" };
        root.transform.position = position;
        var parts = root.AddComponent<CharacterParts>();
        // Each part name must match a field of CharacterParts exactly, since Set looks the field
        // up by that name. The upper arms start turned -10° and 10° about z.
        var offsets = new (string part, float x, float y, float angle)[]
        {
            ("spineUpper", 0, 1, 0), ("spineLower", 0, 0, 0), ("head", 0, 2, 0),
            ("leftHandUpper", -0.5f, 1.2f, -10), ("leftHandLower", -1, 1.2f, 0), ("rightHandUpper", 0.5f, 1.2f, 10), ("rightHandLower", 1, 1.2f, 0),
            ("leftLegUpper", -0.3f, -0.6f, 0), ("leftLegLower", -0.3f, -1.4f, 0), ("rightLegUpper", 0.3f, -0.6f, 0), ("rightLegLower", 0.3f, -1.4f, 0),
        };
        foreach (var (part, x, y, angle) in offsets)
        {
            var partObject = new GameObject(name + "." + part);
            partObject.transform.parent = root.transform;
            partObject.transform.localPosition = new Vector3(x, y, 0);
            partObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            // Parts are named like Player.head, and each gets its own Rigidbody2D, stored in the
            // CharacterParts field of the same name.
            Set(parts, part, partObject.AddComponent<Rigidbody2D>());
        }
        root.AddComponent<CharacterParams>();
        root.AddComponent<PhysicsController>();
        root.AddComponent<CharacterController>().isAI = isAI;
        root.AddComponent<CharacterWeapons>();
        // The nickname equals the object name, and Fighter(string) looks fighters up by it.
        root.AddComponent<Nickname>().nickName = name;
        return root;
    }

    private static Text Label(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }

    /// <summary>
    /// A group that fades, hidden at first.
    /// </summary>
    private static GameObject Panel(string name)
    {
        var panel = Hidden(new GameObject(name));
        // A panel starts both inactive and at alpha 0, so showing it takes SetActive(true) plus
        // UnFade. FadeGroup hides it again when a fade reaches 0.
        panel.AddComponent<CanvasGroup>().alpha = 0f;
        panel.AddComponent<FadeGroup>();
        return panel;
    }

    private static GameObject Hidden(GameObject gameObject)
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Sets a field as the scene file does, the [SerializeField] private ones too.
    /// </summary>
    private static void Set(object component, string field, object value)
    {
        // GetField returns null for an unknown name, so a misspelt field throws
        // NullReferenceException here. Private fields declared on a base class are not found
        // either.
        component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);
    }

    /// <summary>
    /// Runs frames of 1/60 s for the given time.
    /// </summary>
    public void Wait(float seconds)
    {
        // The frame count is seconds × 60, rounded: 2.9 s gives 174 frames and 0 gives none.
        // Frames last real seconds, so game time moves on only as far as Time.timeScale allows.
        for (int i = 0; i < System.Math.Round(seconds * 60); i++)
        {
            Engine.Frame(1f / 60f);
        }
    }

    public GameObject Fighter(string name)
    {
        // Gives null when no fighter has that nickname, which the console's kill command checks
        // for.
        return fighters.Find(f => f.GetComponent<Nickname>().nickName == name);
    }

    /// <summary>
    /// The game state, the time scale, the texts and panels on screen, and the fighters.
    /// </summary>
    public string Status()
    {
        // A label counts as shown only when its object is active and its text is not empty.
        var texts = new[] { gameTimer, roundsText, killsText, countdown, winText }.Where(t => t.gameObject.activeSelf && t.text != string.Empty);
        var panels = new[] { gameUI, pauseButton, pausePanel, endPanel }.Concat(levels).Where(p => p.activeSelf);
        // Physics is read from the first body found under the root as a sign for the whole
        // ragdoll. That body is spineUpper, because it is created first.
        var bodies = fighters.Select(f => f.name + (f.GetComponent<CharacterParams>().isDeath ? " dead" : string.Empty)
            + (f.GetComponentsInChildren<Rigidbody2D>()[0].simulated ? " physics on" : " physics off") + " at " + f.transform.position);
        // The time scale prints with at most two decimals, as in 0.5 or 1.
        return $"{game.currentState}, time scale {Time.timeScale:0.##}"
            + " | texts: " + string.Join(", ", texts.Select(t => t.gameObject.name + " " + t.text))
            + " | shown: " + string.Join(", ", panels.Select(p => p.name + (p.GetComponent<CanvasGroup>() is CanvasGroup g ? $" (alpha {g.alpha:0.##})" : string.Empty)))
            + " | " + string.Join(", ", bodies);
    }
}
