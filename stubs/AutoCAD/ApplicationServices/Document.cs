// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices): a drawing document with its database and editor.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document : DisposableWrapper
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; }

        // Instances of the classes of instance commands, one per document (see CommandTable).
        internal Dictionary<Type, object> CommandObjects { get; } = new Dictionary<Type, object>();

        public DocumentLock LockDocument() => new DocumentLock();

        // Runs the named command at once (AutoCAD queues it); "^C" and "(command ^C)" cancel, which here does nothing.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            string text = command.Trim();
            if (text.Length == 0 || text == "^C" || text.Replace(" ", "").Equals("(command^C)", StringComparison.OrdinalIgnoreCase))
                return;
            string name = text.TrimStart('_', '.');
            if (activate) Core.Application.DocumentManager.MdiActiveDocument = this;
            CommandTable.Run(name);
        }

        public override string ToString() => Name;
    }

    public sealed class DocumentLock : DisposableWrapper
    {
    }
}
