/*
 * Builds a blue rectangle representing an SMP-to-SMA adapter, with one "SMP connector" at the end
 * opposite the attachment point. Create reads a connection point's preferred angle and chooses one
 * of three factories. Each factory places a 10 by 20 or 20 by 10 rectangle so that a chosen edge
 * midpoint lands on the point. Create then draws the adapter one layer above the point's owner.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class SmpSmaAdapter : VFDrawingInstrument
    {
        public static readonly int Width = 10;
        public static readonly int Length = 20;

        private SmpSmaAdapter()
            : base("SMP/SMA Adapter")
        {
            m_LineWidth = 1;
            m_FillColor = Color.Blue;
        }

        private static readonly string m_SmpConnectorName = "SMP connector";

        private static VFRectangleFilled GetVerticalRectangle()
        {
            return new VFRectangleFilled(new RectangleF(0, 0, Width, Length));
        }
        private static VFRectangleFilled GetHorizontalRectangle()
        {
            return new VFRectangleFilled(new RectangleF(0, 0, Length, Width));
        }

        private void AddRectangle(VFRectangleFilled rectangle)
        {
            rectangle.LineWidth = LineWidth;
            rectangle.FillColor = FillColor;
            DrawingObjects.Add(rectangle);
        }

        private void AddOutputPoint(float x, float y)
        {
            var point = new VFConnectionPoint(new PointF(x, y), m_SmpConnectorName);

            AddConnectionPoint(point);
        }

        /// <summary>
        /// Puts the connector at the bottom midpoint (5, 20). Shifting the location left by 5 puts
        /// the top midpoint on (x, y).
        /// </summary>
        public static SmpSmaAdapter CreateVerticalFromTopMidPoint(float x, float y)
        {
            var result = new SmpSmaAdapter();
            result.AddRectangle(GetVerticalRectangle());
            result.AddOutputPoint(Width / 2, Length);
            result.SetLocation(x - Width / 2, y);
            result.ResetSize();
            
            result.Zindex = 1000;

            return result;
        }

        /// <summary>
        /// Puts the connector at the top midpoint. Shifting by half the width and the full height
        /// puts the bottom midpoint on (x, y), so the adapter sits above the point.
        /// </summary>
        public static SmpSmaAdapter CreateVerticalFromBottomMidPoint(float x, float y)
        {
            var result = new SmpSmaAdapter();
            result.AddRectangle(GetVerticalRectangle());
            result.AddOutputPoint(result.FinalSize.Width / 2 , 0f);
            result.SetLocation(x - result.FinalSize.Width / 2, y - result.FinalSize.Height);
            result.ResetSize();
            result.Zindex = 1000;
            return result;
        }
        
        public static SmpSmaAdapter Create(VFConnectionPoint connectionPoint)
        {
            var center = connectionPoint.FinalLocation;
            SmpSmaAdapter result;

            // Mirrors the angle: 90 becomes 270, while 0 and 180 stay the same. An input of 270
            // gives 90 and falls through to the vertical default.
            int preferedAngle = (360 - connectionPoint.PreferredAngle) % 360;

            if (preferedAngle == 270)
            {
                result = CreateHorizontalFromLeftMidPoint(center.X, center.Y);
            }
            else if (connectionPoint.PreferredAngle == 0)
            {
                result = CreateVerticalFromBottomMidPoint(center.X, center.Y);
            }
            else
            {
                result = CreateVerticalFromTopMidPoint(center.X, center.Y);
            }
            // Replaces the Zindex of 1000 set by each factory.
            result.Zindex = connectionPoint.Owner.Zindex + 1; 
            return result;
        }

        /// <summary>
        /// Always hangs the adapter below the point, whatever its preferred angle.
        /// </summary>
        public static SmpSmaAdapter CreateVerticalTopConnected(VFConnectionPoint connectionPoint)
        {
            var center = connectionPoint.FinalLocation;

            var result = CreateVerticalFromTopMidPoint(center.X, center.Y);
            result.Zindex = connectionPoint.Owner.Zindex + 1;

            return result;
        }

        /// <summary>
        /// Puts the connector at the right midpoint (20, 5). Shifting the location up by 5 puts the
        /// left midpoint on (x, y).
        /// </summary>
        public static SmpSmaAdapter CreateHorizontalFromLeftMidPoint(float x, float y)
        {
            var result = new SmpSmaAdapter();
            result.AddRectangle(GetHorizontalRectangle());
            result.AddOutputPoint(Length , Width / 2);
            result.SetLocation(x, y - Width / 2);
            result.ResetSize();

            result.Zindex = 1000;
            
            return result;
        }

        public VFConnectionPoint SmpConnector { get { return GetPointFromName(m_SmpConnectorName); } }
    }
}
