/*
 * Checks the Vup viewer against a SceneServer that serves a folder over TCP on 127.0.0.1. It
 * covers the scale slider and saved settings, loading the served objects into a hierarchy,
 * per-frame moves and textures, message reading when frames bunch up, pointer reports, an
 * unreadable object file, out-of-range records and retrying with no server. Each test gets new
 * data and cache folders and a rebuilt scene with the static phase reset to -1. Load waits for
 * phase 4. The server records what it got in Printed, and Said searches it. Dispose stops the
 * server and runs frames until the viewer has settled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

public class VupTests : IDisposable
{
    static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "sample");
    Vup vup;
    SceneServer server;

    // Unity runs Update on its main thread; here the test runs it on a pool thread, and vup_nconnect spins there
    // while its receive callbacks need pool threads of their own, within the viewer's one-second timeouts.
    static VupTests() => System.Threading.ThreadPool.SetMinThreads(8, 8);

    public VupTests()
    {
        // New temp folders stop saved settings and downloaded files from carrying over between
        // tests. Restart keeps them, so the settings test can read its own save back.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.temporaryCachePath = Directory.CreateTempSubdirectory().FullName;
        Restart();
    }

    void Restart()
    {
        vup = Scenes.BuildVup();
        // phase is static, so it would survive the rebuild. It is set to -1 before the first
        // frame.
        typeof(Vup).GetField("phase", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
        Host.Frame();
    }

    int Phase => Field<int>(vup, "phase");

    public void Dispose()
    {
        if (server == null)
            return;
        server.Stop();
        // Frames take what the viewer still holds, so its receive callback reaches the closed socket and ends
        // instead of waiting on an Update that no longer runs, which would hold a pool thread for later tests.
        int calm = 0;
        // calm counts frames in a row with nothing pending and LRB below 12, and any other frame
        // sets it back to 0. Ten in a row end the wait, which lasts at most the default 5000 ms.
        FramesUntil(() => (calm = Field<int>(vup, "pleaseprocessread") == 0 && Field<uint>(vup, "LRB") < 12 ? calm + 1 : 0) >= 10);
    }

    void Serve(string folder)
    {
        server = new SceneServer(folder);
        server.Start();
    }

    void Connect()
    {
        FindInput().text = "127.0.0.1";
        vup.TaskOnClick("");
    }

    static InputField FindInput() => UnityEngine.Object.FindObjectOfType<InputField>();

    /// <summary>
    /// Frames run about every 5 ms until the condition holds or time runs out. The last check is
    /// returned, so a condition met on the final frame still counts.
    /// </summary>
    bool FramesUntil(Func<bool> done, int ms = 5000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }

    void Load()
    {
        Serve(Sample);
        Connect();
        Assert.True(FramesUntil(() => Phase == 4));
    }

    bool Said(string text)
    {
        // Printed is locked because the server's threads add to it while the test reads it.
        lock (server.Printed)
            return server.Printed.Any(l => l.Contains(text));
    }

    [Fact]
    public void SettingsMapTheSliderAndAreSavedAndReadBack()
    {
        Slider slider = O("dlg/Slider").GetComponent<Slider>();
        // Slider values 0 to 6 map to these scales, in order.
        string[] scales = Enumerable.Range(0, 7).Select(v =>
        {
            slider.value = v;
            vup.TaskOnSlider("");
            return Text("dlg/textarscale");
        }).ToArray();
        Assert.Equal(new[] { "0.1", "0.2", "0.5", "1", "2", "5", "10" }, scales);
        // Connecting with the slider on 5 closes the dialog. Later slider moves no longer change
        // the shown scale.
        slider.value = 5;
        vup.TaskOnSlider("");
        Connect();
        Assert.False(Shown("dlg"));
        slider.value = 1;
        vup.TaskOnSlider("");
        Assert.Equal("5", Text("dlg/textarscale"));
        O("dlg/ipaddress").GetComponent<InputField>().text = "localhost";
        vup.TaskOnClick("");

        Restart();
        Assert.Equal("127.0.0.1", FindInput().text);
        Assert.Equal(5, O("dlg/Slider").GetComponent<Slider>().value);
    }

    [Fact]
    public void ConnectingDownloadsUnzipsAndLoadsEveryObject()
    {
        // Slider value 4 gives a scale of 2, which is checked on linktoimagetarget and then on the
        // root's scale.
        O("dlg/Slider").GetComponent<Slider>().value = 4;
        vup.TaskOnSlider("");
        Load();
        Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "2.obj")));
        Assert.Equal(83, O("Progress").GetComponent<ProgressRadialBehaviour>().Value);
        Assert.False(Shown("dlg2") || Shown("dlg3"));
        // Each object becomes a pair named "(vup#N)name.a" and ".b". The arm hangs under the
        // base's inner object, and the screen hangs under the root.
        Assert.Equal("vup/(vup#0)base.a/(vup#0)base.b/(vup#1)arm.a/(vup#1)arm.b", PathOf(O("(vup#1)arm.b")));
        Assert.Equal("vup/(vup#2)screen.a/(vup#2)screen.b", PathOf(O("(vup#2)screen.b")));
        Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal(i, Field<GameObject[]>(vup, "G")[i].GetComponent<vupobj>().num));
        Assert.NotNull(O("(vup#0)base.b/base_mesh").GetComponent<MeshCollider>());
        Assert.Equal(2f, O("vup").GetComponent<linktoimagetarget>().ARSCALE);
        // The root's scale takes the AR scale on the next frame.
        Host.Frame();
        Assert.Equal(2f, O("vup").transform.localScale.x);
    }

    static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

    [Fact]
    public void FramesMoveReparentRecolourHideAndOffsetTheObjects()
    {
        Load();
        GameObject arm = O("(vup#1)arm.a"), screen = O("(vup#2)screen.a");
        Renderer r = O("(vup#2)screen.b/screen_mesh").GetComponent<Renderer>();
        float yaw = arm.transform.eulerAngles.y;
        Color colour = r.material.color;
        Vector2 offset = r.material.GetTextureOffset("_MainTex");
        bool moved = false, recoloured = false, hidden = false, offsetMoved = false, reparented = false;
        // Each effect only has to be seen once within 8 s, so the flags are latched with |= as
        // frames go by.
        FramesUntil(() =>
        {
            moved |= arm.transform.eulerAngles.y != yaw;
            recoloured |= r.material.color != colour;
            hidden |= !r.enabled;
            offsetMoved |= r.material.GetTextureOffset("_MainTex").x != offset.x;
            reparented |= screen.transform.parent == O("(vup#1)arm.b").transform;
            return moved && recoloured && hidden && offsetMoved && reparented;
        }, 8000);
        Assert.Equal("True True True True True", string.Join(" ", moved, recoloured, hidden, offsetMoved, reparented));
        // The colour's alpha is compared to 0.75 to three decimal places.
        Assert.Equal(0.75f, r.material.color.a, 3);
    }

    [Fact]
    public void RawAndRunLengthTexturesLandAndAreAcknowledged()
    {
        Load();
        // The first update puts a texture of the viewer's own in place of the blank one.
        Material m = O("(vup#2)screen.b/screen_mesh").GetComponent<Renderer>().material;
        // seen holds the last updateCount checked, so each upload of the texture is checked once.
        int seen = 0;
        Assert.True(FramesUntil(() =>
        {
            Texture2D t = (Texture2D)m.mainTexture;
            if (t.updateCount != seen)
            {
                // The server sends a colour a row: blue steps by 30 and green by 60 from row to row.
                seen = t.updateCount;
                Color32[] px = t.GetPixels32();
                for (int i = 0; i < px.Length; i++)
                {
                    int row = i / t.width;
                    // The byte cast wraps, so on row 5 green is 300 - 256 = 44.
                    Assert.Equal((byte)(px[0].b + row * 30), px[i].b);
                    Assert.Equal((byte)(row * 60), px[i].g);
                    Assert.Equal(px[0].r, px[i].r);
                    Assert.Equal(255, px[i].a);
                }
            }
            return Said("(raw)") && Said("(run-length)");
        }, 8000));
        // At least two uploads must have been seen and checked.
        Assert.True(seen >= 2);
    }

    [Fact]
    public void FramesThatArriveTogetherOrWhileOneIsWaitingAreAllRead()
    {
        Load();
        // Two frames without a pause: two pointer packets are answered together.
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            Host.Frame();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(FramesUntil(() => Said("version 65 ")));
        // Update is late with the last frame while the next twenty come in one by one.
        typeof(Vup).GetField("pleaseprocessread", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vup, 1);
        System.Threading.Thread.Sleep(100);
        // The private preparetosend and tcpsend send twenty pointer packets directly, 10 ms apart,
        // while the read is still pending.
        MethodInfo prepare = typeof(Vup).GetMethod("preparetosend", BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo send = typeof(Vup).GetMethod("tcpsend", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 20; i++)
        {
            send.Invoke(vup, new[] { prepare.Invoke(vup, null) });
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(FramesUntil(() => Said("version 145 ")));
        // Versions 5, 15, ..., 135 (fourteen values) must all have been acknowledged, so no answer
        // was lost while reads were delayed.
        Assert.All(Enumerable.Range(0, 14).Select(i => i * 10 + 5), v => Assert.True(Said($"version {v} "), v.ToString()));
    }

    [Fact]
    public void AMessageThatEndsOnATextureIsReadAndSoAreTheNext()
    {
        Load();
        typeof(Vup).GetField("pleaseprocessread", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vup, 1);
        System.Threading.Thread.Sleep(100);
        // R is replaced with a message that ends on a raw texture. After one frame it must be
        // acknowledged, and the normal reads must carry on to version 5.
        typeof(Vup).GetField("R", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vup, SceneServer.RawTexture(2, 1000, 8, 4));
        Host.Frame();
        Assert.True(FramesUntil(() => Said("version 1000 (raw)")));
        Assert.True(FramesUntil(() => Said("version 5 ")));
    }

    [Fact]
    public void WhenTheServerClosesTheViewerStopsReading()
    {
        Load();
        server.Stop();
        System.Threading.Thread.Sleep(200);
        // A receive that re-arms on the closed socket keeps a core busy in every window; the quietest of three
        // windows leaves out a burst of other work such as the JIT's.
        double quietest = double.MaxValue;
        // Three windows of 200 ms measure the process's CPU time, and the smallest must stay under
        // 100 ms.
        for (int i = 0; i < 3; i++)
        {
            TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
            System.Threading.Thread.Sleep(200);
            quietest = Math.Min(quietest, (Process.GetCurrentProcess().TotalProcessorTime - cpu).TotalMilliseconds);
        }
        Assert.True(quietest < 100, quietest.ToString());
    }

    [Fact]
    public void PointerSendsTheObjectUnderTheCentreAndTheTappedOne()
    {
        Load();
        // With no touch, the centre ray reports object 0 as mouseover and no click, with the ray
        // running from z -105 to z 95.
        Assert.True(FramesUntil(() => Said("clicked -1 mouseover 0 ray (0.0, 0.0, -105.0) -> (0.0, 0.0, 95.0)"), 1000));
        // A touch at the centre reports a click on object 0 and no mouseover.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width / 2, Screen.height / 2) } };
        Assert.True(FramesUntil(() => Said("clicked 0 mouseover -1"), 1000));
        // A touch that begins and ends in the corner hits nothing, so both values are -1.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(0, 0) } };
        Host.Frame();
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(0, 0) } };
        Assert.True(FramesUntil(() => Said("clicked -1 mouseover -1"), 1000));
    }

    [Fact]
    public void AnObjectFileThatCantBeReadIsShownByOnGuiAndTheOthersRunOn()
    {
        DirectoryInfo broken = Directory.CreateTempSubdirectory();
        // The served folder lacks 1.obj and adds 7.obj as a copy of 0.obj. OnGUI must name 1.obj,
        // and loading must still reach phase 4.
        foreach (string f in new[] { "0.obj", "2.obj", "scene.mtl" })
            File.Copy(Path.Combine(Sample, f), Path.Combine(broken.FullName, f));
        File.Copy(Path.Combine(Sample, "0.obj"), Path.Combine(broken.FullName, "7.obj"));
        Serve(broken.FullName);
        Connect();
        Assert.True(FramesUntil(() => GUI.drawn.Any(s => s.Contains("1.obj")), 3000));
        Assert.True(FramesUntil(() => Phase == 4));
        // From frame 60 the server hangs the screen under the missing object 1.
        Assert.True(FramesUntil(() => Said("version 65 "), 8000));
        Assert.Equal("vup/(vup#2)screen.a", PathOf(O("(vup#2)screen.a")));
    }

    [Fact]
    public void ARecordOutOfRangeStopsItsFrame()
    {
        Load();
        typeof(Vup).GetField("pleaseprocessread", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vup, 1);
        System.Threading.Thread.Sleep(100);
        GameObject basePart = O("(vup#0)base.a"), arm = O("(vup#1)arm.a");
        Vector3 armAt = arm.transform.localPosition;
        MethodInfo processread = typeof(Vup).GetMethod("processread", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo R = typeof(Vup).GetField("R", BindingFlags.Instance | BindingFlags.NonPublic);
        // Two bad records are tried in turn: object 9, and object 2 with parent 3. Each sits
        // between a good record for object 0 and one for object 1.
        foreach (byte[] bad in new[] { SceneServer.Delta(9, new SceneServer.State()), SceneServer.Delta(2, new SceneServer.State { Parent = 3 }) })
        {
            R.SetValue(vup, SceneServer.Objects(1, new[] { SceneServer.Delta(0, new SceneServer.State { X = 40 }), bad, SceneServer.Delta(1, new SceneServer.State { X = 50 }) }));
            processread.Invoke(vup, null);
            // The record before the bad one is applied to the base, while the arm's record after
            // it is not.
            Assert.Equal(4f, basePart.transform.localPosition.x, 3);
            Assert.Equal(armAt, arm.transform.localPosition);
        }
    }

    [Fact]
    public void WithNoServerTheViewerTriesAgainEachFrame()
    {
        // Open handles are counted from /proc/self/fd, so this check needs Linux. After 700 ms of
        // failed tries the phase is still 0 and fewer than 20 new handles are open.
        int open = Directory.GetFileSystemEntries("/proc/self/fd").Length;
        Connect();
        Frames(700);
        Assert.Equal(0, Phase);
        Assert.True(Directory.GetFileSystemEntries("/proc/self/fd").Length - open < 20);
        // Once a server is up, a later retry connects and loading reaches phase 4.
        Serve(Sample);
        Assert.True(FramesUntil(() => Phase == 4));
    }
}
