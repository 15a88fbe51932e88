// Part of the stand-in for the CAD host's .NET API (not the real host): Autodesk.AutoCAD.DatabaseServices (database, tables, ids).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DxfCode { Start = 0 }
    public enum DuplicateRecordCloning { Ignore = 1, Replace = 2 }
    public enum DwgVersion { AC1021 = 27, Current = 31 }

    /// <summary>Refers to an object of a database; two ids are equal when they refer to the same object.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(DBObject obj) { Object = obj; }

        internal DBObject Object { get; }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Object == null;
        public RXClass ObjectClass => Object == null ? null : RXObject.GetClass(Object.GetType());

        public bool Equals(ObjectId other) => ReferenceEquals(Object, other.Object);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Object == null ? 0 : RuntimeHelpers.GetHashCode(Object);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + (Object?.Handle ?? 0) + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> ids = new List<ObjectId>();

        public int Count => ids.Count;
        public ObjectId this[int index] => ids[index];
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public bool Contains(ObjectId id) => ids.Contains(id);
        public void Clear() => ids.Clear();
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBObjectCollection : IEnumerable<DBObject>
    {
        readonly List<DBObject> items = new List<DBObject>();

        public int Count => items.Count;
        public DBObject this[int index] => items[index];
        public int Add(DBObject obj) { items.Add(obj); return items.Count - 1; }
        public IEnumerator<DBObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The ids of a block reference's attributes.</summary>
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> ids;

        internal AttributeCollection(IEnumerable<ObjectId> ids) { this.ids = ids.ToList(); }

        public int Count => ids.Count;
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class IdMapping : IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>One entry of a selection filter: a DXF group code and its value.</summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }

        /// <summary>The smallest box around the given points; none throws.</summary>
        internal static Extents3d Around(IEnumerable<Point3d> points)
        {
            bool any = false;
            double x0 = 0, y0 = 0, z0 = 0, x1 = 0, y1 = 0, z1 = 0;
            foreach (var p in points)
            {
                if (!any) { x0 = x1 = p.X; y0 = y1 = p.Y; z0 = z1 = p.Z; any = true; continue; }
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            if (!any) throw new Runtime.Exception("eInvalidExtents");
            return new Extents3d(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
        }
    }

    public abstract class HostApplicationServices
    {
        public static Database WorkingDatabase =>
            ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Database;
    }

    /// <summary>A drawing: a block table (model space and block definitions), a registered-application table and an image dictionary.</summary>
    public class Database : IDisposable
    {
        static long nextHandle = 1;

        readonly BlockTable blockTable = new BlockTable();
        readonly RegAppTable regAppTable = new RegAppTable();

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            Register(blockTable);
            Register(regAppTable);
            ModelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            blockTable.Add(ModelSpace);
            TransactionManager = new TransactionManager(this);
        }

        public ObjectId BlockTableId => blockTable.ObjectId;
        public ObjectId RegAppTableId => regAppTable.ObjectId;
        public ObjectId CurrentSpaceId => ModelSpace.ObjectId;
        public string Filename { get; internal set; }
        public TransactionManager TransactionManager { get; }

        internal BlockTable Blocks => blockTable;
        internal BlockTableRecord ModelSpace { get; }
        internal DBDictionary ImageDictionary { get; set; }
        internal Point3d InsertionBase { get; set; }

        /// <summary>Gives an object its id in this database (with the attributes of a block reference).</summary>
        internal ObjectId Register(DBObject obj)
        {
            if (obj.Database == null)
            {
                obj.Database = this;
                obj.Handle = nextHandle++;
                obj.Id = new ObjectId(obj);
            }
            if (obj is BlockReference br) foreach (var a in br.Attributes) Register(a);
            if (obj is BlockTableRecord btr) foreach (var e in btr.Entities) Register(e);
            return obj.Id;
        }

        /// <summary>Copies the entities (with their attributes) into target's model space, and the block definitions they use.</summary>
        public void Wblock(Database target, ObjectIdCollection ids, Point3d basePoint, DuplicateRecordCloning cloning)
        {
            foreach (var id in ids)
                if (id.Object is Entity e && !e.IsErased) target.ModelSpace.AppendEntity(target.Import(e));
            target.InsertionBase = basePoint;
        }

        /// <summary>An untransformed copy of an entity from another database, with its references remapped to this one.</summary>
        internal Entity Import(Entity source)
        {
            var copy = source.Copy(new Scale3d(1, 1, 1), new Vector3d(0, 0, 0));
            if (copy is BlockReference br && br.BlockId.Object is BlockTableRecord def) br.BlockId = ImportBlock(def);
            if (copy is RasterImage img && img.ImageDefId.Object is RasterImageDef imgDef) img.ImageDefId = ImportImageDef(imgDef);
            return copy;
        }

        ObjectId ImportBlock(BlockTableRecord def)
        {
            if (def.Database == this) return def.ObjectId;
            if (blockTable.Has(def.Name)) return blockTable[def.Name];
            var copy = new BlockTableRecord { Name = def.Name };
            blockTable.Add(copy);
            foreach (var e in def.Entities) copy.AppendEntity(Import(e));
            return copy.ObjectId;
        }

        ObjectId ImportImageDef(RasterImageDef def)
        {
            if (def.Database == this) return def.ObjectId;
            var key = def.Database?.ImageDictionary?.KeyOf(def);
            if (key == null) return ObjectId.Null;
            var dict = (DBDictionary)RasterImageDef.CreateImageDictionary(this).Object;
            var existing = dict.Find(key);
            return existing ?? dict.SetAt(key, new RasterImageDef { SourceFileName = def.SourceFileName });
        }

        /// <summary>Writes the stand-in drawing file and remembers the path.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            try { AcadStandIn.DrawingFile.Write(this, fileName); }
            catch (System.Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new Runtime.Exception("eFileAccessErr: " + e.Message);
            }
            Filename = AcadStandIn.DrawingFile.FullPath(fileName);
        }

        public void Dispose() { }
    }

    public class TransactionManager
    {
        readonly Database database;

        internal TransactionManager(Database database) { this.database = database; }

        public Transaction StartTransaction() => new Transaction(database);
    }

    /// <summary>Opens objects by id. Changes take effect at once; Commit and Dispose do nothing more.</summary>
    public class Transaction : IDisposable
    {
        internal Transaction(Database database) { Database = database; }

        internal Database Database { get; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull) throw new Runtime.Exception("eNullObjectId");
            return id.Object;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }

    public abstract class DBObject : RXObject
    {
        internal Database Database { get; set; }
        internal long Handle { get; set; }
        internal ObjectId Id { get; set; }

        public ObjectId ObjectId => Id;
        public bool IsErased { get; private set; }

        public void Erase() { IsErased = true; }
        public void UpgradeOpen() { }
        public void Dispose() { }
    }

    /// <summary>Named records, names compared without case.</summary>
    public abstract class SymbolTable : DBObject
    {
        readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();

        internal IEnumerable<SymbolTableRecord> Records => records.Where(r => !r.IsErased);

        SymbolTableRecord Find(string name) =>
            Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string name] =>
            (Find(name) ?? throw new Runtime.Exception("eKeyNotFound: " + name)).ObjectId;

        public bool Has(string name) => Find(name) != null;

        public ObjectId Add(SymbolTableRecord record)
        {
            if (string.IsNullOrEmpty(record.Name)) throw new Runtime.Exception("eInvalidInput: a record needs a name");
            if (Has(record.Name)) throw new Runtime.Exception("eDuplicateRecordName: " + record.Name);
            records.Add(record);
            return Database.Register(record);
        }
    }

    public class BlockTable : SymbolTable { internal BlockTable() { } }
    public class RegAppTable : SymbolTable { internal RegAppTable() { } }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class RegAppTableRecord : SymbolTableRecord { }

    /// <summary>Model space or a block definition; foreach gives the ids of its entities.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        readonly List<Entity> entities = new List<Entity>();

        internal BlockTableRecord() { }

        public static string ModelSpace => "*Model_Space";

        internal IEnumerable<Entity> Entities => entities.Where(e => !e.IsErased);

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(entity);
            return Database != null ? Database.Register(entity) : ObjectId.Null;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBDictionary : DBObject
    {
        readonly List<KeyValuePair<string, DBObject>> entries = new List<KeyValuePair<string, DBObject>>();

        internal DBDictionary() { }

        internal IEnumerable<KeyValuePair<string, DBObject>> Entries => entries.Where(e => !e.Value.IsErased);

        internal ObjectId? Find(string key) =>
            Entries.Where(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase))
                   .Select(e => (ObjectId?)e.Value.ObjectId).FirstOrDefault();

        internal string KeyOf(DBObject obj) => Entries.Where(e => e.Value == obj).Select(e => e.Key).FirstOrDefault();

        public bool Contains(string key) => Find(key) != null;

        public ObjectId SetAt(string key, DBObject value)
        {
            entries.RemoveAll(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            entries.Add(new KeyValuePair<string, DBObject>(key, value));
            return Database.Register(value);
        }
    }

    /// <summary>An image file used by raster images.</summary>
    public class RasterImageDef : DBObject
    {
        public string SourceFileName { get; set; }

        /// <summary>Reads the image as the host does, as an image, through the same library that wrote it.</summary>
        public void Load()
        {
            try
            {
                using (new System.Drawing.Bitmap(SourceFileName)) { }
            }
            catch (System.Exception)
            {
                throw new Runtime.Exception("eFileNotFound: " + SourceFileName);
            }
        }

        public static ObjectId GetImageDictionary(Database database) => database.ImageDictionary?.ObjectId ?? ObjectId.Null;

        public static ObjectId CreateImageDictionary(Database database)
        {
            if (database.ImageDictionary == null)
            {
                database.ImageDictionary = new DBDictionary();
                database.Register(database.ImageDictionary);
            }
            return database.ImageDictionary.ObjectId;
        }
    }
}
