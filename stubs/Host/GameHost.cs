// Stand-in for the Unity player: builds the objects that the game scene and its prefabs hold (only
// those that the scripts look up), loads them, and runs frames on typed commands. Tests drive this
// same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameHost
{
    readonly TextWriter output;
    readonly Dictionary<string, GameObject> roots = new Dictionary<string, GameObject>();

    /// A fresh player: the engine and every static of the game's scripts start anew.
    public GameHost(TextWriter output = null)
    {
        this.output = output ?? Console.Out;
        PlayerLoop.Reset();
        foreach (var type in typeof(BattleScene).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        Application.identifier = "com.example.brick";
    }

    /// Creates each missing object of a path such as "Canvas/ui_begin/btn_begin", then adds the
    /// components to the last one.
    GameObject Make(string path, params Type[] components)
    {
        GameObject go = null;
        foreach (var part in path.Split('/'))
        {
            Transform found = go == null ? (roots.ContainsKey(part) ? roots[part].transform : null) : go.transform.Find(part);
            if (found == null)
            {
                var made = new GameObject(part);
                if (go == null) roots[part] = made; else made.transform.parent = go.transform;
                found = made.transform;
            }
            go = found.gameObject;
        }
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    GameObject Localized(string path, string languageId, params Type[] components)
    {
        var go = Make(path, components);
        go.AddComponent<LocalizedTextUI>().languageId = languageId;
        return go;
    }

    public void LoadGame()
    {
        PlayerLoop.BeginLoad();
        var terrace = Make("terrace01", typeof(BoxCollider));
        terrace.tag = "Terrace";
        terrace.GetComponent<BoxCollider>().size = new Vector3(4, 3, 4);
        terrace.GetComponent<BoxCollider>().center = new Vector3(0, -3, 0);
        Resources.AddPrefab("Model/terrace/terrace01", terrace);

        var data = Data.GetInstance();
        data.LoadXml();
        foreach (var role in data.listStencil.Values.Where(s => s.type == 0))
        {
            var go = Make(role.name, typeof(Player), typeof(Rigidbody), typeof(BoxCollider), typeof(Animation));
            go.GetComponent<Rigidbody>().useGravity = false;
            go.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            Make(role.name + "/eye", typeof(Animation));
            Resources.AddPrefab("Model/role/" + role.name, go);
        }

        var brick = Make("brick01", typeof(Brick), typeof(BoxCollider));
        brick.tag = "Brick";
        brick.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        brick.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        Make("brick01/pic_perfect").SetActive(false);
        Resources.AddPrefab("Model/brick/brick01", brick);

        Make("fx_coin/num_coin", typeof(TextMesh));
        foreach (var fx in new[] { "fx_coin", "fx_jump_01", "fx_jump_02", "fx_shield_01", "fx_trail_01", "fx_get_shield", "fx_get_trail", "fx_line_01" })
            Resources.AddPrefab("Effects/" + fx, Make(fx));

        var camera = Make("MainCamera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 4, 30);
        Make("EventSystem", typeof(EventSystem));
        Make("AudioManage", typeof(AudioManage));
        Make("GameLogic", typeof(GameLogic), typeof(ShareNative));
        Make("BattleScene", typeof(BattleScene));
        foreach (var child in new[] { "list_brick", "bg/0", "bg/1", "bg/2", "role_root" }) Make("BattleScene/" + child);
        Make("hint", typeof(TextMesh)).transform.position = new Vector3(0, 6, 0);
        roots["hint"].AddComponent<LocalizedText3D>().languageId = "id_hint";

        Make("Canvas", typeof(UI));
        Make("Canvas/Logo", typeof(Logo));
        Make("Canvas/Logo/logo", typeof(Image));
        Localized("Canvas/ui_begin/btn_begin", "id_start_press", typeof(Image), typeof(Button));
        Localized("Canvas/ui_begin/btn_shop", "id_store_press", typeof(Image), typeof(Button));
        Localized("Canvas/ui_begin/best", "id_best", typeof(Text));
        Make("Canvas/ui_begin/Gift");
        Make("Canvas/ui_battle/score", typeof(Text));
        Make("Canvas/ui_battle/gold/Text", typeof(Text));
        Localized("Canvas/ui_battle/best_line/Text", "id_best", typeof(Text));
        Make("Canvas/ui_battle/btn_pause", typeof(Button));
        Make("Canvas/ui_battle/btn_goon", typeof(Button));
        Localized("Canvas/ui_battle/ui_fail/btn_restart", "id_restart_press", typeof(Image), typeof(Button));
        Localized("Canvas/ui_battle/ui_fail/btn_share", "id_share_press", typeof(Image), typeof(Button));
        Make("Canvas/ui_store/btnback", typeof(Button));
        Make("Canvas/ui_store/gold/Text", typeof(Text));
        var tab = Make("Canvas/ui_store/Tab", typeof(ToggleGroup));
        for (int i = 0; i < 3; i++)
        {
            Make("Canvas/ui_store/Tab/" + i, typeof(Toggle)).GetComponent<Toggle>().group = tab.GetComponent<ToggleGroup>();
            Make("Canvas/ui_store/Tab/" + i + "/Background/Checkmark");
        }
        string row = "Canvas/ui_store/ScrollView/Content/item/";
        Make(row + "icon", typeof(Image), typeof(Button));
        Make(row + "icon/click");
        Make(row + "icon/num", typeof(Text));
        Make(row + "icon_bg/lock01");
        Make(row + "icon_bg/lock02");
        Make(row + "btn_buy01", typeof(Button));
        Make(row + "btn_buy01/Text", typeof(Text));
        Make(row + "btn_buy02", typeof(Button));
        Make(row + "btn_buy02/Text", typeof(Text));
        PlayerLoop.EndLoad();
    }

    /// The TextMeshPro example scene: one object with Benchmark03; a frame runs and the scene shows.
    public void LoadBenchmark(int spawnType, int numberOfNPC)
    {
        PlayerLoop.BeginLoad();
        var benchmark = Make("Benchmark03").AddComponent<Benchmark03>();
        benchmark.SpawnType = spawnType;
        benchmark.NumberOfNPC = numberOfNPC;
        benchmark.TheFont = new Font { name = "Arial" };
        PlayerLoop.EndLoad();
        PlayerLoop.RunFrame();
        output.Write(Show(null));
    }

    /// The object at a path from a root object, such as Canvas/ui_begin/btn_begin.
    public GameObject Find(string path)
    {
        int slash = path.IndexOf('/');
        string root = slash < 0 ? path : path.Substring(0, slash);
        var go = PlayerLoop.Roots().FirstOrDefault(g => g.name == root);
        var t = go == null || slash < 0 ? go?.transform : go.transform.Find(path.Substring(slash + 1));
        return t == null ? null : t.gameObject;
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / PlayerLoop.Step); i++) PlayerLoop.RunFrame();
    }

    /// One typed command; false once the player quits.
    public bool Command(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1].Trim() : null;
        bool read = true;
        float seconds;
        KeyCode key;
        Localization.LanguageType language;
        switch (words[0])
        {
            case "wait":
                read = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                if (read) Wait(seconds);
                break;
            case "tap": PlayerLoop.RunFrame(tap: true); break;
            case "click":
                read = arg != null;
                if (read) Click(arg);
                break;
            case "key":
                read = TryName(arg, out key);
                if (read) PlayerLoop.RunFrame(key: key);
                break;
            case "lang":
                read = TryName(arg, out language);
                if (read) Localization.Instance.Language = language;
                break;
            case "show": output.Write(Show(arg)); break;
            case "quit": return false;
            default: output.WriteLine("unknown command: " + line); break;
        }
        if (!read) output.WriteLine("cannot read: " + line);
        return true;
    }

    /// One of the enum's names, in any case; numbers are not read.
    static bool TryName<T>(string arg, out T value) where T : struct
    {
        return Enum.TryParse(arg, true, out value) && Enum.GetNames(typeof(T)).Contains(arg, StringComparer.OrdinalIgnoreCase);
    }

    /// Presses the Button or Toggle at the path for one frame, when it is active and enabled.
    void Click(string path)
    {
        var go = Find(path);
        var button = go == null ? null : go.GetComponent<Button>();
        var toggle = go == null ? null : go.GetComponent<Toggle>();
        if (button != null && button.isActiveAndEnabled) button.onClick.Invoke();
        else if (toggle != null && toggle.isActiveAndEnabled) { if (!(toggle.isOn && toggle.group != null)) toggle.isOn = !toggle.isOn; }
        else output.WriteLine("nothing to click at " + path);
        PlayerLoop.RunFrame(tap: true, ui: true);
    }

    /// What a player would see of the active objects under the path (all when none): path,
    /// position, and any text, sprite and playing clip.
    public string Show(string path)
    {
        var writer = new StringWriter();
        var start = path == null ? PlayerLoop.Roots() : new[] { Find(path) }.Where(g => g != null);
        foreach (var go in start) Describe(go, go == null ? "" : PathOf(go), writer);
        return writer.ToString();
    }

    static string PathOf(GameObject go)
    {
        var parent = go.transform.parent;
        return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    static void Describe(GameObject go, string path, TextWriter writer)
    {
        if (!go.activeSelf) return;
        string line = path + " " + go.transform.position;
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
        if (text != null) line += " text=\"" + text + "\"";
        var sprite = go.GetComponent<Image>()?.sprite ?? go.GetComponent<SpriteRenderer>()?.sprite;
        if (sprite) line += " sprite=" + sprite.name;
        var audio = go.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying) line += " playing=" + audio.clip.name + (audio.loop ? " (loop)" : "");
        writer.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            var child = go.transform.GetChild(i).gameObject;
            Describe(child, path + "/" + child.name, writer);
        }
    }
}
