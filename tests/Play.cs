using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// A fresh game scene on the host, driven by its commands as a player would; what the game prints
/// (logs, the device's intents, ads) is kept in Log.
public abstract class Play : IDisposable
{
    protected const string Row = "Canvas/ui_store/ScrollView/Content/";
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();
    protected readonly GameHost Host;

    protected Play(string lang = "en_US.UTF-8", string device = null)
    {
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("DEVICE_OS", device);
        Console.SetOut(Log);
        Host = new GameHost(Log);
        UnityEngine.Random.InitState(7);
        Host.LoadGame();
    }

    public void Dispose() { Console.SetOut(console); }

    protected void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Command(c);
    }

    protected GameObject Go(string path) { return Host.Find(path); }
    protected string Text(string path) { return Go(path).GetComponent<Text>().text; }
    protected bool Shown(string path) { var go = Go(path); return go != null && go.activeInHierarchy; }
    protected BattleScene Battle { get { return BattleScene.GetInstance(); } }
    protected Player Player { get { return Battle.player; } }

    protected void StartRun() { Run("wait 0.5", "click Canvas/ui_begin/btn_begin"); }

    protected void WaitForHit()
    {
        for (int i = 0; i < 400 && !Player.BisDead && !Player.BisHurt; i++) Run("wait 0.016");
    }

    /// Waits for the fall and presses share on the fail panel; the screenshot file must be written
    /// anew. Gives its path and the one intent that the device received.
    protected (string, string) ShareAfterAFall(string file)
    {
        WaitForHit();
        string shot = Path.Combine(Application.persistentDataPath, file);
        File.Delete(shot);
        Run("wait 1.2", "click Canvas/ui_battle/ui_fail/btn_share", "wait 0.5");
        Assert.True(File.Exists(shot));
        return (shot, Log.ToString().Split('\n').Single(l => l.StartsWith("device startActivity")));
    }

    /// Waits for the sliding brick, taps when it is lead seconds from touching the player, and waits
    /// for the landing (lead 0.45: on the moving brick; 0.3: once it has stopped at the centre).
    protected void JumpOnto(float lead = 0.45f)
    {
        float last = float.NaN;
        for (int frame = 0; frame < 600; frame++)
        {
            var brick = Battle.nowBrick;
            float x = brick ? Mathf.Abs(brick.transform.position.x) : float.NaN;
            float speed = (last - x) * 60;
            last = x;
            Run("wait 0.016");
            if (brick && brick.brickState == Brick.BrickState.move && speed > 0 && (x - 1.5f) / speed <= lead) break;
        }
        Run("tap", "wait 1.3");
    }
}
