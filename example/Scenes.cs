/*
 * Builds the objects of each scene by name when the engine loads it, and sets the fields that the
 * scripts would get from their inspector settings. The menu scenes get a message text and a
 * SplashMEnu. Each level gets a tagged camera that holds the BoardManager, the texts, sliders and
 * buttons that the board looks up by name, and prefabs for the tile and its effects. The levels
 * chain through nextLevel: 02Level0, then LevelScore, then LevelTime, then LevelCredits, whose
 * menu goes to 01Splash.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes that the scripts load by name, with every object that they look up. The
/// inspector settings of each level are set here.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Set before anything is built, so it is also set to an unknown name; that leaves an empty
    /// scene and an error line.
    /// </summary>
    public static string Current;
    /// <summary>
    /// The word list is read from disk on the first level built and reused by every later level in
    /// the process.
    /// </summary>
    static TextAsset words;

    public static void Build(string name)
    {
        Current = name;
        BoardManager board;
        switch (name)
        {
            case "01Splash":
                Menu("Click To Play");
                Slider("LevelSelect", 0, 4);
                var reset = new GameObject("CloudReset");
                reset.transform.position = new Vector3(-400, 200, 0);
                var cloud = new GameObject("Cloud");
                cloud.AddComponent<Clouds>().cloudReset = reset;
                // The cloud starts on the reset point that its Clouds script is given.
                cloud.transform.position = reset.transform.position;
                break;
            case "LevelCredits":
                // No LevelSelect here, so the menu keeps its transitionName.
                var menu = Menu("Thanks for playing!");
                menu.ShouldCelebrate = true;
                menu.transitionName = "01Splash";
                menu.effect = Effect("Fireworks");
                break;
            case "02Level0":
                board = Level("LevelScore");
                // A chained assignment: OverrideGoals and GoalIsWordCount both become true.
                board.OverrideGoals = board.GoalIsWordCount = true;
                board.GoalWord = 3;
                board.LevelGoalWordMax = 6;
                board.LevelSwitchMinimum = 5;
                break;
            case "LevelScore":
                board = Level("LevelTime");
                // OverrideGoals, GoalIsScore and ChecksAFK all become true.
                board.OverrideGoals = board.GoalIsScore = board.ChecksAFK = true;
                board.GoalWord = 5;
                break;
            case "LevelTime":
                board = Level("LevelCredits");
                board.GoalIsTime = true;
                board.GoalWord = 5;
                break;
            default:
                System.Console.Error.WriteLine("No scene named " + name);
                break;
        }
    }

    /// <summary>
    /// Returns the SplashMEnu so that the caller can set where it leads and what it shows.
    /// </summary>
    static SplashMEnu Menu(string message)
    {
        Text("Msg", message);
        new GameObject("Celebration").transform.position = new Vector3(0, 120, 0);
        return new GameObject("Menu").AddComponent<SplashMEnu>();
    }

    static BoardManager Level(string next)
    {
        // The MainCamera tag is how Host.Print finds the board; the camera's AudioSource carries
        // the effects volume.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<AudioSource>();
        var board = camera.AddComponent<BoardManager>();
        new GameObject("Canvas").AddComponent<AudioSource>();
        Text("Journal", string.Empty);
        Text("JournalHint", string.Empty);
        Text("Score", "0");
        Text("BestWordCount", "0");
        Text("GridSize", "Grid Size");
        Text("NumberRowsCol", "5 x 5");
        Text("Hint", string.Empty);
        Text("AFKText", string.Empty);
        // The Tip, GoalGot and Goal texts each get an AudioSource of their own.
        Text("Tip", "Drag over letters to make words").AddComponent<AudioSource>();
        Text("GoalGot", string.Empty).AddComponent<AudioSource>();
        Text("Goal", string.Empty).AddComponent<AudioSource>();
        Slider("Rows", 5, 8);
        Slider("Columns", 5, 8);
        Slider("Volumen", 1, 1);
        Slider("VolumenSFX", 1, 1);
        Slider("SliderTimer", 0, 1);
        new GameObject("Panel");
        foreach (string button in new[] { "Button_Reload", "Button_Options", "Button_Quit", "Button_Hint" })
            new GameObject(button).AddComponent<AudioSource>();

        // The prefab stays out of the scene, and Instantiate copies the components added here into
        // each tile.
        board.tile = Engine.Prefab("Tile");
        board.tile.tag = "Tile";
        board.tile.AddComponent<TextMesh>();
        // A 32 by 32 collider around each tile.
        board.tile.AddComponent<BoxCollider>().size = new Vector3(32, 32, 1);
        board.tile.AddComponent<AudioSource>();
        board.tile.AddComponent<TileScript>();
        board.emoji = Effect("Emoji");
        board.emoji2 = Effect("Emoji2");
        board.confetti = Effect("Confetti");
        // These textures are named objects only; the tests compare them by reference.
        board.love = new Texture { name = "love" };
        board.happy = new Texture { name = "happy" };
        board.worry = new Texture { name = "worry" };
        // Character codes 65 to 90, turned back into the letters A to Z.
        board.LetterOptions = Enumerable.Range('A', 26).Select(c => (char)c).ToList();
        board.LettersShouldBeUnique = "JQXZ".ToList();
        board.numVowels = 8;
        board.ShowsTip = true;
        // Each level gets the next scene's name here; 02Level0 leads to LevelScore.
        board.nextLevel = next;
        // Debian's wamerican word list.
        board.theDictionary.Add(words ??= new TextAsset(File.ReadAllText("/usr/share/dict/american-english")));
        return board;
    }

    static GameObject Text(string name, string text)
    {
        var o = new GameObject(name);
        o.AddComponent<Text>().text = text;
        return o;
    }

    static void Slider(string name, float value, float max)
    {
        var slider = new GameObject(name).AddComponent<Slider>();
        slider.value = value;
        slider.maxValue = max;
    }

    /// <summary>
    /// An effect prefab with the renderer, sound and particle components that the board may use; it
    /// is out of the scene until it is copied.
    /// </summary>
    static GameObject Effect(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<Renderer>();
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<ParticleSystem>();
        return prefab;
    }
}
