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
        public long OldIdPtr => obj == null ? 0 : obj.Serial;

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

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

    public sealed class ObjectIdCollection : DisposableWrapper, IList<ObjectId>, IList
    {
        readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection(ObjectId[] ids)
        {
            this.ids.AddRange(ids);
        }

        public int Count => ids.Count;
        public ObjectId this[int index] { get => ids[index]; set => ids[index] = value; }
        public int Add(ObjectId value) { ids.Add(value); return ids.Count - 1; }
        public bool Contains(ObjectId value) => ids.Contains(value);
        public int IndexOf(ObjectId value) => ids.IndexOf(value);
        public void Insert(int index, ObjectId value) => ids.Insert(index, value);
        public void Remove(ObjectId value) => ids.Remove(value);
        public void RemoveAt(int index) => ids.RemoveAt(index);
        public void Clear() => ids.Clear();
        public void CopyTo(ObjectId[] array, int index) => ids.CopyTo(array, index);
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();

        bool ICollection<ObjectId>.IsReadOnly => false;
        void ICollection<ObjectId>.Add(ObjectId item) => ids.Add(item);
        bool ICollection<ObjectId>.Remove(ObjectId item) => ids.Remove(item);
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
        object IList.this[int index] { get => ids[index]; set => ids[index] = (ObjectId)value; }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        int IList.Add(object value) => Add((ObjectId)value);
        bool IList.Contains(object value) => value is ObjectId id && ids.Contains(id);
        int IList.IndexOf(object value) => value is ObjectId id ? ids.IndexOf(id) : -1;
        void IList.Insert(int index, object value) => ids.Insert(index, (ObjectId)value);
        void IList.Remove(object value) => ids.Remove((ObjectId)value);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => ids;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)ids).CopyTo(array, index);
    }

    public sealed class DBObjectCollection : DisposableWrapper, IList
    {
        readonly List<DBObject> objects = new List<DBObject>();

        public int Count => objects.Count;
        public int Add(DBObject value) { objects.Add(value); return objects.Count - 1; }
        public void RemoveAt(int index) => objects.RemoveAt(index);
        public void Clear() => objects.Clear();
        public IEnumerator GetEnumerator() => objects.GetEnumerator();

        object IList.this[int index] { get => objects[index]; set => objects[index] = (DBObject)value; }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        int IList.Add(object value) => Add((DBObject)value);
        bool IList.Contains(object value) => objects.Contains(value as DBObject);
        int IList.IndexOf(object value) => objects.IndexOf(value as DBObject);
        void IList.Insert(int index, object value) => objects.Insert(index, (DBObject)value);
        void IList.Remove(object value) => objects.Remove(value as DBObject);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => objects;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)objects).CopyTo(array, index);
    }
}
