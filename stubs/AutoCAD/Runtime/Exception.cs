// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): the AutoCAD exception and its error status.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        InvalidInput,
        KeyNotFound,
        DuplicateRecordName,
        NullObjectId,
        WasErased,
        NotApplicable,
        InvalidExtents,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus) { }

        public Exception(ErrorStatus errorStatus, string message) : base(message) { }
    }
}
