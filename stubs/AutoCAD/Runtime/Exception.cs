// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): the AutoCAD exception and its error status.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput,
        InvalidIndex,
        KeyNotFound,
        DuplicateRecordName,
        NullObjectId,
        WasErased,
        NotApplicable,
        NotInDatabase,
        WrongDatabase,
        FileAccessErr,
        InvalidExtents,
    }

    public class Exception : System.Exception
    {
        public Exception() : this(ErrorStatus.OK) { }

        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus)
        {
            ErrorStatus = errorStatus;
        }

        public Exception(ErrorStatus errorStatus, string message) : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; }
    }
}
