/*
 * Runs whole conversions through the converter's window. A trial converter is given generated
 * PDFs, an output folder and formats, started with btnProcess, and awaited until its worker thread
 * ends. The tests cover the trial limits of three pages and ten documents, where each format's
 * file goes, and how Stop and closing the window end a run midway.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static PDF2DOC.Tests.Harness;

namespace PDF2DOC.Tests
{
    [Collection("converter")]
    public class ConversionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets fresh input and output
        /// folders.
        /// </summary>
        private string input = TempFolder();
        private string output = TempFolder();

        /// <summary>A converter in trial with the given files, the output folder and the given formats in place of DOC.</summary>
        private ITGPDFConverter prepare(string[] files, params string[] formats)
        {
            ITGPDFConverter converter = OpenConverter();
            AddDocuments(converter, files);
            SelectOutput(converter, output);
            // DOC starts checked, so clicking checkDOC first turns it off and the list names the
            // formats to turn on; passing checkDOC again, as the folder test does, turns it back
            // on.
            foreach (string format in new[] { "checkDOC" }.Concat(formats))
                Click(Field<CheckBox>(converter, format));
            return converter;
        }

        /// <summary>Runs the conversion to its end, closing the message boxes that it shows; returns their texts.</summary>
        private static string[] convert(ITGPDFConverter converter, int messageBoxes)
        {
            // Set up before the start so that no message box is missed.
            var boxes = Answer(IsMessageBox, f => Button(f, "OK").PerformClick(), messageBoxes);
            Button start = Field<Button>(converter, "btnProcess");
            start.PerformClick();
            // Both conditions must hold: every expected box has been answered and the worker
            // thread has finished; the button text then shows that the run has reset.
            PumpUntil(() => boxes.Count == messageBoxes && !Field<Thread>(converter, "convertThread").IsAlive);
            Assert.Equal("Start Converting Process", start.Text);
            return boxes.Select(MessageText).ToArray();
        }

        [Fact]
        public void TrialConvertsTheFirstThreePagesAndMarksAFileThatIsNotAPdf()
        {
            string notPdf = Path.Combine(input, "broken.pdf");
            File.WriteAllText(notPdf, "not a PDF");
            using (ITGPDFConverter converter = prepare(new[] { MakePdf(input, "five.pdf", 5), notPdf }, "checkTXT"))
            {
                // One message box is expected: the trial notice naming the 3-page limit.
                string[] shown = convert(converter, 1);

                Assert.Equal("done", Status(converter, 0));
                Assert.Equal("error", Status(converter, 1));
                string text = File.ReadAllText(Path.Combine(output, "five.txt"));
                // MakePdf writes MarkerN on page N, so keeping pages 1 to 3 of the five leaves
                // Marker3 in the text and Marker4 out of it.
                Assert.Contains("Marker3", text);
                Assert.DoesNotContain("Marker4", text);
                Assert.Contains("3 pages", shown.Single());
                Assert.False(File.Exists(Path.Combine(output, "five.doc")));
            }
        }

        [Fact]
        public void ImagesGoIntoTheirOwnSubfolderAndTextStraightIntoTheOutputFolder()
        {
            string[] formats = { "checkDOC", "checkHTML", "checkRTF", "checkTXT", "checkXML", "checkEPS", "checkJPG", "checkPNG", "checkTIFF" };
            using (ITGPDFConverter converter = prepare(new[] { MakePdf(input, "page.pdf", 1) }, formats))
            {
                convert(converter, 1);

                foreach (string name in new[] { "page.doc", "page.html", "page.rtf", "page.txt", "page.xml",
                    "page EPS/page.eps", "page JPG/page.jpg", "page PNG/page.png", "page TIFF/page.tiff" })
                    Assert.True(File.Exists(Path.Combine(output, name)), name);
                using (Image png = Image.FromFile(Path.Combine(output, "page PNG/page.png")))
                    Assert.Equal(new Size(595, 842), png.Size);
            }
        }

        [Fact]
        public void TrialStopsAtTheTenthDocument()
        {
            string[] files = Enumerable.Range(1, 11).Select(n => MakePdf(input, n.ToString("00") + ".pdf", 1)).ToArray();
            using (ITGPDFConverter converter = prepare(files, "checkTXT"))
            {
                // Two message boxes are expected; the first names the ten-document limit.
                string[] shown = convert(converter, 2);

                Assert.Contains("10 documents", shown[0]);
                Assert.All(Enumerable.Range(0, 10), row => Assert.Equal("done", Status(converter, row)));
                Assert.Equal("ready", Status(converter, 10));
                Assert.False(File.Exists(Path.Combine(output, "11.txt")));
            }
        }

        [Fact]
        public void StopPutsTheCurrentFileBackToReady()
        {
            // Nine files of 60 pages each make the run slow enough to stop while the second file
            // is in progress.
            string[] files = Enumerable.Range(1, 9).Select(n => MakePdf(input, n + ".pdf", 60)).ToArray();
            using (ITGPDFConverter converter = prepare(files, "checkTXT"))
            {
                ListView list = Field<ListView>(converter, "fileList");
                // Row 8 is checked so that a Remove click would have a row to take; the count
                // below stays at nine.
                list.Items[8].Checked = true;
                Button start = Field<Button>(converter, "btnProcess");
                start.PerformClick();
                PumpUntil(() => Status(converter, 1) == "processing");
                // Remove is off for the run, so no row goes from under the worker.
                Field<Button>(converter, "btnRemove").PerformClick();
                Assert.Equal(9, list.Items.Count);
                Thread worker = Field<Thread>(converter, "convertThread");
                // A second click on btnProcess stops the run.
                start.PerformClick();
                PumpUntil(() => !worker.IsAlive);

                Assert.Equal("done", Status(converter, 0));
                // The stopped file and those after it go back to ready; only the first file, which
                // finished, stays done.
                Assert.All(Enumerable.Range(1, 8), row => Assert.Equal("ready", Status(converter, row)));
                Assert.Equal("Start Converting Process", start.Text);
                Assert.True(Field<Button>(converter, "btnSelect").Enabled);
            }
        }

        [Fact]
        public void ClosingTheWindowStopsTheConversion()
        {
            string[] files = Enumerable.Range(1, 9).Select(n => MakePdf(input, n + ".pdf", 60)).ToArray();
            ITGPDFConverter converter = prepare(files, "checkTXT");
            Field<Button>(converter, "btnProcess").PerformClick();
            PumpUntil(() => Status(converter, 1) == "processing");
            Thread worker = Field<Thread>(converter, "convertThread");
            // The worker thread must have ended by the time Close returns.
            converter.Close();

            Assert.True(converter.IsDisposed);
            Assert.False(worker.IsAlive);
        }
    }
}
