// Replacement for the OBJ loader plug-in, as changed for the scene server: reads a Wavefront .obj ("o", "v",
// "f", "mtllib", "usemtl") and the diffuse colour ("Kd", "d") of its .mtl, and the server's own lines
// "vup parent N", "vup dyntex ID WIDTH HEIGHT", "vup xparent N", "vup visible N", "vup switch N".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class OBJLoader
{
    /// <summary>
    /// Builds a root object named after the "o" line whose first child holds the mesh, a MeshFilter and a
    /// MeshRenderer. The ref values keep what the caller passed unless the file gives them. An object with a
    /// dynamic texture gets a blank Texture2D of the given size as its main texture.
    /// </summary>
    public static GameObject LoadOBJFile(string fn, ref int parent, ref string name, ref int dyntex, ref int xparent, ref int visible, ref int switchcollider)
    {
        List<Vector3> v = new List<Vector3>(), verts = new List<Vector3>();
        Dictionary<string, Color> colours = new Dictionary<string, Color>();
        Color colour = Color.white;
        Texture2D texture = null;
        string objname = Path.GetFileNameWithoutExtension(fn);
        foreach (string line in File.ReadAllLines(fn))
        {
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            switch (w[0])
            {
                case "o": objname = w[1]; break;
                case "v": v.Add(new Vector3(F(w[1]), F(w[2]), F(w[3]))); break;
                case "mtllib": ReadMtl(Path.Combine(Path.GetDirectoryName(fn), w[1]), colours); break;
                case "usemtl": if (!colours.TryGetValue(w[1], out colour)) throw new InvalidDataException("unknown material " + w[1]); break;
                case "f":
                    // Each corner is "v", "v/vt" or "v/vt/vn"; only its position is kept.
                    for (int i = 1; i < w.Length; i++)
                        verts.Add(v[Index(w[i].Split('/')[0], v.Count)]);
                    break;
                case "vup":
                    switch (w[1])
                    {
                        case "parent": parent = int.Parse(w[2]); break;
                        case "xparent": xparent = int.Parse(w[2]); break;
                        case "visible": visible = int.Parse(w[2]); break;
                        case "switch": switchcollider = int.Parse(w[2]); break;
                        case "dyntex":
                            dyntex = int.Parse(w[2]);
                            texture = new Texture2D(int.Parse(w[3]), int.Parse(w[4]));
                            break;
                    }
                    break;
            }
        }
        name = objname;
        GameObject root = new GameObject(objname);
        GameObject child = new GameObject(objname + "_mesh");
        child.transform.SetParent(root.transform, false);
        child.AddComponent<MeshFilter>().mesh = new Mesh { name = objname, vertices = verts.ToArray() };
        Material m = new Material(Shader.Find("Standard")) { color = colour };
        if (texture != null)
            m.mainTexture = texture;
        child.AddComponent<MeshRenderer>().materials = new[] { m };
        return root;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // 1-based, or negative from the end.
    static int Index(string s, int count)
    {
        int i = int.Parse(s);
        return i < 0 ? count + i : i - 1;
    }

    static void ReadMtl(string path, Dictionary<string, Color> colours)
    {
        string current = null;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            if (w[0] == "newmtl")
                colours[current = w[1]] = Color.white;
            else if (w[0] == "Kd" && current != null)
                colours[current] = new Color(F(w[1]), F(w[2]), F(w[3]), colours[current].a);
            else if (w[0] == "d" && current != null)
            {
                Color c = colours[current];
                colours[current] = new Color(c.r, c.g, c.b, F(w[1]));
            }
        }
    }
}
