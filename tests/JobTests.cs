/*
 * Drives a freshly loaded game through Play's helpers. Run feeds host commands such as wait,
 * click, key, tap and lang, and the assertions then read the scene by path, PlayerPrefs, the
 * static ad calls and the text captured in Log. Three classes pass different arguments to Play's
 * constructor: the default en_US locale, zh_CN, and an Android device string. Play seeds Random
 * with 7, so the exact positions, counts and timings asserted below hold for that seed and these
 * wait lengths. Tests that set PlayerPrefs before StartRun rely on the begin click reading them
 * after the constructor has already loaded the game.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// One short test a job of shared/JOBS.md, through the host.
public class JobTests : Play
{
    [Fact]
    public void Job01_LogoSplash()
    {
        // Half a second in, the logo is still animating, so the test checks ranges: scale between
        // 1.05 and 1.15 and alpha between 0.7 and 0.8.
        Run("wait 0.5");
        var logo = Go("Canvas/Logo/logo");
        Assert.InRange(logo.transform.localScale.x, 1.05f, 1.15f);
        Assert.InRange(logo.GetComponent<Image>().color.a, 0.7f, 0.8f);
        // At 1.1 s the splash panel is gone and the logo scale has settled at exactly 1.2, to
        // three decimals.
        Run("wait 0.6");
        Assert.False(Shown("Canvas/Logo"));
        Assert.Equal(1.2f, logo.transform.localScale.x, 3);
    }

    [Fact]
    public void Job02_StartScreen()
    {
        Run("wait 0.1");
        // With no stored best the label reads Best: 0. The _en sprite names follow from the en_US
        // LANG that Play sets.
        Assert.Equal("Best: 0", Text("Canvas/ui_begin/best"));
        Assert.Equal("btn_start_en", Go("Canvas/ui_begin/btn_begin").GetComponent<Button>().spriteState.pressedSprite.name);
        Assert.Equal("btn_restart_en", Go("Canvas/ui_battle/ui_fail/btn_restart").GetComponent<Button>().spriteState.pressedSprite.name);
        Assert.False(Shown("Canvas/ui_begin/Gift"));
        // Both ad types report shown straight after load, so both have to be loaded at start.
        Assert.True(Ads.ShowAds(Ads.AdsType.interstitial));
        Assert.True(Ads.ShowAds(Ads.AdsType.rewardVideo));
        Assert.Equal("YOUR_ADMOB_ANDROID_APP_ID", GoogleMobileAds.Api.MobileAds.AppId);
    }

    [Fact]
    public void Job03_StartRun()
    {
        // A stored best of 3 has to reach the battle's best line. The single num_3 item is
        // consumed by the begin click, going to 0, and the run starts with BisDefense set.
        PlayerPrefs.SetInt("best", 3);
        PlayerPrefs.SetInt("num_3", 1);
        StartRun();
        Assert.True(Shown("Canvas/ui_battle"));
        Assert.False(Shown("Canvas/ui_begin"));
        Assert.Equal("0", Text("Canvas/ui_battle/score"));
        Assert.Equal("Best: 3", Text("Canvas/ui_battle/best_line/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("num_3"));
        Assert.True(Battle.BisDefense);
        // The regex accepts any one of music_bg02, bg03 or bg04, and it has to be looping.
        Assert.Matches("playing=music_bg0[234] \\(loop\\)", Host.Show("AudioManage"));
        // The first brick is still absent 1.4 s after the click and present by 1.6 s, starting at
        // height 0.
        Run("wait 1.4");
        Assert.Null(Battle.nowBrick);
        Run("wait 0.2");
        Assert.NotNull(Battle.nowBrick);
        Assert.Equal(0f, Battle.nowBrick.transform.position.y);
    }

    [Fact]
    public void Job04_JumpAndLand()
    {
        StartRun();
        // The default lead of 0.45 lands on a brick that is still moving, so it stops off centre
        // (x not 0). The player rises to y 1 and the camera goes from 4 to 5.
        JumpOnto();
        var first = Go("BattleScene/list_brick").transform.GetChild(0);
        Assert.NotEqual(0f, first.position.x);
        Assert.Equal(Brick.BrickState.stop, first.GetComponent<Brick>().brickState);
        Assert.Equal("1", Text("Canvas/ui_battle/score"));
        Assert.Equal(1f, Player.transform.position.y, 3);
        Assert.Equal(5f, Camera.main.transform.position.y, 3);
        // Two more landings with lead 0.3 come once each brick has stopped at the centre. Coins
        // reach 4 and the last landing shows +2, which leaves 2 coins for the first two landings
        // together.
        JumpOnto(0.3f);
        JumpOnto(0.3f);
        Assert.Equal("3", Text("Canvas/ui_battle/score"));
        Assert.Equal(3f, Player.transform.position.y, 3);
        Assert.Equal(3, PlayerPrefs.GetInt("best"));
        Assert.Equal(4, PlayerPrefs.GetInt("coin"));
        Assert.Equal("+2", Player.transform.Find("fx_coin(Clone)/num_coin").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void Job05_Lose()
    {
        StartRun();
        // After WaitForHit the player has to be dead. Looping music has to stop, so no "(loop)"
        // line remains.
        WaitForHit();
        Assert.True(Player.BisDead);
        Assert.DoesNotContain("(loop)", Host.Show("AudioManage"));
        // At 0.9 s the fail panel is still hidden while the player is flung past |x| 10. By 1.1 s
        // the field of view is 31 and the panel is up, which is why other tests wait 1.2 before
        // clicking its buttons.
        Run("wait 0.9");
        Assert.False(Shown("Canvas/ui_battle/ui_fail"));
        Assert.True(Mathf.Abs(Player.transform.position.x) > 10);
        Run("wait 0.2");
        Assert.Equal(31f, Camera.main.fieldOfView, 3);
        Assert.True(Shown("Canvas/ui_battle/ui_fail"));
    }

    [Fact]
    public void Job06_Shield()
    {
        StartRun();
        // The D debug key grants the shield without needing the num_3 item.
        Run("key D");
        Assert.True(Shown("BattleScene/role_root/fx_shield_01(Clone)"));
        WaitForHit();
        var hit = Battle.nowBrick;
        Run("wait 0.1");
        Assert.False(Player.BisDead);
        Assert.False(Battle.BisDefense);
        Assert.False(Shown("BattleScene/role_root/fx_shield_01(Clone)"));
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still held, so Assert.Null would not see that the hitting brick was removed.
        Assert.True(hit == null);
        // Half a second later a new brick is moving at height 0. nFloors is 1 while the score is
        // still 0, so it counts the moving brick too.
        Run("wait 0.5");
        Assert.Equal(1, Battle.nFloors);
        Assert.Equal(Brick.BrickState.move, Battle.nowBrick.brickState);
        Assert.Equal(0f, Battle.nowBrick.transform.position.y);
    }

    [Fact]
    public void Job07_Dash()
    {
        // One num_2 item is consumed at start and starts a dash.
        PlayerPrefs.SetInt("num_2", 1);
        StartRun();
        Assert.Equal(0, PlayerPrefs.GetInt("num_2"));
        Run("wait 3");
        // After 3 s the dash has stacked 10 floors (score 10, player at y 10), and nFloors is 11
        // because it includes the next brick. Coins reach 19.
        Assert.Equal(11, Battle.nFloors);
        Assert.Equal(10f, Player.transform.position.y, 2);
        Assert.Equal("10", Text("Canvas/ui_battle/score"));
        Assert.Equal(19, PlayerPrefs.GetInt("coin"));
        Assert.False(Player.BisDead);
    }

    [Fact]
    public void Job08_FlyingItem()
    {
        StartRun();
        Run("key E");
        // The E key appends the flying item as the last child of BattleScene, tagged Item.
        var item = Go("BattleScene").transform.GetChild(Go("BattleScene").transform.childCount - 1);
        Assert.Equal("Item", item.gameObject.tag);
        // The test steps frames until the item passes x -2.5, up to 300 frames, before tapping.
        for (int i = 0; i < 300 && item.position.x < -2.5f; i++) Run("wait 0.016");
        Run("tap", "wait 0.6");
        Assert.True(item == null);
        // Picking the item up gives either a shield or the trail effect, and the assertion accepts
        // either one.
        Assert.True(Battle.BisDefense || Go("BattleScene/role_root/" + Player.name + "/fx_get_trail(Clone)") != null);
    }

    [Fact]
    public void Job09_PauseAndResume()
    {
        StartRun();
        // The pause is clicked at 1.6 s, once a brick is sliding.
        Run("wait 1.6", "click Canvas/ui_battle/btn_pause");
        float x = Battle.nowBrick.transform.position.x;
        // With Time.timeScale at 0, a further second of wait leaves the brick where it was.
        Run("wait 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(x, Battle.nowBrick.transform.position.x);
        Assert.True(Shown("Canvas/ui_battle/btn_goon"));
        Run("click Canvas/ui_battle/btn_goon", "wait 0.1");
        Assert.NotEqual(x, Battle.nowBrick.transform.position.x);
        Assert.False(Shown("Canvas/ui_battle/btn_goon"));
    }

    [Fact]
    public void Job10_Restart()
    {
        StartRun();
        JumpOnto();
        WaitForHit();
        Run("wait 1.2", "click Canvas/ui_battle/ui_fail/btn_restart");
        // Restarting from the fail panel shows an interstitial, as the Log line records.
        Assert.Contains("ad shown: InterstitialAd", Log.ToString());
        Assert.Equal(0, Go("BattleScene/list_brick").transform.childCount);
        Assert.True(Shown("Canvas/ui_begin"));
        Assert.Equal("Best: 1", Text("Canvas/ui_begin/best"));
        Assert.Equal(0f, Player.transform.position.y);
        Assert.Equal(4f, Camera.main.transform.position.y);
    }

    [Fact]
    public void Job11_Share()
    {
        // A null entry in cutObjects must not stop the screenshot from being taken and shared.
        Go("GameLogic").GetComponent<ShareNative>().cutObjects.Add(null);
        StartRun();
        var (shot, device) = ShareAfterAFall("screenshot.png");
        Assert.Contains("setType image/*", device);
        Assert.Contains("putExtra EXTRA_STREAM parse(file://" + shot + ")", device);
        Assert.Contains("putExtra EXTRA_TEXT https://play.google.com/store/apps/details?id=com.example.brick", device);
        Go("GameLogic").GetComponent<ShareNative>().ShareText("hello");
        // ShareAfterAFall has already written one startActivity line, so the text share is checked
        // on the last one.
        Assert.Contains("setType text/plain", Log.ToString().Split('\n').Last(l => l.StartsWith("device startActivity")));
    }

    [Fact]
    public void Job12_Store()
    {
        // Stencils 4 and 5 are added as extra items with a view count of 3, so the item tab has
        // more rows.
        for (int id = 4; id < 6; id++) Data.GetInstance().listStencil[id] = new Stencil { id = id, type = 1, pic = "item_dash", view = 3 };
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop");
        Assert.True(Shown("Canvas/ui_store"));
        // Row 0_0 is the role already owned (rolelist "0"), so it has neither a lock nor a view
        // button.
        Assert.True(Shown(Row + "0_0") && !Shown(Row + "0_0/icon_bg/lock01") && !Shown(Row + "0_0/btn_buy02"));
        Assert.True(Shown(Row + "1_1/icon_bg/lock01") && Shown(Row + "1_1/icon_bg/lock02"));
        // The price of 5 is still written on the hidden coin button, hidden because the player has
        // 0 coins.
        Assert.False(Shown(Row + "1_1/btn_buy01"));
        Assert.Equal("5", Text(Row + "1_1/btn_buy01/Text"));
        Assert.Equal("0/3", Text(Row + "1_1/btn_buy02/Text"));
        Assert.Equal("role02", Go(Row + "1_1/icon").GetComponent<Image>().sprite.name);
        Run("click Canvas/ui_store/Tab/1");
        Assert.Equal("item_shield", Go(Row + "3_1/icon").GetComponent<Image>().sprite.name);
        Assert.Equal("0", Text(Row + "2_0/icon/num"));
        Assert.Equal("0/3", Text(Row + "5_3/btn_buy02/Text"));
        Run("click Canvas/ui_store/Tab/2");
        // Clicking Tab/2 leaves Tab/1 on.
        Assert.True(Go("Canvas/ui_store/Tab/1").GetComponent<Toggle>().isOn);
        Run("click Canvas/ui_store/btnback");
        Assert.False(Shown("Canvas/ui_store"));
    }

    [Fact]
    public void Job13_BuyWithCoins()
    {
        PlayerPrefs.SetInt("coin", 9);
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop", "click " + Row + "1_1/btn_buy01");
        // 9 coins minus the role price of 5 leaves 4. The role is added to rolelist, selected, and
        // the player model is swapped.
        Assert.Equal(4, PlayerPrefs.GetInt("coin"));
        Assert.Equal("0,1", PlayerPrefs.GetString("rolelist"));
        Assert.Equal(1, PlayerPrefs.GetInt("roleid"));
        Assert.Equal("role02", Player.name);
        Assert.Equal("4", Text("Canvas/ui_store/gold/Text"));
        Run("click Canvas/ui_store/Tab/1", "click " + Row + "2_0/btn_buy01");
        Assert.Equal(1, PlayerPrefs.GetInt("num_2"));
        Assert.Equal("1", Text(Row + "2_0/icon/num"));
        // The item costs 3 (see Job19), so 4 − 3 = 1 coin remains, which is too few to buy again,
        // and the coin button hides.
        Assert.False(Shown(Row + "2_0/btn_buy01"));
    }

    [Fact]
    public void Job14_UnlockByRewardedAds()
    {
        // Each view click shows a rewarded ad that completes at once. The third view unlocks the
        // role and resets view_1 to 0.
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop", "click " + Row + "1_1/btn_buy02");
        Assert.Equal("1/3", Text(Row + "1_1/btn_buy02/Text"));
        Run("click " + Row + "1_1/btn_buy02", "click " + Row + "1_1/btn_buy02");
        Assert.Equal("0,1", PlayerPrefs.GetString("rolelist"));
        Assert.False(Shown(Row + "1_1/icon_bg/lock01"));
        Assert.Equal(0, PlayerPrefs.GetInt("view_1"));
    }

    [Fact]
    public void Job15_ChooseOwnedRole()
    {
        PlayerPrefs.SetString("rolelist", "0,1");
        // Clicking the icon of an owned role selects it: roleid changes, role01 is destroyed and
        // the click marker moves.
        Run("wait 0.1", "click Canvas/ui_begin/btn_shop", "click " + Row + "1_1/icon", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("roleid"));
        Assert.Equal("role02", Player.name);
        Assert.Null(Go("BattleScene/role_root/role01"));
        Assert.True(Shown(Row + "1_1/icon/click") && !Shown(Row + "0_0/icon/click"));
    }

    [Fact]
    public void Job17_Sound()
    {
        var audio = AudioManage.GetInstance();
        audio.Play("music_win", true);
        Assert.Contains("AudioManage/music_win (0.00, 0.00, 0.00) playing=music_win (loop)", Host.Show("AudioManage"));
        audio.Stop("music_win");
        Assert.DoesNotContain("playing=music_win", Host.Show("AudioManage"));
        audio.Play("music_win");
        audio.Play("music_win");
        // Two one-shot plays of the same clip create two sources at once. After 0.1 s only one is
        // left.
        Assert.Equal(2, Host.Show("AudioManage").Split('\n').Count(l => l.StartsWith("AudioManage/music_win")));
        Assert.Contains("playing=music_win\n", Host.Show("AudioManage"));
        Run("wait 0.1");
        Assert.Single(Host.Show("AudioManage").Split('\n'), l => l.StartsWith("AudioManage/music_win"));
    }

    [Fact]
    public void Job18_Ads()
    {
        Run("wait 0.1");
        int over = 0, finished = 0;
        Ads.OnAdsOver += (type, argType, amount) => over++;
        Ads.OnAdsFinished += (type, argType, amount) => finished++;
        Assert.True(Ads.ShowAds(Ads.AdsType.rewardVideo));
        Assert.Equal(1, over);
        Assert.Equal(1, finished);
        // The tally traces each event: the first rewarded video fires over and finished once each.
        // The second fires both again (over 2, finished 2). The reloaded interstitial adds only
        // finished, giving 3 against 2.
        Assert.True(Ads.ShowAds(Ads.AdsType.rewardVideo));
        Ads.DestoryAds(Ads.AdsType.interstitial);
        // Once destroyed, the interstitial cannot be shown until RequestAds loads it again.
        Assert.False(Ads.ShowAds(Ads.AdsType.interstitial));
        Ads.RequestAds(Ads.AdsType.interstitial);
        Assert.True(Ads.ShowAds(Ads.AdsType.interstitial));
        Assert.Equal(3, finished);
        Assert.Equal(2, over);
    }

    [Fact]
    public void Job19_Data()
    {
        Run("wait 0.1");
        var data = Data.GetInstance();
        Assert.Equal(new[] { 0, 1, 2, 3 }, data.listStencil.Keys.OrderBy(k => k));
        var dash = data.listStencil[2];
        Assert.Equal((1, "item_dash", 3, 3), (dash.type, dash.pic, dash.coin, dash.view));
        Assert.Equal("role02", data.listStencil[1].name);
        // DataAddPlayer returns the new total: 0 + 2 = 2, then 2 + 3 = 5.
        Assert.Equal(2, data.DataAddPlayer("num_2", 2));
        Assert.Equal(5, data.DataAddPlayer("num_2", 3));
        Assert.Equal("", data.DataPlayerGetStr("nothing"));
        // A missing key reads as "", while rolelist already holds "0" for the starting role.
        Assert.Equal("0", data.DataPlayerGetStr("rolelist"));
    }

    [Fact]
    public void Job20_Backdrop()
    {
        StartRun();
        // Each Q dash lasts 1.4 s. Three dashes rotate the three backdrop children, moving 0 to
        // the top at 54 + 27 = 81.
        Run("wait 1.55", "key Q", "wait 1.4", "key Q", "wait 1.4", "key Q", "wait 1.4");
        var bg = Go("BattleScene/bg").transform;
        Assert.Equal(new[] { "1", "2", "0" }, new[] { 0, 1, 2 }.Select(i => bg.GetChild(i).name));
        Assert.Equal(81f, Go("BattleScene/bg/0").transform.position.y);
        WaitForHit();
        Run("wait 1.2", "click Canvas/ui_battle/ui_fail/btn_restart");
        Assert.Equal(new[] { "0", "1", "2" }, new[] { 0, 1, 2 }.Select(i => bg.GetChild(i).name));
        Assert.Equal(new[] { 0f, 27f, 54f }, new[] { 0, 1, 2 }.Select(i => bg.GetChild(i).position.y));
    }

    [Fact]
    public void Job21_DebugKeys()
    {
        Run("wait 0.1");
        var eye = Go("BattleScene/role_root/role01/eye").GetComponent<Animation>();
        Assert.False(eye.isPlaying);
        Run("key A");
        Assert.True(eye.isPlaying);
        Run("key D");
        Assert.True(Battle.BisDefense && Shown("BattleScene/role_root/fx_shield_01(Clone)"));
        Run("key Q");
        Assert.True(Shown("BattleScene/role_root/role01/fx_trail_01(Clone)"));
        Run("key E");
        Assert.Contains("BattleScene/item_", Host.Show("BattleScene"));
    }

    [Fact]
    public void Job22_Benchmark03()
    {
        var output = new StringWriter();
        // Each host writes to its own StringWriter, and the benchmark prints one line per spawned
        // object.
        new GameHost(output).LoadBenchmark(0, 12);
        Assert.Equal(12, output.ToString().Split('\n').Count(l => l.EndsWith("text=\"@\"")));
        Assert.Equal(96, PlayerLoop.Roots().Last().GetComponent<TMPro.TextMeshPro>().fontSize);
        new GameHost(output).LoadBenchmark(1, 3);
        var mesh = PlayerLoop.Roots().Last().GetComponent<TextMesh>();
        // Only the three type-1 roots carry TextMesh, so the earlier TextMeshPro objects are not
        // counted.
        Assert.Equal(3, PlayerLoop.Roots().Count(g => g.GetComponent<TextMesh>() != null));
        Assert.Same(mesh.font.material, mesh.GetComponent<Renderer>().sharedMaterial);
    }
}

public class LocalizationJob : Play
{
    /// <summary>
    /// Play sets LANG to zh_CN before the game loads, so the first texts are Chinese.
    /// </summary>
    public LocalizationJob() : base("zh_CN.UTF-8") { }

    [Fact]
    public void Job16_Localization()
    {
        Run("wait 0.1");
        Assert.Equal("最高分: 0", Go("Canvas/ui_begin/best").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("点击跳跃", Go("hint").GetComponent<TextMesh>().text);
        // A copy of hint is made and destroyed, so the language switch has to cope with a
        // destroyed localized object.
        Object.Destroy(Object.Instantiate(Go("hint")));
        Run("wait 0.1", "lang Arabic");
        // The Arabic text is checked as Unicode presentation forms, and the start sprite switches
        // to _ar.
        Assert.Equal("\uFEB0\uFED4\uFED8\uFEE0\uFEDF \uFEAE\uFED8\uFEE7\uFE8D", Go("hint").GetComponent<TextMesh>().text);
        Assert.Equal("btn_start_ar", Go("Canvas/ui_begin/btn_begin").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Run("lang English");
        Assert.Equal("Tap to jump", Go("hint").GetComponent<TextMesh>().text);
        StartRun();
        WaitForHit();
        Run("wait 1.2");
        // After switching back to English, the restart button shown later uses the _en sprite.
        Assert.Equal("btn_restart_en", Go("Canvas/ui_battle/ui_fail/btn_restart").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }
}

public class AndroidPhoneJobs : Play
{
    /// <summary>
    /// With this DEVICE_OS value, the tap and share paths go through the Android device.
    /// </summary>
    public AndroidPhoneJobs() : base(device: "Android OS 10 / API-29") { }

    [Fact]
    public void Job04And11_TheTouchJumps_AndTheShareSendsTheImageFromTheGallery()
    {
        StartRun();
        JumpOnto();
        Assert.Equal("1", Text("Canvas/ui_battle/score"));
        var (shot, device) = ShareAfterAFall("shareAndroid001.png");
        Assert.Contains("setAction android.intent.action.SEND; setType image/*", device);
        // The stream is a media content URI. Its id names gallery/<id>.png, which has to hold the
        // same bytes as the screenshot.
        var stream = System.Text.RegularExpressions.Regex.Match(device, @"putExtra android.intent.extra.STREAM parse\(content://media/external/images/media/(\d+)\)");
        Assert.True(stream.Success);
        Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "gallery", stream.Groups[1].Value + ".png")));
        Assert.Contains("putExtra android.intent.extra.TEXT https://play.google.com/store/apps/details?id=com.example.brick", device);
    }
}
