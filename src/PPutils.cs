/*
 * Helpers and shared static state for a PowerPoint add-in that ties slides to live web content
 * through a slide code. GetVersion downloads a releases XML feed, stores the first release's
 * description and link, and returns its version text. AddNote marks a slide with caption text
 * boxes, fills a box from the code's info XML and writes the code into the notes as a <cnf> tag.
 * FindNotes reads that tag back (or a "cnf-" word) from the notes body, sizes a browser form from
 * the slide shape named "cnf", shows it and keeps it in wb. Of the static fields, only wb,
 * updateDesc and updateURL are set in this file.
 */
using System;
using System.Drawing;
using PowerPointApi = NetOffice.PowerPointApi;
using OfficeApi = NetOffice.OfficeApi;
using System.Windows.Forms;
using NetOffice.PowerPointApi.Enums;

namespace Conferences
{
    class PPutils
    {
        /// <summary>
        /// GetVersion downloads this feed and reads the children of its release elements.
        /// </summary>
        public const string releasesURL = "https://releases.example/releases.xml";
        /// <summary>
        /// AddNote builds the info request from this prefix, the trimmed slide code and "/info".
        /// For code " abc " it requests this prefix followed by "abc/info".
        /// </summary>
        public const string baseURL = "https://slides.example/";

        public static NetOffice.PowerPointApi.Application powerpointApplication;
        /// <summary>
        /// Set by FindNotes each time a slide code is found, so it holds only the most recently
        /// shown browser form.
        /// </summary>
        public static frmBrowser wb;
        public static bool manual;
        public static bool noAdvance;
        public static int Xdpi;
        public static int Ydpi;
        public static int activeMonitor;
        public static int newX;
        public static int newY;
        public static int newW;
        public static int newH;
        public static PowerPointApi.SlideShowWindow wn;
        public static float scallingFactor;
        public static float xFactor;
        public static float yFactor;
        public static System.Drawing.Rectangle presRect;
        public static bool runscript;
        public static string updateURL;
        public static string updateDesc;
        public static bool updateAvailable;
        public static bool skipSecondEvent;
        public static bool goToPreviousSlide;

        /// <summary>
        /// Returns the text of the first version child found under a release element, or an empty
        /// string if the download fails, an Error element is present, no version exists, or parsing
        /// throws. Any description or link read before that version is stored in updateDesc and
        /// updateURL; children after it are never read because of the early return.
        /// </summary>
        public static string GetVersion()
        {
            string ans = string.Empty;

            System.Net.WebClient webClient = new WebClientWithTimeout();
            // Download errors are swallowed, so data keeps this sentinel and the XML step is
            // skipped, leaving the result empty.
            string data = "failed";
            try
            {
                try
                {
                    data = webClient.DownloadString(releasesURL);
                }
                catch (System.Exception)
                {
                }
                if (data != "failed")
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities that
                    // the downloaded document refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(data);
                    System.Xml.XmlNodeList nodes;

                    //catch error
                    nodes = xmlDoc.GetElementsByTagName("Error");
                    // An Error element anywhere in the feed ends the method with an empty result,
                    // even if release entries also exist.
                    if (nodes.Count > 0)
                    {
                        string errorMSG = "Update XML error";
                        errorMSG += System.Environment.NewLine;
                        foreach (System.Xml.XmlNode node in nodes)
                        {
                            foreach (System.Xml.XmlNode child in node)
                            {
                                if (child.Name == "Code")
                                {
                                    errorMSG += "Code: " + child.InnerText;
                                    errorMSG += System.Environment.NewLine;
                                }
                                else if (child.Name == "Message")
                                {
                                    errorMSG += "Message: " + child.InnerText;
                                    errorMSG += System.Environment.NewLine;
                                }
                            }
                        }
                        return ans;
                    }
                    else
                    {
                        nodes = xmlDoc.GetElementsByTagName("release");
                        foreach (System.Xml.XmlNode node in nodes)
                        {
                            foreach (System.Xml.XmlNode child in node)
                            {
                                if (child.Name == "description")
                                {
                                    updateDesc = child.InnerText;
                                }
                                else if (child.Name == "link")
                                {
                                    updateURL = child.InnerText;
                                }
                                else if (child.Name == "version")
                                {
                                    ans = child.InnerText;
                                    return ans;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Malformed XML from LoadXml lands here and is logged; the method still returns an
                // empty string.
                Log.LogErrorAll(ex);
            }
            return ans;
        }
        /// <summary>
        /// Adds a bold title and an instruction line near the top of the given shape, then a
        /// bordered box listing the label values from the code's info XML. It finishes by appending
        /// the code to the notes body as a &lt;cnf&gt; tag, which FindNotes later reads back.
        /// </summary>
        public static void AddNote(PowerPointApi.Slide slide, string fileURL, PowerPointApi.Shape shape)
        {
            try
            {
                // The boxes are centred on the shape's horizontal middle on the slide.
                int centerX = (int)(shape.Left + shape.Width / 2f);

                //Title
                PowerPointApi.Shape txtBox = slide.Shapes.AddTextbox(OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, 0f, shape.Top + 30, 500f, 100f);
                txtBox.TextFrame.TextRange.Text = "Live Content Slide";
                // Auto-size with wrapping off shrinks the 500-point box to the text, so the Width
                // read when setting Left is the text's real width.
                txtBox.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                txtBox.TextFrame.WordWrap = OfficeApi.Enums.MsoTriState.msoFalse;
                txtBox.TextFrame.TextRange.Font.Bold = OfficeApi.Enums.MsoTriState.msoTrue;
                txtBox.TextFrame.TextRange.Font.Italic = OfficeApi.Enums.MsoTriState.msoTrue;
                txtBox.TextFrame.TextRange.Font.Size = 16;
                txtBox.TextFrame.TextRange.Font.Color.RGB = Color.FromArgb(80, 82, 83).ToArgb();
                // Example: shape Left 100 and Width 400 give centerX 300; a title that auto-sizes
                // to 200 wide gets Left 200.
                txtBox.Left = (centerX - txtBox.Width / 2);

                //Instruction
                txtBox = slide.Shapes.AddTextbox(OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, 0f, shape.Top + 55, 500f, 100f);
                txtBox.TextFrame.TextRange.Text = "When playing as a slideshow, this slide will display live content";
                txtBox.TextFrame.AutoSize = PpAutoSize.ppAutoSizeShapeToFitText;
                txtBox.TextFrame.WordWrap = OfficeApi.Enums.MsoTriState.msoFalse;
                txtBox.TextFrame.TextRange.Font.Bold = OfficeApi.Enums.MsoTriState.msoTrue;
                txtBox.TextFrame.TextRange.Font.Italic = OfficeApi.Enums.MsoTriState.msoTrue;
                txtBox.TextFrame.TextRange.Font.Size = 12;
                txtBox.TextFrame.TextRange.Font.Color.RGB = Color.FromArgb(151, 152, 153).ToArgb();
                txtBox.Left = (centerX - txtBox.Width / 2);

                string url = string.Format("{0}{1}/info", PPutils.baseURL, fileURL.Trim());
                System.Net.WebClient webClient = new WebClientWithTimeout();
                // Same sentinel as GetVersion: on a failed download no content box is added and
                // the error dialog is shown instead.
                string data = "failed";

                try
                {
                    data = webClient.DownloadString(url);
                }
                catch (System.Exception)
                {
                }
                if (data != "failed")
                {
                    // The box is inset 100 points on every side of the shape; a 600 by 400 shape
                    // gives a 400 by 200 box at Left+100, Top+100.
                    txtBox = slide.Shapes.AddTextbox(OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, shape.Left + 100, shape.Top + 100, shape.Width - 200, shape.Height - 200);
                    txtBox.TextFrame.WordWrap = OfficeApi.Enums.MsoTriState.msoTrue;
                    txtBox.TextFrame.TextRange.ParagraphFormat.Alignment = NetOffice.PowerPointApi.Enums.PpParagraphAlignment.ppAlignCenter;
                    txtBox.TextFrame.TextRange.Font.Bold = OfficeApi.Enums.MsoTriState.msoTrue;
                    txtBox.TextFrame.TextRange.Font.Size = 24;
                    txtBox.TextFrame.TextRange.Font.Color.RGB = Color.FromArgb(45, 94, 187).ToArgb();
                    txtBox.Line.ForeColor.RGB = Color.Black.ToArgb();
                    txtBox.Line.Visible = OfficeApi.Enums.MsoTriState.msoTrue;

                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(data);
                    System.Xml.XmlNodeList nodes;

                    nodes = xmlDoc.GetElementsByTagName("value");
                    foreach (System.Xml.XmlNode node in nodes)
                    {
                        // Only value elements whose direct parent is a label element are used;
                        // each adds its text and a line break.
                        if (node.ParentNode.Name == "label")
                        {
                            txtBox.TextFrame.TextRange.Text += node.InnerText;
                            txtBox.TextFrame.TextRange.Text += System.Environment.NewLine;
                        }
                    }

                    txtBox.Left = (centerX - txtBox.Width / 2);

                }
                else
                {
                    // The title and instruction boxes added above remain, and the notes text below
                    // is still written.
                    MessageBox.Show("There is no XML data available for this slide.", "Conferences i/o", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Placeholder 2 of the notes page is used as the notes body. The code is written
                // twice, inside the sentence and on its own line; GetTextBetween takes the first
                // tag, so both yield the same code.
                slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.InsertAfter(string.Format("This is a live content slide. When playing this presentation as a slideshow, and as long as the Conferences i/ o Windows PowerPoint Add - In is installed, this slide will be where live content appears. Please leave the following Slide Code tag in place: <cnf>{0}</cnf>.", fileURL));
                slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.InsertAfter(System.Environment.NewLine);
                slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.InsertAfter(string.Format("<cnf>{0}</cnf>", fileURL));
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }
        /// <summary>
        /// Case-insensitive: returns the text after the first firstTag up to the next nextTag, or
        /// to the end of the note if nextTag never follows. Example: "See
        /// &lt;CNF&gt;abc&lt;/cnf&gt; here" gives sIndex 4+5=9 and eIndex 3, so "abc". Returns ""
        /// when firstTag is absent or nothing lies between the tags, as in
        /// "&lt;cnf&gt;&lt;/cnf&gt;".
        /// </summary>
        static string GetTextBetween(string note, string firstTag, string nextTag)
        {
            string ans = "";
            int sIndex = note.IndexOf(firstTag, StringComparison.CurrentCultureIgnoreCase);
            try
            {
                if (sIndex >= 0)
                {
                    sIndex += firstTag.Length;
                    //get the rest of the note
                    int eIndex = note.Substring(sIndex).IndexOf(nextTag, StringComparison.CurrentCultureIgnoreCase);
                    if (eIndex == -1) //this is valid if user started with <CNF> but didnt end it
                    {
                        string temp = note.Substring(sIndex);
                        // When the tag ends the note, temp is empty and eIndex stays -1, so the
                        // result is empty.
                        if (!string.IsNullOrEmpty(temp))
                            eIndex = note.Length - sIndex;
                    }
                    if (eIndex > 0)
                    {
                        ans = note.Substring(sIndex, eIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
            return ans;
        }
        static string GetTextFromWord(string note, string wordToFind)
        {
            // An empty separator array makes Split break on whitespace, so a code ends at the
            // first space or line break.
            string[] words = note.Split(new char[0]);

            foreach (string word in words)
            {
                // The match may fall anywhere in the word; the code is what follows it. "cnf-abc"
                // and "(cnf-abc" both yield "abc".
                int index = word.IndexOf(wordToFind, StringComparison.CurrentCultureIgnoreCase);
                // A word that is just "cnf-" returns "" here and later words are not checked, so
                // FindNotes sees no code.
                if (index >= 0)
                    return word.Substring(index + wordToFind.Length);
            }
            return "";
        }
        /// <summary>
        /// Looks through the notes page for the body placeholder and extracts a slide code,
        /// preferring the &lt;cnf&gt; tag form over a "cnf-" word. When a code is found, it opens a
        /// browser form for it, sized from the slide's "cnf" shape if one exists.
        /// </summary>
        public static void FindNotes(PowerPointApi.Slide slide)
        {
            try
            {
                PowerPointApi.SlideRange notePage = slide.NotesPage;
                foreach (PowerPointApi.Shape shape in notePage.Shapes)
                {
                    if (shape.Type == OfficeApi.Enums.MsoShapeType.msoPlaceholder)
                    {
                        if (shape.PlaceholderFormat.Type == PpPlaceholderType.ppPlaceholderBody)
                        {
                            bool shouldLaunchBrowser = false;
                            string fileURL = "";

                            string note = shape.TextFrame.TextRange.Text;
                            // This returns from the whole method, so no later notes shape is
                            // examined once a body placeholder is empty.
                            if (string.IsNullOrEmpty(note))
                                return;

                            fileURL = GetTextBetween(note, "<cnf>", "</cnf>");
                            if (!string.IsNullOrEmpty(fileURL))
                            {
                                shouldLaunchBrowser = true;
                            }
                            else
                            {
                                fileURL = GetTextFromWord(note, "cnf-");
                                if (!string.IsNullOrEmpty(fileURL))
                                {
                                    shouldLaunchBrowser = true;
                                }
                            }

                            if (shouldLaunchBrowser)
                            {
                                PowerPointApi.Shape phShape = GetPlaceholder(slide);
                                if (phShape == null)
                                {
                                    // With no "cnf" shape on the slide, the form gets
                                    // Rectangle.Empty instead of a position and size.
                                    wb = new frmBrowser(Rectangle.Empty, fileURL);
                                }
                                else
                                {
                                    // Shape positions are in points and are only truncated to int
                                    // here, with no conversion to pixels.
                                    Rectangle rect = new Rectangle((int)phShape.Left, (int)phShape.Top, (int)phShape.Width, (int)phShape.Height);
                                    wb = new frmBrowser(rect, fileURL);
                                }

                                wb.Show();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }

        /// <summary>
        /// Returns the first auto shape or picture whose name is "cnf" in any letter case, or null.
        /// Other shape types such as text boxes and placeholders are never matched, even when named
        /// "cnf".
        /// </summary>
        private static PowerPointApi.Shape GetPlaceholder(PowerPointApi.Slide slide)
        {
            foreach (PowerPointApi.Shape shape in slide.Shapes)
            {
                if ((shape.Type == NetOffice.OfficeApi.Enums.MsoShapeType.msoAutoShape
                  || shape.Type == NetOffice.OfficeApi.Enums.MsoShapeType.msoPicture)
                  && shape.Name.ToLower() == "cnf")
                {
                    return shape;
                }
            }
            return null;
        }
    }
}
