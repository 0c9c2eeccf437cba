// The start: plays the game scene on typed commands, one a line on stdin (see README.md), or with
// "benchmark03 [SpawnType] [NumberOfNPC]" the TextMeshPro example scene.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = new GameHost();
        if (args.Length > 0 && args[0] == "benchmark03")
        {
            host.LoadBenchmark(args.Length > 1 ? int.Parse(args[1]) : 0, args.Length > 2 ? int.Parse(args[2]) : 12);
            return;
        }
        host.LoadGame();
        string line;
        while ((line = Console.ReadLine()) != null && host.Command(line)) { }
    }
}
