/*
 * Asks for a slide code and adds a slide to host the live content. On OK it attaches to the
 * running PowerPoint instance, chooses where to insert a blank slide and draws a gray rectangle
 * covering most of that slide. It then passes the slide, the typed code and the rectangle to
 * PPutils.AddNote. Any failure is reported through Log.LogErrorAll, and the form closes in every
 * case.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using NetOffice;
using NetOffice.PowerPointApi;

using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

namespace Conferences
{
    public class frmURL : Form
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtURL;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmURL()
        {
            InitializeComponent();
        }
        private void btnOK_Click(object sender, EventArgs e)
        {            
            try
            {                
                NetOffice.PowerPointApi.Application app = null;
                Presentation pres = null;

                Slide slide = null;
                string msg = "";

                app = NetOffice.PowerPointApi.Application.GetActiveInstance();
                pres = app.ActivePresentation;

                // With no active presentation, a new one is created and the slide is appended. In
                // a new presentation Slides.Count is 0, so the slide is added at index 1.
                if (pres == null)
                {
                    pres = app.Presentations.Add(MsoTriState.msoTrue);
                    slide = pres.Slides.Add(pres.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);
                    msg = "A new slide was inserted at the end of the current presentation.";
                }
                else if (app.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionNone)
                {
                    // With nothing selected in the active window, the slide goes after the last
                    // one; for example, with 7 slides it is added at 8.
                    slide = pres.Slides.Add(pres.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);
                    msg = "A new slide was inserted at the end of the current presentation.";
                }
                else
                {
                    // Otherwise the slide is inserted right after the one shown in the active
                    // view, so viewing slide 4 inserts it at position 5.
                    int insertAt = ((Slide)app.ActiveWindow.View.Slide).SlideIndex + 1;
                    slide = pres.Slides.Add(insertAt, PpSlideLayout.ppLayoutBlank);
                    msg = String.Format("A new slide was inserted in position {0} of the current presentation.", insertAt);
                }

                slide.Select();

                // The rectangle is offset by 1.5% of the slide size on each axis and is 97% of the
                // slide size. For example, a 720 x 540 pt slide gives Left 10, Top 8, width 698
                // and height 523 after truncation to int.
                int percentage = 3;
                int ShapeLeft = (int)(pres.PageSetup.SlideWidth * percentage / 100 / 2 );
                int ShapeTop = (int)(pres.PageSetup.SlideHeight * percentage / 100 / 2 );
                NetOffice.PowerPointApi.Shape shpPlaceholder = slide.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, ShapeLeft, ShapeTop, (int)(pres.PageSetup.SlideWidth * (100-percentage) / 100), (int)(pres.PageSetup.SlideHeight * (100-percentage) / 100));
                shpPlaceholder.Fill.ForeColor.RGB = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.LightGray).ToArgb();
                shpPlaceholder.Line.ForeColor.RGB = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.DarkGray).ToArgb();
                shpPlaceholder.Line.Weight = 2;

                // The typed code is passed as entered, without trimming.
                PPutils.AddNote(slide, this.txtURL.Text, shpPlaceholder);

                MessageBox.Show(msg);
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
            // Close runs after both success and failure, so the dialog never stays open after OK.
            this.Close();
        }

        private void frmURL_Activated(object sender, EventArgs e)
        {
            // Focusing the text box on each activation lets the user type the code at once.
            // Because btnOK is the AcceptButton, pressing Enter acts as OK.
            this.txtURL.Focus();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(90, 68);
            this.btnOK.Margin = new System.Windows.Forms.Padding(2);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(96, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 10);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Input slide code:";
            // 
            // txtURL
            // 
            this.txtURL.Font = new System.Drawing.Font("Tahoma", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtURL.Location = new System.Drawing.Point(8, 30);
            this.txtURL.Margin = new System.Windows.Forms.Padding(2);
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = new System.Drawing.Size(264, 24);
            this.txtURL.TabIndex = 4;
            // 
            // frmURL
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 108);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtURL);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmURL";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Input slide code";
            this.Activated += new System.EventHandler(this.frmURL_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
