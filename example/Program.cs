// Plays Unity's part for one scene: runs frames, reads typed commands, one a line, and prints what changed.
//   dotnet run --project example -- sif413     the guide scene of main and newmenu
//   dotnet run --project example -- vup        the scene viewer (start the scene server first)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "sif413";
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "persistent")).FullName;
        Application.temporaryCachePath = Directory.CreateTempSubdirectory("vup-cache").FullName;
        bool quit = false;
        Application.quitting += () => quit = true;
        if (scene == "vup")
            Scenes.BuildVup();
        else
            Scenes.BuildSif(out _);
        Host.Frame();
        View view = new View();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                if (Command(line, view))
                {
                    Host.Frame();
                    view.Print("");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        if (quit)
            Console.WriteLine("Application.Quit");
        return 0;
    }

    /// <summary>Runs one command; false when it has printed all it had to.</summary>
    static bool Command(string line, View view)
    {
        string[] w = line.Split(' ', 2);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "wait":
                Stopwatch sw = Stopwatch.StartNew();
                long next = 100;
                while (sw.ElapsedMilliseconds < int.Parse(arg))
                {
                    Host.Frame();
                    if (sw.ElapsedMilliseconds >= next)
                    {
                        view.Print($"[{sw.ElapsedMilliseconds} ms] ");
                        next += 100;
                    }
                    Thread.Sleep(15);
                }
                view.Print($"[{sw.ElapsedMilliseconds} ms] ");
                return false;
            case "toggle":
                Toggle t = GameObject.Find(arg).GetComponent<Toggle>();
                t.isOn = !t.isOn;
                return true;
            case "vumark":
                CameraView.VuMarks.Clear();
                if (arg.Length > 0)
                    CameraView.VuMarks.Add(arg);
                return true;
            case "found":
                CameraView.Targets.Add(Scenes.ProductTarget);
                return true;
            case "lost":
                CameraView.Targets.Remove(Scenes.ProductTarget);
                return true;
            case "type":
                UnityEngine.Object.FindObjectOfType<InputField>().text = arg;
                return true;
            case "slide":
                GameObject.Find("dlg/Slider").GetComponent<Slider>().value = float.Parse(arg);
                UnityEngine.Object.FindObjectOfType<Vup>().TaskOnSlider(arg);
                return true;
            case "tap":
                string[] xy = arg.Split(' ');
                Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])) } };
                Host.Frame();
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])) } };
                Host.Frame();
                Input.touches = new Touch[0];
                return true;
        }
        // A tap on a button: the public handler of that name.
        foreach (MonoBehaviour s in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo m = s.GetType().GetMethod(w[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (m != null)
            {
                m.Invoke(s, m.GetParameters().Length == 0 ? null : new object[] { arg });
                return true;
            }
        }
        Console.WriteLine("unknown command: " + w[0]);
        return false;
    }

    /// <summary>What is on screen, kept to print what changes.</summary>
    public class View
    {
        Dictionary<(GameObject, string), string> last;

        public View() { last = Read(); }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        public static Dictionary<(GameObject, string), string> Read()
        {
            Dictionary<(GameObject, string), string> d = new Dictionary<(GameObject, string), string>();
            foreach (GameObject g in Resources.FindObjectsOfTypeAll<GameObject>())
            {
                d[(g, "")] = g.activeSelf ? "shown" : "hidden";
                if (g.transform.localRotation.w != 1 || g.GetComponent<vupobj>() || g.transform.parent?.GetComponent<vupobj>())
                    d[(g, "pose")] = g.transform.position + " " + g.transform.eulerAngles;
                Renderer r = g.GetComponent<Renderer>();
                if (r)
                {
                    d[(g, "renderer")] = r.enabled ? "on" : "off";
                    d[(g, "colour")] = string.Join(" ", r.materials.Select(m => m.color.ToString()));
                    d[(g, "emission")] = string.Join(" ", r.materials.Select(m => m.GetColor("_EmissionColor").ToString()));
                    d[(g, "texture offset")] = r.material?.GetTextureOffset("_MainTex").ToString();
                    if (r.material?.mainTexture is Texture2D tex)
                        d[(g, "texture")] = $"{tex.width}x{tex.height} update {tex.updateCount}";
                }
                if (g.GetComponent<Text>())
                    d[(g, "text")] = "\"" + g.GetComponent<Text>().text + "\"";
                if (g.GetComponent<Animator>())
                    d[(g, "trigger")] = g.GetComponent<Animator>().lastTrigger;
                if (g.GetComponent<Image>())
                    d[(g, "fill")] = g.GetComponent<Image>().fillAmount.ToString("F2");
                if (g.GetComponent<InputField>())
                    d[(g, "input")] = g.GetComponent<InputField>().text;
                if (g.GetComponent<Slider>())
                    d[(g, "slider")] = g.GetComponent<Slider>().value.ToString();
                if (g.GetComponent<Toggle>())
                    d[(g, "toggle")] = g.GetComponent<Toggle>().isOn ? "on" : "off";
                if (g.GetComponent<main>())
                    d[(g, "main sif")] = typeof(main).GetField("sif", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.GetComponent<main>()) + " vumark " + g.GetComponent<main>().vumark?.InstanceId.StringValue;
            }
            d[(null, "gui")] = string.Join(" | ", GUI.drawn);
            return d;
        }

        public void Print(string prefix)
        {
            Dictionary<(GameObject, string), string> now = Read();
            foreach (var kv in now)
                if (!last.TryGetValue(kv.Key, out string was) || was != kv.Value)
                    Console.WriteLine(prefix + (kv.Key.Item1 == null ? kv.Key.Item2 : Path(kv.Key.Item1.transform) + (kv.Key.Item2.Length > 0 ? " " + kv.Key.Item2 : "")) + ": " + kv.Value);
            last = now;
        }
    }
}
