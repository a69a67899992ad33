// Stand-in for the Foxit PDF SDK's foxit.pdf.PDFDoc: opens a PDF file with PDFsharp, edits it and saves it elsewhere.
using System;
using System.IO;
using System.Text;
using foxit.common;
using foxit.pdf.objects;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace foxit.pdf
{
    public class PDFDoc : IDisposable
    {
        readonly string path;
        PdfDocument document;

        public PDFDoc(string path)
        {
            this.path = path;
        }

        public ErrorCode Load(byte[] password)
        {
            if (!File.Exists(path))
                return ErrorCode.e_ErrFile;
            string pwd = password == null || password.Length == 0 ? null : Encoding.UTF8.GetString(password);
            try
            {
                document = pwd == null
                    ? PdfReader.Open(path, PdfDocumentOpenMode.Modify)
                    : PdfReader.Open(path, pwd, PdfDocumentOpenMode.Modify);
                return ErrorCode.e_ErrSuccess;
            }
            catch (PdfReaderException)
            {
                return ErrorCode.e_ErrPassword;
            }
            catch (IOException)
            {
                return ErrorCode.e_ErrFile;
            }
            catch (Exception)
            {
                return ErrorCode.e_ErrFormat;
            }
        }

        public PDFDictionary GetCatalog()
        {
            return new PDFDictionary(Loaded().Internals.Catalog);
        }

        // flags: Foxit's save flags; only 0 (a plain full save) is used.
        public bool SaveAs(string filePath, int flags)
        {
            try
            {
                Loaded().Save(filePath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            document?.Dispose();
            document = null;
        }

        PdfDocument Loaded() => document ?? throw new InvalidOperationException("PDFDoc.Load has not succeeded");
    }
}
