/*
 * A user control that lays out a file picker, a text box and a button using millimetre CSS sizes,
 * and can place them absolutely on the page. It raises FileUploaded when the button is clicked and
 * a file was posted. Layout runs in Page_Load only on the first request, so the size, position and
 * ZIndex properties must be set before then. Event handlers read the posted file through
 * UploadedFile or UploadFileName.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Nordemex.DreamReport.WebAppGenerator.AppTemplate
{
    public partial class FileUploadCtl : System.Web.UI.UserControl
    {
        private int _ZIndex;
        public int ZIndex
        {
            get { return _ZIndex; }
            set { _ZIndex = value; }
        }
        /// <summary>
        /// Width, Height, Top and Left are all treated as millimetres, because Page_Load adds "mm"
        /// to each value.
        /// </summary>
        private float _Width = 50;
        public float Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        private float _Height = 10;
        public float Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        private  float _Top = 0;
        public float Top
        {
            get { return _Top; }
            set { _Top = value; }
        }
        private float _Left = 0;
        public float Left
        {
            get { return _Left; }
            set { _Left = value; }
        }
        public string UploadFileName
        {
            get { return FileToUpload.FileName; }
        }
        public FileUpload UploadedFile
        {
            get { return FileToUpload; }
        }
        public string UploadPath = "";
        /// <summary>
        /// Raised only from UploadBtn_Click, and only when a file was actually posted.
        /// </summary>
        public event EventHandler FileUploaded;
        
        public string ButtonCaption
        {
            set { UploadBtn.Text = value; }
            get { return UploadBtn.Text; }
        }
        public string TextCaption
        {
            set { FakeFileName.Text = value; }
            get { return FakeFileName.Text; }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Styles are set only when the page first loads, not on postbacks.
            if (!this.IsPostBack)
            {
                // The button is 20 mm wide, or half the width when the control is narrower than 40
                // mm. The text area gets the rest, minus a 1 mm gap. For example, Width 50 gives
                // button 20 and text 29, and Width 30 gives button 15 and text 14.
                float ButtonWidth = 20;
                if (Width < 40)
                {
                    ButtonWidth = Width / 2;
                }
                float TextWidth = Width - (ButtonWidth + 1);
                // F3 with the invariant culture always writes a dot as the decimal separator (for
                // example 29.000), which CSS needs whatever the server's culture is.
                string WidthButtonString = ButtonWidth.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                string WidthTextString = TextWidth.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                string HeightString = this.Height.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                string TopString = this.Top.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                string LeftString = this.Left.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);

                // The panel is positioned absolutely only when Top or Left is non-zero. At 0,0 it
                // stays in the normal flow and ZIndex is not applied.
                if (Top != 0 || Left != 0)
                {
                    FileUploadPannel.Style.Add("position", "absolute");
                    FileUploadPannel.Style.Add("left", LeftString + "mm");
                    FileUploadPannel.Style.Add("top", TopString + "mm");
                    FileUploadPannel.Style.Add("z-index", this.ZIndex.ToString());
                }
                FileToUpload.Style.Add("width", WidthTextString + "mm");
                FileToUpload.Style.Add("height", HeightString + "mm");
                FakeFileName.Style.Add("width", WidthTextString + "mm");
                FakeFileName.Style.Add("height", HeightString + "mm");
                UploadBtn.Style.Add("width", WidthButtonString + "mm");
                UploadBtn.Style.Add("height", HeightString + "mm");
                // When a file is chosen, the browser calls FileUploadMoveFileName with the client
                // IDs of the file input, the text box and the button.
                FileToUpload.Attributes.Add("onchange", String.Format("FileUploadMoveFileName('{0}','{1}', '{2}')", FileToUpload.ClientID, FakeFileName.ClientID, UploadBtn.ClientID));
            }
        }
        protected void UploadBtn_Click(object sender, EventArgs e)
        {
            // A click with no file selected does nothing, and if no handler is attached the event
            // is skipped.
            if (FileToUpload.HasFile)
            { 
                if (FileUploaded != null)
                {
                    FileUploaded(this, EventArgs.Empty);
                }
            }
        }
    }

}
