// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): the wrapper and runtime-class bases of every AutoCAD object.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            DeleteUnmanagedObject();
        }

        protected virtual void DeleteUnmanagedObject() { }
    }

    public abstract class RXObject : DisposableWrapper, ICloneable
    {
        /// <summary>
        /// In this stub the runtime class comes from the managed type's nearest base in a fixed
        /// table, so a type derived from none of the listed types gives null, unlike AutoCAD, which
        /// reads the class from the native object.
        /// </summary>
        public RXClass GetRXClass() => RXClass.GetClass(GetType());

        /// <summary>
        /// This stub makes a shallow managed copy with MemberwiseClone, whereas AutoCAD's Clone
        /// duplicates the underlying native object.
        /// </summary>
        public virtual object Clone() => MemberwiseClone();
    }

    // Runtime class of an object: its AcDb class name and its DXF name.
    public class RXClass : RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        static RXClass()
        {
            Add(typeof(DBObject), "AcDbObject", "");
            Add(typeof(Entity), "AcDbEntity", "");
            Add(typeof(Curve), "AcDbCurve", "");
            Add(typeof(Line), "AcDbLine", "LINE");
            Add(typeof(Polyline), "AcDbPolyline", "LWPOLYLINE");
            Add(typeof(Polyline2d), "AcDb2dPolyline", "POLYLINE");
            Add(typeof(Circle), "AcDbCircle", "CIRCLE");
            Add(typeof(Arc), "AcDbArc", "ARC");
            Add(typeof(Ellipse), "AcDbEllipse", "ELLIPSE");
            Add(typeof(DBText), "AcDbText", "TEXT");
            Add(typeof(AttributeReference), "AcDbAttribute", "ATTRIB");
            Add(typeof(MText), "AcDbMText", "MTEXT");
            Add(typeof(BlockReference), "AcDbBlockReference", "INSERT");
            Add(typeof(Table), "AcDbTable", "ACAD_TABLE");
            Add(typeof(Dimension), "AcDbDimension", "DIMENSION");
            Add(typeof(AlignedDimension), "AcDbAlignedDimension", "DIMENSION");
            Add(typeof(Viewport), "AcDbViewport", "VIEWPORT");
            Add(typeof(SymbolTable), "AcDbSymbolTable", "TABLE");
            Add(typeof(BlockTable), "AcDbBlockTable", "TABLE");
            Add(typeof(LayerTable), "AcDbLayerTable", "TABLE");
            Add(typeof(SymbolTableRecord), "AcDbSymbolTableRecord", "");
            Add(typeof(BlockTableRecord), "AcDbBlockTableRecord", "BLOCK_RECORD");
            Add(typeof(LayerTableRecord), "AcDbLayerTableRecord", "LAYER");
            Add(typeof(ViewTableRecord), "AcDbViewTableRecord", "VIEW");
            Add(typeof(PlotSettings), "AcDbPlotSettings", "PLOTSETTINGS");
            Add(typeof(Layout), "AcDbLayout", "LAYOUT");
            Add(typeof(Database), "AcDbDatabase", "");
        }

        static void Add(Type type, string name, string dxfName)
        {
            classes[type] = new RXClass(name, dxfName, type);
        }

        RXClass(string name, string dxfName, Type type)
        {
            Name = name;
            DxfName = dxfName;
            ManagedType = type;
        }

        public string Name { get; }
        public string DxfName { get; }
        internal Type ManagedType { get; }

        public RXClass MyParent
        {
            get
            {
                for (Type t = ManagedType.BaseType; t != null; t = t.BaseType)
                    if (classes.TryGetValue(t, out RXClass c)) return c;
                return null;
            }
        }

        // The class of a managed type; a type the table does not name takes its nearest named base.
        public static RXClass GetClass(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (classes.TryGetValue(t, out RXClass c)) return c;
            return null;
        }

        public override string ToString() => Name;
    }
}
