/*
 * Builds a blocking capacitor as a small filled rectangle with one named output point, placed
 * against a given point in the drawing. Create reads a connection point's preferred angle and
 * picks one of three placement factories. Each factory adds the rectangle, adds the output point
 * in local coordinates, positions the shape, calls ResetSize and sets a default Zindex of 1000.
 * Create and CreateVerticalTopConnected then replace that Zindex with the owner's Zindex plus one.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class BlockingCapacitor : VFDrawingInstrument
    {
        /// <summary>
        /// Short side of the rectangle. Length is the long side, so the vertical form is 10 wide by
        /// 20 tall and the horizontal form is 20 wide by 10 tall.
        /// </summary>
        public static readonly int Width = 10;
        public static readonly int Length = 20;
        private static readonly string m_OutputConnectorName = "Output";

        public VFConnectionPoint Output
        {
            get
            {
                return GetPointFromName(m_OutputConnectorName);
            }
        }

        private BlockingCapacitor() : base("Blocking Capacitor")
        {
            m_LineWidth = 1;
            m_FillColor = Color.Yellow;
        }

        public static BlockingCapacitor Create(VFConnectionPoint connectionPoint)
        {
            PointF pointLocation = connectionPoint.FinalLocation;
            BlockingCapacitor capa;

            // Brings inputs from -360 upward into the range 0..359, so -90 becomes 270 and 450
            // becomes 90. Only 90 and 0 get their own placements; every other value, including 180
            // and 270, takes the vertical-from-top branch.
            int preferredAngle = (connectionPoint.PreferredAngle + 360) % 360;

            if (preferredAngle == 90)
            {
                capa = CreateHorizontalFromLeftMidPoint(pointLocation.X, pointLocation.Y);
            }
            else
            {
                if (preferredAngle == 0)
                {                    
                    capa = CreateVerticalFromBottomMidPoint(pointLocation.X, pointLocation.Y);
                }
                else
                {
                    capa = CreateVerticalFromTopMidPoint(pointLocation.X, pointLocation.Y);
                }
            }
            // Draws the capacitor one layer above the instrument that owns the connection point.
            capa.Zindex = connectionPoint.Owner.Zindex + 1;
            // Passes the normalized angle on to the output point, so calling Create again with
            // Output places the next part the same way.
            capa.Output.PreferredAngle = preferredAngle;
            return capa;
        }

        public static BlockingCapacitor CreateVerticalTopConnected(VFConnectionPoint connectionPoint)
        {
            PointF pointLocation = connectionPoint.FinalLocation;
            BlockingCapacitor capa = CreateVerticalFromTopMidPoint(pointLocation.X, pointLocation.Y);
            capa.Zindex = connectionPoint.Owner.Zindex + 1;
            return capa;
        }

        public static BlockingCapacitor CreateVerticalFromTopMidPoint(float x, float y)
        {
            BlockingCapacitor capa = new BlockingCapacitor();
            capa.AddRectangle(GetVerticalRectangle());
            // The output point sits at the bottom middle, (5, 20) in local coordinates, and the
            // location puts the top middle at (x, y). For (100, 40) the shape spans x 95..105 and
            // y 40..60.
            capa.AddOutputPoint((Width / 2.0f), Length);
            capa.SetLocation(x - (Width / 2.0f), y);
            capa.ResetSize();
            capa.Zindex = 1000;
            return capa;
        }

        private static BlockingCapacitor CreateVerticalFromBottomMidPoint(float x, float y)
        {
            BlockingCapacitor capa = new BlockingCapacitor();
            capa.AddRectangle(GetVerticalRectangle());
            // The offsets come from FinalSize at this moment, not from Width and Length. The
            // output is at the top middle, and the location puts the bottom middle at (x, y).
            capa.AddOutputPoint((capa.FinalSize.Width / 2.0f), 0);
            capa.SetLocation(x - (capa.FinalSize.Width / 2.0f), y - capa.FinalSize.Height);
            capa.ResetSize();
            capa.Zindex = 1000;
            return capa;
        }

        internal static BlockingCapacitor CreateHorizontalFromLeftMidPoint(float x, float y)
        {
            BlockingCapacitor capa = new BlockingCapacitor();
            capa.AddRectangle(GetHorizontalRectangle());
            // The output is at the right middle, (20, 5). Width / 2 is integer division, but 10 /
            // 2 is exact. The location puts the left middle at (x, y).
            capa.AddOutputPoint(Length, Width / 2);
            capa.SetLocation(x, y - (Width / 2));
            capa.ResetSize();
            capa.Zindex = 1000;
            return capa;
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
            rectangle.LineWidth =LineWidth;
            rectangle.FillColor = FillColor;
            DrawingObjects.Add(rectangle);
        }

        private void AddOutputPoint(float x, float y)
        {
            VFConnectionPoint point = new VFConnectionPoint(new PointF(x, y), m_OutputConnectorName);
            AddConnectionPoint(point);
        }
    }
}
