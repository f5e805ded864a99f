/*
 * Gives the tests ways to find scene objects by name or path, including inactive ones, and to read
 * their active state, renderer, colours, text and last animator trigger. Seen runs frames for a
 * given time and collects the distinct values of a probe. Frames uses it just to let time pass.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>Reaches into the example's scene as a user's eye would.</summary>
static class Scene
{
    /// <summary>By name or by the end of its path, hidden objects too.</summary>
    public static GameObject O(string path) => Resources.FindObjectsOfTypeAll<GameObject>().Single(g =>
    {
        Transform t = g.transform;
        // The path is matched from its last part up through the parents. "sif413sub/powerswitch"
        // matches an object named powerswitch whose parent is sif413sub. Single throws if no
        // object matches or if more than one does.
        foreach (string part in path.Split('/').Reverse())
        {
            if (t == null || t.name != part)
                return false;
            t = t.parent;
        }
        return true;
    });

    public static bool Shown(string path) => O(path).activeSelf;
    public static Renderer R(string path) => O(path).GetComponent<Renderer>();
    public static string Colours(string path) => string.Join(" ", R(path).materials.Select(m => m.color.ToString()));
    public static string Text(string path) => O(path).GetComponent<UnityEngine.UI.Text>().text;
    public static string Trigger(string hand) => O(hand).GetComponentInChildren<Animator>().lastTrigger;

    /// <summary>
    /// The field is looked up as instance or static, private, so static fields such as Vup's phase
    /// are read too.
    /// </summary>
    public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(o);

    public static void Frames(int ms) => Seen(ms, () => "");

    /// <summary>The values seen frame after frame for that long.</summary>
    public static string[] Seen(int ms, System.Func<string> look)
    {
        System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
        Stopwatch sw = Stopwatch.StartNew();
        // The loop runs at least one frame even when ms is 0, with about 10 ms between samples.
        do
        {
            Host.Frame();
            seen.Add(look());
            Thread.Sleep(10);
        } while (sw.ElapsedMilliseconds < ms);
        // Distinct keeps the first-seen order, so callers that compare sets sort the result first.
        return seen.Distinct().ToArray();
    }

    /// <summary>
    /// Green is opaque pure green, the colour the tests expect on highlighted parts.
    /// </summary>
    public static readonly Color Green = new Color(0, 1, 0, 1);
}
