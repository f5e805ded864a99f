// A plain stand-in for the scene server that Vup connects to (a game's server, not rebuilt here). It serves
// a folder of N.obj files (and their .mtl) as a zip, then answers each pointer packet of the viewer with one
// frame of object and texture updates computed from the frame number, and prints what the viewer sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class SceneServer
{
    public const int Port = 6000;
    const uint FrameTag = 0xAF125541;

    readonly byte[] zip;
    readonly int count;
    readonly int[] parents;
    readonly int dyntex = -1, texWidth, texHeight;
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
    readonly List<TcpClient> clients = new List<TcpClient>();

    /// <summary>What the server printed, for a caller that can't read its output.</summary>
    public readonly List<string> Printed = new List<string>();

    public SceneServer(string folder)
    {
        string[] objs = Directory.GetFiles(folder, "*.obj");
        count = objs.Length;
        parents = Enumerable.Repeat(-1, count).ToArray();
        foreach (string obj in objs)
        {
            if (!int.TryParse(Path.GetFileNameWithoutExtension(obj), out int n) || n >= count)
                continue;
            foreach (string[] w in File.ReadAllLines(obj).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 2 && w[0] == "vup"))
            {
                if (w[1] == "parent")
                    parents[n] = int.Parse(w[2]);
                if (w[1] == "dyntex")
                    (dyntex, texWidth, texHeight) = (n, int.Parse(w[3]), int.Parse(w[4]));
            }
        }
        using MemoryStream ms = new MemoryStream();
        using (ZipArchive za = new ZipArchive(ms, ZipArchiveMode.Create))
            foreach (string f in Directory.GetFiles(folder).Where(f => f.EndsWith(".obj") || f.EndsWith(".mtl")))
                za.CreateEntryFromFile(f, Path.GetFileName(f));
        zip = ms.ToArray();
    }

    public static int Main(string[] args)
    {
        SceneServer server = new SceneServer(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample"));
        server.Start();
        Console.WriteLine($"scene server on 127.0.0.1:{Port}: {server.count} objects, zip of {server.zip.Length} bytes");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>Stops listening and ends each connection, as a server that shuts down.</summary>
    public void Stop()
    {
        listener.Stop();
        lock (clients)
            clients.ForEach(c => c.Client.Shutdown(SocketShutdown.Both));
    }

    void Print(string s)
    {
        lock (Printed)
            Printed.Add(s);
        Console.WriteLine(s);
    }

    static byte[] Read(Stream s, int n)
    {
        byte[] b = new byte[n];
        s.ReadExactly(b, 0, n);
        return b;
    }

    void Serve(TcpClient client)
    {
        Print("viewer connected");
        uint frame = 0;
        try
        {
            using NetworkStream s = client.GetStream();
            s.Write(new byte[] { (byte)'V', (byte)'U', (byte)'P', 1 });
            while (true)
            {
                byte[] h = Read(s, 2);
                if (h[0] == 170 && h[1] == 120)
                    s.Write(BitConverter.GetBytes(count));
                else if (h[0] == 0x56 && h[1] == 0xAA)
                {
                    byte tag = Read(s, 1)[0];
                    if (tag == 3)
                        s.Write(BitConverter.GetBytes((uint)zip.Length));
                    else if (tag == 4)
                    {
                        byte[] a = Read(s, 8);
                        int offset = BitConverter.ToInt32(a, 0), length = BitConverter.ToInt32(a, 4);
                        s.Write(new byte[] { 0 }.Concat(zip.Skip(offset).Take(length)).ToArray());
                    }
                }
                else if (h[0] == 170 && h[1] == 121)
                {
                    // The pointer packet: its length, then clicked, picked, mouseover and the two ray ends.
                    int len = BitConverter.ToInt32(Read(s, 4), 0);
                    byte[] p = Read(s, len - 6);
                    Func<int, float> f = i => BitConverter.ToSingle(p, i - 6);
                    Print($"pointer: clicked {BitConverter.ToInt32(p, 0)} mouseover {BitConverter.ToInt32(p, 8)} ray ({f(18):F1}, {f(22):F1}, {f(26):F1}) -> ({f(30):F1}, {f(34):F1}, {f(38):F1})");
                    byte[] payload = Frame(++frame);
                    s.Write(BitConverter.GetBytes(FrameTag).Concat(BitConverter.GetBytes(frame)).Concat(BitConverter.GetBytes((uint)payload.Length)).Concat(payload).ToArray());
                }
                else if (h[0] == 121 && (h[1] == 186 || h[1] == 187))
                {
                    byte[] a = Read(s, 8);
                    Print($"texture acknowledged: object {BitConverter.ToInt32(a, 0)} version {BitConverter.ToUInt32(a, 4)} ({(h[1] == 186 ? "raw" : "run-length")})");
                }
                else
                    break;
            }
        }
        catch (Exception e) when (e is IOException || e is EndOfStreamException)
        {
        }
        Print("viewer gone");
        lock (clients)
            clients.Remove(client);
        client.Close();
    }

    /// <summary>An object's state at a frame, in the viewer's axes and the server's units (tenths).</summary>
    public class State
    {
        public float X, Y, Z, Yaw, U;
        public int Parent = -1;
        public uint Colour;
        public float Alpha;
        public bool Visible = true;
    }

    /// <summary>
    /// Object 1 turns, objects past 1 swing from side to side, the dynamic-texture object changes colour and
    /// texture offset and hides now and then, and the last object moves under object 1 for half of each
    /// 120 frames.
    /// </summary>
    public State StateOf(int i, uint f)
    {
        State st = new State { X = i * 15 + (i > 1 ? 5 * (float)Math.Sin(f * 0.1) : 0), Yaw = i == 1 ? f * 6 % 360 : 0, Parent = parents[i] };
        if (i == count - 1 && i > 1 && f % 120 >= 60)
            st.Parent = 1;
        if (i == dyntex)
        {
            st.Colour = (uint)(f / 10 * 40 % 256) | 0x80u << 8 | (uint)(255 - f / 10 * 40 % 256) << 16;
            st.Alpha = 0.25f;
            st.U = f % 100 / 100f;
            st.Visible = f / 30 % 3 != 2;
        }
        return st;
    }

    /// <summary>Textures now and then, then every object: full records every 50 frames, deltas between.</summary>
    public byte[] Frame(uint f)
    {
        List<byte> b = new List<byte>();
        if (dyntex >= 0 && f % 20 == 5)
            b.AddRange(RawTexture(dyntex, f, texWidth, texHeight));
        if (dyntex >= 0 && f % 20 == 15)
            b.AddRange(RunLengthTexture(dyntex, f, texWidth, texHeight));
        b.AddRange(Objects(f, Enumerable.Range(0, count).Select(i => f % 50 == 1 ? Full(i, StateOf(i, f)) : Delta(i, StateOf(i, f)))));
        return b.ToArray();
    }

    public static byte[] Objects(uint f, IEnumerable<byte[]> records)
    {
        byte[][] r = records.ToArray();
        return new byte[] { 170, 85, 0, 0 }.Concat(BitConverter.GetBytes(0)).Concat(BitConverter.GetBytes(20)).Concat(BitConverter.GetBytes(f))
            .Concat(BitConverter.GetBytes((uint)r.Length)).Concat(r.SelectMany(x => x)).ToArray();
    }

    static byte[] Record(uint index, Action<BinaryWriter> body)
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(0);
        w.Write(index);
        body(w);
        byte[] r = ms.ToArray();
        BitConverter.GetBytes(r.Length).CopyTo(r, 0);
        return r;
    }

    // The viewer flips the sign of x, of the quaternion's w, and of the child offset's x.
    static void Pose(BinaryWriter w, State s, bool full)
    {
        double h = s.Yaw * Math.PI / 360;
        w.Write(-s.X); w.Write(s.Y); w.Write(s.Z);
        if (full)
            w.Write(new byte[12]);
        w.Write(0f); w.Write((float)Math.Sin(h)); w.Write(0f); w.Write(-(float)Math.Cos(h));
    }

    public static byte[] Full(int i, State s) => Record((uint)i, w =>
    {
        Pose(w, s, true);
        w.Write(0f); w.Write(0f); w.Write(0f);
        w.Write(s.Parent);
        w.Write((short)(s.Visible ? 1 : 0)); w.Write((short)1); w.Write((short)1);
        w.Write(new byte[1024]);
        for (int k = 0; k < 128; k++) w.Write(k == 0 ? s.Alpha : 0f);
        for (int k = 0; k < 128; k++) w.Write(k == 0 ? s.Colour : 0u);
        w.Write((short)(s.U != 0 ? 1 : 0)); w.Write(s.U); w.Write(0f);
    });

    /// <summary>Uses every mask bit the viewer reads; the colour and alpha of material 0 only.</summary>
    public static byte[] Delta(int i, State s) => Record((uint)i | 0x80000000u, w =>
    {
        w.Write((ushort)0x3FFF);
        Pose(w, s, false);
        w.Write(s.Parent);
        w.Write(0f); w.Write(0f); w.Write(0f);
        byte[] first = new byte[32];
        first[0] = 1;
        w.Write(first); w.Write(0f);
        w.Write(first); w.Write(0f);
        w.Write(first); w.Write(s.Alpha);
        w.Write(first); w.Write(s.Colour);
        w.Write((ushort)(s.Visible ? 1 : 0)); w.Write((ushort)1); w.Write((ushort)1);
        w.Write((ushort)(s.U != 0 ? 1 : 0));
        if (s.U != 0)
        {
            w.Write(s.U); w.Write(0f);
        }
    });

    static byte[] Pixel(uint f, int row) => new[] { (byte)(f * 7 + row * 30), (byte)(row * 60), (byte)(f * 3), (byte)255 };

    /// <summary>Every pixel, blue, green, red, alpha; a row a colour.</summary>
    public static byte[] RawTexture(int i, uint f, int w, int h) =>
        new byte[] { 172, 85 }.Concat(BitConverter.GetBytes(i)).Concat(BitConverter.GetBytes(f)).Concat(BitConverter.GetBytes(w * h * 4))
            .Concat(Enumerable.Range(0, h).SelectMany(r => Enumerable.Repeat(Pixel(f, r), w).SelectMany(p => p))).ToArray();

    /// <summary>
    /// The first row as literal pixels, the others as one run each. The run lengths follow the pixel data,
    /// counted, last run first; bit 15 marks a literal run.
    /// </summary>
    public static byte[] RunLengthTexture(int i, uint f, int w, int h)
    {
        byte[] data = Enumerable.Repeat(Pixel(f, 0), w).SelectMany(p => p).Concat(Enumerable.Range(1, h - 1).SelectMany(r => Pixel(f, r))).ToArray();
        ushort[] runs = new[] { (ushort)(0x8000 | w) }.Concat(Enumerable.Repeat((ushort)w, h - 1)).Reverse().ToArray();
        byte[] table = BitConverter.GetBytes((ushort)runs.Length).Concat(runs.SelectMany(BitConverter.GetBytes)).ToArray();
        return new byte[] { 172, 86 }.Concat(BitConverter.GetBytes(i)).Concat(BitConverter.GetBytes(f)).Concat(BitConverter.GetBytes(data.Length + table.Length))
            .Concat(BitConverter.GetBytes((uint)data.Length)).Concat(data).Concat(table).ToArray();
    }
}
