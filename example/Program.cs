using System;
using System.IO;

/// <summary>
/// The start: plays the game from typed commands, one a line, and prints the screen after each.
/// Options: --data DIR (where saves and settings are kept), --screen WxH.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "slayer-example");
        int width = 1080, height = 1920;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--screen")
            {
                string[] size = args[i + 1].Split('x');
                width = int.Parse(size[0]);
                height = int.Parse(size[1]);
            }
        }
        GameHost host = new GameHost(data, width, height);
        Console.Write(host.Print());
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            Console.Write(host.Run(line));
        }
        if (!host.Ended) Console.Write(host.Run("quit"));
    }
}
