// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices and .Core): the application, its documents and system variables.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static DocumentCollection documentManager;

        // System variables kept by value; CVPORT is read from the active drawing.
        static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["BACKGROUNDPLOT"] = (short)2,
            ["TARGET"] = new double[] { 0, 0, 0 },
        };

        public static DocumentCollection DocumentManager => documentManager ??= new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            if (name.Equals("CVPORT", StringComparison.OrdinalIgnoreCase))
            {
                Database db = DocumentManager.MdiActiveDocument?.Database;
                return (short)(db == null || db.TileMode ? 1 : 2);
            }
            if (!variables.TryGetValue(name, out object value))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: unknown system variable " + name);
            return value;
        }

        /// <summary>
        /// Stores any name and value without checks, unlike AutoCAD, which rejects an unknown
        /// variable or a value of the wrong type with an exception; a CVPORT set here is never read
        /// back, because GetSystemVariable computes it.
        /// </summary>
        public static void SetSystemVariable(string name, object value)
        {
            variables[name] = value;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);

        // WPF windows cannot be shown on Linux: Show() throws there, as expected.
        public static void ShowModelessWindow(System.Windows.Window formToShow) => formToShow.Show();
    }

    public sealed class DocumentCollection : DisposableWrapper, IEnumerable<Document>
    {
        readonly List<Document> documents = new List<Document>();
        Document active;

        internal DocumentCollection()
        {
            active = AddDocument();
        }

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (!documents.Contains(value)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                active = value;
            }
        }

        public Document CurrentDocument => active;

        internal Document AddDocument()
        {
            var doc = new Document(new Database(true, false), "Drawing" + (documents.Count + 1) + ".dwg");
            documents.Add(doc);
            return doc;
        }

        public IEnumerator<Document> GetEnumerator() => documents.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DocumentCollectionExtension
    {
        // Opens a new drawing (a fresh in-memory database; the template is not read) and makes it active.
        public static Document Add(this DocumentCollection docCol, string templateFileName)
        {
            Document doc = docCol.AddDocument();
            docCol.MdiActiveDocument = doc;
            return doc;
        }
    }
}
