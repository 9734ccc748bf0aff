/*
 * Checks the list of documents: adding files, warning about files already listed, removing only
 * checked rows, and when the start button is enabled. Each test opens the converter in trial and
 * drives its dialogs through the harness.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static PDF2DOC.Tests.Harness;

namespace PDF2DOC.Tests
{
    [Collection("converter")]
    public class FileListTests
    {
        [Fact]
        public void AddDocumentsListsTheChosenFilesOnceAndNamesTheDuplicates()
        {
            string folder = TempFolder();
            string first = MakePdf(folder, "first.pdf", 1);
            // 1572864 bytes is 1.5 × 1024 × 1024, which the size column must show as "1.5 MB".
            File.WriteAllBytes(Path.Combine(folder, "second.pdf"), new byte[1572864]);
            using (ITGPDFConverter converter = OpenConverter())
            {
                AddDocuments(converter, first, Path.Combine(folder, "second.pdf"));
                ListView list = Field<ListView>(converter, "fileList");
                // The columns are name, folder, size and status, in that order, and a new row is
                // ready.
                Assert.Equal(new[] { "second.pdf", folder, "1.5 MB", "ready" },
                    list.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                Assert.Equal("first.pdf", list.Items[0].Text);

                // The duplicate warning is closed through its window, not through a button.
                var boxes = Answer(IsMessageBox, f => f.Close());
                // first.pdf is already listed, so it gets one warning that names it, while
                // third.pdf is still added.
                AddDocuments(converter, first, MakePdf(folder, "third.pdf", 1));
                Assert.Equal(new[] { "first.pdf", "second.pdf", "third.pdf" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("File Already Added", boxes.Single().Text);
                Assert.Contains("first.pdf", MessageText(boxes.Single()));
                Assert.DoesNotContain("third.pdf", MessageText(boxes.Single()));
            }
        }

        [Fact]
        public void RemoveDocumentsTakesOnlyTheCheckedRows()
        {
            string folder = TempFolder();
            using (ITGPDFConverter converter = OpenConverter())
            {
                AddDocuments(converter, MakePdf(folder, "a.pdf", 1), MakePdf(folder, "b.pdf", 1), MakePdf(folder, "c.pdf", 1));
                ListView list = Field<ListView>(converter, "fileList");
                Button remove = Field<Button>(converter, "btnRemove");
                Assert.False(remove.Enabled);

                // The chained assignment checks rows 0 and 2; after row 2 is unchecked, row 0 is
                // still checked, so Remove stays enabled.
                list.Items[0].Checked = list.Items[2].Checked = true;
                list.Items[2].Checked = false;
                Assert.True(remove.Enabled);
                // With rows 0 and 2 checked again, only b.pdf must remain, and Remove is disabled
                // once nothing is checked.
                list.Items[2].Checked = true;
                remove.PerformClick();

                Assert.Equal(new[] { "b.pdf" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.False(remove.Enabled);
            }
        }

        [Fact]
        public void StartNeedsAnOutputFolderAFileAndAFormat()
        {
            string folder = TempFolder();
            using (ITGPDFConverter converter = OpenConverter())
            {
                Button start = Field<Button>(converter, "btnProcess");
                SelectOutput(converter, folder);
                // The status bar shows the chosen folder, but Start still waits for a file.
                Assert.Equal("Output Directory: " + folder, Field<ToolStripStatusLabel>(converter, "labelOutput").Text);
                Assert.False(start.Enabled);

                AddDocuments(converter, MakePdf(folder, "a.pdf", 1));
                Assert.True(start.Enabled);

                // DOC is the only format on at first, so turning it off disables Start until PNG
                // is turned on.
                Click(Field<CheckBox>(converter, "checkDOC"));
                Assert.False(start.Enabled);
                Click(Field<CheckBox>(converter, "checkPNG"));
                Assert.True(start.Enabled);

                // Removing the only file disables Start again.
                Field<ListView>(converter, "fileList").Items[0].Checked = true;
                Field<Button>(converter, "btnRemove").PerformClick();
                Assert.False(start.Enabled);
            }
        }
    }
}
