/*
 * Checks the game rules that the jobs depend on, using the same Play helpers and a fresh game per
 * test. Coin totals trace how aligned landings pay. The best line and its effect are checked
 * within one run, and the restart and shield tests check which bricks survive. The store tests
 * check view counts and coin thresholds, and the Arabic class checks shaping and fallback.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules that the jobs rest on: scoring, the best line, the store's unlocks, localization.
public class RuleTests : Play
{
    /// <summary>
    /// Floor 1 is child 0 of list_brick.
    /// </summary>
    Transform Brick(int floor) { return Go("BattleScene/list_brick").transform.GetChild(floor - 1); }

    [Fact]
    public void PerfectStreak_NeedsTheBrickBelowAligned_AndAMissResetsIt()
    {
        StartRun();
        // Two centred landings give 3 coins. Brick 2's perfect marker has grown to 33.5 and is
        // hidden once its effect ends.
        JumpOnto(0.3f);
        JumpOnto(0.3f);
        Assert.Equal(3, PlayerPrefs.GetInt("coin"));
        Assert.Equal(33.5f, Brick(2).Find("pic_perfect").localScale.x);
        Assert.False(Brick(2).Find("pic_perfect").gameObject.activeSelf);
        JumpOnto();
        // A centred landing on top of an off-centre brick pays only 1 coin (3 + 1 + 1 = 5), and
        // its marker stays at scale 1.
        JumpOnto(0.3f);
        Assert.Equal(5, PlayerPrefs.GetInt("coin"));
        Assert.Equal(1f, Brick(4).Find("pic_perfect").localScale.x);
    }

    [Fact]
    public void BestLine_ShowsTheBest_AndPassingItPlaysTheEffectOncePerRun()
    {
        PlayerPrefs.SetInt("best", 1);
        StartRun();
        Assert.True(Shown("Canvas/ui_battle/best_line"));
        JumpOnto();
        // Passing the stored best of 1 hides the line and plays music_win. The fx_line_01 effect
        // appears only once per run.
        Assert.False(Shown("Canvas/ui_battle/best_line"));
        Assert.Contains("playing=music_win", Host.Show("AudioManage"));
        JumpOnto();
        Assert.Single(Host.Show("BattleScene").Split('\n').Where(l => l.StartsWith("BattleScene/fx_line_01")));
        Assert.Equal(2, PlayerPrefs.GetInt("best"));
    }

    [Fact]
    public void Restart_AfterADash_TheDestroyedTowerNoLongerHitsTheNewPlayer()
    {
        StartRun();
        Run("wait 1.6", "key Q", "wait 6", "click Canvas/ui_battle/ui_fail/btn_restart", "wait 1.5");
        Assert.Equal("(0.00, 0.00, 0.00)", Player.transform.position.ToString());
        // The dash ends in a single game over. After restart the new player at the origin has to
        // land and score normally.
        Assert.Single(Log.ToString().Split('\n'), l => l == "___GameOver___");
        Run("click Canvas/ui_begin/btn_begin");
        JumpOnto();
        Assert.Equal("1", Text("Canvas/ui_battle/score"));
    }

    [Fact]
    public void Shield_ASpentShieldLeavesTheBrickThatKnocksThePlayerOff()
    {
        StartRun();
        Run("wait 0.5", "key D", "wait 5.5");
        Assert.True(Player.BisDead);
        // The spent shield leaves exactly one brick and a live nowBrick.
        Assert.Equal(1, Go("BattleScene/list_brick").transform.childCount);
        Assert.True(Battle.nowBrick);
    }

    [Fact]
    public void Store_AFullViewCountAddsAnItem_AndStartsTheCountAgain()
    {
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop", "click Canvas/ui_store/Tab/1");
        // The third view adds one num_2 item and resets view_2, and row 3_1's count is untouched.
        for (int i = 0; i < 3; i++) Run("click " + Row + "2_0/btn_buy02");
        Assert.Equal(1, PlayerPrefs.GetInt("num_2"));
        Assert.Equal(0, PlayerPrefs.GetInt("view_2"));
        Assert.Equal("1", Text(Row + "2_0/icon/num"));
        Assert.False(Shown(Row + "2_0/btn_buy02"));
        Assert.Equal("0/3", Text(Row + "3_1/btn_buy02/Text"));
    }

    [Fact]
    public void Store_ShowsTheCoinButtonOnlyWhenTheCoinsSuffice()
    {
        PlayerPrefs.SetInt("coin", 4);
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop");
        Assert.False(Shown(Row + "1_1/btn_buy01"));
        Run("click Canvas/ui_store/Tab/1");
        Assert.True(Shown(Row + "2_0/btn_buy01"));
        Run("click " + Row + "2_0/btn_buy01");
        // 4 − 3 = 1 coin is left, too few for row 3_1's coin button.
        Assert.Equal("1", Text("Canvas/ui_store/gold/Text"));
        Assert.False(Shown(Row + "3_1/btn_buy01"));
    }
}

public class ArabicRules : Play
{
    public ArabicRules() : base("ar_SA.UTF-8") { }

    [Fact]
    public void Localization_ShapesArabic_KeepsTheNumberWhole_AndFallsBackToTheId()
    {
        PlayerPrefs.SetInt("best", 12);
        Run("wait 0.1");
        // The number 12 stays whole ahead of the shaped text. A missing id falls back to the id
        // itself, and GetSrcText returns the unshaped source with its {0}.
        Assert.Equal("12 \uFEDE\uFEC0\uFED3\uFE83", Text("Canvas/ui_begin/best"));
        Assert.Equal("btn_start_ar", Go("Canvas/ui_begin/btn_begin").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("id_missing", Localization.Instance.GetText("id_missing"));
        Assert.Equal("أفضل {0}", Localization.Instance.GetSrcText("id_best"));
    }
}
