/*
 * Checks the About menu: the box shows the product name and the assembly version, and its OK
 * button hides it.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static PDF2DOC.Tests.Harness;

namespace PDF2DOC.Tests
{
    [Collection("converter")]
    public class AboutBoxTests
    {
        [Fact]
        public void AboutShowsTheProductAndItsVersionAndOkClosesIt()
        {
            using (ITGPDFConverter converter = OpenConverter())
            {
                string[] shown = null;
                // The answerer is set up before the click because the box is modal: PerformClick
                // returns only after the reply has closed it, so the asserts below see the
                // finished state.
                var boxes = Answer(f => f.Name == "LORVARENAboutBox", f =>
                {
                    shown = f.Controls.OfType<Label>().Select(l => l.Text).ToArray();
                    Button(f, "OK").PerformClick();
                });
                Field<ToolStripMenuItem>(converter, "MainMenuAbout").PerformClick();

                Assert.Equal("About LORVAREN PDF Converter", boxes.Single().Text);
                Assert.Equal(new[] { "LORVAREN PDF Converter", "Version " + typeof(ITGPDFConverter).Assembly.GetName().Version }, shown);
                Assert.False(boxes.Single().Visible);
            }
        }
    }
}
