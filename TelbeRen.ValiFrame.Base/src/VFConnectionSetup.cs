/*
 * Describes a connection setup as a name, a description, an optional background image and a list
 * of drawing objects, and renders them into one Bitmap. GetPicture loads the image, with relative
 * names resolved against the Images folder for the current standard, and scales it by the
 * accumulated factor. It then draws the objects over it, or renders the objects alone when there
 * is no image, and finally adds a border of PicturePadding pixels. Scale changes both the objects
 * and the bitmap factor, while SetObjects resets the factor to 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using TelbeRen.ValiFrame.Base.Drawing;
using System.IO;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFConnectionSetup
    {
        public VFConnectionSetup(string name, string description, string imageName)
        {
            this.m_Name = name;
            this.m_Description = description;
            this.m_ImageName = imageName;
        }
        public VFConnectionSetup() { }
        /// <summary>
        /// Name goes through the property setter, so only the raw name is stored. The drawing list
        /// comes from the source list's Copy(), and the remaining fields keep their initial values.
        /// </summary>
        public VFConnectionSetup(VFConnectionSetup s)
        {
            Name = s.m_Name;
            this.m_ImageName = s.ImageName;
            this.m_DrawingObjects = s.m_DrawingObjects?.Copy();
        }

        #region properties

		public string ImageName
        {
            get { return this.m_ImageName; }
            set { this.m_ImageName = value; }
        }
        public string Name
        {
            get
            {
                // With drawing objects, the name is the raw name, a semicolon and the objects'
                // names run together: "Setup" with objects "A" and "B" gives "Setup;AB". An empty
                // list still adds the semicolon.
                string strRetVal = m_Name;
                if (m_DrawingObjects != null)
                {
                    strRetVal += ";";
                    foreach (VFDrawingObject drawingObject in m_DrawingObjects)
                    {
                        strRetVal += drawingObject.Name;
                    }
                }
                return strRetVal;
            }
            set
            {
                this.m_Name = value;
            }
        }
        public string PureName
        {
            get
            {
                return m_Name;
            }
        }
        public string Description
        {
            get { return this.m_Description; }
            set { this.m_Description = value; }
        }
        public int TextHeight
        {
            get
            {
                return m_TextHeight;
            }
            set
            {
                m_TextHeight = value;
            }
        }
        public VFList<string> AdditionalDescriptions
        {
            get
            {
                return m_AdditionalDescriptions;
            }
            set
            {
                m_AdditionalDescriptions = value;
            }
        }
		public VFDrawingObjectList DrawingObjects
        {
            get
            {
                return m_DrawingObjects;
            }
            set
            {
                m_DrawingObjects = value;
            }
        }
        public System.Drawing.Size DrawingObjectsBounds
        {
            get
            {
                if (m_DrawingObjects == null)
                {
                    // With no drawing objects, this renders the whole picture, padding included,
                    // just to read its size.
                    return this.Picture.Size;
                }
                else
                {
                    // Sizes are truncated before 2 is added, so bounds of 99.7 by 50.2 give 101 by
                    // 52.
                    SizeF BoundingRectangleSize = m_DrawingObjects.GetBounds().Size;
                    // Add two to the sizes after rounding to make some space around the components.
                    return new System.Drawing.Size((int)BoundingRectangleSize.Width + 2, (int)BoundingRectangleSize.Height + 2);
                }
            }
        }
        public int PicturePadding
        {
            get
            {
                return m_PicturePadding;
            }
            set
            {
                m_PicturePadding = value;
            }
        }

		#endregion properties

		public Bitmap Picture
        {
            get
            {
                return GetPicture();
            }
        }

        public void SetObjects(VFDrawingObjectList drawingObjects)
        {
            // Resetting the factor means earlier Scale calls no longer affect the bitmap size.
            m_BitmapScalingFactor = 1.0f;
            m_DrawingObjects = drawingObjects;
        }
        public void SetObjects(IList<VFDrawingObject> drawingObjects)
        {
            m_BitmapScalingFactor = 1.0f;
            m_DrawingObjects = new VFDrawingObjectList(drawingObjects);
        }

        public Bitmap GetPicture()
        {
            try
            {
                Bitmap image = GetBitmap();
                if (image == null)
                {
                    if (m_DrawingObjects != null)
                    {
                        image = m_DrawingObjects.ToImage();
                    }
                    else
                    {
                        // With neither a loadable image nor drawing objects, the result is a blank
                        // 600 by 200 bitmap.
                        image = new Bitmap(600, 200);
                    }
                }
                else
                {
                    // The file image is redrawn at the scaled size in 24-bit RGB, with dimensions
                    // rounded: 400 by 300 at factor 0.5 gives 200 by 150. The drawing objects are
                    // then painted on top.
                    Bitmap scaledImage = new Bitmap((int)Math.Round(image.Width * this.m_BitmapScalingFactor), (int)Math.Round(image.Height * this.m_BitmapScalingFactor), PixelFormat.Format24bppRgb);
                    Graphics gv = Graphics.FromImage(scaledImage);
                    gv.DrawImage(image, new Rectangle(0, 0, scaledImage.Width, scaledImage.Height));
                    if (m_DrawingObjects != null)
                    {
                        foreach (VFDrawingObject drawingObject in m_DrawingObjects)
                        {
                            drawingObject.Draw(gv);
                        }
                    }
                    image = scaledImage;
                }
				// Padding goes on every side: a 200 by 150 image with the default padding of 10
				// becomes 220 by 170, with the original drawn at offset (10, 10).
				if (m_PicturePadding > 0 && image != null)
				{
					//copy(enlarge) image to accomate padding
					Bitmap resultImg = new Bitmap(image.Width + (2 * m_PicturePadding), image.Height + (2 * m_PicturePadding));
					using (Graphics g = Graphics.FromImage(resultImg))
					{
						g.DrawImage(image, new Rectangle(m_PicturePadding, m_PicturePadding, image.Width, image.Height));
					}

					image = resultImg;
				}
				// Forces a full collection after several bitmaps have been built. Any exception
				// above is logged and yields null instead of propagating.
				GC.Collect();
                return image;
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical(e);
                return null;
            }
        }
        
        protected Bitmap GetBitmap()
        {
            if (string.IsNullOrEmpty(this.m_ImageName))
            {
                return null;
            }
            // Any load failure, such as a missing file or an unreadable format, returns null, so
            // GetPicture falls back to the drawing objects.
            try
            {
                string imageFilename = this.m_ImageName;
                if (!Path.IsPathRooted(imageFilename))
                {
                    imageFilename = Path.Combine(VFDirectories.Images(ProgramInformation.Standard), imageFilename);
                }
                return new Bitmap(imageFilename);
            }
            catch
            {
                return null;
            }
        }

        public void Scale(float scalingFactor)
        {
            if (this.m_DrawingObjects != null)
            {
                m_DrawingObjects.Scale(scalingFactor);
            }
            // Factors multiply, so calling Scale(0.5) twice leaves the bitmap at 0.25 of its width
            // and height, while the objects are scaled in place each time.
            m_BitmapScalingFactor *= scalingFactor;
        }

        #region private

        #region fields
        protected string m_Name;
        protected string m_Description;
        protected string m_ImageName;
        protected VFDrawingObjectList m_DrawingObjects;
        protected int m_TextHeight;
        /// <summary>
        /// Starts with one empty entry, not an empty list.
        /// </summary>
        protected VFList<string> m_AdditionalDescriptions = new VFList<string>("Additional Descriptions", new List<string>() { "" });
        protected float m_BitmapScalingFactor = 1.0f;
        protected int m_PicturePadding = 10;
        #endregion

        #endregion private
    }
}
