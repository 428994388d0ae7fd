using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;
using Xunit;
using PowerPointApi = NetOffice.PowerPointApi;

namespace Conferences.Tests
{
    /// <summary>
    /// The add-in as PowerPoint's stand-in joins it: started through Connect, its ribbon's
    /// callbacks called by the names its ribbon XML gives.
    /// </summary>
    public class AddinTests
    {
        class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from its own
        /// Application, presentation and add-in.
        /// </summary>
        readonly PowerPointApi.Application app = new PowerPointApi.Application();
        readonly PowerPointApi.Presentation pres;
        readonly Addin addin = new Addin();
        readonly XElement customUI;

        public AddinTests()
        {
            pres = app.Presentations.Add(MsoTriState.msoTrue);
            for (int i = 1; i <= 3; i++)
                pres.Slides.Add(i, PpSlideLayout.ppLayoutBlank);
            // Slides are added before Connect, so the add-in starts against a presentation that
            // already has three slides.
            addin.Connect(app);
            customUI = XElement.Parse(addin.GetCustomUI("Microsoft.PowerPoint.Presentation"));
        }

        /// <summary>
        /// Single throws when no button, or more than one, has the id; callback is the attribute
        /// name, such as onAction or getVisible, and its value names the Addin method, which gets
        /// exactly one argument.
        /// </summary>
        object Callback(string buttonId, string callback)
        {
            XElement button = customUI.Descendants().Single(e => e.Name.LocalName == "button" && (string)e.Attribute("id") == buttonId);
            return typeof(Addin).GetMethod((string)button.Attribute(callback)).Invoke(addin, new object[] { new RibbonControl { Id = buttonId } });
        }

        static PowerPointApi.TextRange Notes(PowerPointApi.Slide slide) => slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange;

        [Fact]
        public void Start_joins_PowerPoint_and_shows_the_ribbon_with_the_update_button()
        {
            Assert.Same(app, PPutils.powerpointApplication);
            XElement[] buttons = customUI.Descendants().Where(e => e.Name.LocalName == "button").ToArray();
            // The order is checked as well as the ids, in the order the ribbon XML lists the
            // buttons.
            Assert.Equal(new[] { "btnInsertSlide", "btnSettings", "btnUpdate" }, buttons.Select(b => (string)b.Attribute("id")));
            foreach (XElement button in buttons)
                Assert.Equal(72, addin.LoadImage((string)button.Attribute("image")).Width);
            Assert.True((bool)Callback("btnUpdate", "getVisible"));
        }

        [Fact]
        public void Insert_adds_a_live_content_slide_after_the_selected_one()
        {
            // Selecting slide 1 makes it the view's slide, so the new slide is expected at index 2
            // and the count goes from 3 to 4.
            pres.Slides[1].Select();
            // The handler types the code QA42 into frmURL and presses OK, and closes any other
            // form it is given.
            Func<List<Form>> insert = () => Ui.Run(() => Callback("btnInsertSlide", "onAction"), form =>
            {
                if (form is frmURL)
                {
                    Ui.Control<TextBox>(form, "txtURL").Text = "QA42";
                    Ui.Control<Button>(form, "btnOK").PerformClick();
                }
                else
                    form.Close();
            });

            var forms = insert();

            Assert.Equal(2, forms.Count);
            Assert.Equal(4, pres.Slides.Count);
            PowerPointApi.Slide slide = pres.Slides[2];
            PowerPointApi.Shape rectangle = slide.Shapes[1];
            Assert.Equal(new RectangleF(14, 8, 931, 523), new RectangleF(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height));
            Assert.Equal(Color.LightGray.ToArgb(), rectangle.Fill.ForeColor.RGB);
            Assert.StartsWith("Audience questions", slide.Shapes[4].TextFrame.TextRange.Text);
            Assert.EndsWith("<cnf>QA42</cnf>", Notes(slide).Text);

            // With no presentation open, a new one is made and takes the slide.
            PowerPointApi.Application empty = new PowerPointApi.Application();
            insert();
            Assert.Equal(1, empty.Presentations[1].Slides.Count);
        }

        [Fact]
        public void Settings_Save_stores_the_flags_and_Cancel_leaves_them()
        {
            // The try/finally puts back the stored useDebug value, so the test leaves the user's
            // saved settings as they were.
            Properties.Settings settings = Properties.Settings.Default;
            bool debug = settings.useDebug;
            Action<string> toggleDebugAndPress = buttonName => Ui.Run(() => Callback("btnSettings", "onAction"), form =>
            {
                CheckBox chkDebug = Ui.Control<CheckBox>(form, "chkDebug");
                chkDebug.Checked = !chkDebug.Checked;
                Ui.Control<Button>(form, buttonName).PerformClick();
            });
            try
            {
                toggleDebugAndPress("btnCancel");
                Assert.Equal(debug, settings.useDebug);

                toggleDebugAndPress("btnSave");
                // Reload rereads the stored values, so the check shows that Save persisted the
                // flag rather than only changing it in memory.
                settings.Reload();
                Assert.Equal(!debug, settings.useDebug);
            }
            finally
            {
                settings.useDebug = debug;
                settings.Save();
            }
        }

        /// <summary>
        /// A tolerance of 2 on each side allows for rounding when slide points are scaled to screen
        /// pixels.
        /// </summary>
        static void AssertCovers(float left, float top, float width, float height, Form overlay)
        {
            Assert.InRange(overlay.Left, left - 2, left + 2);
            Assert.InRange(overlay.Top, top - 2, top + 2);
            Assert.InRange(overlay.Width, width - 2, width + 2);
            Assert.InRange(overlay.Height, height - 2, height + 2);
        }

        [Fact]
        public void Slide_show_lays_the_overlay_over_each_live_content_slide()
        {
            // On the 960 by 540 slide this rectangle starts a tenth of the way in on each axis and
            // is half the slide's width and height.
            PowerPointApi.Shape cnf = pres.Slides[1].Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, 96, 54, 480, 270);
            cnf.Name = "cnf";
            Notes(pres.Slides[1]).Text = "<cnf>QA42</cnf>";
            Notes(pres.Slides[2]).Text = "Live: cnf-KEYNOTE";

            // Run raises the begin event and goes to slide 1 before it returns, so the overlay is
            // expected to exist straight away.
            PowerPointApi.SlideShowWindow wn = pres.SlideShowSettings.Run();

            // The slide fills the screen as far as it can, centred.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // For a 1920 by 1080 screen the scale is 2 and left and top are 0; for 1280 by 1024
            // the scale is min(1.333, 1.896) = 1.333, the slide is 720 high, and top is (1024 -
            // 720) / 2 = 152.
            float scale = Math.Min(screen.Width / 960f, screen.Height / 540f);
            float left = screen.Left + (screen.Width - 960 * scale) / 2, top = screen.Top + (screen.Height - 540 * scale) / 2;
            frmBrowser first = PPutils.wb;
            AssertCovers(left + 96 * scale, top + 54 * scale, 480 * scale, 270 * scale, first);

            // Slide 2 has a code in its notes but no shape named cnf, and the overlay is expected
            // to cover the whole slide.
            wn.View.Next();
            Assert.True(first.IsDisposed);
            frmBrowser second = PPutils.wb;
            AssertCovers(left, top, 960 * scale, 540 * scale, second);

            // Slide 3 has empty notes, so no overlay is expected there.
            wn.View.Next();
            Assert.Null(PPutils.wb);
            Assert.True(second.IsDisposed);

            // Back on slide 2 a new overlay appears; Exit then raises the end event, which should
            // dispose it.
            wn.View.Previous();
            frmBrowser third = PPutils.wb;
            wn.View.Exit();
            Assert.Null(PPutils.wb);
            Assert.True(third.IsDisposed);
        }

        [Fact]
        public void On_the_last_slide_the_end_screen_closes_the_overlay_unless_the_page_has_a_manual_trigger()
        {
            Notes(pres.Slides[3]).Text = "cnf-KEYNOTE";
            PowerPointApi.SlideShowWindow wn = pres.SlideShowSettings.Run();
            // Jumps straight to the last slide, so the next Next reaches the end screen.
            wn.View.GotoSlide(3);
            frmBrowser overlay = PPutils.wb;

            // As the page's get_manual_trigger would tell it: the timer goes back to the slide.
            PPutils.manual = true;
            // Next from the last slide sets the state to Done, and the pump waits until something
            // moves the show back to a running slide.
            wn.View.Next();
            PumpWhile(() => wn.View.State == PpSlideShowState.ppSlideShowDone);
            Assert.Same(overlay, PPutils.wb);
            Assert.False(overlay.IsDisposed || PPutils.noAdvance || PPutils.runscript || PPutils.manual);

            // The show is on slide 3 again, and manual was cleared, so this Next reaches the end
            // screen, where the overlay is expected to close.
            wn.View.Next();
            PumpWhile(() => PPutils.wb != null);
            Assert.True(overlay.IsDisposed);
            wn.View.Exit();
        }

        /// <summary>
        /// DoEvents lets queued window messages and timer ticks run on the test thread; the
        /// five-second cap makes a failure end at the following assertion instead of hanging.
        /// </summary>
        static void PumpWhile(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (condition() && watch.Elapsed < TimeSpan.FromSeconds(5))
                Application.DoEvents();
        }
    }
}
