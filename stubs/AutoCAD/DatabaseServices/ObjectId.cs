// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): object ids, handles, open modes and id/object collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    // Refers to one object of a database; the object can be opened at any time, with or without a transaction.
    public struct ObjectId : IComparable<ObjectId>
    {
        readonly DBObject obj;

        internal ObjectId(DBObject obj)
        {
            this.obj = obj;
        }

        public static ObjectId Null => default;

        public bool IsNull => obj == null;
        public bool IsErased => obj != null && obj.IsErased;
        public RXClass ObjectClass => obj?.GetRXClass();
        public Database Database => obj?.Database;
        /// <summary>
        /// In this stub the value is a long serial number of the object, unlike AutoCAD, where
        /// OldIdPtr is an IntPtr to the native object.
        /// </summary>
        public long OldIdPtr => obj == null ? 0 : obj.Serial;

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

        /// <summary>
        /// This stub returns the object whatever the mode and whether or not a transaction is open,
        /// unlike AutoCAD, where GetObject opens through the top transaction and throws when none
        /// is active.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (obj == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (obj.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            return obj;
        }

        public static bool operator ==(ObjectId a, ObjectId b) => ReferenceEquals(a.obj, b.obj);
        public static bool operator !=(ObjectId a, ObjectId b) => !ReferenceEquals(a.obj, b.obj);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => obj == null ? 0 : obj.Serial.GetHashCode();
        public int CompareTo(ObjectId other) => OldIdPtr.CompareTo(other.OldIdPtr);
        public override string ToString() => "(" + OldIdPtr.ToString(CultureInfo.InvariantCulture) + ")";
    }

    // Database-unique, stable handle of an object; shown in hexadecimal as AutoCAD does.
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X", CultureInfo.InvariantCulture);
    }

    public sealed class ObjectIdCollection : DisposableWrapper, IEnumerable<ObjectId>
    {
        readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection(ObjectId[] ids)
        {
            this.ids.AddRange(ids);
        }

        public int Count => ids.Count;
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public sealed class DBObjectCollection : DisposableWrapper
    {
        readonly List<DBObject> objects = new List<DBObject>();

        public int Add(DBObject value) { objects.Add(value); return objects.Count - 1; }
    }
}
