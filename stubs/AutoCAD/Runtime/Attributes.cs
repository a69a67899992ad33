// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): command and extension-application attributes, IExtensionApplication.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
