// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices.DocumentExtension): the COM document behind a Document.
using System.Runtime.CompilerServices;
using AutoCAD;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class DocumentExtension
    {
        static readonly ConditionalWeakTable<Document, AcadDocumentClass> comDocuments = new ConditionalWeakTable<Document, AcadDocumentClass>();

        // One AcadDocument per Document, the same object each time.
        public static object GetAcadDocument(this Document doc) => comDocuments.GetValue(doc, d => new AcadDocumentClass(d));
    }
}
