// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): DXF group codes and typed values (selection filters).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        LinetypeName = 6,
        LayerName = 8,
        Subclass = 100,
        LayoutName = 410,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }
}
