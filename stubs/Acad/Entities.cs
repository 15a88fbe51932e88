// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.DatabaseServices (entities).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A drawable object. Extents come from its points; copies can be scaled (about the origin) and moved.</summary>
    public abstract class Entity : DBObject
    {
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Empty body here; in the host, Highlight shows the entity highlighted on screen.
        /// </summary>
        public void Highlight() { }

        public virtual Extents3d GeometricExtents => Extents3d.Around(Points());

        /// <summary>
        /// Every entity type here except BlockReference throws eNotApplicable, Polyline included;
        /// in the host a polyline explodes into its line and arc segments.
        /// </summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception("eNotApplicable");

        internal abstract string DxfName { get; }
        internal abstract IEnumerable<Point3d> Points();
        internal abstract Entity CopyCore(Scale3d s, Vector3d move);

        /// <summary>A copy, not in any database, scaled by s then moved.</summary>
        internal Entity Copy(Scale3d s, Vector3d move)
        {
            var copy = CopyCore(s, move);
            copy.Visible = Visible;
            return copy;
        }

        internal static Point3d Map(Point3d p, Scale3d s, Vector3d move) =>
            new Point3d(p.X * s.X + move.X, p.Y * s.Y + move.Y, p.Z * s.Z + move.Z);

        internal static Vector3d Map(Vector3d v, Scale3d s) => new Vector3d(v.X * s.X, v.Y * s.Y, v.Z * s.Z);
    }

    public abstract class Curve : Entity
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }
        public virtual double Area => 0;
    }

    public class Line : Curve
    {
        readonly Point3d start, end;

        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        internal override string DxfName => "LINE";
        internal override IEnumerable<Point3d> Points() => new[] { start, end };
        internal override Entity CopyCore(Scale3d s, Vector3d m) => new Line(Map(start, s, m), Map(end, s, m));
    }

    /// <summary>A lightweight polyline of straight segments.</summary>
    public class Polyline : Curve
    {
        readonly List<Point3d> vertices;

        internal Polyline(IEnumerable<Point3d> vertices, bool closed) { this.vertices = vertices.ToList(); Closed = closed; }

        public bool Closed { get; set; }
        public int NumberOfVertices => vertices.Count;

        public Point3d GetPoint3dAt(int index)
        {
            if (index < 0 || index >= vertices.Count) throw new Runtime.Exception("eInvalidIndex");
            return vertices[index];
        }

        public override Point3d StartPoint => GetPoint3dAt(0);
        public override Point3d EndPoint => Closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1);

        /// <summary>Shoelace formula over the vertices (as if closed).</summary>
        public override double Area
        {
            // Only straight segments exist here. The host's Polyline can also have arc segments
            // (bulges), which change its area.
            get
            {
                double sum = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    var a = vertices[i];
                    var b = vertices[(i + 1) % vertices.Count];
                    sum += a.X * b.Y - b.X * a.Y;
                }
                return Math.Abs(sum) / 2;
            }
        }

        internal override string DxfName => "LWPOLYLINE";
        internal override IEnumerable<Point3d> Points() => vertices;
        internal override Entity CopyCore(Scale3d s, Vector3d m) => new Polyline(vertices.Select(p => Map(p, s, m)), Closed);
    }

    public class Leader : Curve
    {
        readonly Point3d start, end;

        internal Leader(Point3d start, Point3d end) { this.start = start; this.end = end; }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        internal override string DxfName => "LEADER";
        internal override IEnumerable<Point3d> Points() => new[] { start, end };
        internal override Entity CopyCore(Scale3d s, Vector3d m) => new Leader(Map(start, s, m), Map(end, s, m));
    }

    public class Dimension : Entity
    {
        internal Dimension(Point3d first, Point3d second) { First = first; Second = second; }

        internal Point3d First { get; }
        internal Point3d Second { get; }
        internal override string DxfName => "DIMENSION";
        internal override IEnumerable<Point3d> Points() => new[] { First, Second };
        internal override Entity CopyCore(Scale3d s, Vector3d m) => new Dimension(Map(First, s, m), Map(Second, s, m));
    }

    /// <summary>An insert of a block definition, with its own attributes.</summary>
    public class BlockReference : Entity
    {
        internal BlockReference(ObjectId blockId, Point3d position, Scale3d scale)
        {
            BlockId = blockId;
            Position = position;
            ScaleFactors = scale;
        }

        internal ObjectId BlockId { get; set; }
        internal List<AttributeReference> Attributes { get; } = new List<AttributeReference>();
        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord Definition => BlockId.Object as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

        public ObjectId BlockTableRecord => BlockId;
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; }
        public string Name => Definition?.Name ?? "";
        public AttributeCollection AttributeCollection =>
            new AttributeCollection(Attributes.Where(a => !a.IsErased).Select(a => a.ObjectId));

        internal void AddAttribute(AttributeReference attribute)
        {
            Attributes.Add(attribute);
            Database?.Register(attribute);
        }

        internal override string DxfName => "INSERT";

        /// <summary>The corners of the definition's entity extents, scaled and moved like the insert; attributes left out.</summary>
        internal override IEnumerable<Point3d> Points()
        {
            var move = Position.GetAsVector();
            foreach (var e in Definition?.Entities ?? Enumerable.Empty<Entity>())
            {
                Extents3d ext;
                try { ext = e.GeometricExtents; }
                catch (Runtime.Exception) { continue; }
                yield return Map(ext.MinPoint, ScaleFactors, move);
                yield return Map(ext.MaxPoint, ScaleFactors, move);
            }
        }

        /// <summary>
        /// Each copy is only scaled by ScaleFactors and moved to Position. The host applies the
        /// whole block transform, which also takes in the insert's rotation and normal.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var e in Definition?.Entities ?? Enumerable.Empty<Entity>())
                entitySet.Add(e.Copy(ScaleFactors, Position.GetAsVector()));
        }

        internal override Entity CopyCore(Scale3d s, Vector3d m)
        {
            var f = ScaleFactors;
            var copy = new BlockReference(BlockId, Map(Position, s, m), new Scale3d(f.X * s.X, f.Y * s.Y, f.Z * s.Z));
            foreach (var a in Attributes.Where(a => !a.IsErased)) copy.Attributes.Add((AttributeReference)a.Copy(s, m));
            return copy;
        }
    }

    /// <summary>Single-line text; its box runs from Position, 0.8 x Height per character wide and Height tall.</summary>
    public class DBText : Entity
    {
        internal DBText() { }

        public Point3d Position { get; set; }
        public double Height { get; set; }
        public string TextString { get; set; } = "";

        internal override string DxfName => "TEXT";

        internal override IEnumerable<Point3d> Points() => TextBox(Position, Height, TextString);

        internal static IEnumerable<Point3d> TextBox(Point3d at, double height, string text) => new[]
        {
            at, new Point3d(at.X + 0.8 * height * (text ?? "").Length, at.Y + height, at.Z),
        };

        internal void CopyText(DBText from, Scale3d s, Vector3d m)
        {
            Position = Map(from.Position, s, m);
            Height = from.Height * Math.Abs(s.Y);
            TextString = from.TextString;
        }

        internal override Entity CopyCore(Scale3d s, Vector3d m)
        {
            var copy = new DBText();
            copy.CopyText(this, s, m);
            return copy;
        }
    }

    public class AttributeReference : DBText
    {
        internal AttributeReference() { }

        public string Tag { get; set; } = "";

        internal override string DxfName => "ATTRIB";

        internal override Entity CopyCore(Scale3d s, Vector3d m)
        {
            var copy = new AttributeReference { Tag = Tag };
            copy.CopyText(this, s, m);
            return copy;
        }
    }

    /// <summary>Paragraph text; in this stand-in Location is its lower-left corner.</summary>
    public class MText : Entity
    {
        internal MText() { }

        public Point3d Location { get; set; }
        public double Height { get; set; }
        public string Contents { get; set; } = "";
        public string Text => Contents;

        internal override string DxfName => "MTEXT";
        internal override IEnumerable<Point3d> Points() => DBText.TextBox(Location, Height, Contents);

        internal override Entity CopyCore(Scale3d s, Vector3d m) =>
            new MText { Location = Map(Location, s, m), Height = Height * Math.Abs(s.Y), Contents = Contents };
    }

    /// <summary>An image placed by its orientation: origin (lower-left) and the width and height vectors.</summary>
    public class RasterImage : Entity
    {
        public ObjectId ImageDefId { get; set; }
        public CoordinateSystem3d Orientation { get; set; }

        /// <summary>
        /// Empty body here; in the host this turns on or off the reactors that keep raster images
        /// tied to their definitions.
        /// </summary>
        public static void EnableReactors(bool enable) { }

        public void AssociateRasterDef(RasterImageDef imageDef) { ImageDefId = imageDef.ObjectId; }

        internal override string DxfName => "IMAGE";

        internal override IEnumerable<Point3d> Points()
        {
            var o = Orientation;
            return new[] { o.Origin, o.Origin + o.Xaxis, o.Origin + o.Yaxis, o.Origin + o.Xaxis + o.Yaxis };
        }

        internal override Entity CopyCore(Scale3d s, Vector3d m) => new RasterImage
        {
            ImageDefId = ImageDefId,
            Orientation = new CoordinateSystem3d(Map(Orientation.Origin, s, m), Map(Orientation.Xaxis, s), Map(Orientation.Yaxis, s)),
        };
    }
}
