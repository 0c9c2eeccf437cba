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
            int spawnType = 0, numberOfNPC = 12;
            if (args.Length > 1 && !int.TryParse(args[1], out spawnType)) Console.WriteLine("cannot read SpawnType: " + args[1]);
            else if (args.Length > 2 && !int.TryParse(args[2], out numberOfNPC)) Console.WriteLine("cannot read NumberOfNPC: " + args[2]);
            else host.LoadBenchmark(spawnType, numberOfNPC);
            return;
        }
        host.LoadGame();
        string line;
        while ((line = Console.ReadLine()) != null && host.Command(line)) { }
    }
}
