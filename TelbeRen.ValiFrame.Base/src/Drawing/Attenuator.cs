/*
 * Builds the attenuator symbol: a blue filled rectangle 10 by 20 units with a named input point
 * and a named output point at the middles of its two short edges. The private constructor gives an
 * empty instrument, so every instance comes from CreateVertical or CreateHorizontal, which add the
 * rectangle and both points; Input and Output then find those points by name. The FromTopMidPoint
 * and FromLeftMidPoint factories create the shape first and then call SetLocation, so the size is
 * known before the shape is moved.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public class Attenuator : VFDrawingInstrument
	{
		public static readonly int Width = 10;
		public static readonly int Length = 20;
		private static readonly string m_OutputConnectorName = "Output";
		private static readonly string m_InputConnectorName = "Input";

		private Attenuator () : base ("Attenuator")
		{
			m_LineWidth = 1f;
			m_FillColor = Color.Blue;
		}

		private static VFRectangleFilled GetVerticalRectangle ()
		{
			return new VFRectangleFilled (new RectangleF (0, 0, Width, Length));
		}
		
		private static VFRectangleFilled GetHorizontalRectangle ()
		{
			return new VFRectangleFilled (new RectangleF (0, 0, Length, Width));
		}

		private void AddRectangle (VFRectangleFilled rectangle)
		{
			rectangle.LineWidth = LineWidth;
			rectangle.FillColor = FillColor;
			DrawingObjects.Add (rectangle);
		}
		
		private void AddOutputPoint (float x, float y)
		{
			VFConnectionPoint point = new VFConnectionPoint (new PointF (x, y), m_OutputConnectorName);
			AddConnectionPoint (point);
		}

		private void AddInputPoint (float x, float y)
		{
			VFConnectionPoint point = new VFConnectionPoint (new PointF (x, y), m_InputConnectorName);
			AddConnectionPoint (point);
		}
		
		public static Attenuator CreateVerticalFromTopMidPoint(float x, float y)
		{
			Attenuator instance = CreateVertical ();
			instance.SetLocationFromTopMidPoint (x, y);
			return instance;
		}
		
		public static Attenuator CreateVertical ()
		{
			Attenuator obj = new Attenuator ();
			obj.AddRectangle (GetVerticalRectangle ());
			// Vertical layout: the output sits at the bottom middle (5, 20) and the input at the
			// top middle (5, 0); Width / 2 is integer division, exact while Width stays even.
			obj.AddOutputPoint (Width / 2, Length);
			obj.AddInputPoint (Width / 2, 0);
			obj.Zindex = 1000;
			obj.Output.PreferredAngle = 180;
			return obj;
		}
		
		/// <summary>
		/// Shifts left by half the final width so that (x, y) becomes the top middle; with a final
		/// width of 10, (100, 40) puts the left edge at 95.
		/// </summary>
		public void SetLocationFromTopMidPoint(float x, float y)
		{
			SetLocation(x - FinalSize.Width/2, y);
		}
		
		public static Attenuator CreateHorizontalFromLeftMidPoint(float x, float y)
		{
			Attenuator instance = CreateHorizontal ();
			instance.SetLocationFromLeftMidPoint (x, y);
			return instance;
		}
		
		public static Attenuator CreateHorizontal ()
		{
			Attenuator obj = new Attenuator ();
			obj.AddRectangle (GetHorizontalRectangle ());
			obj.AddOutputPoint (Length, Width / 2);
			obj.AddInputPoint (0, Width / 2);
			obj.Zindex = 1000;
			obj.Output.PreferredAngle = 90;
			return obj;
		}
		
		public void SetLocationFromLeftMidPoint(float x, float y)
		{
			SetLocation(x, y - FinalSize.Height/2);
		}

		public void SetLocationFromInput(float x, float y) 
		{
			SetLocation(x - Input.FinalLocation.X, y - Input.FinalLocation.Y);
		}
		
		public VFConnectionPoint Output {
			get {
				return GetPointFromName (m_OutputConnectorName);
			}
		}
		
		public VFConnectionPoint Input {
			get {
				return GetPointFromName (m_InputConnectorName);
			}
		}
		
		/// <summary>
		/// Puts the top middle, where the input sits, on the given point and sets Zindex to one
		/// above the point's owner, replacing the default 1000.
		/// </summary>
		public static Attenuator CreateVerticalTopConnected (VFConnectionPoint connectionPoint) {
			PointF finalLocation = connectionPoint.FinalLocation;
			Attenuator dev = Attenuator.CreateVerticalFromTopMidPoint (finalLocation.X, finalLocation.Y);
			dev.Zindex = connectionPoint.Owner.Zindex + 1;
			return dev;
		}
	}
}
