/*
 * Runs PPutils against the served version and label data. Each note test builds a fresh blank
 * slide with one rectangle and calls AddNote through Ui.Run, which closes every form that pops up
 * at once. It then checks the added shapes and the tag appended to the notes.
 */
using System;
using System.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Enums;
using Xunit;

namespace Conferences.Tests
{
    /// <summary>
    /// These need the server stand-in that stubs/server/setup.sh starts.
    /// </summary>
    public class ServerTests
    {
        [Fact]
        public void GetVersion_returns_the_served_version_with_its_link_and_description()
        {
            // updateURL and updateDesc are static fields read after GetVersion, so these checks
            // rely on that call having set them.
            Assert.Equal("1.1.0", PPutils.GetVersion());
            Assert.Equal("https://releases.example/download", PPutils.updateURL);
            Assert.Equal("Version 1.1.0 of the add-in is available.", PPutils.updateDesc);
        }

        static Slide NewSlide(out Shape rectangle)
        {
            Presentation pres = new Application().Presentations.Add(MsoTriState.msoTrue);
            Slide slide = pres.Slides.Add(1, PpSlideLayout.ppLayoutBlank);
            rectangle = slide.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, 14, 8, 931, 523);
            return slide;
        }

        static string Notes(Slide slide) => slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text;

        [Fact]
        public void AddNote_lists_each_served_label_and_tags_the_notes()
        {
            Slide slide = NewSlide(out Shape rectangle);

            // An empty result means no message box opened for a known code.
            Assert.Empty(Ui.Run(() => PPutils.AddNote(slide, "QA42", rectangle), form => form.Close()));

            // The unknown-code test ends with three shapes, so here the labels box is expected as
            // a fourth.
            Shape labels = slide.Shapes[4];
            Assert.Equal("Audience questions" + Environment.NewLine + "Room: Hall B" + Environment.NewLine, labels.TextFrame.TextRange.Text);
            Assert.Equal(MsoTriState.msoTrue, labels.Line.Visible);
            Assert.EndsWith("<cnf>QA42</cnf>", Notes(slide));
        }

        [Fact]
        public void AddNote_on_an_unknown_code_says_so_and_still_tags_the_notes()
        {
            Slide slide = NewSlide(out Shape rectangle);

            System.Windows.Forms.Form box = Assert.Single(Ui.Run(() => PPutils.AddNote(slide, "UNKNOWN", rectangle), form => form.Close()));

            Assert.Equal("Conferences i/o", box.Text);
            // The rectangle plus two shapes AddNote adds, with no labels box.
            Assert.Equal(3, slide.Shapes.Count);
            Assert.EndsWith("<cnf>UNKNOWN</cnf>", Notes(slide));
        }
    }
}
