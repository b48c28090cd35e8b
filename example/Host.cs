/*
 * Runs the game from text commands with no editor. Start installs Build as the scene manager's
 * load hook, seeds the random generator and loads the first scene. After that, each input line
 * goes to Execute, which dispatches on its first word. Commands that reach game objects find them
 * by type name through Holder, then use reflection to flip toggles, send messages or call public
 * methods with parsed arguments. Wait advances time in whole fixed-length frames, and key runs one
 * frame after its press. Show prints a text snapshot: the scene, the open window, texts, the board
 * as a character grid, the stamp and hint, visible buttons, tutorial pointers and audio.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Controllers.Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine's part: builds scenes through the load hook, runs frames and turns commands into input.
/// </summary>
public static class Host
{
    /// <summary>
    /// Sixty frames a second; Wait divides seconds by this to get a frame count.
    /// </summary>
    public const float FrameLength = 1f / 60f;

    /// <summary>Story scenes sit at these progression indices, in order.</summary>
    public static readonly int[] StoryIndices = { 1, 3, 6, 11, 15, 18, 21, 28, 33, 37, 43, 48, 51, 54, 58, 63 };

    /// <summary>The scene at a progression index: a story scene or "Level i".</summary>
    public static string SceneAt(int index)
    {
        // A match gives the story number, one past its position, so SceneAt(3) is "Story 2" and
        // SceneAt(4), not in the list, is "Level 4".
        int story = Array.IndexOf(StoryIndices, index);
        return story >= 0 ? "Story " + (story + 1) : "Level " + index;
    }

    public static void Start(string scene)
    {
        // The hook is set before the first load so that this scene too is made by Build.
        SceneManager.SceneBuilder = Build;
        // A fixed seed makes every run draw the same random sequence.
        UnityEngine.Random.InitState(1);
        SceneManager.LoadScene(scene);
    }

    private static bool Build(string name)
    {
        // "Level 12" splits into two parts. Other names, such as "Level 0", "Story 18" or "Level
        // x", fall through to false.
        var parts = name.Split(' ');
        int number;
        if (name == "MainMenu") return MainMenuScene.Build();
        if (parts.Length == 2 && int.TryParse(parts[1], out number))
        {
            if (parts[0] == "Level" && number >= 1 && number <= 64) return LevelScene.Build(number);
            if (parts[0] == "Story" && number >= 1 && number <= 17) return StoryScene.Build(number);
        }
        return false;
    }

    public static void Wait(float seconds)
    {
        // The frame count is rounded: 0.5 s gives 30 frames, and 0.01 s rounds 0.6 up to one
        // frame. A negative time runs none.
        for (int i = 0, frames = (int)Math.Round(seconds / FrameLength); i < frames; i++) Engine.RunFrame(FrameLength);
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Execute(string line)
    {
        // A null separator splits on any whitespace, and empty entries are dropped, so a blank
        // line yields no arguments and is ignored.
        var args = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0) return true;
        // Missing arguments (index out of range), parse failures and failed lookups are all caught
        // below and printed. The loop then goes on.
        try
        {
            switch (args[0])
            {
                case "wait":
                    Wait(float.Parse(args[1], CultureInfo.InvariantCulture));
                    return true;
                case "send":
                    Holder(args[1]).SendMessage(args[2]);
                    return true;
                case "toggle":
                    var window = Holder(args[1]);
                    // The toggle is read from the window's public field named by the second
                    // argument.
                    var toggle = (tk2dUIToggleButton)window.GetType().GetField(args[2]).GetValue(window);
                    toggle.IsOn = !toggle.IsOn;
                    // After the flip, the window's handler receives the toggle itself as the
                    // message argument.
                    window.SendMessage(args[3], toggle);
                    return true;
                case "call":
                    Call(Holder(args[1]), args[2], args.Skip(3).ToArray());
                    return true;
                case "drag":
                    Drag(int.Parse(args[1]), int.Parse(args[2]));
                    return true;
                case "key":
                    // The key name is matched without regard to case.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1], true));
                    // One frame is run after the press, so the press takes effect before the next
                    // command is read.
                    Engine.RunFrame(FrameLength);
                    return true;
                case "load":
                    // The remaining words are joined again, so "load Level 5" loads the scene
                    // named "Level 5".
                    SceneManager.LoadScene(string.Join(" ", args.Skip(1)));
                    return true;
                case "show":
                    Show();
                    return true;
                case "prefs":
                    // Entries are sorted by key so the listing order does not depend on storage
                    // order.
                    foreach (var pair in PlayerPrefs.All().OrderBy(p => p.Key))
                        Console.WriteLine(pair.Key + " = " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                    return true;
                case "quit":
                    return false;
            }
            // An unknown command is reported but still returns true, so only "quit" stops the
            // loop.
            Console.WriteLine("error: unknown command '" + args[0] + "'");
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            // Methods run through reflection wrap their exceptions in TargetInvocationException,
            // so the inner message is shown instead.
            Console.WriteLine("error: " + line + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        return true;
    }

    /// <summary>The component of the named type in the scene, active first.</summary>
    public static Component Holder(string typeName)
    {
        // Searches every loaded assembly and takes the first type whose simple name matches
        // exactly and that derives from Component.
        var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        if (type == null) throw new ArgumentException("no type " + typeName);
        // The generic FindObjectOfType is closed over the type found at run time and invoked
        // statically.
        var found = (Component)typeof(Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
        // Unity's bool test is false both for null and for a destroyed object.
        if (!found) throw new ArgumentException("no " + typeName + " in the scene");
        return found;
    }

    private static void Call(Component target, string method, string[] args)
    {
        // Takes the first public method with this name and argument count. Among overloads of
        // equal count, the first one listed wins.
        var m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
        if (m == null) throw new ArgumentException("no public method " + method + " with " + args.Length + " arguments");
        // Enum parameters are parsed by member name. Others go through ChangeType with the
        // invariant culture, so "3" becomes an int 3 and "0.5" a float regardless of locale.
        var values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum
            ? Enum.Parse(p.ParameterType, args[i])
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        m.Invoke(target, values);
    }

    /// <summary>Drags the stamp onto a board cell: the drag item moves to the cell's tile.</summary>
    private static void Drag(int col, int row)
    {
        var stamps = Object.FindObjectOfType<StampsController>();
        // Fails when the scene has no stamp controller or no stamp is selected.
        if (!stamps || !stamps.CurrentStamp) throw new ArgumentException("no stamp chosen: the stamp is not on the board");
        var tile = MapController.Instance.GetMapTile(col, row);
        // x and y come from the tile's world position. z keeps the drag item's own local z (set to
        // -5 by LevelScene), so its depth does not change.
        StampsController.Instance.StampDragItem.DragTo(new Vector3(tile.transform.position.x, tile.transform.position.y,
            StampsController.Instance.StampDragItem.transform.localPosition.z));
    }

    private static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        var window = UIController.Instance ? UIController.Instance.GetCurrentWindow() : null;
        // A current window that is not yet IsShown is marked as opening.
        Console.WriteLine("window: " + (window ? window.GetType().Name + (window.IsShown ? "" : " (opening)") : "none"));
        foreach (var text in Object.FindObjectsOfType<tk2dTextMesh>())
            if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("text " + text.name + ": " + text.text);
        foreach (var label in GUI.Labels) Console.WriteLine("label: " + label.Key);
        var map = Object.FindObjectOfType<MapController>();
        if (map && map.MapTiles != null && map.MapTiles.Length > 0)
        {
            Console.WriteLine("board (# locked, 1-8 phase):");
            for (int y = 0; y < map.SizeY; y++)
            {
                // Tiles are stored row by row, so cell (x, y) sits at y * SizeX + x, and row 0
                // prints first.
                var row = new char[map.SizeX];
                for (int x = 0; x < map.SizeX; x++)
                {
                    var tile = map.MapTiles[y * map.SizeX + x];
                    // An empty slot prints a space and a locked tile prints '#'. Otherwise the
                    // phase is offset from '1': phase 0 prints '1' and phase 7 prints '8'.
                    row[x] = !tile ? ' ' : tile.IsLock ? '#' : (char)('1' + (int)tile.Phase);
                }
                Console.WriteLine(new string(row));
            }
            // P0 prints the progress as a whole percentage.
            Console.WriteLine("moves: " + map.Moves + ", undos: " + map.Undos + ", progress: " + map.GetMapProgress().ToString("P0", CultureInfo.InvariantCulture));
        }
        var stamps = Object.FindObjectOfType<StampsController>();
        if (stamps && stamps.CurrentStamp)
            Console.WriteLine("stamp: " + stamps.CurrentStamp.StampType + " at " + stamps.StampPosition + ", rotation " + stamps.CurrentStamp.Rotation);
        var hint = stamps ? stamps.StampHintSprite : null;
        if (map && hint && hint.gameObject.activeInHierarchy)
        {
            // Finds the tile whose x and y match the hint's. Its index becomes a column and row:
            // index 50 on a 24-wide board is (2, 2). No match gives -1, printed as (-1, 0).
            int cell = Array.FindIndex(map.MapTiles, t => t && (Vector2)t.transform.position == (Vector2)hint.transform.position);
            // Euler z lies in [0, 360). Negating it and adding 360 gives the clockwise angle: z
            // 270 prints 90, and z 0 prints 360 % 360 = 0.
            Console.WriteLine("hint: " + hint.CurrentSpriteName + " at (" + cell % map.SizeX + ", " + cell / map.SizeX + "), rotation " + Math.Round(-hint.transform.localEulerAngles.z + 360) % 360);
        }
        var board = GameBoardWindowController.Instance;
        // The bars count as shown when their anchor offset is above zero, and help counts as shown
        // once it sits below local y 0.5. LevelScene starts them at -240 and 3, so none of these
        // are listed at first.
        if (map && board && board.IsShown)
            Console.WriteLine("buttons:" + (board.BottomBarAnchor.AnchorOffsetPixels.y > 0 ? " stamps" : "") + (board.FinishButtonAnchor.AnchorOffsetPixels.y > 0 ? " finish" : "")
                + (board.UndoButton.gameObject.activeSelf ? " undo" : "") + (board.HelpButton.transform.localPosition.y < 0.5f ? " help" : ""));
        foreach (var tutorial in Object.FindObjectsOfType<TutorialController>())
        {
            var indicator = tutorial.ButtonIndicator;
            // Picks the first public GameObject field whose x lies within 0.01 of the indicator's.
            // No field is picked while the indicator is inactive.
            var target = tutorial.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject)).FirstOrDefault(f =>
                indicator.gameObject.activeInHierarchy && Math.Abs(((GameObject)f.GetValue(tutorial)).transform.position.x - indicator.transform.position.x) < 0.01f);
            Console.WriteLine("tutorial: " + tutorial.GetType().Name + ", pointing at " + (target == null ? "nothing" : target.Name));
        }
        Console.WriteLine("music: " + (AudioController.LastMusic ?? "none") + (AudioController.IsPaused ? " (paused)" : ""));
        // The "0.##" format drops trailing zeros, so 0.5 prints as 0.5 and 1 as 1.
        Console.WriteLine("volume: " + string.Join(", ", new[] { "Music", "SFX", "Spring", "Summer", "Autumn", "Winter" }
            .Select(c => c + "=" + AudioController.GetCategoryVolume(c).ToString("0.##", CultureInfo.InvariantCulture))));
    }
}
