/*
 * Models a drawn link between two connection points on drawing instruments, kept as two anchors
 * plus an ordered list of intermediate bend points. It is built either at once from two points
 * (constructors, MakeAutoShaped) or in two steps through AddOwner, while the user drags a loose
 * end set by SetFixedPoint2. Bend points are held in absolute coordinates and also as offsets from
 * each anchor divided by the owner's scale factors, so OnMoveOrResize can carry them along when an
 * owner moves or resizes. The mouse handlers insert, drag, snap and remove bends. Draw renders the
 * path straight or as a smoothed curve over a wider margin stroke, and WriteCode and
 * ReviveAfterDeserialization rebuild the links from stored instrument and point names.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable]
	public class VFConnection : VFLine
	{
        /// <summary>
        /// Default distance, in drawing units, of the bend placed in front of each end by
        /// MakeAutoShaped when the caller passes no offset or zero.
        /// </summary>
        public const float AutoShapeOffset = 100f;

		/// <summary>
		/// Instrument and point names of each end; these strings are what survive XML and are
		/// resolved back into objects by ReviveAfterDeserialization.
		/// </summary>
		VFConnectionStartEnd m_Start;
		VFConnectionStartEnd m_End;
        Color m_MarginColor = Color.White;

		/// <summary>
		/// Loose end of a connection still being drawn: it starts at FixedPoint1 when the first
		/// owner is set, follows SetFixedPoint2 while incomplete, and is reset to (-1,-1) once the
		/// second owner is added.
		/// </summary>
		private PointF m_SettableFixedPoint2;

		/// <summary>
		/// Owner and point of each end; FixedPoint1 and FixedPoint2 look the point up on its owner
		/// by name each time, so they follow the owner's current layout.
		/// </summary>
		private VFDrawingInstrument m_Owner1;
		private VFDrawingInstrument m_Owner2;

		private VFConnectionPoint m_Point1;
		private VFConnectionPoint m_Point2;

		/// <summary>
		/// m_Complete turns true once both ends are set; m_HasFirstOwner marks the half-built state
		/// in which only the start is known.
		/// </summary>
		private bool m_Complete;
		private bool m_HasFirstOwner;

		/// <summary>
		/// Bend points between the anchors in drawing coordinates, in path order; Draw, DistanceTo
		/// and the mouse handlers all read this list.
		/// </summary>
		private List<VFPoint> m_AbsolutePoints;
		// for calculating everything where the owner has a size different from its default
		private List<VFPoint> m_RelativeFromOwner1Points;
		/// <summary>
		/// Same bends stored as offsets from FixedPoint2 divided by the second owner's scale
		/// factors.
		/// </summary>
		private List<VFPoint> m_RelativeFromOwner2Points;

		/// <summary>
		/// Bend currently moved by OnMouseMove; set by OnMouseDown or by OnMouseMove itself.
		/// </summary>
		private VFPoint m_SelectedPointForDragging;
		private bool m_IsSelected = false;
		/// <summary>
		/// Set through the ConnectsIndependentInstruments setter; tells AddedOwner to rerun
		/// OnMoveOrResize once both ends share the added top owner.
		/// </summary>
		private bool m_NeedToCorrectConnectionPoints = false;
		/// <summary>
		/// Guards ReviveAfterDeserialization so names are resolved and the relative lists rebuilt
		/// only once.
		/// </summary>
		private bool m_IsRevived = false;
		/// <summary>
		/// Distance within which a dragged bend snaps to a neighbour's X or Y, and the allowed
		/// deviation of the |dx/dy| ratio from 1 for snapping onto a 45-degree diagonal.
		/// </summary>
		private const byte straightTolerance = 10;
		private const double diagonalTolerance = 0.25;

		private bool m_Smooth = false;
		/// <summary>
		/// Anchor positions seen at the last OnMoveOrResize, compared with the live ones to tell
		/// which owner moved.
		/// </summary>
		private PointF m_OldFixedPoint1;
		private PointF m_OldFixedPoint2;
		private bool m_AutoZindex = true;

		private bool m_RoundStart = true;
		private bool m_RoundEnd = true;

		public Color MarginColor
		{
			get { return m_MarginColor; }
			set { m_MarginColor = value; }
		}
		
		public VFConnection() : this("VFConnection")
		{
		}

		/// <summary>
		/// Leaves both ends unset, so the object stays incomplete until AddOwner has been called
		/// twice; the fill colour used for bend handles starts as black.
		/// </summary>
		public VFConnection(String name) : base(name)
		{
			m_Complete = false;
			m_HasFirstOwner = false;
			LineWidth = 2;
			m_AbsolutePoints = new List<VFPoint>();
		    m_RelativeFromOwner1Points = new List<VFPoint>();
		    m_RelativeFromOwner2Points = new List<VFPoint>();
		    m_FillColor = Color.Black;
		}

		/// <summary>
		/// Takes each point's Owner as its instrument, so both points need a non-null Owner here.
		/// </summary>
		public VFConnection(VFConnectionPoint p1, VFConnectionPoint p2)
		{
			Construct(p1.Owner, p1, p2.Owner, p2);
		}

		public VFConnection(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2)
		{
			Construct(i1, p1, i2, p2);
		}

		/// <summary>
		/// Rejects linking a point to itself or to a point its instrument cannot find by name, then
		/// registers this connection with both instruments and marks it complete.
		/// </summary>
		private void Construct(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2)
		{
			if((object)p1 == (object)p2)
				throw new ArgumentException("It doesn´t make sense to make a Connection connecting one point to itself", "p1 + p2");
			if(i1.GetPointFromName(p1.Name) == null)
				throw new ArgumentException("Instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
			if(i2.GetPointFromName(p2.Name) == null)
				throw new ArgumentException("Instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");

			m_Owner1 = i1;
			i1.AddConnection(this);
			m_Owner2 = i2;
			i2.AddConnection(this);

			m_Point1 = p1;
			m_Point2 = p2;

			m_Name = "Connection from " + i1.Name + " to " + i2.Name;
			this.Start = new VFConnectionStartEnd(i1.Name, p1.Name);// only strings 
			this.End = new VFConnectionStartEnd(i2.Name, p2.Name);// for deserialising

			m_Complete = true;

			// Fresh bend lists: a connection built here starts as one straight segment between the
			// two points.
			m_AbsolutePoints = new List<VFPoint>();
			m_RelativeFromOwner1Points = new List<VFPoint>();
			m_RelativeFromOwner2Points = new List<VFPoint>();

			LineWidth = 2;

			// Caches the current anchor positions so the first OnMoveOrResize only reacts to real
			// movement.
			m_OldFixedPoint1.X = FixedPoint1.X;
			m_OldFixedPoint1.Y = FixedPoint1.Y;
			m_OldFixedPoint2.X = FixedPoint2.X;
			m_OldFixedPoint2.Y = FixedPoint2.Y;
		}

        /// <summary>
        /// Builds a complete connection and appends one bend in front of each end, pushed out along
        /// the point's preferred direction; an offset of 0 means AutoShapeOffset. Both bends are
        /// appended, so the one for p2 comes last in path order.
        /// </summary>
        public static VFConnection MakeAutoShaped(VFConnectionPoint p1, VFConnectionPoint p2, float offset = 0)
        {
            if (offset == 0)
            {
                offset = AutoShapeOffset;
            }
            VFConnection con = new VFConnection(p1, p2);
            AddOffsetPoint(con, p1, offset);
            AddOffsetPoint(con, p2, offset);

            return con;
        }

	    /// <summary>
	    /// Treats PreferredAngle as degrees clockwise from straight up on a surface whose Y grows
	    /// downward: a point at (10,10) with angle 90 and offset 100 gets a bend at about (110,10),
	    /// and angle 0 gives (10,-90).
	    /// </summary>
	    private static void AddOffsetPoint(VFConnection connection, VFConnectionPoint point, float offset)
	    {
	        var angle = point.PreferredAngle * Math.PI / 180;
            connection.AppendPointAt(point.FinalLocation.X + offset * (float)Math.Sin(angle), point.FinalLocation.Y - offset * (float)Math.Cos(angle));
        }

        [XmlIgnore]
		[Browsable(false)]
		public PointF FixedPoint1
		{
			// Resolves the point again through its owner by name instead of using m_Point1
			// directly, and gives (0,0) while either end is unset.
			get
			{
				if(m_Owner1 != null && m_Point1 != null)
					return m_Owner1.GetPointFromName(m_Point1.Name).FinalLocation;
				else
					return new PointF(0,0);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public PointF FixedPoint2
		{
			get
			{
				if(m_Owner2 != null && m_Point2 != null)
					return m_Owner2.GetPointFromName(m_Point2.Name).FinalLocation;
				else
					return new PointF(0,0);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public VFDrawingInstrument Owner1
		{
			get
			{
				return m_Owner1;
			}
			set
			{
				m_Owner1 = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public VFDrawingInstrument Owner2
		{
			get
			{
				return m_Owner2;
			}
			set
			{
				m_Owner2 = value;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public VFConnectionPoint Point1
		{
			get
			{
				return m_Point1;
			}
			set
			{
                m_Point1 = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public VFConnectionPoint Point2
		{
			get
			{
				return m_Point2;
			}
			set
			{
				m_Point2 = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public ReadOnlyCollection<VFPoint> Points
		{
			get
			{
				return m_AbsolutePoints.AsReadOnly();
			}
		}

		/// <summary>
		/// Exposes the live list to XmlSerializer under the element name Points; assigning it
		/// replaces the bends without touching the relative lists, which ReviveAfterDeserialization
		/// rebuilds afterwards.
		/// </summary>
		[Browsable(false)]
		[XmlElement("Points")]
		public List<VFPoint> PointsForXml
		{
			get
			{
				return m_AbsolutePoints;
			}
			set
			{
				m_AbsolutePoints = value;
			}
		}

		[Browsable(false)]
		public bool IsSelected
		{
			get
			{
				return m_IsSelected;
			}
			set
			{
				m_IsSelected = value;
			}
		}

		[Browsable(false)]
		public VFConnectionStartEnd Start
		{
			get
			{
				return m_Start;
			}
			set
			{
				m_Start = value;
			}
		}

		[Browsable(false)]
		public VFConnectionStartEnd End
		{
			get
			{
				return m_End;
			}
			set
			{
				m_End = value;
			}
		}

		[Browsable(false)]
		public bool Complete
		{
			get
			{
				return m_Complete;
			}
			set
			{
				m_Complete = value;
			}
		}

		/// <summary>
		/// Size and Location are derived from the points through Bounds, so assigning them has no
		/// effect.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public override SizeF Size
		{
			get
			{
				return Bounds.Size;
			}
			set
			{ }
		}

		[Browsable(false)]
		[XmlIgnore]
		public override PointF Location
		{
			get
			{
				return Bounds.Location;
			}
			set
			{ }
		}

		[Browsable(true)]
		[XmlIgnore]
		public override int Zindex
		{
			// With AutoZindex on, a complete connection sits one level above the higher of its two
			// top owners, held at int.MaxValue instead of overflowing; top owners at 3 and 7 give
			// 8. An incomplete one returns int.MaxValue, so the line being drawn stays in front.
			get
            {
                if (m_AutoZindex)
                {
                    if (m_Complete)
                    {
                        int higher = Math.Max(m_Owner1.FinalOwner.Zindex, m_Owner2.FinalOwner.Zindex);
                        if (higher == int.MaxValue)
                            return higher;
                        else
                            return higher + 1;
                    }
                    else
                    {
                        return int.MaxValue;
                    }
                }

                return m_Zindex;
            }
			set
			{
				m_Zindex = value;
			}
		}

        [Category("Appearance"), DisplayName("Auto Z-Index")]
        [Description("This will set the index of the Z-Axis and thus allows to bring objects to the front or send to the back.")]
        public bool AutoZindex
        {
            get
            {
                return m_AutoZindex;
            }
            set
            {
                m_AutoZindex = value;
            }
        }

        [Category("Appearance")]
        [DisplayName("Round Start")]
        [Description("Sets the connection line start round.")]
	    public bool RoundStart
	    {
		    get { return m_RoundStart; }
		    set { m_RoundStart = value; }
	    }
    
        [Category("Appearance")]
        [DisplayName("Round End")]
        [Description("Sets the connection line end round.")]
	    public bool RoundEnd
	    {
		    get { return m_RoundEnd; }
		    set { m_RoundEnd = value; }
	    }
        
        /// <summary>
        /// Smallest rectangle around both connection points and all bends. Reading it also
        /// overwrites the cached location and size and resets both scale factors to 1, so Size and
        /// Location stay in step with the path.
        /// </summary>
        public override RectangleF Bounds
		{
			get
			{
				float minX = float.MaxValue;
				float maxX = float.MinValue;
				float minY = float.MaxValue;
				float maxY = float.MinValue;

				List<PointF> tempPoints = new List<PointF>();
				if(Point1 != null)
					tempPoints.Add(new PointF(Point1.FinalLocation.X, Point1.FinalLocation.Y));
				if(Point2 != null)
					tempPoints.Add(new PointF(Point2.FinalLocation.X, Point2.FinalLocation.Y));
				foreach(VFPoint p in m_AbsolutePoints)
				{
					tempPoints.Add((PointF)p);
				}

				foreach(PointF p in tempPoints)
				{
					minX = Math.Min(minX, p.X);
					maxX = Math.Max(maxX, p.X);
					minY = Math.Min(minY, p.Y);
					maxY = Math.Max(maxY, p.Y);

				}
				RectangleF myBounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
				m_Location = myBounds.Location;
				m_Size = myBounds.Size;
				m_XFactor = m_YFactor = 1f;
				return myBounds;
			}
		}

		[Browsable(false)]
		public bool ConnectsIndependentInstruments
		{
			// The getter tells whether the two ends belong to different top owners; the setter
			// does not change that answer but only records m_NeedToCorrectConnectionPoints, which
			// generated code sets through WriteCode.
			get
			{
				return !((object)m_Owner1.FinalOwner == (object)m_Owner2.FinalOwner);
			}
			set
			{
				m_NeedToCorrectConnectionPoints = value;
			}
		}

        [Category("Appearance")]
        [Description("Determines whether the path is drawn as a smooth curve or as straight elements.")]
        public bool Smooth
	    {
		    get { return m_Smooth; }
		    set { m_Smooth = value; }
	    }

		/// <summary>
		/// Skips drawing unless this connection and its first owner are visible and, for a complete
		/// connection, the second owner too.
		/// </summary>
		public override void Draw(Graphics g)
		{

			if (!(m_Visible && m_Owner1 != null && m_Owner1.FinalVisible && ((m_Owner2 != null && m_Owner2.FinalVisible) || !m_Complete)))
				return;

			// Pen width follows the smaller of the final owner's two scale factors; Math.Abs keeps
			// the width positive if a factor is negative.
			Pen p;
			if(Owner == null)
				p = new Pen(GetDrawingLineColor(), m_LineWidth);
			else
				p = new Pen(GetDrawingLineColor(), Math.Abs(m_LineWidth * Math.Min(FinalOwner.xFactor, FinalOwner.yFactor)));

		    p.StartCap = m_RoundStart ? LineCap.Round : LineCap.Flat;
		    p.EndCap = m_RoundEnd ? LineCap.Round : LineCap.Flat;
            p.LineJoin = LineJoin.Round;
			p.DashStyle = m_DashStyle;

			if(m_Complete)
			{
				// The margin pen is twice the unscaled line width and is drawn first, so a band of
				// MarginColor shows on both sides of the line on top of it.
				Pen penFill = new Pen(MarginColor, m_LineWidth * 2);
			    penFill.StartCap = p.StartCap;
			    penFill.EndCap = p.EndCap;
                penFill.LineJoin = p.LineJoin;

				GraphicsPath path = new GraphicsPath();
				// Path order is FixedPoint1, every bend, FixedPoint2; with two bends the array has
				// four entries and the final index i+1 is 3.
				PointF[] points = new PointF[m_AbsolutePoints.Count + 2];
				points[0] = FixedPoint1;
				int i = 0;
				for(i = 0; i < m_AbsolutePoints.Count; i++)
				{
					points[i+1] = (PointF)m_AbsolutePoints[i];
				}
				points[i+1] = FixedPoint2;
				path.AddLines(points);

				// Smooth mode draws a cardinal spline through samples of one curve fitted to all
				// path points, so inner bends pull the line toward them rather than being passed
				// through.
				if(m_Smooth)
				{
					g.DrawCurve(penFill, GetSmoothPoints(path.PathPoints));
					g.DrawCurve(p, GetSmoothPoints(path.PathPoints));
				}
				else
				{
					g.DrawPath(penFill, path);
					g.DrawPath(p, path);
				}

				// Bend handles are drawn only for a selected connection in edit mode, each painted
				// with this connection's fill colour.
				if(IsSelected && EditMode == true)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						point.FillColor = FillColor;
						point.Draw(g);
					}
				}	
			}
			else
			{
				// An incomplete connection is a plain rubber-band line from the start to the loose
				// end, drawn once the first end exists.
				if(m_HasFirstOwner)
					g.DrawLine(p, FixedPoint1, this.m_SettableFixedPoint2);
			}
		}

		/// <summary>
		/// Samples the curve at points.Length*5+1 evenly spaced positions from 0 to 1; four path
		/// points give 21 samples, both ends included.
		/// </summary>
		private PointF[] GetSmoothPoints(PointF[] points)
		{
			List<PointF> returnPoints = new List<PointF>();

			int numPoints = points.Length * 5;
			for(int i = 0; i <= numPoints; i++)
			{
				double i_d = (double)i / numPoints;
				returnPoints.Add(GetSmoothPoint(points, points.Length-1, 0, i_d));
			}

			return returnPoints.ToArray();

		}

		/// <summary>
		/// Evaluates a Bezier curve by de Casteljau's method: level n at index i blends levels n-1
		/// at i and i+1 in the ratio (1-position):position. Each level calls itself twice, so the
		/// work doubles with every extra path point. For (0,0),(10,0),(10,10) at 0.5 the first
		/// level gives (5,0) and (10,5), and the result is (7.5,2.5).
		/// </summary>
		private PointF GetSmoothPoint(PointF[] points, int n, int i, double position)
		{
			// n = level
			// i = pointindex
			// first point always on the right
			if(n == 0)
				return points[i];
		
			// second point moves from left p1 to right p2 depending on the position
			PointF p1 = GetSmoothPoint(points, n - 1, i, position);
			PointF p2 = GetSmoothPoint(points, n - 1, i + 1, position);
			
			return new PointF((float)((1 - position) * p1.X + position * p2.X),
				(float)((1 - position) * p1.Y + position * p2.Y));
		}

		/// <summary>
		/// Builds the connection in two calls: the first fixes the start and seeds the loose end
		/// there, and the second fixes the end and completes it. Once complete it returns true and
		/// does nothing. The recorded owner is the point's own Owner, or the point itself when it
		/// has none.
		/// </summary>
		public bool AddOwner(string connectionPointName, VFDrawingInstrument i)
		{
			if(m_Complete)
				return true;

			VFConnectionPoint cp = (VFConnectionPoint)i.GetPointFromName(connectionPointName);
			
			if(m_HasFirstOwner)
			{
				m_Owner2 = cp.Owner == null ? cp : cp.Owner;
				m_Point2 = cp;
				m_Point2.AddConnection(this);
				m_SettableFixedPoint2 = new PointF(-1, -1);
				m_Complete = true;

				this.Name = "Connection from " + m_Owner1.Name + " to " + m_Owner2.Name + "#1";

				this.End = new VFConnectionStartEnd(m_Owner2.Name, connectionPointName);
				// If the end resolves to the same instrument and point names as the start, the
				// connection is taken off the first point and false is returned; m_Complete is
				// already true by then.
				if(this.End.Equals(this.Start))
				{
					m_Point1.RemoveConnection(this);
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				m_Owner1 = cp.Owner == null ? cp : cp.Owner;
				m_Point1 = cp;
				m_Point1.AddConnection(this);

				this.Start = new VFConnectionStartEnd(m_Owner1.Name, connectionPointName);

				m_HasFirstOwner = true;
				m_SettableFixedPoint2 = this.FixedPoint1;
				return true;
			}
		}

		/// <summary>
		/// Moves the bends with their owners: when an anchor differs from its cached position,
		/// bends are recomputed from the stored offsets times the owner's current scale factors.
		/// With no bends it returns before refreshing the cached anchors.
		/// </summary>
		public override void OnMoveOrResize()
		{
			bool firstOwnerMoved = (this.FixedPoint1 != m_OldFixedPoint1);
			bool secondOwnerMoved = (this.FixedPoint2 != m_OldFixedPoint2);
			if(m_AbsolutePoints.Count == 0)
				return;

			if(firstOwnerMoved)
			{
				if(m_RelativeFromOwner1Points.Count > 0)
				{
					// The first bend follows its offset from FixedPoint1; an anchor now at
					// (100,50) with offset (15,10) and factors 2 gives (130,70). Inner bends are
					// then recomputed by CalculateAbsoluteFromOwner1Points.
					VFPoint firstPoint = this.m_AbsolutePoints[0];
					firstPoint.X = this.FixedPoint1.X + m_RelativeFromOwner1Points[0].X * m_Owner1.FinalXFactor;
					firstPoint.Y = this.FixedPoint1.Y + m_RelativeFromOwner1Points[0].Y * m_Owner1.FinalYFactor;
					firstPoint.IndexOnConnection = m_RelativeFromOwner1Points[0].IndexOnConnection;
					CalculateAbsoluteFromOwner1Points();
				}
			}
			if(secondOwnerMoved)
			{
				if(m_RelativeFromOwner2Points.Count > 0)
				{
					// The last bend follows its offset from FixedPoint2, taken from the last entry
					// of the second relative list.
					VFPoint lastPoint = this.m_AbsolutePoints[this.m_AbsolutePoints.Count - 1];
					lastPoint.X = this.FixedPoint2.X + m_RelativeFromOwner2Points[m_RelativeFromOwner2Points.Count - 1].X * m_Owner2.FinalXFactor;
					lastPoint.Y = this.FixedPoint2.Y + m_RelativeFromOwner2Points[m_RelativeFromOwner2Points.Count - 1].Y * m_Owner2.FinalYFactor;
					lastPoint.IndexOnConnection = m_RelativeFromOwner2Points[m_RelativeFromOwner2Points.Count - 1].IndexOnConnection;
					CalculateAbsoluteFromOwner1Points();
				}
			}
			m_OldFixedPoint1.X = this.FixedPoint1.X;
			m_OldFixedPoint1.Y = this.FixedPoint1.Y;
			m_OldFixedPoint2.X = this.FixedPoint2.X;
			m_OldFixedPoint2.Y = this.FixedPoint2.Y;

		}

		/// <summary>
		/// Repositions bends 1 through Count-2 from their offsets relative to FixedPoint1, leaving
		/// the first and last bends to OnMoveOrResize. Both lists are indexed in parallel, so they
		/// must hold the bends in the same order.
		/// </summary>
		private void CalculateAbsoluteFromOwner1Points()
		{
			for(int i = 1; i < m_RelativeFromOwner1Points.Count - 1; i++)
			{
				VFPoint relPoint = m_RelativeFromOwner1Points[i];
				VFPoint absPoint = m_AbsolutePoints[i];
				absPoint.X = this.FixedPoint1.X + relPoint.X * m_Owner1.FinalXFactor;
				absPoint.Y = this.FixedPoint1.Y + relPoint.Y * m_Owner1.FinalYFactor;
				absPoint.IndexOnConnection = relPoint.IndexOnConnection;
			}
		}

		/// <summary>
		/// Returns the bend nearest to the click among those closer than 25 units, or null if there
		/// is none.
		/// </summary>
		private VFPoint ConnectionPointNextToMouseClick(PointF p)
		{
			VFPoint nextPoint = null;
			double minDist = 25;
			double minDistTemp = 0;
			foreach(VFPoint point in this.m_AbsolutePoints)
			{
				minDistTemp = VFDrawingHelper.distanceBetween(p, (PointF)point);
				if(minDistTemp < minDist)
				{
					minDist = minDistTemp;
					nextPoint = point;
				}
			}
			return nextPoint;
		}


		/// <summary>
		/// Hit distance to the path is the minimum over its straight segments, ignoring any
		/// smoothing; an incomplete connection reports double.MaxValue so it is never the closest
		/// object.
		/// </summary>
		public override double DistanceTo(PointF p)
		{
			if(!m_Complete)
				return double.MaxValue;

			if(m_AbsolutePoints.Count == 0)
				return VFDrawingHelper.distanceFromPointToStraightLine(p, this.FixedPoint1, this.FixedPoint2, true);

			double minDist = VFDrawingHelper.distanceFromPointToStraightLine(p, this.FixedPoint1, (PointF)m_AbsolutePoints[0], true);
			// After the loop i equals the bend count, so m_AbsolutePoints[i-1] is the last bend
			// for the final segment.
			int i = 1;
			for(i = 1; i < m_AbsolutePoints.Count; i++)
			{
			    minDist = Math.Min(minDist, 
					VFDrawingHelper.distanceFromPointToStraightLine(p, (PointF)m_AbsolutePoints[i-1], (PointF)m_AbsolutePoints[i], true));
			}
			minDist = Math.Min(minDist,
				VFDrawingHelper.distanceFromPointToStraightLine(p, (PointF)m_AbsolutePoints[i-1], this.FixedPoint2, true));
			return minDist;
		}

		/// <summary>
		/// Neighbour before the bend at an index: 0 or less gives FixedPoint1, index k gives bend
		/// k-1, and Count+1 or more gives FixedPoint2.
		/// </summary>
		private PointF PointBefore(int index)
		{
			if(index >= m_AbsolutePoints.Count + 1)
				return this.FixedPoint2;
			if(index <= 0)
				return this.FixedPoint1;

			return (PointF)m_AbsolutePoints[index-1];
		}

		/// <summary>
		/// Neighbour after a bend: Count-1 or more gives FixedPoint2, -2 or less gives FixedPoint1,
		/// and any other index gives bend index+1.
		/// </summary>
		private PointF PointAfter(int index)
		{
			if(index >= m_AbsolutePoints.Count - 1)
				return this.FixedPoint2;
			if(index <= -2)
				return this.FixedPoint1;

			return (PointF)m_AbsolutePoints[index+1];
		}

		/// <summary>
		/// Resolves the stored Start and End names to instruments and points; a name missing from
		/// the dictionary makes its indexer throw KeyNotFoundException. Each point gets this
		/// connection registered at most once. Then AddedOwner may realign the bends, and the
		/// relative lists are rebuilt.
		/// </summary>
		public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
		{
			if(!m_IsRevived)
			{
				m_Owner1 = instruments[this.Start.InstIntName];
				m_Owner2 = instruments[this.End.InstIntName];

				m_Point1 = m_Owner1.GetPointFromName(this.Start.ConnPtName);
				m_Point2 = m_Owner2.GetPointFromName(this.End.ConnPtName);

				if(!m_Point1.OwnConnections.Contains(this))
					m_Point1.AddConnection(this);
				if(!m_Point2.OwnConnections.Contains(this))
					m_Point2.AddConnection(this);

				AddedOwner(m_Owner1.FinalOwner);
				this.RecalculateRelativePointsAfterDeserialization();

			}
		}

		/// <summary>
		/// Re-adds every stored bend through AddPointAt so both relative lists are recomputed from
		/// the resolved anchors and owner scale factors; a copy is taken first because the absolute
		/// list is cleared and refilled.
		/// </summary>
		private void RecalculateRelativePointsAfterDeserialization()
		{
			VFPoint[] pointsTemp = new VFPoint[this.m_AbsolutePoints.Count];
			this.m_AbsolutePoints.CopyTo(pointsTemp);
			m_AbsolutePoints.Clear();
			m_RelativeFromOwner1Points.Clear();
			m_RelativeFromOwner2Points.Clear();
			foreach(VFPoint p in pointsTemp)
			{
				AddPointAt(p);
			}
			m_IsRevived = true;
		}

		public override void RemovedOwner(VFDrawingInstrument owner)
		{
			// if different owners, the points cant be relative because 
			// their parents may move independently of each other
			if(!(m_Owner1.FinalOwner.Equals(m_Owner2.FinalOwner)))
			{
				// make all the points absolute, so they wont change their
				// position if their owner is moved
				foreach(VFPoint point in m_AbsolutePoints)
				{
					// Bakes the owner's scale and offset into the original coordinates, so OrigX
					// becomes OrigX*OwnerXFactor+OwnerX (10*2+50=70), and then resets the owner
					// values to neutral.
					point.OrigX *= point.OwnerXFactor;
					point.OrigY *= point.OwnerYFactor;
					point.OrigX += point.OwnerX;
					point.OrigY += point.OwnerY;
					point.OwnerX = 0;
					point.OwnerY = 0;
					point.OwnerXFactor = 1;
					point.OwnerYFactor = 1;
				}
			}
		}

		public override void AddedOwner(VFDrawingInstrument owner)
		{
			if(m_Owner1 == null || m_Owner2 == null)
				return;
			VFDrawingInstrument owner1 = m_Owner1.FinalOwner;
			// only if the owner is added to the one containing the Connection (both this owners), 
			// which is neccessary for being able to draw anyway
			// it has no effect has two owners whose topowners are not the same
			if(owner1.Equals(m_Owner2.FinalOwner) && owner1.Equals(owner) && this.m_NeedToCorrectConnectionPoints)
			{
				OnMoveOrResize();
				m_NeedToCorrectConnectionPoints = false;
					// the relative points are already set right in deserializing, but when the instruments
					// are all deserialized, they might have to be recalculated, when the points are relative
					// to their owner
			}
		}

		/// <summary>
		/// Emits statements that rebuild this connection in generated code. The owners are required
		/// to be written first so their names can be referenced. Then Start, End, the points, the
		/// owners and Complete are set before AddConnection and the bends are added.
		/// </summary>
		public override void WriteCode(CodeGenerator code)
		{
			base.WriteCode(code);

			code.RequireWritten(new CodeWriteable[]{this.Owner1, this.Owner2});
			code.BeginStatement(this);
				code.Append("Start = new TelbeRen.ValiFrame.Base.Drawing.VFConnectionStartEnd(");
				code.AppendString(this.Start.InstIntName, this.Start.ConnPtName);
				code.Append(")");
			code.EndStatement();
			code.BeginStatement(this);
				code.Append("End = new TelbeRen.ValiFrame.Base.Drawing.VFConnectionStartEnd(");
				code.AppendString(this.End.InstIntName, this.End.ConnPtName);
				code.Append(")");
			code.EndStatement();
			code.BeginStatement(this);
				code.Append("Point1 = ");
				code.AppendNameAndPeriod(this.Owner1);
				code.Append("GetPointFromName(");
				code.AppendString(this.Point1.Name);
				code.Append(")");
			code.EndStatement();
			code.BeginStatement(this);
				code.Append("Point2 = ");
				code.AppendNameAndPeriod(this.Owner2);
				code.Append("GetPointFromName(");
				code.AppendString(this.Point2.Name);
				code.Append(")");
			code.EndStatement();
			code.BeginStatement(this);
				code.Append("Owner1 = ");
				code.AppendName(this.Owner1);
			code.EndStatement();
			code.BeginStatement(this);
				code.Append("Owner2 = ");
				code.AppendName(this.Owner2);
			code.EndStatement();

            code.BeginStatement(this);
            code.Append("Complete = ");
            code.Append(this.Complete);
            code.EndStatement();

            // AddConnection is emitted on the owner when the point is one of its own connection
            // points, and on the point itself otherwise.
            if (this.Point1.Owner != null && this.Point1.Owner.OwnConnectionPoints.Contains(this.Point1))
            {
                code.BeginStatement(this.Owner1);
            }
            else
            {
                code.BeginStatement(this.Point1);
            }
            code.Append("AddConnection(");
            code.AppendName(this);
            code.Append(")");
            code.EndStatement();

            if (this.Point2.Owner != null && this.Point2.Owner.OwnConnectionPoints.Contains(this.Point2))
            {
                code.BeginStatement(this.Owner2);
            }
            else
            {
                code.BeginStatement(this.Point2);
            }
            code.Append("AddConnection(");
            code.AppendName(this);
            code.Append(")");
            code.EndStatement();

			// Each bend is written as AddPointAt with its original coordinates and path index, so
			// loading the code also rebuilds the relative lists.
			foreach(VFPoint point in m_AbsolutePoints)
			{
				code.BeginStatement(this);
					code.Append("AddPointAt(");
						code.Append(point.OrigX, point.OrigY);
						code.Append(", ");
						code.Append(point.IndexOnConnection);
					code.Append(")");
				code.EndStatement();
			}
			code.BeginStatement(this);
				code.Append("IsSelected = ");
				code.Append(this.IsSelected);
			code.EndStatement();
			// Writing this property's current getter value sets m_NeedToCorrectConnectionPoints in
			// the generated object.
			code.BeginStatement(this);
				code.Append("ConnectsIndependentInstruments = ");
				code.Append(this.ConnectsIndependentInstruments);
			code.EndStatement();

		}

		/// <summary>
		/// Rotates and mirrors the bends about the centre of the top owner's bounds, but only when
		/// both owners are in the transformed set; otherwise the bends keep their position. Results
		/// go to DesiredFinalX/Y, starting from the current X/Y, before base.Transform runs.
		/// </summary>
		public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
		{
			// only if all needed objects will be transformed, we can 
			// really transform the line correctly
			if(transformedObjects.Contains(m_Owner1) && transformedObjects.Contains(m_Owner2))
			{
				PointF center = new PointF(topOwnerBounds.Width / 2 + topOwnerBounds.X, 
					topOwnerBounds.Height / 2 + topOwnerBounds.Y);
				foreach(VFPoint point in m_AbsolutePoints)
				{
					point.DesiredFinalX = point.X;
					point.DesiredFinalY = point.Y;
				}
				// TiltRight maps an offset (dx,dy) from the centre to (-dy,dx), so with centre
				// (0,0) a bend at (10,0) moves to (0,10); TiltLeft maps it to (dy,-dx) and
				// Rotate180 to (-dx,-dy).
				if(transformActions.Rotation == VFRotateAction.TiltRight)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						float tempX = point.DesiredFinalX - center.X;
						float tempY = point.DesiredFinalY - center.Y;

						point.DesiredFinalX = center.X - tempY;
						point.DesiredFinalY = center.Y + tempX;
					}
				}
				else if(transformActions.Rotation == VFRotateAction.TiltLeft)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						float tempX = point.DesiredFinalX - center.X;
						float tempY = point.DesiredFinalY - center.Y;

						point.DesiredFinalX = center.X + tempY;
						point.DesiredFinalY = center.Y - tempX;
					}
				}
				else if(transformActions.Rotation == VFRotateAction.Rotate180)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						float tempX = point.DesiredFinalX - center.X;
						float tempY = point.DesiredFinalY - center.Y;

						point.DesiredFinalX = center.X - tempX;
						point.DesiredFinalY = center.Y - tempY;
					}
				}

				// Mirroring runs after rotation and reflects across the vertical or horizontal
				// line through the centre; with centre X 0, a bend at X 10 moves to X -10.
				if(transformActions.Mirroring == VFMirrorAction.MirrorLeftRight)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						float LRdist = center.X - point.DesiredFinalX;

						point.DesiredFinalX = center.X + LRdist;
					}
				}
				else if(transformActions.Mirroring == VFMirrorAction.MirrorTopBottom)
				{
					foreach(VFPoint point in m_AbsolutePoints)
					{
						float TBdist = center.Y - point.DesiredFinalY;

						point.DesiredFinalY = center.Y + TBdist;
					}
				}
			}
			base.Transform(topOwnerBounds, transformActions, transformedObjects);
		}

        /// <summary>
        /// Edits bends on a complete connection. A right click removes the nearest bend within 25
        /// units and renumbers the rest. A left press on a bend starts dragging it. Otherwise a new
        /// bend is inserted on the nearest segment if the click is within 25 units of it.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e, PointF correctMouseLocation)
        {
            if (!m_Complete)
            {
                return;
            }

            VFPoint point = ConnectionPointNextToMouseClick(correctMouseLocation);
            if (e.Button.Equals(MouseButtons.Right) && this.m_AbsolutePoints.Count > 0)
            {
                int indexOnRemove = m_AbsolutePoints.IndexOf(point);
                this.m_AbsolutePoints.Remove(point);
                foreach (VFPoint oPoint in m_AbsolutePoints)
                {
                    // IndexOnConnection is reset to the list position, so indices run 0..Count-1
                    // again after the removal.
                    oPoint.IndexOnConnection = m_AbsolutePoints.IndexOf(oPoint);
                }
            }
            else if (point != null)
            {
                m_SelectedPointForDragging = point;
                m_SelectedPointForDragging.X = correctMouseLocation.X;
                m_SelectedPointForDragging.Y = correctMouseLocation.Y;
                point = null;
            }
            else
            {
                VFPoint newPoint;
                if (this.m_AbsolutePoints.Count > 0)
                {

                    bool lastLine = false;
                    double distance = 0;
                    int indexForNew = 0;
                    // Segment k runs from bend k-1 to bend k, with segment 0 starting at
                    // FixedPoint1; the nearest segment's number becomes the new bend's index, and
                    // ties keep the earlier segment.
                    double minDist = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, this.FixedPoint1, (PointF)m_AbsolutePoints[0]);
                    int i = 1;
                    for (i = 1; i < m_AbsolutePoints.Count; i++)
                    {
                        distance = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, (PointF)m_AbsolutePoints[i - 1], (PointF)m_AbsolutePoints[i]);
                        if (distance < minDist) { minDist = distance; indexForNew = i; }
                    }
                    distance = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, (PointF)m_AbsolutePoints[i - 1], this.FixedPoint2);
                    // The last segment ends at FixedPoint2; its number equals the bend count, so
                    // the new bend goes to the end of the path.
                    if (distance < minDist) { indexForNew = i; lastLine = true; minDist = distance; }

                    if (minDist > 25)
                    {
                        this.m_SelectedPointForDragging = null;
                        return;
                    }
                    newPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, indexForNew, FillColor);
                    // Inner segments insert straight into the absolute list. The last segment goes
                    // through AddPointAt so the relative lists get the bend too, and newPoint is
                    // switched to the copy AddPointAt stored.
                    if (!lastLine)
                    {
                        m_AbsolutePoints.Insert(indexForNew, newPoint);
                    }
                    else
                    {
                        this.AddPointAt(newPoint);
                        newPoint = m_AbsolutePoints[m_AbsolutePoints.Count - 1];
                    }
                    // Bends after the new one move one place along the path: inserting at index 1
                    // among indices 0,1,2 leaves 0,1,2,3.
                    for (i = indexForNew + 1; i < m_AbsolutePoints.Count; i++)
                    {
                        m_AbsolutePoints[i].IndexOnConnection++;
                    }
                }
                else
                {
                    // Without bends the only segment is the straight line between the anchors, and
                    // the new bend gets index 0.
                    if (VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, this.FixedPoint1, this.FixedPoint2) > 25)
                    {
                        this.m_SelectedPointForDragging = null;
                        return;
                    }
                    newPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, 0, FillColor);
                    this.AddPointAt(newPoint);
                    newPoint = m_AbsolutePoints[m_AbsolutePoints.Count - 1];
                }
                this.m_SelectedPointForDragging = newPoint;
            }
        }
        
        /// <summary>
        /// Drags the selected bend to the mouse and ignores right-button moves. Outside smooth
        /// mode, X and Y each snap to the neighbour before, or else the one after, when within
        /// straightTolerance, and then the bend may snap onto a 45-degree diagonal. With no bend
        /// selected it creates one on the nearest segment, with no distance limit, and selects it.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e, PointF correctMouseLocation)
        {
            PointF oldPoint;
            if (e.Button.Equals(MouseButtons.Right))
            {
                return;
            }
            if (this.m_SelectedPointForDragging != null)
            {
                // Neighbours are found by the bend's IndexOnConnection, so that index must match
                // its position in the path.
                oldPoint = PointBefore(this.m_SelectedPointForDragging.IndexOnConnection);
                PointF oldPointAfter = PointAfter(this.m_SelectedPointForDragging.IndexOnConnection); ;
                if (!this.m_Smooth && Math.Abs(oldPoint.X - correctMouseLocation.X) < straightTolerance)
                {
                    this.m_SelectedPointForDragging.X = oldPoint.X;
                }
                else if (!this.m_Smooth && Math.Abs(oldPointAfter.X - correctMouseLocation.X) < straightTolerance)
                {
                    this.m_SelectedPointForDragging.X = oldPointAfter.X;
                }
                else
                {
                    this.m_SelectedPointForDragging.X = correctMouseLocation.X;
                }

                if (!this.m_Smooth && Math.Abs(oldPoint.Y - correctMouseLocation.Y) < straightTolerance)
                {
                    this.m_SelectedPointForDragging.Y = oldPoint.Y;
                }
                else if (!this.m_Smooth && Math.Abs(oldPointAfter.Y - correctMouseLocation.Y) < straightTolerance)
                {
                    this.m_SelectedPointForDragging.Y = oldPointAfter.Y;
                }
                else
                {
                    this.m_SelectedPointForDragging.Y = correctMouseLocation.Y;
                }

                // Diagonal snap when |dx/dy| is within 0.25 of 1. With neighbour (0,0) and bend
                // (10,11), the ratio is about 0.91, side is 1, option1Y is 11 and option2X is 10;
                // the distances tie at 1, so X becomes 11 and the bend sits at (11,11). If dy is
                // 0, the float ratio is infinite or NaN and the test fails.
                if (!this.m_Smooth && Math.Abs(1 - Math.Abs((m_SelectedPointForDragging.X - oldPoint.X) / (m_SelectedPointForDragging.Y - oldPoint.Y))) < diagonalTolerance)
                {
                    int side = Math.Sign((m_SelectedPointForDragging.X - oldPoint.X) / (m_SelectedPointForDragging.Y - oldPoint.Y));
                    float option1Y = (m_SelectedPointForDragging.Y - oldPoint.Y) * side + oldPoint.X;
                    float option2X = (m_SelectedPointForDragging.X - oldPoint.X) * side + oldPoint.Y;
                    if (Math.Abs(option1Y - m_SelectedPointForDragging.X) < Math.Abs(option2X - m_SelectedPointForDragging.Y))
                    {
                        m_SelectedPointForDragging.Y = option2X;
                    }
                    else
                    {
                        m_SelectedPointForDragging.X = option1Y;
                    }
                }
                else if (!this.m_Smooth && Math.Abs(1 - Math.Abs((m_SelectedPointForDragging.X - oldPointAfter.X) / (m_SelectedPointForDragging.Y - oldPointAfter.Y))) < diagonalTolerance)
                {
                    // Same diagonal snap against the neighbour after, tried only when the one
                    // before did not match.
                    int side = Math.Sign((m_SelectedPointForDragging.X - oldPointAfter.X) / (m_SelectedPointForDragging.Y - oldPointAfter.Y));
                    float option1Y = (m_SelectedPointForDragging.Y - oldPointAfter.Y) * side + oldPointAfter.X;
                    float option2X = (m_SelectedPointForDragging.X - oldPointAfter.X) * side + oldPointAfter.Y;
                    if (Math.Abs(option1Y - m_SelectedPointForDragging.X) < Math.Abs(option2X - m_SelectedPointForDragging.Y))
                    {
                        m_SelectedPointForDragging.Y = option2X;
                    }
                    else
                    {
                        m_SelectedPointForDragging.X = option1Y;
                    }
                }
            }
            else
            {
                // Same segment search as OnMouseDown but without the 25-unit limit, so moving with
                // nothing selected always adds a bend under the mouse.
                VFPoint newPoint;
                if (this.m_AbsolutePoints.Count > 0)
                {
                    bool lastLine = false;
                    double distance = 0;
                    int indexForNew = 0;
                    double minDist = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, this.FixedPoint1, (PointF)m_AbsolutePoints[0]);
                    int i = 1;
                    for (i = 1; i < m_AbsolutePoints.Count; i++)
                    {
                        distance = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, (PointF)m_AbsolutePoints[i - 1], (PointF)m_AbsolutePoints[i]);
                        if (distance < minDist) { minDist = distance; indexForNew = i; }
                    }
                    distance = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, (PointF)m_AbsolutePoints[i - 1], this.FixedPoint2);
                    if (distance < minDist) { indexForNew = i; lastLine = true; minDist = distance; }


                    newPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, indexForNew, FillColor);
                    if (!lastLine)
                    {
                        m_AbsolutePoints.Insert(indexForNew, newPoint);
                    }
                    else
                    {
                        this.AddPointAt(newPoint);
                        newPoint = m_AbsolutePoints[m_AbsolutePoints.Count - 1];
                    }
                    for (i = indexForNew + 1; i < m_AbsolutePoints.Count; i++)
                    {
                        m_AbsolutePoints[i].IndexOnConnection++;
                    }
                }
                else
                {
                    newPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, 0, FillColor);
                    this.AddPointAt(newPoint);
                    newPoint = m_AbsolutePoints[m_AbsolutePoints.Count - 1];
                }
                this.m_SelectedPointForDragging = newPoint;
            }
        }

        /// <summary>
        /// Collects the owner chain of an instrument, nearest first, by recursion; an instrument
        /// without an owner gives an empty list.
        /// </summary>
        public static List<VFDrawingInstrument> GetAllOwnersOf(VFDrawingInstrument i)
		{
			List<VFDrawingInstrument> owners = new List<VFDrawingInstrument>();
			if(i.Owner != null)
			{
				owners.Add(i.Owner);
				owners.AddRange(GetAllOwnersOf(i.Owner));
			}
			return owners;
		}

		/// <summary>
		/// For a top-level connection the bends' owner scale factors are multiplied as well, so 1
		/// becomes 2 when scaling by 2.
		/// </summary>
		public override void Scale(float scaleFactor)
		{
			base.Scale(scaleFactor);
			if(Owner == null)
			{
				foreach(VFPoint point in m_AbsolutePoints) {
					point.OwnerXFactor *= scaleFactor;
					point.OwnerYFactor *= scaleFactor;
				}
			}
		}

		/// <summary>
		/// Adds a bend at the end of the path, with the current bend count as its index.
		/// </summary>
		public void AppendPointAt(float X, float Y)
		{
			AddPointAt(X, Y, m_AbsolutePoints.Count);
		}

		/// <summary>
		/// Re-adds a bend through the public overload, so a new VFPoint is created and the passed
		/// one is not stored.
		/// </summary>
		private void AddPointAt(VFPoint point)
		{
			AddPointAt(point.X, point.Y, point.IndexOnConnection);
		}

		/// <summary>
		/// Appends the bend to the end of the absolute list whatever indexOnConnection is, then
		/// records its offsets from both anchors; callers that need a bend in the middle insert
		/// into m_AbsolutePoints themselves.
		/// </summary>
		public void AddPointAt(float X, float Y, int indexOnConnection)
		{
			m_AbsolutePoints.Add(new VFPoint(X, Y, indexOnConnection));
			AddPointAtRelativeFromOwner1(X, Y, indexOnConnection);
			AddPointAtRelativeFromOwner2(X, Y, indexOnConnection);
		}

		/// <summary>
		/// Stores the offset from FixedPoint1 divided by the first owner's scale factors: anchor
		/// (100,50), bend (130,70) and factors 2 give (15,10). A taken index is raised until free,
		/// so with 0 and 1 in use a request for 0 becomes 2.
		/// </summary>
		public void AddPointAtRelativeFromOwner1(float absolutX, float absolutY, int indexOnConnection)
		{
			PointF p = this.FixedPoint1;

			// when dragging points this circumvents points with same indices 
			while(m_RelativeFromOwner1Points.Find(delegate(VFPoint x){return x.IndexOnConnection == indexOnConnection;}) != null) { indexOnConnection++; } 

			VFPoint oOwner = new VFPoint((absolutX - FixedPoint1.X) / m_Owner1.FinalXFactor, (absolutY - FixedPoint1.Y) / m_Owner1.FinalYFactor, indexOnConnection);
			m_RelativeFromOwner1Points.Add(oOwner);
		}
		
		/// <summary>
		/// Same as the first-owner variant, measured from FixedPoint2 and scaled by the second
		/// owner's factors.
		/// </summary>
		public void AddPointAtRelativeFromOwner2(float absolutX, float absolutY, int indexOnConnection)
		{
			PointF p = this.FixedPoint2;

			// when dragging points this circumvents points with same indices 
			while(m_RelativeFromOwner2Points.Find(delegate(VFPoint x){return x.IndexOnConnection == indexOnConnection;}) != null) { indexOnConnection++; } 

			VFPoint oOwner = new VFPoint((absolutX - FixedPoint2.X) / m_Owner2.FinalXFactor, (absolutY - FixedPoint2.Y) / m_Owner2.FinalYFactor, indexOnConnection);
			m_RelativeFromOwner2Points.Add(oOwner);
		}

	        

		/// <summary>
		/// Moves the loose end while the connection is being drawn; it is ignored once the
		/// connection is complete.
		/// </summary>
		public void SetFixedPoint2(PointF point)
		{
			if(!m_Complete)
				m_SettableFixedPoint2 = point;
		}

		/// <summary>
		/// Sorts the bends, then appends one at the top-left corner of the current Bounds, numbered
		/// one above the last bend's index.
		/// </summary>
		public void AddCornerPointTopLeft()
		{
			SortPoints();
			int idx = GetNextPointIndex();
			AddPointAt(new VFPoint(Bounds.Left, Bounds.Top, idx));
		}

		public void AddCornerPointTopRight()
		{
			SortPoints();
			int idx = GetNextPointIndex();
			AddPointAt(new VFPoint(Bounds.Right, Bounds.Top, idx));
		}

		public void AddCornerPointBottomLeft()
		{
			SortPoints();
			int idx = GetNextPointIndex();
			AddPointAt(new VFPoint(Bounds.Left, Bounds.Bottom, idx));
		}

		public void AddCornerPointBottomRight()
		{
			SortPoints();
			int idx = GetNextPointIndex();
			AddPointAt(new VFPoint(Bounds.Right, Bounds.Bottom, idx));
		}

		/// <summary>
		/// The default X is the end point's, so the bend lies level with the previous point and in
		/// line with the end.
		/// </summary>
		public void AddEdgePointHorizontal()
		{
			AddEdgePointHorizontal(this.Point2.FinalLocation.X);
		}

		/// <summary>
		/// Adds a bend at the given X at the previous point's height, which makes the segment to it
		/// horizontal.
		/// </summary>
		public void AddEdgePointHorizontal(float xPosition)
		{
			SortPoints();
			int idx = GetNextPointIndex();
			PointF prevPoint = GetPreviousPoint();
			AddPointAt(new VFPoint(xPosition, prevPoint.Y, idx));
		}

		public void AddEdgePointVertical()
		{
			AddEdgePointVertical(this.Point2.FinalLocation.Y);
		}

		/// <summary>
		/// Adds a bend at the given Y directly above or below the previous point, which makes the
		/// segment to it vertical.
		/// </summary>
		public void AddEdgePointVertical(float yPosition)
		{
			SortPoints();
			int idx = GetNextPointIndex();
			PointF prevPoint = GetPreviousPoint();
			AddPointAt(new VFPoint(prevPoint.X, yPosition, idx));
		}

		/// <summary>
		/// The default X is midway between the two connection points.
		/// </summary>
		public void AddBendPointsHorizontal()
		{
			AddBendPointsHorizontal((this.Point1.FinalLocation.X + this.Point2.FinalLocation.X) / 2);
		}

		/// <summary>
		/// Adds two bends forming a step: with start (0,0), end (100,40) and no bends, the midpoint
		/// X 50 gives bends (50,0) and (50,40).
		/// </summary>
		public void AddBendPointsHorizontal(float xPosition)
		{
			SortPoints();
			int idx = GetNextPointIndex();
			PointF prevPoint = GetPreviousPoint();
			AddPointAt(new VFPoint(xPosition, prevPoint.Y, idx));
			AddPointAt(new VFPoint(xPosition, this.Point2.FinalLocation.Y, idx+1));
		}

		public void AddBendPointsVertical()
		{
			AddBendPointsVertical((this.Point1.FinalLocation.Y + this.Point2.FinalLocation.Y) / 2);
		}

		/// <summary>
		/// Vertical counterpart: a vertical run from the previous point to yPosition, then a
		/// horizontal one to the end point's X.
		/// </summary>
		public void AddBendPointsVertical(float yPosition)
		{
			SortPoints();
			int idx = GetNextPointIndex();
			PointF prevPoint = GetPreviousPoint();
			AddPointAt(new VFPoint(prevPoint.X, yPosition, idx));
			AddPointAt(new VFPoint(this.Point2.FinalLocation.X, yPosition, idx+1));
		}

		/// <summary>
		/// Appends three bends that route out sideways, across and back: start (0,0), end (100,50)
		/// and offsets 20 and 10 give (20,0), (20,60) and (100,60).
		/// </summary>
		public void AddThreeCornerPointsHorizontal(float xOffset, float yOffset)
		{
			AppendPointAt(Point1.FinalLocation.X + xOffset, Point1.FinalLocation.Y);
			AppendPointAt(Point1.FinalLocation.X + xOffset, Point2.FinalLocation.Y + yOffset);
			AppendPointAt(Point2.FinalLocation.X, Point2.FinalLocation.Y + yOffset);
		}

		/// <summary>
		/// Vertical variant: start (0,0), end (100,50) and offsets 20 and 10 give (0,10), (120,10)
		/// and (120,50).
		/// </summary>
		public void AddThreeCornerPointsVertical(float xOffset, float yOffset)
		{
			AppendPointAt(Point1.FinalLocation.X, Point1.FinalLocation.Y + yOffset);
			AppendPointAt(Point2.FinalLocation.X + xOffset, Point1.FinalLocation.Y + yOffset);
			AppendPointAt(Point2.FinalLocation.X + xOffset, Point2.FinalLocation.Y);
		}

		/// <summary>
		/// Sorts the bends with the first bend as the comparer, so the order is whatever VFPoint's
		/// comparison defines; an empty list is left alone.
		/// </summary>
		private void SortPoints()
		{
			if(m_AbsolutePoints.Count > 0)
				m_AbsolutePoints.Sort(m_AbsolutePoints[0]);
		}

		/// <summary>
		/// Index for a new bend: one more than the last bend's index, or 0 with no bends.
		/// </summary>
		private int GetNextPointIndex()
		{
			if(m_AbsolutePoints.Count > 0)
				return m_AbsolutePoints[m_AbsolutePoints.Count-1].IndexOnConnection + 1;
			else
				return 0;
		}

		/// <summary>
		/// The last bend, or the start point when there is none, as the point a new segment
		/// continues from.
		/// </summary>
		private PointF GetPreviousPoint()
		{
			if(m_AbsolutePoints.Count > 0)
				return (PointF)m_AbsolutePoints[m_AbsolutePoints.Count-1];
			else
				return m_Point1.FinalLocation;
		}
	}
}
