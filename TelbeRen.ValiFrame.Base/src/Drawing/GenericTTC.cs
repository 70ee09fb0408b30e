/*
 * Builds a small filled rectangle with one named output point, 10 by 20, placed so a given point
 * sits at the middle of one edge. Create picks the orientation from a connection point's angle and
 * stacks the result just above the point's owner. Every factory adds the rectangle, then the
 * output point in local coordinates, then sets the location and resets the size.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class GenericTTC : VFDrawingInstrument
    {
        /// <summary>
        /// Sets line width and fill before any factory runs, because AddRectangle copies these
        /// values onto each rectangle.
        /// </summary>
        private GenericTTC() : base("TTC")
        {
            m_LineWidth = 1; m_FillColor = Color.Black;
        }

        public static readonly int Width = 10;
        public static readonly int Length = 20;

        /// <summary>
        /// AddOutputPoint and the Output lookup both use this name, so they must stay in step.
        /// </summary>
        private static readonly string m_OutputConnectorName = "Output";
        public VFConnectionPoint Output => GetPointFromName(m_OutputConnectorName);
        
        public static GenericTTC Create(VFConnectionPoint connectionPoint)
        {
            PointF location = connectionPoint.FinalLocation;

            GenericTTC result;
            // Normalizes the angle, for example -90 becomes 270 and 450 becomes 90. An angle of 90
            // gives a horizontal body and 0 gives a body that ends at the point. Any other value
            // gives a body that starts at the point.
            var angle = (connectionPoint.PreferredAngle + 360) % 360;
            if (angle == 90) 
            {
                result = CreateHorizontalFromLeftMidPoint(location.X, location.Y);
            }
            else if (angle == 0)
            {
                result = CreateVerticalFromBottomMidPoint(location.X, location.Y);
            }
            else
            {
                result = CreateVerticalFromTopMidPoint(location.X, location.Y);
            }

            // Replaces the default Zindex of 1000 so the body draws just above the connected
            // object.
            result.Zindex = connectionPoint.Owner.Zindex + 1;

            result.Output.PreferredAngle = angle;
            return result;
        }

        public static GenericTTC CreateVerticalTopConnected(VFConnectionPoint connectionPoint)
        {
            PointF location = connectionPoint.FinalLocation;
            var result = CreateVerticalFromTopMidPoint(location.X, location.Y);
            result.Zindex = connectionPoint.Owner.Zindex + 1;
            return result;
        }

        public static GenericTTC CreateVerticalFromTopMidPoint(float x, float y)
        {
            var ttc = new GenericTTC();
            ttc.AddRectangle(GetVerticalRectangle());
            // The output sits at (5, 20), the middle of the bottom edge, and shifting x by 5 puts
            // the top midpoint on (x, y).
            ttc.AddOutputPoint(Width / 2, Length);
            ttc.SetLocation(x - Width / 2f, y);
            ttc.ResetSize();
            ttc.Zindex = 1000;
            return ttc;
        }

        private static GenericTTC CreateVerticalFromBottomMidPoint(float x, float y)
        {
            var ttc = new GenericTTC();
            ttc.AddRectangle(GetVerticalRectangle());
            ttc.AddOutputPoint(ttc.FinalSize.Width / 2f, 0);
            ttc.SetLocation(x - ttc.FinalSize.Width / 2f, y - ttc.FinalSize.Height);
            ttc.ResetSize();
            ttc.Zindex = 1000;
            return ttc;
        }

        internal static GenericTTC CreateHorizontalFromLeftMidPoint(float x, float y)
        {
            var ttc = new GenericTTC();
            ttc.AddRectangle(GetHorizontalRectangle());
            // The output sits at (20, 5), the middle of the right edge, and shifting y by 5 puts
            // the left midpoint on (x, y).
            ttc.AddOutputPoint(Length, Width / 2);
            ttc.SetLocation(x, y - Width / 2f);
            ttc.ResetSize();
            ttc.Zindex = 1000;
            return ttc;
        }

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
            rectangle.LineWidth = LineWidth; rectangle.FillColor = FillColor;
            DrawingObjects.Add(rectangle);
        }

        private void AddOutputPoint(float x, float y)
        {
            var vconnetionPoint = new VFConnectionPoint(new PointF(x, y), m_OutputConnectorName);
            AddConnectionPoint(vconnetionPoint);
        }
    }
}
