using System;

/// <summary>
/// The stand-in host: loads a scene (default MainMenu) and reads commands, one a line, from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? string.Join(" ", args) : "MainMenu");
        string line;
        while ((line = Console.ReadLine()) != null && Host.Execute(line))
        {
        }
    }
}
