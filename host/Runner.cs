// Does what the Unity player does for the scripts: builds each scene with the objects that they look up,
// adds the scripts as the scenes would, runs the frames and turns commands into touches and button presses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Runner
{
    static readonly string[] scenes = { "main", "game1", "novel", "Illustration" };

    public Runner(int width, int height)
    {
        Screen.currentResolution = new Resolution { width = width, height = height };
        SceneManager.LoadScene("main");
        Frame();
    }

    // Runs one command and then one frame; false when the command is quit.
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "": break;
                case "scene": SceneManager.LoadScene(arg); break;
                case "tap": Input.touch = new Touch { phase = TouchPhase.Ended }; break;
                case "press": Press(arg); break;
                case "wait":
                    for (int i = (int)Math.Round(float.Parse(arg) / Player.frameLength); i > 1; i--) Frame();
                    break;
                case "show": Show(); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
        {
            Console.WriteLine("bad argument: " + line);
        }
        Frame();
        Input.touch = null;
        return true;
    }

    // A scene that loads at the end of a frame runs its first frame, in which its scripts start, before it is seen.
    void Frame()
    {
        Player.Frame();
        if (SceneManager.pending == null) return;
        if (scenes.Contains(SceneManager.pending))
        {
            Open(SceneManager.pending);
            Frame();
        }
        else
        {
            Console.WriteLine("no scene: " + SceneManager.pending);
            SceneManager.pending = null;
        }
    }

    // SCRIPT.METHOD [ARG]: what a UI button does, on that script's component in the scene.
    void Press(string arg)
    {
        string[] words = arg.Split(' ', 2);
        string[] names = words[0].Split('.');
        Type type = typeof(game).Assembly.GetType(names[0]);
        Component script = type == null ? null : Player.active.Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        MethodInfo method = script?.GetType().GetMethod(names.Last());
        if (names.Length != 2 || method == null || method.GetParameters().Length != words.Length - 1)
        {
            Console.WriteLine("no such button here: " + arg);
            return;
        }
        Player.Call(script, method.Name, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType)).ToArray());
    }

    void Show()
    {
        Type[] shown = { typeof(Text), typeof(Image), typeof(SpriteRenderer), typeof(AudioSource), typeof(Toggle), typeof(CanvasScaler) };
        foreach (GameObject g in Player.active)
            Console.WriteLine(Player.PathOf(g.transform) + string.Concat(shown.Select(g.GetComponent).Where(c => c != null).Select(c => "  " + c switch
            {
                Text t => "text: " + t.text,
                Image i => "sprite: " + i.sprite?.name,
                SpriteRenderer r => $"sprite: {r.sprite?.name} alpha: {r.color.a:0.00}",
                AudioSource a => "clip: " + a.clip?.name,
                Toggle t => "on: " + t.isOn,
                CanvasScaler s => "match: " + s.matchWidthOrHeight,
                _ => ""
            })));
    }

    // Each scene holds just the objects that the scripts look up; the scripts come once all are there.
    void Open(string scene)
    {
        Player.Clear(scene);
        switch (scene)
        {
            case "main":
                Make(Slots("main/except/p_storage").Prepend("main/loging"));
                foreach (int n in new[] { 1, 2, 3, 4, 11, 12, 13 }) Player.Make("main/catta/scroll/ground/log" + n).GetComponent<Toggle>();
                Player.Make("main").AddComponent<toScence>();
                break;
            case "game1":
                Make(new[] { "Canvas/head", "Canvas/change_button!/Change1/Text", "Canvas/change_button!/Change2/Text" }.Concat(Slots("Canvas/p_storage")).Append("Canvas/dialog"));
                Player.Make("Canvas/Image").AddComponent<Collider>();
                Player.Make("bg").GetComponent<SpriteRenderer>();
                Player.Make("Canvas").GetComponent<AudioSource>();
                Player.Make("Canvas").AddComponent<toScence>();
                Player.Make("Canvas/dialog").AddComponent<game>();
                break;
            case "novel":
                Make(new[] { "novel/text", "novel/first!", "novel/last!" });
                Player.Make("novel").AddComponent<toScence>();
                Player.Make("novel").AddComponent<novel>();
                break;
            case "Illustration":
                Make(new[] { "Canvas/role1/clock!", "Canvas/role2/clock!", "Canvas/role3/clock!" });
                Player.Make("bg").GetComponent<SpriteRenderer>();
                Player.Make("Canvas").AddComponent<toScence>();
                for (int n = 1; n <= 3; n++) Player.Make("Canvas/role" + n).AddComponent<sound>()._toggle = n;
                break;
        }
    }

    static void Make(IEnumerable<string> paths)
    {
        foreach (string path in paths) Player.Make(path);
    }

    // frame1 to frame5 of a save panel, each with its empty label and its hidden slot view.
    static IEnumerable<string> Slots(string panel) =>
        Enumerable.Range(1, 5).SelectMany(i => new[] { "empty", "show!/chaper", "show!/time", "show!/word" }.Select(s => panel + "/frame" + i + "/" + s));
}
