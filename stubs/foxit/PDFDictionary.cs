// Stand-in for the Foxit PDF SDK's foxit.pdf.objects.PDFDictionary: a PDF dictionary, here a PDFsharp one.
using PdfSharp.Pdf;

namespace foxit.pdf.objects
{
    public class PDFDictionary
    {
        readonly PdfDictionary dictionary;

        internal PDFDictionary(PdfDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        // Sets /key to the name object /name.
        public void SetAtName(string key, string name)
        {
            dictionary.Elements.SetName("/" + key.TrimStart('/'), "/" + name);
        }
    }
}
