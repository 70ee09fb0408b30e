/*
 * Builds a small yellow rectangle that attaches to an existing connection point and has one
 * "Output" connector at its far end. Create is the entry point. It normalizes the point's angle
 * and picks the horizontal or the vertical factory. It then stacks the part one layer above the
 * point's owner and copies the angle onto Output so that further parts can chain from it.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class BlockingCapacitorOptional : VFDrawingInstrument
    {
        /// <summary>
        /// Sizes are in drawing units. The vertical shape is Width by Length and the horizontal one
        /// is Length by Width. Width / 2 is integer division and gives 5.
        /// </summary>
        public static readonly int Width = 10;
        public static readonly int Length = 20;

        private BlockingCapacitorOptional()
            : base("Blocking Capacitor (Optional)")
        {
            m_LineWidth = 1;
            m_FillColor = Color.Yellow;
        }

        private static readonly string m_OutputConnectorName = "Output";

        public VFConnectionPoint Output { get { return GetPointFromName(m_OutputConnectorName); } }

        public static BlockingCapacitorOptional Create(VFConnectionPoint connectionPoint)
        {
            var center = connectionPoint.FinalLocation;

            BlockingCapacitorOptional result;

            // Maps angles from -360 upward into 0..359, so -270 becomes 90. Angles below -360 stay
            // negative and take the vertical branch.
            var preferedAngle = (connectionPoint.PreferredAngle + 360)%360;

            if (preferedAngle == 90)
            {
                result = CreateHorizontalFromLeftMidPoint(center.X, center.Y);
            }
            else
            {
                result = CreateVerticalFromTopMidPoint(center.X, center.Y);
            }

            // Replaces the Zindex of 1000 set by the factory so the part draws just above its
            // owner.
            result.Zindex = connectionPoint.Owner.Zindex + 1;

            result.Output.PreferredAngle = preferedAngle;
            return result;
        }

        /// <summary>
        /// Puts Output at the bottom midpoint (5, 20). Shifting the location left by 5 puts the top
        /// midpoint on (x, y).
        /// </summary>
        private static BlockingCapacitorOptional CreateVerticalFromTopMidPoint(float x, float y)
        {
            var result = new BlockingCapacitorOptional();
            result.AddRectangle(GetVerticalRectangle());
            result.AddOutputPoint(Width / 2, Length);
            result.SetLocation(x - Width / 2, y);
            result.ResetSize();

            result.Zindex = 1000;

            return result;
        }

        /// <summary>
        /// Puts Output at the right midpoint (20, 5). Shifting the location up by 5 puts the left
        /// midpoint on (x, y).
        /// </summary>
        internal static BlockingCapacitorOptional CreateHorizontalFromLeftMidPoint(float x, float y)
        {
            var result = new BlockingCapacitorOptional();
            result.AddRectangle(GetHorizontalRectangle());
            result.AddOutputPoint(Length, Width / 2);
            result.SetLocation(x, y - Width / 2);
            result.ResetSize();

            result.Zindex = 1000;

            return result;
        }

        private static VFRectangleFilled GetVerticalRectangle()
        {
            return new VFRectangleFilled(new RectangleF(0, 0, Width, Length), true);
        }
        private static VFRectangleFilled GetHorizontalRectangle()
        {
            return new VFRectangleFilled(new RectangleF(0, 0, Length, Width), true);
        }

        /// <summary>
        /// Copies the line width and fill colour set in the constructor onto the rectangle before
        /// adding it.
        /// </summary>
        private void AddRectangle(VFRectangleFilled rectangle)
        {
            rectangle.LineWidth = LineWidth;
            rectangle.FillColor = FillColor;
            DrawingObjects.Add(rectangle);
        }

        private void AddOutputPoint(float x, float y)
        {
            var point = new VFConnectionPoint(new PointF(x, y), m_OutputConnectorName);

            AddConnectionPoint(point);
        }
    }
}
