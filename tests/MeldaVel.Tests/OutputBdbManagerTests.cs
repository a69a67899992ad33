/*
 * Checks the steps that build a .bdb export: a JSON part file read back into TotalData, a plotted
 * PDF packed with the JSON into an AES-encrypted .bdb, and the layout plotted to PDF. Each test
 * gets its own temp folder, created in the constructor and deleted with its contents in Dispose.
 * xUnit builds a new instance per test, so tests share no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using AutoCAD;
using MeldaVel.Command;
using MeldaVel.Common;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace MeldaVel.Tests
{
    public class OutputBdbManagerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so every instance gets a distinct
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "MeldaVelTests_" + Guid.NewGuid().ToString("N"));

        public OutputBdbManagerTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void A_part_temp_file_reads_back_into_TotalData()
        {
            var part = new TotalData { sProjectName = "工程A", sCheckInfo = "CheckInfo-PIPE1" };
            part.listPipes.Add(new CPipeInfo { Num = "1", PipeName = "W1", Length = "12.50" });
            part.listPipeVerticle_Zhuanghao.Add(new CSoilInfo { index = 3, depth = "2.30" });
            part.listPlotWindow.Add(new CPlotWindow { m_plotLeftDown = new XYZPoint(0, 0, 0), m_plotRightUp = new XYZPoint(100, 50, 0), strPdfFileName = "工程A_平面1.pdf" });
            string txt = Path.Combine(dir, "工程A_平面.txt");
            // InitDataInfo_PipeH writes it through this private method, but reads the window's statics, which can't load here
            typeof(OutputBdbManager).GetMethod("WriteToTmpFile", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { txt, JsonClass.ModelToString(part) });

            var read = new TotalData();
            // The JSON written above is parsed back into the ref argument; nested lists and the
            // plot window's XYZPoint survive the round trip.
            Assert.True(OutputBdbManager.ReadTmpFileToStruct(txt, ref read));
            Assert.Equal(("工程A", "CheckInfo-PIPE1"), (read.sProjectName, read.sCheckInfo));
            Assert.Equal(("1", "W1", "12.50"), (read.listPipes[0].Num, read.listPipes[0].PipeName, read.listPipes[0].Length));
            Assert.Equal((3, "2.30"), (read.listPipeVerticle_Zhuanghao[0].index, read.listPipeVerticle_Zhuanghao[0].depth));
            var w = Assert.Single(read.listPlotWindow);
            Assert.Equal((100.0, 50.0, "工程A_平面1.pdf"), (w.m_plotRightUp.X, w.m_plotRightUp.Y, w.strPdfFileName));

            // kept holds the same reference, so the Same check proves that a missing file returns
            // false without replacing read.
            var kept = read;
            Assert.False(OutputBdbManager.ReadTmpFileToStruct(Path.Combine(dir, "工程A_纵断.txt"), ref read));
            Assert.Same(kept, read);
        }

        [Fact]
        public void SetBdbFile_writes_the_plotted_pdf_and_the_json_under_the_key_and_refuses_without_the_pdf()
        {
            // the part file exportbdbByTypeDeal writes beside tmp.pdf (OutputBdbManager's statics load WPF, so it is called directly)
            string pdf = Path.Combine(dir, "tmp.pdf"), bdb = Path.Combine(dir, "桥梁", "桥梁平面.bdb");
            byte[] plotted = Encoding.ASCII.GetBytes("%PDF-1.4 plotted");
            File.WriteAllBytes(pdf, plotted);
            string json = JsonClass.ModelToString(new TotalData { sProjectName = "工程A", sCheckInfo = "CheckInfo-1" });

            // The .bdb goes into a 桥梁 subfolder that doesn't exist yet, so a true result also
            // means the folder was created.
            Assert.True(GenerateBDB.SetBdbFile(pdf, bdb, "key", json, "{\"BdbType\":10}", ""));
            byte[] file = File.ReadAllBytes(bdb);
            Assert.Equal("BDB1", Encoding.ASCII.GetString(file, 0, 4));
            // The JSON text is absent from the raw bytes, so the parts are not stored as plain
            // text.
            Assert.DoesNotContain("CheckInfo-1", Encoding.UTF8.GetString(file));
            // read back: salt, iv, then the parts under AES with the key
            using (Aes aes = Aes.Create())
            {
                // Layout: a 4-byte BDB1 header, a 16-byte salt at 4..20, a 16-byte IV at 20..36,
                // and ciphertext from 36; the 32-byte key comes from 10000 SHA-256 PBKDF2
                // iterations.
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("key"), file[4..20], 10000, HashAlgorithmName.SHA256, 32);
                var parts = new BinaryReader(new MemoryStream(aes.DecryptCbc(file[36..], file[20..36])));
                // Each part is an Int32 length followed by that many bytes: the plotted PDF first,
                // then the UTF-8 JSON.
                Assert.Equal(plotted, parts.ReadBytes(parts.ReadInt32()));
                Assert.Equal(json, Encoding.UTF8.GetString(parts.ReadBytes(parts.ReadInt32())));
            }

            File.Delete(pdf);
            File.Delete(bdb);
            // With tmp.pdf gone, the call returns false and leaves no .bdb behind.
            Assert.False(GenerateBDB.SetBdbFile(pdf, bdb, "key", json, "", ""));
            Assert.False(File.Exists(bdb));
        }

        [Fact]
        public void SetDwgToPdf_plots_the_layout_to_a_pdf_only_on_the_pdf_plotter()
        {
            var doc = Drawing.New();
            string pdf = Path.Combine(dir, "tmp.pdf");

            // no plotter set: nothing is plotted
            Assert.False(OutputBdbManager.SetDwgToPdf(pdf));
            Assert.False(File.Exists(pdf));

            // the settings SetPlotInfo makes, through the COM layout
            AcadLayout layout = ((AcadDocument)doc.GetAcadDocument()).ActiveLayout;
            // Together these pick the PDF plotter, a window from 0,0 to 841,594, window plotting
            // and the A1 full-bleed sheet.
            layout.ConfigName = "DWG To PDF.pc3";
            layout.SetWindowToPlot(new double[] { 0, 0 }, new double[] { 841, 594 });
            layout.PlotType = AcPlotType.acWindow;
            layout.CanonicalMediaName = "ISO_full_bleed_A1_(841.00_x_594.00_MM)";

            Assert.True(OutputBdbManager.SetDwgToPdf(pdf));
            using (PdfDocument read = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, read.PageCount);
                PdfPage page = read.Pages[0];
                // A1 is 841 × 594 mm; at 72 points per 25.4 mm that is about 2383.94 × 1683.78
                // points, checked to 2 decimals.
                Assert.Equal(841 / 25.4 * 72, page.Width.Point, 2);
                Assert.Equal(594 / 25.4 * 72, page.Height.Point, 2);
            }
        }
    }
}
