// The scenes Unity would load, built in code with blank placeholders: no art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public static class Scenes
{
    /// <summary>The parts under sif413sub that main.UpdateSif finds by name, and two plain ones.</summary>
    public static readonly string[] SifParts = {
        "squareclamp1", "squareclamp2", "roundclamp1", "roundclamp2", "pack", "white", "bluepalletrcharger", "canistercharger",
        "nut1", "nut3", "powerswitch", "brplc", "vibrator", "tankr", "tankb", "tanky", "hmistart", "process", "hmistop",
        "emergency", "hmialarm", "hmireset", "frame", "cover" };

    public static readonly string[] PackParts = { "wp", "blister1", "blister2", "sca1", "sca2", "sl1", "sl2", "sc1", "sc2", "rl1", "rl2", "rc1", "rc2" };

    /// <summary>Objects that the scene starts with hidden: the menus that a tap opens.</summary>
    static readonly string[] Hidden = {
        "quickstartmenu", "ecyclemenu", "recymenu", "chargermenu1", "chargermenu2", "chargermenu3", "canisterchargermenu",
        "bluepalletchargermenu", "squarechargermenu", "roundchargermenu", "packchargermenu", "whitechargermenu", "sif413",
        "menulevel0_0", "menulevel1", "menulevel1_0", "menulevel1_1", "menulevel1_2", "backmenu", "pleasescantargettext",
        "productname", "bottombar" };

    /// <summary>The menu of newmenu that holds the text of each transls entry.</summary>
    static readonly string[] TranslMenus = {
        "menulevel0", "menulevel0", "menulevel0", "menulevel1", "menulevel1", "menulevel1", "menulevel1", "topbar",
        "menulevel1_0", "menulevel1_0", "menulevel1_0", "menulevel1_1", "menulevel1_1", "menulevel1_1", "menulevel1_1",
        "menulevel1_1", "menulevel1_2", "menulevel1_2", "menulevel1_2" };

    public const string ProductTarget = "SIF413";

    static Dictionary<string, GameObject> roots;

    static GameObject Root(string name)
    {
        if (!roots.TryGetValue(name, out GameObject g))
            roots[name] = g = new GameObject(name);
        return g;
    }

    static GameObject Part(GameObject g, Transform parent, int index)
    {
        g.transform.SetParent(parent);
        // Its own colour, and every third part two materials.
        Color c = new Color(0.2f + (index % 5) * 0.15f, 0.1f * (index % 4), 1f - (index % 7) * 0.1f, 1f);
        g.AddComponent<MeshRenderer>().materials = Enumerable.Range(0, index % 3 == 2 ? 2 : 1)
            .Select(k => new Material(Shader.Find("Standard")) { color = new Color(c.r, c.g, c.b - k * 0.2f, 1f) }).ToArray();
        return g;
    }

    static void Hand(GameObject hand) => new GameObject("animator").AddComponent<Animator>().transform.SetParent(hand.transform);

    static void Reset()
    {
        Host.Reset();
        CameraView.VuMarks.Clear();
        CameraView.Targets.Clear();
        TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
        roots = new Dictionary<string, GameObject>();
    }

    /// <summary>The SIF413 guide scene of main and newmenu.</summary>
    public static main BuildSif(out newmenu menu)
    {
        Reset();
        GameObject scripts = new GameObject("scripts");
        main m = scripts.AddComponent<main>();
        menu = scripts.AddComponent<newmenu>();
        menu.main = m;
        foreach (MonoBehaviour script in new MonoBehaviour[] { m, menu })
        {
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(script, Root(f.Name));
                    if (f.Name.StartsWith("hand"))
                        Hand(Root(f.Name));
                }
                else if (f.FieldType == typeof(Text))
                    f.SetValue(script, Root(f.Name).AddComponent<Text>());
                else if (f.FieldType == typeof(Toggle))
                    f.SetValue(script, Root(f.Name).AddComponent<Toggle>());
            }
        }
        m.realmode.isOn = false;
        m.demomode.onValueChanged.AddListener(on => m.OnChangeModeToDemo());
        m.realmode.onValueChanged.AddListener(on => m.OnChangeModeToReal());
        Root("sif413sub").transform.SetParent(Root("sif413").transform);
        for (int i = 0; i < SifParts.Length; i++)
            Part(new GameObject(SifParts[i]), Root("sif413sub").transform, i);
        for (int i = 0; i < PackParts.Length; i++)
            Part(Root(PackParts[i]), Root("pack").transform, i);

        // The tagged objects of newmenu's steps: parts and highlights in the model, the rest beside it.
        int n = 0;
        Dictionary<string, GameObject> tagged = new Dictionary<string, GameObject>();
        void Tag(string tag, Transform parent)
        {
            if (tag == null || tag.Length == 0 || tagged.ContainsKey(tag))
                return;
            GameObject g = tag.EndsWith("vm") || tag.EndsWith("vh") || tag.EndsWith("ar") ? new GameObject(tag) : Part(new GameObject(tag), parent, n++);
            g.transform.SetParent(parent);
            g.tag = tag;
            if (tag.EndsWith("vh"))
                Hand(g);
            tagged[tag] = g;
        }
        foreach (newmenu.step s in menu.steps)
        {
            foreach (string hl in new[] { s.hl, s.hl2, s.hl3, s.hl4 })
                if (hl != null && hl.Length > 0)
                {
                    Tag(hl, Root("sif413").transform);
                    Tag(hl + "hl", Root("sif413").transform);
                }
            if (s.vm != null && s.vm.Length > 0) Tag(s.vm + "vm", Root("VMParent").transform);
            if (s.vh != null && s.vh.Length > 0) Tag(s.vh + "vh", Root("VMParent").transform);
            if (s.ar != null && s.ar.Length > 0) Tag(s.ar + "ar", Root("VMParent").transform);
        }
        for (int i = 0; i < menu.transls.Length; i++)
        {
            Text t = new GameObject(menu.transls[i].txt).AddComponent<Text>();
            t.text = menu.transls[i].txt;
            t.transform.SetParent(Root(TranslMenus[i]).transform);
        }

        GameObject target = Root("ObjectTarget");
        target.AddComponent<ObjectTargetBehaviour>().TrackableName = ProductTarget;
        target.AddComponent<productdetected>().pleasescantargettext = Root("pleasescantargettext");

        foreach (string h in Hidden)
            Root(h).SetActive(false);
        return m;
    }

    /// <summary>The scene viewer's scene.</summary>
    public static Vup BuildVup()
    {
        Reset();
        GameObject dlg = Root("dlg");
        new GameObject("Slider").AddComponent<Slider>().transform.SetParent(dlg.transform);
        new GameObject("textarscale").AddComponent<Text>().transform.SetParent(dlg.transform);
        new GameObject("ipaddress").AddComponent<InputField>().transform.SetParent(dlg.transform);
        Root("dlg2").AddComponent<Text>().text = "Connecting...";
        Root("dlg3").AddComponent<Text>().text = "Scan the image target";
        ProgressRadialBehaviour bar = Root("Progress").AddComponent<ProgressRadialBehaviour>();
        bar.ProgressSpeed = 1f;
        Text label = new GameObject("label").AddComponent<Text>();
        label.transform.SetParent(bar.transform);
        typeof(ProgressRadialBehaviour).GetField("m_AttachedText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bar, label);
        Root("ImageTarget");
        Root("vup").AddComponent<linktoimagetarget>();
        GameObject cam = Root("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -5);
        return Root("viewer").AddComponent<Vup>();
    }
}
