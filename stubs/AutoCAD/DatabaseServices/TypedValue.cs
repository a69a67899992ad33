// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): DXF group codes and typed values (selection filters).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Invalid = -9999,
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        Handle = 5,
        LinetypeName = 6,
        TextStyleName = 7,
        LayerName = 8,
        Color = 62,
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

        public TypedValue(int typeCode) : this(typeCode, null) { }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }
}
