/*
 * Starts the engine on the scene named on the command line, or 01Splash when there is none, then
 * reads commands from standard input and answers each with a text picture of the scene. The loop
 * ends when input runs out or the game quits. Each command becomes the messages that a player's
 * input would send. Tile presses and releases go through OnMouseDown, OnMouseOver and OnMouseUp,
 * with Input.mousePosition set to the tile's position first. Buttons call a script method by name,
 * and slider commands set a value and then call the matching handler. Start must run before Run,
 * because it installs Scenes.Build as the engine's scene builder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads a scene, runs the frames, turns typed lines into the player's clicks,
/// drags and slider moves, and prints the scene after each line.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds in one simulated frame; wait turns its seconds into frames of this length, so 1
    /// second is 50 frames.
    /// </summary>
    public const float Frame = 0.02f;
    const string Help = "commands: wait SECONDS | drag I J K ... | swipe I up|down|left|right | tap I | click METHOD | slide NAME VALUE";

    public static void Main(string[] args)
    {
        Console.WriteLine(Start(args.Length > 0 ? args[0] : "01Splash"));
        Console.WriteLine(Help);
        string line;
        // Quitting is raised by Application.Quit, so a Quit button ends the host; ReadLine gives
        // null at the end of input.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Console.WriteLine(Run(line));
        }
    }

    public static string Start(string scene)
    {
        Engine.BuildScene = Scenes.Build;
        // Loading only records the scene name; the objects are built inside the next engine step.
        SceneManager.LoadScene(scene, LoadSceneMode.Single);
        Step();
        return Print();
    }

    // One frame, and one more when it loaded a scene, so that the new scene starts.
    static void Step()
    {
        if (Engine.Step(Frame)) Engine.Step(Frame);
    }

    public static string Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture, so "0.5" parses the same on any machine; a word that is not a number
        // throws FormatException, which the catch below reports.
        float Number(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (w[0])
            {
                case "wait":
                    // The loop runs one frame fewer than asked, because Step after the switch adds
                    // the last one: "wait 0.1" gives round(5) = 5, the loop runs for i = 5, 4, 3
                    // and 2, and Step makes the fifth frame. "wait 0" still runs Step's one frame.
                    for (int i = (int)Math.Round(Number(1) / Frame); i > 1; i--) Engine.Step(Frame);
                    break;
                case "drag":
                    Press(w[1]);
                    // Every listed tile gets OnMouseOver, the first one included, and the release
                    // is then sent to the first tile again at its own position.
                    foreach (string t in w.Skip(1)) Tile(t).SendMessage("OnMouseOver");
                    Release(w[1], default);
                    break;
                case "tap":
                    Press(w[1]);
                    Release(w[1], default);
                    break;
                case "swipe":
                    // The release lands 50 units from the press point in the named direction; an
                    // unknown direction throws FormatException and is reported like a bad number.
                    var move = w[2] switch
                    {
                        "up" => new Vector3(0, 50, 0),
                        "down" => new Vector3(0, -50, 0),
                        "left" => new Vector3(-50, 0, 0),
                        "right" => new Vector3(50, 0, 0),
                        _ => throw new FormatException()
                    };
                    Press(w[1]);
                    Release(w[1], move);
                    break;
                case "click":
                    Click(w[1]);
                    break;
                case "slide":
                    // For example, "slide Rows 4" sets the Rows slider to 4 and then calls
                    // BaheElRows; only LevelSelect calls SliderSwap instead.
                    GameObject.Find(w[1]).GetComponent<Slider>().value = Number(2);
                    Click(w[1] == "LevelSelect" ? "SliderSwap" : "BaheEl" + w[1]);
                    break;
                default:
                    return Help;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
        {
            return "no such tile, object or number: " + line + "\n" + Help;
        }
        // Every command that worked runs at least one more frame, so the scripts react before the
        // scene is printed.
        Step();
        return Print();
    }

    // Only a tile that is on show can be touched.
    static GameObject Tile(string index)
    {
        // A tile that is hidden throws the same exception as a missing argument, so both get the
        // same message.
        var tile = BoardManager.instance.indices[int.Parse(index)];
        return tile.activeInHierarchy ? tile : throw new IndexOutOfRangeException();
    }

    static void Press(string index)
    {
        // The position is set before the message is sent, so a script that reads
        // Input.mousePosition in OnMouseDown sees the tile it was pressed on.
        Input.mousePosition = Tile(index).transform.position;
        Tile(index).SendMessage("OnMouseDown");
    }

    static void Release(string index, Vector3 move)
    {
        Input.mousePosition = Tile(index).transform.position + move;
        Tile(index).SendMessage("OnMouseUp");
    }

    // A button: the public method of the scene's script.
    static void Click(string method)
    {
        // Finds the first active object whose first MonoBehaviour has a public method of that
        // name. SendMessage then calls it on all MonoBehaviours of that object.
        var target = Engine.Objects.Where(o => o.activeInHierarchy)
            .FirstOrDefault(o => o.GetComponent<MonoBehaviour>()?.GetType().GetMethod(method) != null);
        if (target == null) throw new NullReferenceException();
        target.SendMessage(method);
    }

    /// <summary>The scene: the tiles top row first (+ green, # grey), then each active text.</summary>
    public static string Print()
    {
        var o = new StringBuilder($"[{Scenes.Current} at {Time.time:0.00}s]\n");
        var camera = GameObject.FindGameObjectWithTag("MainCamera");
        var board = camera?.GetComponent<BoardManager>();
        // The grid is drawn only while the Panel object is active, so it is missing while the
        // options hide the board.
        if (board != null && GameObject.Find("Panel") != null)
        {
            for (int y = board.ySize - 1; y >= 0; y--)
            {
                for (int x = 0; x < board.xSize; x++)
                {
                    // Tiles are stored column by column: with ySize 5, x = 1 and y = 1 give index
                    // 6.
                    int i = x * board.ySize + y;
                    var tile = i < board.indices.Count && board.indices[i].activeInHierarchy ? board.indices[i].GetComponent<TextMesh>() : null;
                    string mark = tile == null ? " " : tile.color == Color.green ? "+" : tile.color == Color.gray ? "#" : " ";
                    // Each cell is the index right-aligned in four places, a colon, the letter (or
                    // "." for a missing or hidden tile) and the mark; a green A at index 6 prints
                    // "   6:A+".
                    o.Append($"{i,4}:{tile?.text ?? "."}{mark}");
                }
                o.AppendLine();
            }
        }
        foreach (var g in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            // Objects without a Text are listed by position only when they are clouds or clones
            // other than tiles, such as effects thrown by the board.
            if (g.GetComponent<Text>() is Text text) o.AppendLine($"{g.name}: {text.text.Replace("\n", " / ")}");
            else if (g.GetComponent<Clouds>() != null || g.name.EndsWith("(Clone)") && g.tag != "Tile") o.AppendLine($"{g.name} at {g.transform.position}");
        }
        // The Canvas AudioSource holds the music volume and the camera's holds the effects volume,
        // as the level scenes set them up.
        if (board != null)
            o.AppendLine($"music volume {GameObject.Find("Canvas").GetComponent<AudioSource>().volume:0.00}, effects volume {camera.GetComponent<AudioSource>().volume:0.00}");
        return o.ToString();
    }
}
