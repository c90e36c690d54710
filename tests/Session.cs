using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A player at the example's prompt: a fresh data folder, the game's statics as at start, and the
/// example's host reading typed commands.
/// </summary>
public sealed class Session
{
    public readonly string Data;
    public readonly GameHost Host;
    public string Screen;

    static readonly List<string> folders = new List<string>();

    public Session(bool tutorialDone = true, int width = 1080, int height = 1920, string data = null, params (string key, object value)[] prefs)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "slayer-test-" + Guid.NewGuid().ToString("N"));
        folders.Add(Data);
        foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            type.TypeInitializer?.Invoke(null, null);
        }
        EngineHost.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.persistentDataPath = Data;
        if (tutorialDone) PlayerPrefs.SetString("TutorialComplete", "true");
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        Host = new GameHost(Data, width, height);
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Removes the data folders of the test that ends.</summary>
    public static void RemoveFolders()
    {
        foreach (string folder in folders.Where(Directory.Exists)) Directory.Delete(folder, true);
        folders.Clear();
    }

    /// <summary>Writes gamesave.save as the game does: the pool's 24 enemies, the given ones first (the strongest) and active.</summary>
    public void WriteSave(int level, float x, float z, int moves, int score, float seconds, params (int level, float x, float z)[] enemies)
    {
        Save save = new Save { playerLevelSaved = level, playerPositionX = x, playerPositionZ = z, numberOfMovesSaved = moves, scoreSaved = score,
            timer = seconds, timeMinutes = (int)seconds / 60, timeSeconds = (int)seconds % 60, enemyLevelArrayValue = 3 };
        for (int i = 0; i < 24; i++)
        {
            save.enemyActive.Add(i < enemies.Length);
            save.enemyLevels.Add(i < enemies.Length ? enemies[i].level : 1);
            save.enemyPositionX.Add(i < enemies.Length ? enemies[i].x : 0);
            save.enemyPositionZ.Add(i < enemies.Length ? enemies[i].z : 0);
        }
        File.WriteAllText(SavePath, JsonUtility.ToJson(save));
    }

    /// <summary>A game started with `play`, its board cleared.</summary>
    public static Session NewGame()
    {
        Session s = new Session();
        s.Do("play");
        ClearBoard();
        return s;
    }

    public string Do(params string[] commands)
    {
        foreach (string command in commands) Screen = Host.Run(command);
        return Screen;
    }

    public static string SavePath => Application.persistentDataPath + "/gamesave.save";

    public static GameObject Find(string name) => EngineHost.Objects.FirstOrDefault(go => go.name == name);

    public static string TextOf(string name) => Find(name).GetComponent<Text>().text;

    public static List<Enemy> Enemies => EngineHost.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Enemy>()).Where(e => e != null).ToList();

    public static Vector3 HeroAt => Player.Instance.transform.position;

    /// <summary>A board cell.</summary>
    public static Vector3 At(float x, float z) => new Vector3(x, 0, z);

    /// <summary>Takes every enemy off the board, through the pool's own deactivation.</summary>
    public static void ClearBoard()
    {
        foreach (Enemy enemy in Enemies) enemy.gameObject.SetActive(false);
        Grid.Instance.UpdateGrid();
    }

    /// <summary>Puts a pooled enemy of that level on a cell, as a spawn would; the strongest when asked.</summary>
    public static Enemy Place(int level, float x, float z, bool strongest = false)
    {
        GameObject go = ObjectPooler.SharedInstance.GetPooledObject();
        go.GetComponent<Enemy>().enemyLevel = level;
        go.transform.position = new Vector3(x, 0, z);
        go.SetActive(true);
        if (strongest) EnemyManager.Instance.highestLevelEnemy = go;
        Grid.Instance.UpdateGrid();
        return go.GetComponent<Enemy>();
    }

    /// <summary>What Debug.Log and the stand-ins print while the commands run.</summary>
    public string Printed(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
