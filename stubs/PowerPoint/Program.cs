// Stand-in for PowerPoint's own program, the host that loads the add-in: it creates the
// NetOffice stand-in's Application with one presentation, creates and starts the add-in, builds
// the ribbon from the add-in's ribbon XML (callbacks called by name, as Office does), shows the
// slides with their shapes and notes, lets a shape be renamed, and runs the slide show.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;
using PowerPointApi = NetOffice.PowerPointApi;

namespace PowerPoint
{
    class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
    }

    class MainWindow : Form
    {
        readonly PowerPointApi.Application app = new PowerPointApi.Application();
        readonly PowerPointApi.Presentation pres;
        readonly Conferences.Addin addin = new Conferences.Addin();
        readonly ListBox slideList = new ListBox { Dock = DockStyle.Left, Width = 140 };
        readonly Panel canvas = new Panel { Dock = DockStyle.Fill, BackColor = Color.DimGray };
        readonly TextBox notes = new TextBox { Dock = DockStyle.Bottom, Height = 90, Multiline = true, ScrollBars = ScrollBars.Vertical };
        readonly TextBox shapeName = new TextBox { Width = 160 };
        PowerPointApi.Shape selectedShape;

        PowerPointApi.Slide Current => slideList.SelectedIndex < 0 ? null : pres.Slides[slideList.SelectedIndex + 1];

        public MainWindow()
        {
            Text = "PowerPoint (stand-in)";
            Size = new Size(1100, 760);
            pres = app.Presentations.Add(MsoTriState.msoTrue);
            pres.Slides.Add(1, PpSlideLayout.ppLayoutBlank).Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 80, 200, 800, 100).TextFrame.TextRange.Text = "Welcome";
            app.SlideShowBeginEvent += wn => new SlideShowForm(app, wn).Show();
            addin.Connect(app);

            FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 110 };
            ribbon.Controls.Add(RibbonButton("Slide Show", null, () => pres.SlideShowSettings.Run()));
            XElement customUI = XElement.Parse(addin.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            foreach (XElement button in customUI.Descendants().Where(e => e.Name.LocalName == "button"))
            {
                RibbonControl control = new RibbonControl { Id = (string)button.Attribute("id") };
                Image image = (Image)Callback((string)customUI.Attribute("loadImage"), (string)button.Attribute("image"));
                Button b = RibbonButton((string)button.Attribute("label"), image, () =>
                {
                    Callback((string)button.Attribute("onAction"), control);
                    RefreshSlides(((PowerPointApi.Slide)app.ActiveWindow.View.Slide).SlideIndex - 1);
                });
                // getVisible is asked once, when the button is built; Office asks it again
                // whenever the add-in invalidates the ribbon, which this host never acts on.
                b.Visible = button.Attribute("getVisible") == null || (bool)Callback((string)button.Attribute("getVisible"), control);
                ribbon.Controls.Add(b);
            }

            FlowLayoutPanel selectionPane = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            Button rename = new Button { Text = "Rename shape", AutoSize = true };
            rename.Click += (s, e) => { if (selectedShape != null) selectedShape.Name = shapeName.Text; canvas.Invalidate(); };
            selectionPane.Controls.AddRange(new Control[] { new Label { Text = "Selected shape:", AutoSize = true }, shapeName, rename });

            Controls.AddRange(new Control[] { canvas, selectionPane, notes, slideList, ribbon });
            slideList.SelectedIndexChanged += (s, e) =>
            {
                Current?.Select();
                selectedShape = null;
                shapeName.Text = "";
                notes.Text = Current == null ? "" : NotesBody(Current).Text;
                canvas.Invalidate();
            };
            notes.TextChanged += (s, e) => { if (Current != null) NotesBody(Current).Text = notes.Text; };
            canvas.Paint += (s, e) => { if (Current != null) DrawSlide(e.Graphics, Current, pres, canvas.ClientRectangle); };
            canvas.MouseClick += SelectShape;
            RefreshSlides(0);
        }

        static PowerPointApi.TextRange NotesBody(PowerPointApi.Slide slide) => slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange;

        static Button RibbonButton(string label, Image image, Action action)
        {
            Button button = new Button { Text = label, Image = image, TextImageRelation = TextImageRelation.ImageAboveText, Size = new Size(150, 100) };
            button.Click += (s, e) => action();
            return button;
        }

        object Callback(string name, object argument) => addin.GetType().GetMethod(name).Invoke(addin, new[] { argument });

        void RefreshSlides(int selected)
        {
            slideList.Items.Clear();
            foreach (PowerPointApi.Slide slide in pres.Slides)
                slideList.Items.Add("Slide " + slide.SlideIndex);
            slideList.SelectedIndex = Math.Min(selected, pres.Slides.Count - 1);
        }

        void SelectShape(object sender, MouseEventArgs e)
        {
            RectangleF area = SlideArea(pres, canvas.ClientRectangle);
            float scale = area.Width / pres.PageSetup.SlideWidth;
            PointF point = new PointF((e.X - area.Left) / scale, (e.Y - area.Top) / scale);
            selectedShape = Current?.Shapes.LastOrDefault(s => new RectangleF(s.Left, s.Top, s.Width, s.Height).Contains(point));
            shapeName.Text = selectedShape?.Name ?? "";
        }

        /// <summary>The slide's area in a window: scaled to fit and centred.</summary>
        public static RectangleF SlideArea(PowerPointApi.Presentation pres, Rectangle window)
        {
            float scale = Math.Min(window.Width / pres.PageSetup.SlideWidth, window.Height / pres.PageSetup.SlideHeight);
            SizeF size = new SizeF(pres.PageSetup.SlideWidth * scale, pres.PageSetup.SlideHeight * scale);
            return new RectangleF(window.Left + (window.Width - size.Width) / 2, window.Top + (window.Height - size.Height) / 2, size.Width, size.Height);
        }

        // Office's RGB holds red in the low byte.
        static Color OfficeColor(int rgb) => Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);

        public static void DrawSlide(Graphics g, PowerPointApi.Slide slide, PowerPointApi.Presentation pres, Rectangle window)
        {
            RectangleF area = SlideArea(pres, window);
            float scale = area.Width / pres.PageSetup.SlideWidth;
            g.FillRectangle(Brushes.White, area);
            foreach (PowerPointApi.Shape shape in slide.Shapes)
            {
                RectangleF r = new RectangleF(area.Left + shape.Left * scale, area.Top + shape.Top * scale, shape.Width * scale, shape.Height * scale);
                if (shape.Type == MsoShapeType.msoAutoShape)
                    using (Brush fill = new SolidBrush(OfficeColor(shape.Fill.ForeColor.RGB)))
                        g.FillRectangle(fill, r);
                if (shape.Type == MsoShapeType.msoAutoShape || shape.Line.Visible == MsoTriState.msoTrue)
                    using (Pen line = new Pen(OfficeColor(shape.Line.ForeColor.RGB), Math.Max(1, shape.Line.Weight * scale)))
                        g.DrawRectangle(line, r.X, r.Y, r.Width, r.Height);
                PowerPointApi.TextRange text = shape.TextFrame.TextRange;
                FontStyle style = (text.Font.Bold == MsoTriState.msoTrue ? FontStyle.Bold : 0) | (text.Font.Italic == MsoTriState.msoTrue ? FontStyle.Italic : 0);
                using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1, text.Font.Size * scale), style, GraphicsUnit.Pixel))
                using (Brush brush = new SolidBrush(OfficeColor(text.Font.Color.RGB)))
                using (StringFormat format = new StringFormat { Alignment = text.ParagraphFormat.Alignment == PpParagraphAlignment.ppAlignCenter ? StringAlignment.Center : StringAlignment.Near })
                    g.DrawString(text.Text, font, brush, r, format);
            }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainWindow());
        }
    }

    /// <summary>
    /// The slide show: a window over the whole screen. Right, Space or a click go on, Left or
    /// Backspace go back, Esc ends; after the last slide comes an end screen.
    /// </summary>
    class SlideShowForm : Form
    {
        public SlideShowForm(PowerPointApi.Application app, PowerPointApi.SlideShowWindow wn)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            // Always the primary screen; PowerPoint shows on whichever monitor the show settings
            // choose.
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.Black;
            DoubleBuffered = true;
            KeyPreview = true;
            Action<PowerPointApi.Presentation> ended = p => Close();
            app.SlideShowEndEvent += ended;
            FormClosed += (s, e) =>
            {
                app.SlideShowEndEvent -= ended;
                wn.View.Exit();
            };
            wn.Changed += Invalidate;
            wn.ActivateRequested += Activate;
            Activated += (s, e) => wn.Active = MsoTriState.msoTrue;
            Deactivate += (s, e) => wn.Active = MsoTriState.msoFalse;
            MouseClick += (s, e) => wn.View.Next();
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) wn.View.Exit();
                else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Back || e.KeyCode == Keys.PageUp) wn.View.Previous();
                else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Space || e.KeyCode == Keys.PageDown) wn.View.Next();
            };
            Paint += (s, e) =>
            {
                if (wn.View.State == PpSlideShowState.ppSlideShowDone)
                    TextRenderer.DrawText(e.Graphics, "End of slide show, click to exit.", Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
                else
                    MainWindow.DrawSlide(e.Graphics, wn.View.Slide, wn.Presentation, ClientRectangle);
            };
        }
    }
}
