#:property Nullable=disable
// Writes the game's config tables: tools/config/<name>.json -> src/StreamingAssets/prefabs/config/<name>.bytes.
// Run from the repository root: dotnet run tools/WriteConfig.cs
// Format (read by ParseUtil): little-endian; int32 record count, then each record's fields in the order
// SceneModel.Parse*Config reads them. int 4 bytes, short 2, byte 1, bool 1 (0/1), float 4 (IEEE);
// string = int32 UTF-8 byte length + bytes; arrays = int32 count + elements (count 0 reads as null).
// A field missing from a JSON record takes the default after '=' in its schema entry, else 0 / "" / empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

// Field order exactly as SceneModel.ParseItemConfig / ParseEventConfig / ParseComposeConfig /
// ParseStorageBoxConfig / ParseOrigamiConfig read it.
var tables = new Dictionary<string, string[]>
{
    ["item"] = new[] {
        "int id", "byte type", "byte layer", "string name", "string model", "byte scriptType", "bool canDrag",
        "float dragX", "float dragY", "int normalAngle", "int[] parentAngleIds", "int[] parentAngles", "int dragAngle",
        "bool dragAngleDir", "string dragEvtIds", "string skin", "string anim", "bool hadClickEvt", "string[] clickSound",
        "byte soundType", "string clickEfc", "string clickEvtIds", "float scale=1", "short scaleX=1", "int[] placeTypes",
        "byte placeLayer", "float placeDist", "int[] placeIds", "int[] destroyTypes", "string createInfo", "bool putback",
        "float zDistance", "int[] eatTypes", "int fatNum", "int fatId", "int[] relativeIds", "float[] relativePoss",
        "int[] changeIds" },
    ["event"] = new[] { "int id", "byte type", "byte subType", "byte triggerProb", "byte triggerType", "string param" },
    ["compose"] = new[] { "int id1", "int id2", "int id3" },
    ["storagebox"] = new[] { "int id", "int width", "int itemId" },
    ["origami"] = new[] { "int id", "int itemId" },
};

string root = Directory.GetCurrentDirectory();
if (!Directory.Exists(Path.Combine(root, "tools", "config"))) root = Path.GetDirectoryName(root);
string outDir = Path.Combine(root, "src", "StreamingAssets", "prefabs", "config");
Directory.CreateDirectory(outDir);

foreach (var table in tables)
{
    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(root, "tools", "config", table.Key + ".json")));
    var ms = new MemoryStream();
    var w = new BinaryWriter(ms, new UTF8Encoding(false));
    w.Write(doc.RootElement.GetArrayLength());
    foreach (JsonElement rec in doc.RootElement.EnumerateArray())
    {
        foreach (string field in table.Value)
        {
            string[] parts = field.Split(' ', '=');
            bool has = rec.TryGetProperty(parts[1], out JsonElement v);
            string def = parts.Length > 2 ? parts[2] : "0";
            switch (parts[0])
            {
                case "int": w.Write(has ? v.GetInt32() : int.Parse(def)); break;
                case "short": w.Write(has ? v.GetInt16() : short.Parse(def)); break;
                case "byte": w.Write(has ? v.GetByte() : byte.Parse(def)); break;
                case "bool": w.Write(has && v.GetBoolean()); break;
                case "float": w.Write(has ? v.GetSingle() : float.Parse(def)); break;
                case "string": WriteString(w, has ? v.GetString() : ""); break;
                default:
                    int n = has ? v.GetArrayLength() : 0;
                    w.Write(n);
                    for (int i = 0; i < n; i++)
                    {
                        if (parts[0] == "int[]") w.Write(v[i].GetInt32());
                        else if (parts[0] == "float[]") w.Write(v[i].GetSingle());
                        else WriteString(w, v[i].GetString());
                    }
                    break;
            }
        }
    }
    w.Flush();
    File.WriteAllBytes(Path.Combine(outDir, table.Key + ".bytes"), ms.ToArray());
    Console.WriteLine(table.Key + ".bytes: " + doc.RootElement.GetArrayLength() + " records, " + ms.Length + " bytes");
}

static void WriteString(BinaryWriter w, string s)
{
    byte[] bytes = Encoding.UTF8.GetBytes(s ?? "");
    w.Write(bytes.Length);
    w.Write(bytes);
}
