// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): prompt options and results.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Only three statuses exist in this stub; AutoCAD's enum also has others, such as None and
    /// Keyword.
    /// </summary>
    public enum PromptStatus
    {
        Cancel = -5002,
        Error = -5001,
        OK = 5100,
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        protected PromptEditorOptions(string message) : base(message) { }
    }

    // The base point only draws AutoCAD's rubber band, so it is not kept.
    public class PromptCornerOptions : PromptEditorOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { }
    }

    public sealed class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message) : base(message, Point3d.Origin) { }
    }

    public sealed class PromptEntityOptions : PromptEditorOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status)
        {
            Status = status;
        }

        public PromptStatus Status { get; }

        public override string ToString() => "(" + Status + ",)";
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId) : base(status)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }
}
