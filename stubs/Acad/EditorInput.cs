// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.EditorInput.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AcadStandIn;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 0, OK = 1, Cancel = 2, Error = 3 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls { Accept3dCoordinates = 1, NoNegativeResponseAccepted = 2 }

    /// <summary>Entity types by DXF name (group code 0): comma lists, any case; several code-0 entries must all match.</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity e) =>
            values.Where(v => v.TypeCode == 0).All(v =>
                (Convert.ToString(v.Value, CultureInfo.InvariantCulture) ?? "").Split(',')
                    .Any(name => string.Equals(name.Trim(), e.DxfName, StringComparison.OrdinalIgnoreCase)));
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }

        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }

        public PromptStatus Status { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(SelectionSet value) : base(value == null ? PromptStatus.Error : PromptStatus.OK) { Value = value; }

        public SelectionSet Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status) { ObjectId = id; }

        public ObjectId ObjectId { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }

        public Point3d Value { get; }
    }

    public class PromptEntityOptions
    {
        internal readonly List<Tuple<Type, bool>> Allowed = new List<Tuple<Type, bool>>();

        public PromptEntityOptions(string message) { Message = message; }

        public string Message { get; set; }
        internal string RejectMessage { get; private set; } = "";

        public void SetRejectMessage(string message) { RejectMessage = message ?? ""; }
        public void AddAllowedClass(Type type, bool exactMatch) { Allowed.Add(Tuple.Create(type, exactMatch)); }

        internal bool Allows(Entity e) =>
            Allowed.Count == 0 || Allowed.Any(a => a.Item2 ? e.GetType() == a.Item1 : a.Item1.IsInstanceOfType(e));
    }

    public class JigPromptPointOptions
    {
        public string Message { get; set; } = "";
        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPrompts
    {
        readonly Editor editor;

        internal JigPrompts(Editor editor) { this.editor = editor; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options) => editor.GetPoint(options.Message);
    }

    public abstract class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
    }

    /// <summary>A jig that shapes one entity: Sampler reads the input, Update applies it to the entity.</summary>
    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }

        protected Entity Entity { get; }

        protected internal abstract bool Update();
    }

    /// <summary>Selections work on the model space of the document's drawing; prompts read the reply from the command line.</summary>
    public class Editor
    {
        readonly ApplicationServices.Document document;

        internal Editor(ApplicationServices.Document document) { this.document = document; }

        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        IEnumerable<Entity> ModelSpace => document.Database.ModelSpace.Entities;

        static Extents3d? ExtentsOf(Entity e)
        {
            try { return e.GeometricExtents; }
            catch (Runtime.Exception) { return null; }
        }

        static PromptSelectionResult Result(IEnumerable<Entity> hits)
        {
            var ids = hits.Select(e => e.ObjectId).ToList();
            return new PromptSelectionResult(ids.Count > 0 ? new SelectionSet(ids) : null);
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter) =>
            Result(ModelSpace.Where(e => filter == null || filter.Matches(e)));

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);

        /// <summary>Entities whose extents meet the rectangle spanned by the two corners.</summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            double x0 = Math.Min(pt1.X, pt2.X), x1 = Math.Max(pt1.X, pt2.X);
            double y0 = Math.Min(pt1.Y, pt2.Y), y1 = Math.Max(pt1.Y, pt2.Y);
            return Result(ModelSpace.Where(e =>
            {
                if (filter != null && !filter.Matches(e)) return false;
                var x = ExtentsOf(e);
                return x.HasValue && x.Value.MinPoint.X <= x1 && x.Value.MaxPoint.X >= x0
                                  && x.Value.MinPoint.Y <= y1 && x.Value.MaxPoint.Y >= y0;
            }));
        }

        static bool IsCancel(string reply) => string.IsNullOrWhiteSpace(reply) || reply.Trim() == "*Cancel*";

        static bool TryParsePoint(string reply, out Point3d point)
        {
            point = Point3d.Origin;
            var parts = reply.Split(',');
            var v = new double[3];
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        /// <summary>Picks the allowed model-space entity around the typed point "x,y" whose box edge is nearest to it.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var reply = CommandLine.Prompt(options.Message);
                if (IsCancel(reply)) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                if (!TryParsePoint(reply, out var p)) { CommandLine.WriteLine("Invalid point."); continue; }
                var best = ModelSpace.Where(options.Allows)
                    .Select(e => new { e, x = ExtentsOf(e) })
                    .Where(c => c.x.HasValue && c.x.Value.MinPoint.X <= p.X && p.X <= c.x.Value.MaxPoint.X
                                             && c.x.Value.MinPoint.Y <= p.Y && p.Y <= c.x.Value.MaxPoint.Y)
                    .OrderBy(c => Math.Min(Math.Min(p.X - c.x.Value.MinPoint.X, c.x.Value.MaxPoint.X - p.X),
                                           Math.Min(p.Y - c.x.Value.MinPoint.Y, c.x.Value.MaxPoint.Y - p.Y)))
                    .FirstOrDefault();
                if (best != null) return new PromptEntityResult(PromptStatus.OK, best.e.ObjectId);
                CommandLine.WriteLine("Nothing selected.");
            }
        }

        /// <summary>Reads "x,y" or "x,y,z"; an empty reply cancels and anything else unreadable gives Error.</summary>
        public PromptPointResult GetPoint(string message)
        {
            var reply = CommandLine.Prompt(message);
            if (IsCancel(reply)) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
            if (TryParsePoint(reply, out var p)) return new PromptPointResult(PromptStatus.OK, p);
            CommandLine.WriteLine("Invalid point.");
            return new PromptPointResult(PromptStatus.Error, Point3d.Origin);
        }

        /// <summary>Runs the jig's Sampler once; on OK its Update applies the input.</summary>
        public PromptResult Drag(Jig jig)
        {
            switch (jig.Sampler(new JigPrompts(this)))
            {
                case SamplerStatus.OK:
                    (jig as EntityJig)?.Update();
                    return new PromptResult(PromptStatus.OK);
                case SamplerStatus.NoChange:
                    return new PromptResult(PromptStatus.OK);
                default:
                    return new PromptResult(PromptStatus.Cancel);
            }
        }

        public void WriteMessage(string message, params object[] parameter) =>
            CommandLine.Write(parameter != null && parameter.Length > 0 ? string.Format(message, parameter) : message);

        public void UpdateScreen() { }
    }
}
