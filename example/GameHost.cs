/*
 * Runs the game from typed text. The constructor wipes EngineHost's shared static world, registers
 * the scene builders and loads MENU. Each Run call turns one line into a key press, a swipe, a
 * wait, a pause and resume, a quit or a button click. It then runs SettleFrames more frames and
 * returns Print's text view of the screen. Because everything lives in EngineHost's static state,
 * a new GameHost erases the previous one's world.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: loads MENU, runs the frames, turns typed lines into key presses, swipes
/// and button clicks, and prints the screen as text.
/// </summary>
public class GameHost
{
    /// <summary>About a second of frames, enough for a turn to settle.</summary>
    public const int SettleFrames = 60;

    /// <summary>
    /// Maps a command's first word to an arrow key. The key counts as pressed for exactly the next
    /// frame, because Frame clears Input.keys at its end.
    /// </summary>
    static readonly Dictionary<string, KeyCode> arrows = new Dictionary<string, KeyCode>
    {
        ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow
    };

    public bool Ended { get; private set; }

    /// <summary>
    /// The order is required. Reset clears any earlier world. The screen size and data path are set
    /// before any behaviour wakes. Register must fill SceneBuilders before LoadScene, because the
    /// scene is built from them when a frame ends.
    /// </summary>
    public GameHost(string dataPath, int screenWidth, int screenHeight)
    {
        EngineHost.Reset();
        Application.persistentDataPath = dataPath;
        Screen.width = screenWidth;
        Screen.height = screenHeight;
        Scenes.Register();
        SceneManager.LoadScene("MENU");
        // The load happens only at the end of a frame, so these frames are what build MENU and
        // send its behaviours Awake and Start.
        EngineHost.Frames(SettleFrames);
    }

    /// <summary>Carries out one typed command, lets the frames run and returns the screen print.</summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string said = "";
        switch (words[0])
        {
            case string arrow when arrows.ContainsKey(arrow):
                EngineHost.PressKey(arrows[arrow]);
                break;
            // With other than four numbers this guard fails and the line falls to default. So
            // "swipe 1 2" answers "no button or command 'swipe' here"; wait behaves the same
            // without exactly one word after it.
            case "swipe" when words.Length == 5:
                float[] p = words.Skip(1).Select(Number).ToArray();
                if (p.Any(float.IsNaN)) said = "swipe takes four numbers\n";
                else Swipe(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                break;
            case "wait" when words.Length == 2:
                // "wait 0.5" runs (int)(0.5 * 60) = 30 frames, then the 60 settle frames below.
                // "wait 0.01" gives (int)0.6 = 0, and a negative number also runs none.
                float seconds = Number(words[1]);
                if (float.IsNaN(seconds)) said = "wait takes a number of seconds\n";
                else EngineHost.Frames((int)(seconds * 60));
                break;
            case "background":
                EngineHost.ApplicationPause(true);
                EngineHost.ApplicationPause(false);
                break;
            case "quit":
                EngineHost.ApplicationQuit();
                Ended = true;
                return "quit\n";
            default:
                said = Click(words[0]);
                break;
        }
        EngineHost.Frames(SettleFrames);
        return said + Print();
    }

    static float Number(string word) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN;

    /// <summary>
    /// Began and each of five Moved touches get one frame. From (0,0) to (100,0) the moves land at
    /// x = 20, 40, 60, 80 and 100. The Ended touch is only set here; the first of Run's settle
    /// frames delivers it.
    /// </summary>
    void Swipe(Vector2 from, Vector2 to)
    {
        EngineHost.SetTouch(from, TouchPhase.Began);
        EngineHost.Frame();
        for (int i = 1; i <= 5; i++)
        {
            EngineHost.SetTouch(from + (to - from) * (i / 5f), TouchPhase.Moved);
            EngineHost.Frame();
        }
        EngineHost.SetTouch(to, TouchPhase.Ended);
    }

    string Click(string name)
    {
        // Takes the first live object, in creation order, whose Button sits on an object with
        // exactly this name. A second button with the same name is never reached.
        Button button = EngineHost.Objects.Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null && b.gameObject.name == name);
        if (button == null) return "no button or command '" + name + "' here\n";
        if (!button.gameObject.activeInHierarchy || !button.interactable || Hidden(button.gameObject)) return "can't click '" + name + "' now\n";
        button.onClick.Invoke();
        return "";
    }

    /// <summary>What lies on a panel that its Animator hides is not on screen.</summary>
    static bool Hidden(GameObject go) => go.transform.parent != null && go.transform.parent.gameObject.GetComponentInParent<Animator>() is Animator panel && panel.GetBool("isHidden");

    /// <summary>
    /// Turns a world coordinate into a board index from 0 to 4. With first -20 and step 10, x = 7
    /// gives round(2.7) = 3. Anything past an edge is clamped to 0 or 4.
    /// </summary>
    static int Cell(float value, float first, float step) => Math.Clamp((int)Math.Round((value - first) / step), 0, 4);

    /// <summary>The screen as text: scene, board, texts, images, animators and what played.</summary>
    public string Print()
    {
        StringBuilder screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        List<GameObject> objects = EngineHost.Objects.Where(go => go.activeInHierarchy).ToList();
        if (Player.Instance)
        {
            string[,] board = new string[5, 5];
            board[2, 2] = "House";
            foreach (GameObject go in objects)
            {
                Enemy enemy = go.GetComponent<Enemy>();
                if (enemy == null && go.GetComponent<Player>() == null) continue;
                string what = enemy == null ? "Hero " + GameManager.Instance.playerLevel
                    : go.transform.Cast<Transform>().FirstOrDefault(m => m.gameObject.activeSelf)?.name + " " + enemy.enemyLevel;
                int x = Cell(go.transform.position.x, -20, 10), z = Cell(go.transform.position.z, -28, 14);
                // Row 4 - z puts the highest z on the top line. Pieces sharing a cell are joined
                // with a plus, such as "Hero 1+Orc 2".
                board[4 - z, x] = board[4 - z, x] == null ? what : board[4 - z, x] + "+" + what;
            }
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 5; col++) screen.Append((board[row, col] ?? ".").PadRight(15)).Append(' ');
                screen.Append('\n');
            }
        }
        // Hidden is applied only after the board is drawn. From here on, objects on a hidden panel
        // drop out of texts, images, animators and the button list. The panel itself stays, since
        // Hidden searches upward from the parent.
        objects.RemoveAll(Hidden);
        foreach (GameObject go in objects)
        {
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                Vector3 at = go.transform.position;
                screen.Append($"{go.name}: \"{text.text.Replace("\n", "\\n")}\" at ({at.x:0},{at.y:0})");
                screen.Append(text.color.Equals(Color.white) ? "\n" : " " + text.color + "\n");
            }
            if (go.GetComponent<Image>() is Image image) screen.Append($"image {go.name}: {image.color}\n");
            if (go.GetComponent<Animator>() is Animator animator) screen.Append($"{go.name} isHidden={animator.GetBool("isHidden")}\n");
        }
        screen.Append("buttons: " + string.Join(", ", objects.Where(go => go.GetComponent<Button>() is Button b && b.interactable).Select(go => go.name)) + "\n");
        if (EngineHost.Played.Count > 0) screen.Append("played: " + string.Join(", ", EngineHost.Played) + "\n");
        // Clearing here means each print lists only what played since the previous print.
        EngineHost.Played.Clear();
        return screen.ToString();
    }
}
