// Stand-in for NetOffice's PowerPoint wrappers, and for PowerPoint itself: its object model held
// in memory. Collections are 1-based, slides go in at their index, a new slide's notes page has
// its body as Placeholders[2], a text box set to fit its text measures it, and a slide show keeps
// its current slide and state and raises the Application's slide show events.
using System;
using System.Drawing;
using System.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

namespace NetOffice.PowerPointApi
{
    public class Application
    {
        static Application activeInstance;

        public Application()
        {
            activeInstance = this;
            Presentations = new Presentations(this);
        }

        /// <summary>
        /// Returns the Application most recently constructed in this process, or null if none has
        /// been; NetOffice's GetActiveInstance attaches to a running PowerPoint instead.
        /// </summary>
        public static Application GetActiveInstance() => activeInstance;

        /// <summary>
        /// A fixed string; PowerPoint reports the version actually installed.
        /// </summary>
        public string Version => "16.0";
        public Presentations Presentations { get; }
        public SlideShowWindows SlideShowWindows { get; } = new SlideShowWindows();
        public DocumentWindow ActiveWindow { get; } = new DocumentWindow();
        /// <summary>
        /// Gives the last presentation added, or null when none is open, whereas PowerPoint gives
        /// the presentation in the active window and raises an error when there is none.
        /// </summary>
        public Presentation ActivePresentation => Presentations.Count == 0 ? null : Presentations[Presentations.Count];

        public event Action<SlideShowWindow> SlideShowBeginEvent;
        public event Action<SlideShowWindow> SlideShowNextSlideEvent;
        public event Action<Presentation> SlideShowEndEvent;

        internal void RaiseSlideShowBegin(SlideShowWindow wn) => SlideShowBeginEvent?.Invoke(wn);
        internal void RaiseSlideShowNextSlide(SlideShowWindow wn) => SlideShowNextSlideEvent?.Invoke(wn);
        internal void RaiseSlideShowEnd(Presentation pres) => SlideShowEndEvent?.Invoke(pres);
    }

    public class Presentations : COMCollection<Presentation>
    {
        readonly Application application;

        internal Presentations(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// withWindow is ignored here; PowerPoint opens the presentation in a window when it is
        /// msoTrue.
        /// </summary>
        public Presentation Add(MsoTriState withWindow)
        {
            Presentation pres = new Presentation(application);
            items.Add(pres);
            return pres;
        }
    }

    public class Presentation
    {
        internal readonly Application application;

        internal Presentation(Application application)
        {
            this.application = application;
            Slides = new Slides(this);
        }

        public Slides Slides { get; }
        public PageSetup PageSetup { get; } = new PageSetup();
        public SlideShowWindow SlideShowWindow { get; internal set; }
        public SlideShowSettings SlideShowSettings => new SlideShowSettings(this);
    }

    public class PageSetup
    {
        public float SlideWidth { get; set; } = 960;
        public float SlideHeight { get; set; } = 540;
    }

    public class Slides : COMCollection<Slide>
    {
        readonly Presentation presentation;

        internal Slides(Presentation presentation)
        {
            this.presentation = presentation;
        }

        public Slide Add(int index, PpSlideLayout layout)
        {
            Slide slide = new Slide(presentation);
            items.Insert(index - 1, slide);
            return slide;
        }
    }

    public class SlideRange
    {
        public Shapes Shapes { get; } = new Shapes();
    }

    public class Slide : SlideRange
    {
        internal readonly Presentation presentation;

        internal Slide(Presentation presentation)
        {
            this.presentation = presentation;
            NotesPage.Shapes.AddPlaceholder(PpPlaceholderType.ppPlaceholderTitle);
            NotesPage.Shapes.AddPlaceholder(PpPlaceholderType.ppPlaceholderBody);
        }

        public int SlideIndex => presentation.Slides.items.IndexOf(this) + 1;
        public SlideRange NotesPage { get; } = new SlideRange();

        public void Select()
        {
            presentation.application.ActiveWindow.View.Slide = this;
            presentation.application.ActiveWindow.Selection.Type = PpSelectionType.ppSelectionSlides;
        }
    }

    public class Shapes : COMCollection<Shape>
    {
        public COMCollection<Shape> Placeholders
        {
            get
            {
                COMCollection<Shape> placeholders = new COMCollection<Shape>();
                placeholders.items.AddRange(items.Where(s => s.Type == MsoShapeType.msoPlaceholder));
                return placeholders;
            }
        }

        Shape Add(MsoShapeType type, string name, float left, float top, float width, float height)
        {
            Shape shape = new Shape { Type = type, Name = name + " " + (Count + 1), Left = left, Top = top, Width = width, Height = height };
            items.Add(shape);
            return shape;
        }

        internal Shape AddPlaceholder(PpPlaceholderType type)
        {
            Shape shape = Add(MsoShapeType.msoPlaceholder, "Placeholder", 0, 0, 0, 0);
            shape.PlaceholderFormat.Type = type;
            return shape;
        }

        public Shape AddTextbox(MsoTextOrientation orientation, float left, float top, float width, float height) =>
            Add(MsoShapeType.msoTextBox, "TextBox", left, top, width, height);

        public Shape AddShape(MsoAutoShapeType type, float left, float top, float width, float height) =>
            Add(MsoShapeType.msoAutoShape, "Rectangle", left, top, width, height);
    }

    public class Shape
    {
        // PowerPoint's inner margins of a text frame, in points: left and right, top and bottom.
        const float marginX = 7.2f, marginY = 3.6f;
        float width, height;

        public float Left { get; set; }
        public float Top { get; set; }
        /// <summary>
        /// While the frame fits its text, both sizes are measured on every read with a generic
        /// sans-serif font at the text's size and style; with word wrap on, the stored width is
        /// kept and only the height follows the text.
        /// </summary>
        public float Width { get => FitsText ? MeasureText().Width : width; set => width = value; }
        public float Height { get => FitsText ? MeasureText().Height : height; set => height = value; }
        public string Name { get; set; }
        public MsoShapeType Type { get; internal set; }
        public PlaceholderFormat PlaceholderFormat { get; } = new PlaceholderFormat();
        public TextFrame TextFrame { get; } = new TextFrame();
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();

        bool FitsText => TextFrame.AutoSize == PpAutoSize.ppAutoSizeShapeToFitText;

        SizeF MeasureText()
        {
            TextFont font = TextFrame.TextRange.Font;
            FontStyle style = (font.Bold == MsoTriState.msoTrue ? FontStyle.Bold : 0) | (font.Italic == MsoTriState.msoTrue ? FontStyle.Italic : 0);
            using (Font measured = new Font(FontFamily.GenericSansSerif, font.Size, style, GraphicsUnit.Point))
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.PageUnit = GraphicsUnit.Point;
                bool wrap = TextFrame.WordWrap == MsoTriState.msoTrue;
                SizeF text = wrap ? graphics.MeasureString(TextFrame.TextRange.Text, measured, (int)(width - 2 * marginX))
                                  : graphics.MeasureString(TextFrame.TextRange.Text, measured);
                return new SizeF(wrap ? width : text.Width + 2 * marginX, text.Height + 2 * marginY);
            }
        }
    }

    public class PlaceholderFormat
    {
        public PpPlaceholderType Type { get; internal set; }
    }

    public class TextFrame
    {
        public PpAutoSize AutoSize { get; set; }
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
        public TextRange TextRange { get; } = new TextRange();
    }

    public class TextRange
    {
        public string Text { get; set; } = "";
        public TextFont Font { get; } = new TextFont();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        /// <summary>
        /// Appends to the whole text and returns this same range; PowerPoint returns a range
        /// covering only the inserted text.
        /// </summary>
        public TextRange InsertAfter(string newText)
        {
            Text += newText;
            return this;
        }
    }

    public class TextFont
    {
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Italic { get; set; } = MsoTriState.msoFalse;
        public float Size { get; set; } = 18;
        public ColorFormat Color { get; } = new ColorFormat();
    }

    public class ParagraphFormat
    {
        public PpParagraphAlignment Alignment { get; set; } = PpParagraphAlignment.ppAlignLeft;
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class FillFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
    }

    public class LineFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        public float Weight { get; set; } = 0.75f;
    }

    public class DocumentWindow
    {
        public Selection Selection { get; } = new Selection();
        public DocumentView View { get; } = new DocumentView();
    }

    public class Selection
    {
        public PpSelectionType Type { get; set; }
    }

    public class DocumentView
    {
        public object Slide { get; set; }
    }

    public class SlideShowSettings
    {
        readonly Presentation presentation;

        internal SlideShowSettings(Presentation presentation)
        {
            this.presentation = presentation;
        }

        /// <summary>
        /// Starts the show on the first slide in a window that covers the primary screen.
        /// </summary>
        public SlideShowWindow Run()
        {
            SlideShowWindow wn = new SlideShowWindow(presentation);
            presentation.SlideShowWindow = wn;
            presentation.application.SlideShowWindows.items.Add(wn);
            presentation.application.RaiseSlideShowBegin(wn);
            wn.View.GotoSlide(1);
            return wn;
        }
    }

    public class SlideShowWindows : COMCollection<SlideShowWindow> { }

    public class SlideShowWindow
    {
        internal readonly Presentation presentation;

        internal SlideShowWindow(Presentation presentation)
        {
            this.presentation = presentation;
            View = new SlideShowView(this);
            Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Left = screen.Left * 72f / graphics.DpiX;
                Top = screen.Top * 72f / graphics.DpiY;
                Width = screen.Width * 72f / graphics.DpiX;
                Height = screen.Height * 72f / graphics.DpiY;
            }
        }

        public SlideShowView View { get; }
        public Presentation Presentation => presentation;
        public float Left { get; }
        public float Top { get; }
        public float Width { get; }
        public float Height { get; }

        /// <summary>
        /// The host keeps this in step with its show window, and shows that window on ActivateRequested.
        /// </summary>
        public MsoTriState Active { get; set; }

        /// <summary>
        /// Not part of PowerPoint's SlideShowWindow: Activate raises it so the host can bring its
        /// own show window forward.
        /// </summary>
        public event Action ActivateRequested;

        /// <summary>
        /// For the host: the show moved to another slide, or to the end screen.
        /// </summary>
        public event Action Changed;

        internal void RaiseChanged() => Changed?.Invoke();

        public void Activate()
        {
            Active = MsoTriState.msoTrue;
            ActivateRequested?.Invoke();
        }
    }

    public class SlideShowView
    {
        readonly SlideShowWindow window;
        int slideIndex;

        internal SlideShowView(SlideShowWindow window)
        {
            this.window = window;
        }

        public Slide Slide => window.presentation.Slides[slideIndex];
        PpSlideShowState state = PpSlideShowState.ppSlideShowRunning;

        public PpSlideShowState State
        {
            get => state;
            private set { state = value; window.RaiseChanged(); }
        }
        /// <summary>
        /// Always 100 here, whatever the window size; PowerPoint reports the view's actual zoom.
        /// </summary>
        public int Zoom => 100;

        /// <summary>
        /// No range check: an index outside 1 to Slides.Count is stored as given and only fails
        /// when Slide is read, whereas PowerPoint's GotoSlide raises an error at once.
        /// </summary>
        public void GotoSlide(int index)
        {
            slideIndex = index;
            State = PpSlideShowState.ppSlideShowRunning;
            window.presentation.application.RaiseSlideShowNextSlide(window);
        }

        /// <summary>
        /// After the last slide comes the end screen; from there, Next ends the show.
        /// </summary>
        public void Next()
        {
            if (State == PpSlideShowState.ppSlideShowDone)
                Exit();
            else if (slideIndex < window.presentation.Slides.Count)
                GotoSlide(slideIndex + 1);
            else
                State = PpSlideShowState.ppSlideShowDone;
        }

        public void Previous()
        {
            if (State == PpSlideShowState.ppSlideShowDone)
                GotoSlide(slideIndex);
            else if (slideIndex > 1)
                GotoSlide(slideIndex - 1);
        }

        public void Exit()
        {
            if (window.presentation.SlideShowWindow != window)
                return;
            window.presentation.SlideShowWindow = null;
            window.presentation.application.SlideShowWindows.items.Remove(window);
            window.presentation.application.RaiseSlideShowEnd(window.presentation);
        }
    }
}
