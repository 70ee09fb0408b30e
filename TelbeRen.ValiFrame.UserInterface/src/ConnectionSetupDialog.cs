/*
 * Shows a connection setup as a picture above a rich-text description, sizes the window so the
 * picture fits the primary screen, and lets the user zoom with the mouse wheel and pan by
 * dragging. SetConnection sends the picture to SetImageAndAdjustWindowSize, which measures the
 * frame around the picture box and derives the window size from the image size. It also builds an
 * RTF string for SetText. The zoom factor and the top-left corner of the visible area, in image
 * pixels, are shared by Zoom and MoveZoomedArea, and the toggle button resets both when it
 * switches between the general and the switch setup. SetConnection, SetTextHeight and the image,
 * text and button-click methods re-invoke themselves on the UI thread when called from another
 * thread.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base.Drawing;
using System;
using TelbeRen.ValiFrame.Base;
using System.Drawing;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    ///<para>User Interface Dialog that displays the setup of a connection in a project</para>
    /// </summary>
    public class ConnectionSetupDialog : Form 
    {
        /// <summary>
        /// Setup shown by default and returned by GetConnection; the constructor replaces a failing
        /// one with an empty setup.
        /// </summary>
        private VFConnectionSetup m_ConnectionSetup;
        /// <summary>
        /// Current zoom factor, where 1 means the whole image; Zoom never lets it drop below 1.
        /// </summary>
        private float m_LastZoomFactor = 1;
        /// <summary>
        /// Top-left corner of the visible area, in pixels of the unzoomed image, carried between
        /// zoom and pan steps.
        /// </summary>
        private PointF m_LastZoomTopLeftCorner = new PointF(0, 0);

        /// <summary>
        /// Mouse-down point in picture box coordinates, used as the start of a pan when the button
        /// is released.
        /// </summary>
        private Point m_DragImageOrigin = new Point();

        private bool m_CancelButtonVisible = true;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox PictureBox;
        private System.Windows.Forms.Button Ok_Button;
        private System.Windows.Forms.RichTextBox DescriptionTextBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button ShowSwitchConfButton;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// These delegates let each method re-run itself through Invoke on the thread that owns the
        /// form.
        /// </summary>
        private delegate void ConnectionSetupDelegate(VFConnectionSetup setup);
        private delegate void EventDeleagate(object sender, System.EventArgs args);
        private delegate void ImageDelegate(Image img);
        private delegate void IntDelegate(int val);
        private delegate RichTextBox RichTextBoxDelegate();
        private delegate void StringDelegate(string text);

        private bool m_CropImage;

        /// <summary>
        /// Gets sets if image that is displayed should be cropped
        /// </summary>
        public bool CropImage
        {
            get
            {
                return m_CropImage;
            }
            set
            {
                // Only setting true has an effect: the setup picture is cropped with
                // VFDrawingHelper.CropImageBorders (argument 25) and the window is resized;
                // setting false only stores the flag and leaves the displayed image as it is.
                m_CropImage = value;
                if(CropImage)
                {
                    SetImageAndAdjustWindowSize(VFDrawingHelper.CropImageBorders(m_ConnectionSetup.Picture, 25));
                }
            }
        }

        /// <summary>
        /// <para>Gets and sets if the cancel button should be visible </para>
        /// </summary>
        public bool CancelButtonVisible
        {
            get { return m_CancelButtonVisible; }
            // The setter updates the button at once, so it can be used before or after the dialog
            // is shown.
            set { m_CancelButtonVisible = value; cancelButton.Visible = m_CancelButtonVisible; }
        }

        /// <summary>
        /// Gets and sets if connection picture should be scaled proportional
        /// </summary>
        public bool ProportionalZoom
        {
            get
            {
                // The designer sets StretchImage, so this reads false until it is set to true.
                return PictureBox.SizeMode == PictureBoxSizeMode.Zoom;
            }
            set
            {
                if(value)
                {
                    PictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                }
                else
                {
                    PictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                }
            }
        }

        /// <summary>
        /// Optional second setup; when it is non-null, the toggle button is shown and switches the
        /// view between the two setups.
        /// </summary>
        private VFConnectionSetup m_SwitchConnectionSetup;



        /// <summary>
        /// Creates the connection setup dialog
        /// </summary>
        /// <param name="connectionSetup">The connection setup of the connection</param>
        /// <param name="Switchsetup">The switch specific setup of the connection</param>
        public ConnectionSetupDialog(VFConnectionSetup connectionSetup,VFConnectionSetup Switchsetup = null)
        {
            InitializeComponent();
            try
            {
                // Any NullReferenceException inside SetConnection, for example from a null
                // connectionSetup, falls back to an empty setup whose description says that no
                // connection is defined. The field is assigned only after SetConnection succeeds.
                SetConnection(connectionSetup);
                m_ConnectionSetup = connectionSetup;
            }
            catch (NullReferenceException)
            {
                VFConnectionSetup emptySetup = new VFConnectionSetup();
                emptySetup.Description = "No connection defined";
                SetConnection(emptySetup);
                m_ConnectionSetup = emptySetup;
            }
            m_SwitchConnectionSetup = Switchsetup;
            if(m_SwitchConnectionSetup!=null)
            {
                ShowSwitchConfButton.Visible = true;
            }

            // The wheel is hooked on the form, and the handler then checks whether the cursor is
            // over the picture box.
            this.MouseWheel += VFConnectionDialog_MouseWheel;
        }

        private void VFConnectionDialog_MouseWheel(object sender, MouseEventArgs e)
        {
            if (PictureBox.ClientRectangle.Contains(this.PointToClient(System.Windows.Forms.Control.MousePosition)))
            {
                // A standard wheel notch has a Delta of 120, so one notch passes 1.0, and Zoom
                // adds a tenth of it to the factor (1.0 becomes 1.1).
                Zoom(e.Location, e.Delta/120f);
            }
        }

        /// <summary>
        ///<para> Purpose: Set the connection setup that should be displayed</para>
        ///<para> Expected result: Picture and description of the setup are displayed </para>
        /// </summary>
        public void SetConnection( VFConnectionSetup setup)
        {
            if(this.InvokeRequired)//Do in the right thread
            {             
                ConnectionSetupDelegate setupDelegate = new ConnectionSetupDelegate(SetConnection);
                this.Invoke(setupDelegate, new object[] {setup});
                return;
            }

            // The window is resized to fit the new picture before the description is set.
            SetImageAndAdjustWindowSize(setup.Picture);
            // Description and each additional description are joined as RTF paragraphs separated
            // by \par. The text is inserted as is, so any RTF control words it contains are
            // interpreted by the text box.
            string description = @"{\rtf1 " + setup.Description;
            foreach (string moredescription in setup.AdditionalDescriptions.Value)
            {
                description += @"\par " + moredescription;
            }

            SetText(description);

            // A TextHeight of 0 keeps the current split between picture and text.
            if(setup.TextHeight!=0)
            {
                SetTextHeight(setup.TextHeight);
            }
            
        }

        /// <summary>
        /// <para>Purpose: Change the text window size</para>
        /// <para>Expected result: The lenght of the text window has changed</para>
        /// </summary>
        public void SetTextHeight(int textHeight)
        {
            if(this.InvokeRequired) //Do in the right thread 
            {
                IntDelegate textHeightDelegate = new IntDelegate(SetTextHeight);
                this.Invoke(textHeightDelegate, new object[] {textHeight });
                return;
            }
                // The splitter is measured from the top, so the text panel gets about textHeight
                // pixels. For example, with the designer height 582 and textHeight 139, the
                // splitter sits at 443.
                splitContainer1.SplitterDistance = splitContainer1.Size.Height - textHeight;
        }


        /// <summary>
        /// <para>Purpose: Get the setup that is currently displayed in this dialog</para>
        /// <para>Expected result: The setup object is returned</para>
        /// </summary>
        public VFConnectionSetup GetConnection()
        {
            return m_ConnectionSetup;
        }

        //Set the image that is displayed in the connection setup picture box.
        private void SetImage(Image img)
        {
            if(this.InvokeRequired)//Do in the right thread
            {
                ImageDelegate imgD = new ImageDelegate(SetImage);
                this.Invoke(imgD, new object[] {img});
		        return;
            }

            // The image previously shown in the box is disposed before the new one is set, whether
            // it came from a setup or from a zoom step.
            if (this.PictureBox.Image != null)
            {
                this.PictureBox.Image.Dispose();
            }
            this.PictureBox.Image = img;
            // StartPosition affects only a form that has not been shown yet.
            this.StartPosition = FormStartPosition.CenterScreen;            
        }

        //Change the division of the dialog as needed so whole image is displayed. Center the dialog on screen   
        private void SetImageAndAdjustWindowSize(Image img)
        {
            if(this.InvokeRequired)//Do in the right thread
            {
                ImageDelegate imgD = new ImageDelegate(SetImageAndAdjustWindowSize);
                this.Invoke(imgD, new object[] {img});
		        return;
            }

            SetImage(img);

            Size sizeOfImage;

            if (PictureBox.Image == null)   //If there no image use standard image size
            {
                // With no image, a fixed 622 x 640 size is used to size the window.
                sizeOfImage = new Size(622, 640);   
            }
            else
            {
                sizeOfImage = PictureBox.Image.Size;
            }

            Size optimizedSize = GetOptimumPictureSize(sizeOfImage);//Get optimum image size 
            this.Size = GetOptimumWindowSize(optimizedSize);//Use optimum image size to determine optimum window size  
        }
   
        //Takes a (Image) size and translates it into an optimum size respecting desktop resolution 
        private Size GetOptimumPictureSize(Size originalPictureSize)
        {
            int desktopWidth = Screen.PrimaryScreen.WorkingArea.Width;
            int desktopHeight = Screen.PrimaryScreen.WorkingArea.Height;
            // Margin is 1.5 % of the desktop width, truncated: 1920 gives 28.
            int safetyMarginLength = (int)(desktopWidth * 0.015); //About 30 pixels for resolution 1920*1080

            int frameMarginX = GetFrameMarginX();
            int frameMarginY = GetFrameMarginY();

            // Shrinks only when the picture plus its frame and margin would overflow the working
            // area. For example, with a 1920 x 1040 area, a margin of 28, frame margins of 16 and
            // 211, and a 3000 x 1000 image, the factors are 1876/3000 ≈ 0.625 and 801/1000 ≈
            // 0.801, so the result is 1876 x 625.
            if (originalPictureSize.Width + frameMarginX + safetyMarginLength > desktopWidth ||
                originalPictureSize.Height + frameMarginY + safetyMarginLength > desktopHeight)//Check if image exceeds desktop area   
            {
                double factorWidth = (double)(desktopWidth - (safetyMarginLength + frameMarginX)) / originalPictureSize.Width;//Calculate factor by how much image needs to shrink in width 
                double factorHeight = (double)(desktopHeight - (safetyMarginLength + frameMarginY)) / originalPictureSize.Height;//..in height
                double factor = Math.Max(Math.Min(factorWidth, factorHeight), 0.01);//Chose the smaller of the "shrink-factors". Make sure Factor is not negative or too small

                return new Size((int)Math.Round(originalPictureSize.Width * factor), (int)Math.Round(originalPictureSize.Height * factor));//Use the factor to calc and return optimum image size
            }
            else
            {
                return originalPictureSize;//If no flow off desktop just (re)use original size 
            }
        }

        //Returns the difference between dialog height and it's image height
        private int GetFrameMarginY()
        {
            // The picture box fills the upper split panel, so this difference covers the title
            // bar, borders, text panel and button row, as laid out at the moment of the call.
            int marginY = this.Height - PictureBox.Height;
            return marginY;
        }

        //Returns the difference between dialog width and it's image width
        private int GetFrameMarginX()
        {
            int marginX = this.Width - PictureBox.Width;
            return marginX;
        }

        //Takes a (Picture-) Size and translates it into an optimum window size, giving the window more space for controls and margins 
        private Size GetOptimumWindowSize(Size pictureSize)
        {
            int marginY = GetFrameMarginY();

            int marginX = GetFrameMarginX();

            int width = pictureSize.Width + marginX;
            int height = pictureSize.Height + marginY;

            // Keeps the window wide enough for the three buttons plus four times the OK button's
            // left offset: 157 + 199 + 157 + 64 = 577 at designer sizes.
            int minWidth = this.Ok_Button.Width + ShowSwitchConfButton.Width+this.cancelButton.Width + 4*this.Ok_Button.Left;
            // Height is not clamped; only the width has a minimum.
            return new Size(Math.Max( width, minWidth), height);
        }

        //Set the text of the RichTextBox to display description
        private void SetText(string text)
        {
            if(this.InvokeRequired) //Do in the right thread 
            {
                StringDelegate scdg = new StringDelegate(SetText);
                this.Invoke(scdg, new object[] {text });
                return;
            }
            // Rtf is cleared, the font is reset to regular, and then the new RTF is applied on top
            // of that font.
            GetRichTextBox().Rtf = "";
            GetRichTextBox().Font = new Font(GetRichTextBox().Font, FontStyle.Regular);
            GetRichTextBox().Rtf = text;   
        }

        //Get the rich text box
        private RichTextBox GetRichTextBox()
        {
            if (this.InvokeRequired)//Do in the right thread
            {
                RichTextBoxDelegate rtbD = new RichTextBoxDelegate(GetRichTextBox);
                // The control is fetched through Invoke when called off the UI thread, so the
                // returned reference comes from the owning thread.
                return (RichTextBox)this.Invoke(rtbD, new object[] { });
            }
            return this.DescriptionTextBox;
        }

        //Return the OK
        private void Ok_Button_Click(object sender, System.EventArgs e)
        {
            if(this.InvokeRequired)//Do in the right thread
            {
                EventDeleagate eD = new EventDeleagate(Ok_Button_Click);
                this.Invoke(eD, new object[] {sender, e});
                return;
            }

            // The displayed image is disposed before closing, which can be a setup picture or a
            // zoomed copy.
            if (PictureBox.Image!=null)
            {
                PictureBox.Image.Dispose();
            }

            this.DialogResult = DialogResult.OK;
            // Close is called only when the form is visible, so clicking before the dialog is
            // shown only sets DialogResult.
            if (this.Visible)
            {
                this.Close();
            }
        }

        //Return the cancel button.
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            if(this.InvokeRequired)//Do in the right thread
            {
                EventDeleagate eD = new EventDeleagate(CancelButton_Click);
                this.Invoke(eD, new object[] {sender, e});
                return;
            }
            if (PictureBox.Image!=null)
            {
                PictureBox.Image.Dispose();
            }
            this.DialogResult = DialogResult.Cancel;
            if (this.Visible)
            {
                this.Close();
            }
        }

		/// <summary>
		/// purpose: Show the dialog as a modal window
		/// use VFDialogManager.GetInstance().ShowDialog() in order to respect projects configuration and settings e.g. BackGround color
		/// expected result: The dialog window shows up as a modal window
		/// </summary>
		public new DialogResult ShowDialog()//Method overwrites the inherited Form.ShowDialog method
		{
			// Because this method hides Form.ShowDialog with new instead of overriding it, calls
			// through a Form-typed reference still run the base method and skip VFDialogManager.
			return VFDialogManager.GetInstance().ShowDialog(this);		
		}

        private void ShowSwitchConfButton_Click(object sender, System.EventArgs e)
        {
            if(this.InvokeRequired)//Do in the right thread
            {
                EventDeleagate eD = new EventDeleagate(ShowSwitchConfButton_Click);
                this.Invoke(eD, new object[] {sender, e});
                return;
            }

            // The button text also records which setup is shown: "Switch" in the text means the
            // general setup is on screen, and GetCurrentConnectionSetupImage checks for "General".
            if(ShowSwitchConfButton.Text.Contains("Switch"))
            {
                SetConnection(m_SwitchConnectionSetup);
                ShowSwitchConfButton.Text = "Show General connections";
            }
            else
            {
                SetConnection(m_ConnectionSetup);
                ShowSwitchConfButton.Text = "Show Switch connections";

            }

            // Zoom state refers to the previous image, so it is reset to show the new picture
            // whole.
            m_LastZoomFactor = 1;
            m_LastZoomTopLeftCorner = new PointF(0, 0);

        }

        private void Zoom(Point relativeLocation, float scaleChange)
        {
            // For example, a factor of 1 and one notch back give 0.9, which is raised to 1, so
            // zooming out stops at the full image.
            float scaleFactor = m_LastZoomFactor + scaleChange / 10;
            if (scaleFactor < 1)
            {
                scaleFactor = 1;
            }

            // Each zoom starts from the setup's full picture, not from the cropped image currently
            // displayed.
            Image img = GetCurrentConnectionSetupImage();
            if (img == null)
            {
                return;
            }
                
            //convert location in picturebox to location in image 
            PointF imageOriginInPictureBox = GetPropotionallyScaledPictureOriginInPictureBox();
            float propZoomScale;
            if (imageOriginInPictureBox.X >= imageOriginInPictureBox.Y)
            {
                // propZoomScale is the ratio of displayed image pixels to real image pixels inside
                // the letterbox. When X and Y are both 0, the width branch is used.
                propZoomScale = (PictureBox.Size.Width - 2 * imageOriginInPictureBox.X)/img.Size.Width;
            }
            else
            {
                propZoomScale = ( PictureBox.Size.Height - 2 * imageOriginInPictureBox.Y)/ img.Size.Height;

            }

            // Example: in a 973 x 438 box with a 1946 x 438 image, the origin is (0, 109.5) and
            // the scale is 0.5, so a mouse point of (500, 200) maps to image point (1000, 181).
            relativeLocation.X = (int)((relativeLocation.X - imageOriginInPictureBox.X)/propZoomScale);
            relativeLocation.Y = (int)((relativeLocation.Y - imageOriginInPictureBox.Y)/propZoomScale);
            


            // The new visible area is derived from the previous corner, the mouse point in the
            // image, and the old and new factors. It is then bounded to the image size before the
            // image is cropped and displayed.
            RectangleF visibleArea = VFDrawingHelper.GetZoomArea(img.Size, m_LastZoomTopLeftCorner, relativeLocation, m_LastZoomFactor, scaleFactor);
            RectangleF boundedVisibleArea = VFDrawingHelper.GetBoundedArea(visibleArea, img.Size);
            Image zoomedImg = VFDrawingHelper.Zoom(img, boundedVisibleArea);
            SetImage(zoomedImg);
            // Both fields are saved only after a successful step, so the next wheel or pan step
            // continues from this view.
            m_LastZoomFactor = scaleFactor;
            m_LastZoomTopLeftCorner = boundedVisibleArea.Location;

        }

        private void PictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            PictureBox.Focus();
            // The pan is applied only on mouse-up, so dragging shows no preview before the button
            // is released.
            m_DragImageOrigin = new Point(e.X, e.Y);
            System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
        }

        private void PictureBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point toPoint = new Point(e.X, e.Y);
             MoveZoomedArea(m_DragImageOrigin, toPoint);
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void MoveZoomedArea(Point fromPoint, Point toPoint)
        {
            Image currentImg = GetCurrentConnectionSetupImage();
            if (currentImg == null)
            {
                return;
            }
            Size imgSize = currentImg.Size;  
                 

            //convert move location in picturebox to location in image 
            PointF imageOriginInPictureBox = GetPropotionallyScaledPictureOriginInPictureBox();
            float propZoomScale;
            if (imageOriginInPictureBox.X >= imageOriginInPictureBox.Y)
            {
                propZoomScale = (PictureBox.Size.Width - 2 * imageOriginInPictureBox.X)/imgSize.Width;
            }
            else
            {
                propZoomScale = ( PictureBox.Size.Height - 2 * imageOriginInPictureBox.Y)/ imgSize.Height;

            }
            // Dragging moves the view the opposite way, scaled to image pixels and divided by the
            // zoom factor. For example, at factor 2 and scale 0.5, a drag from x 300 to x 400
            // gives (int)(-200) / 2 = -100, so the corner moves 100 pixels left.
            m_LastZoomTopLeftCorner.X += (int)((fromPoint.X - toPoint.X)/propZoomScale)/m_LastZoomFactor;
            m_LastZoomTopLeftCorner.Y += (int)((fromPoint.Y - toPoint.Y)/propZoomScale)/m_LastZoomFactor;

            // A change of 0 redraws at the same factor using the moved corner.
            Zoom(toPoint, 0);
          
        }

        private PointF GetPropotionallyScaledPictureOriginInPictureBox()
        {
            // The image's Size is read without a null check; both callers return early when the
            // image is null.
            Size imgSize = GetCurrentConnectionSetupImage().Size;

            float imageAspectRatio = (float)imgSize.Width / (float)imgSize.Height;
            float pictureBoxAspectRatio = (float)PictureBox.Size.Width / (float)PictureBox.Size.Height;
            PointF imageOriginInPictureBox = new PointF();
            // The image fills the box height and is centered horizontally when the box is
            // relatively wider. For example, in a 973 x 438 box with an 800 x 600 image (ratio
            // 1.333), X = (973 − 584) / 2 = 194.5 and Y = 0.
            if (pictureBoxAspectRatio >= imageAspectRatio)
            {
               imageOriginInPictureBox.X = (PictureBox.Size.Width - (PictureBox.Size.Height * imageAspectRatio)) / (float)2;
                imageOriginInPictureBox.Y = 0;
            }
            else
            {              
                imageOriginInPictureBox.X = 0;
                imageOriginInPictureBox.Y = (PictureBox.Size.Height - (PictureBox.Size.Width / imageAspectRatio)) / (float)2;
            }
            return imageOriginInPictureBox;
        }



        private Image GetCurrentConnectionSetupImage()
        {
            // The switch setup's picture is returned only while that setup is on screen, which the
            // button text shows after a toggle.
            if (m_SwitchConnectionSetup != null && ShowSwitchConfButton.Visible && ShowSwitchConfButton.Text.Contains("General"))
            {
                return m_SwitchConnectionSetup.Picture;
            }
            else
            {
                return m_ConnectionSetup.Picture;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds toolTip1, which is disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code

        /// <summary>
        /// Builds a picture box and a description box in a horizontal split container, with OK,
        /// Cancel and a hidden toggle button below it. The wheel zoom tooltip and the mouse-down
        /// and mouse-up pan handlers are attached to the picture box.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionSetupDialog));
            this.PictureBox = new System.Windows.Forms.PictureBox();
            this.Ok_Button = new System.Windows.Forms.Button();
            this.DescriptionTextBox = new System.Windows.Forms.RichTextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ShowSwitchConfButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PictureBox
            // 
            this.PictureBox.BackColor = System.Drawing.Color.White;
            this.PictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PictureBox.Location = new System.Drawing.Point(0, 0);
            this.PictureBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.PictureBox.Name = "PictureBox";
            this.PictureBox.Size = new System.Drawing.Size(973, 438);
            this.PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBox.TabIndex = 0;
            this.PictureBox.TabStop = false;
            this.toolTip1.SetToolTip(this.PictureBox, "Use mouse wheel to zoom");
            this.PictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseDown);
            this.PictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // Ok_Button
            // 
            this.Ok_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Ok_Button.Location = new System.Drawing.Point(16, 602);
            this.Ok_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Ok_Button.Name = "Ok_Button";
            this.Ok_Button.Size = new System.Drawing.Size(157, 32);
            this.Ok_Button.TabIndex = 1;
            this.Ok_Button.Text = "Ok";
            this.Ok_Button.UseVisualStyleBackColor = true;
            this.Ok_Button.Click += new System.EventHandler(this.Ok_Button_Click);
            // 
            // DescriptionTextBox
            // 
            this.DescriptionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DescriptionTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescriptionTextBox.Location = new System.Drawing.Point(0, 0);
            this.DescriptionTextBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.DescriptionTextBox.Name = "DescriptionTextBox";
            this.DescriptionTextBox.ReadOnly = true;
            this.DescriptionTextBox.Size = new System.Drawing.Size(973, 139);
            this.DescriptionTextBox.TabIndex = 0;
            this.DescriptionTextBox.Text = "";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(800, 602);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(157, 32);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.PictureBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.DescriptionTextBox);
            this.splitContainer1.Size = new System.Drawing.Size(973, 582);
            this.splitContainer1.SplitterDistance = 438;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 3;
            // 
            // ShowSwitchConfButton
            // 
            this.ShowSwitchConfButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ShowSwitchConfButton.Location = new System.Drawing.Point(204, 602);
            this.ShowSwitchConfButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ShowSwitchConfButton.Name = "ShowSwitchConfButton";
            this.ShowSwitchConfButton.Size = new System.Drawing.Size(199, 32);
            this.ShowSwitchConfButton.TabIndex = 4;
            this.ShowSwitchConfButton.Text = "Show Switch Connections";
            this.ShowSwitchConfButton.UseVisualStyleBackColor = true;
            this.ShowSwitchConfButton.Visible = false;
            this.ShowSwitchConfButton.Click += new System.EventHandler(this.ShowSwitchConfButton_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 250;
            // 
            // ConnectionSetupDialog
            // 
            this.AcceptButton = this.Ok_Button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(973, 649);
            this.Controls.Add(this.ShowSwitchConfButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.Ok_Button);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ConnectionSetupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connection Setup";
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
