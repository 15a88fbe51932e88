// Part of the stand-in for the CAD host's .NET API (not the real host): the stand-in's own drawing file format.
//
// A drawing file is plain UTF-8 text, one item per line, fields separated by TAB, numbers in invariant culture;
// empty lines and lines starting with # are ignored. The first line is "SYTERIA-DRAWING 1". Then:
//   BASE x y                          insertion base (optional)
//   IMAGEDEF key file                 an entry of the image dictionary
//   BLOCK name ... ENDBLOCK           a block definition holding the entity lines in between
//   LINE x1 y1 x2 y2 | PLINE closed(0/1) x1 y1 x2 y2 ... | INSERT name x y sx sy (then its ATTRIB tag text x y height lines)
//   TEXT x y height text | MTEXT x y height contents | IMAGE key ox oy xx xy yx yy (origin, X and Y axis vectors)
//   DIMENSION x1 y1 x2 y2 | LEADER x1 y1 x2 y2
// Entity lines outside a block belong to model space. Write produces what Read reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AcadStandIn
{
    public static class DrawingFile
    {
        const string Header = "SYTERIA-DRAWING 1";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static string FullPath(string path) => Path.IsPathRooted(path) ? path : Path.GetFullPath(path);

        /// <summary>Reads a drawing file into a new database whose Filename is the file's path.</summary>
        public static Database Read(string path)
        {
            if (!File.Exists(path)) throw new Autodesk.AutoCAD.Runtime.Exception("eFileNotFound: " + path);
            var db = new Database(true, true);
            db.Filename = FullPath(path);
            var lines = File.ReadAllLines(path, Encoding.UTF8);
            BlockTableRecord space = db.ModelSpace;
            BlockReference lastInsert = null;
            bool headerSeen = false;
            for (int n = 0; n < lines.Length; n++)
            {
                var line = lines[n].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    if (!headerSeen)
                    {
                        if (string.Join(" ", line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) != Header)
                            throw new FormatException("the first line must be \"" + Header + "\"");
                        headerSeen = true;
                        continue;
                    }
                    var f = line.Split('\t');
                    if (f[0] == "ATTRIB")
                    {
                        if (lastInsert == null) throw new FormatException("ATTRIB without INSERT");
                        var a = new AttributeReference { Tag = f[1], TextString = f[2], Position = Pt(f, 3), Height = Num(f[5]) };
                        lastInsert.AddAttribute(a);
                        continue;
                    }
                    lastInsert = null;
                    switch (f[0])
                    {
                        case "BASE": db.InsertionBase = Pt(f, 1); break;
                        case "IMAGEDEF":
                            var dict = (DBDictionary)RasterImageDef.CreateImageDictionary(db).Object;
                            dict.SetAt(f[1], new RasterImageDef { SourceFileName = f[2] });
                            break;
                        case "BLOCK":
                            if (space != db.ModelSpace) throw new FormatException("BLOCK inside BLOCK");
                            space = Block(db, f[1]);
                            break;
                        case "ENDBLOCK":
                            if (space == db.ModelSpace) throw new FormatException("ENDBLOCK without BLOCK");
                            space = db.ModelSpace;
                            break;
                        default:
                            var e = ReadEntity(db, line, f);
                            space.AppendEntity(e);
                            lastInsert = e as BlockReference;
                            break;
                    }
                }
                catch (System.Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception($"eBadDwgFile: {path} line {n + 1}: {ex.Message}");
                }
            }
            if (!headerSeen) throw new Autodesk.AutoCAD.Runtime.Exception("eBadDwgFile: " + path + " is empty");
            return db;
        }

        static Entity ReadEntity(Database db, string line, string[] f)
        {
            switch (f[0])
            {
                case "LINE": return new Line(Pt(f, 1), Pt(f, 3));
                case "PLINE":
                    var pts = new List<Point3d>();
                    for (int i = 2; i + 1 < f.Length; i += 2) pts.Add(Pt(f, i));
                    return new Polyline(pts, f[1] == "1");
                case "INSERT":
                    var scale = f.Length > 5 ? new Scale3d(Num(f[4]), Num(f[5]), 1) : new Scale3d(1, 1, 1);
                    return new BlockReference(Block(db, f[1]).ObjectId, Pt(f, 2), scale);
                case "TEXT":
                    f = line.Split(new[] { '\t' }, 5);
                    return new DBText { Position = Pt(f, 1), Height = Num(f[3]), TextString = f.Length > 4 ? f[4] : "" };
                case "MTEXT":
                    f = line.Split(new[] { '\t' }, 5);
                    return new MText { Location = Pt(f, 1), Height = Num(f[3]), Contents = f.Length > 4 ? f[4] : "" };
                case "IMAGE":
                    var defId = db.ImageDictionary?.Find(f[1]) ?? ObjectId.Null;
                    return new RasterImage
                    {
                        ImageDefId = defId,
                        Orientation = new CoordinateSystem3d(Pt(f, 2), Pt(f, 4).GetAsVector(), Pt(f, 6).GetAsVector()),
                    };
                case "DIMENSION": return new Dimension(Pt(f, 1), Pt(f, 3));
                case "LEADER": return new Leader(Pt(f, 1), Pt(f, 3));
                default: throw new FormatException("unknown item " + f[0]);
            }
        }

        /// <summary>The block definition of that name, made empty if it is not there yet (an INSERT may come before its BLOCK).</summary>
        static BlockTableRecord Block(Database db, string name)
        {
            if (db.Blocks.Has(name)) return (BlockTableRecord)db.Blocks[name].Object;
            var record = new BlockTableRecord { Name = name };
            db.Blocks.Add(record);
            return record;
        }

        static double Num(string s) => double.Parse(s, NumberStyles.Float, Inv);
        static Point3d Pt(string[] f, int i) => new Point3d(Num(f[i]), Num(f[i + 1]), 0);

        public static void Write(Database db, string path) =>
            File.WriteAllText(path, Format(db), new UTF8Encoding(false));

        /// <summary>The drawing as file text: base, image definitions, block definitions, then model space.</summary>
        public static string Format(Database db)
        {
            var sb = new StringBuilder(Header + "\n");
            if (db.InsertionBase != Point3d.Origin) Line(sb, "BASE", N(db.InsertionBase.X), N(db.InsertionBase.Y));
            if (db.ImageDictionary != null)
                foreach (var entry in db.ImageDictionary.Entries)
                    if (entry.Value is RasterImageDef def) Line(sb, "IMAGEDEF", entry.Key, def.SourceFileName ?? "");
            foreach (var record in db.Blocks.Records.OfType<BlockTableRecord>().Where(r => r != db.ModelSpace))
            {
                Line(sb, "BLOCK", record.Name);
                foreach (var e in record.Entities) WriteEntity(sb, db, e);
                Line(sb, "ENDBLOCK");
            }
            foreach (var e in db.ModelSpace.Entities) WriteEntity(sb, db, e);
            return sb.ToString();
        }

        static void WriteEntity(StringBuilder sb, Database db, Entity e)
        {
            switch (e)
            {
                case Line l: Line(sb, "LINE", P(l.StartPoint), P(l.EndPoint)); break;
                case Polyline p:
                    var fields = new List<string> { "PLINE", p.Closed ? "1" : "0" };
                    for (int i = 0; i < p.NumberOfVertices; i++) fields.Add(P(p.GetPoint3dAt(i)));
                    Line(sb, fields.ToArray());
                    break;
                case BlockReference br:
                    Line(sb, "INSERT", br.Name, P(br.Position), N(br.ScaleFactors.X), N(br.ScaleFactors.Y));
                    foreach (var a in br.Attributes.Where(a => !a.IsErased))
                        Line(sb, "ATTRIB", Clean(a.Tag), Clean(a.TextString), P(a.Position), N(a.Height));
                    break;
                case DBText t: Line(sb, "TEXT", P(t.Position), N(t.Height), Clean(t.TextString)); break;
                case MText m: Line(sb, "MTEXT", P(m.Location), N(m.Height), Clean(m.Contents)); break;
                case RasterImage r:
                    var o = r.Orientation;
                    var key = db.ImageDictionary?.KeyOf(r.ImageDefId.Object) ?? "";
                    Line(sb, "IMAGE", key, P(o.Origin), N(o.Xaxis.X), N(o.Xaxis.Y), N(o.Yaxis.X), N(o.Yaxis.Y));
                    break;
                case Dimension d: Line(sb, "DIMENSION", P(d.First), P(d.Second)); break;
                case Leader ld: Line(sb, "LEADER", P(ld.StartPoint), P(ld.EndPoint)); break;
            }
        }

        static void Line(StringBuilder sb, params string[] fields) => sb.Append(string.Join("\t", fields)).Append('\n');
        static string N(double v) => v.ToString("R", Inv);
        static string P(Point3d p) => N(p.X) + "\t" + N(p.Y);

        /// <summary>Tabs and line breaks would split the line, so they become spaces.</summary>
        static string Clean(string s) => (s ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
    }
}
