using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
   /// <summary>
   /// This class represents the combined transform actions of rotation and mirroring.
   /// </summary>
   public class VFTransformActions
   {
      /// <summary>
      /// This object represents no rotation and no mirroring.
      /// </summary>
      public static readonly VFTransformActions Empty = new VFTransformActions();

      /// <summary>
      /// This field represents the rotation of this transformaction.
      /// </summary>
      public VFRotateAction Rotation;

      /// <summary>
      /// This field represents the mirroring of this transformaction.
      /// </summary>
      public VFMirrorAction Mirroring;

      /// <summary>
      /// This constructor creates the empty transformaction.
      /// </summary>
      public VFTransformActions()
      {
         Rotation = VFRotateAction.DontRotate;
         Mirroring = VFMirrorAction.DontMirror;
      }

      /// <summary>
      /// This constructor takes a rotation and mirroring which are assigned to this instance.
      /// </summary>
      /// <param name="rotation">This is the rotation of this transformaction.</param>
      /// <param name="mirroring">This is the mirroring of this transformaction.</param>
      public VFTransformActions(VFRotateAction rotation, VFMirrorAction mirroring)
      {
         Rotation = rotation;
         Mirroring = mirroring;
      }

     /// <summary>
     /// Returns true iff the given transform actions are the same.
     /// </summary>
     /// <param name="ta1">First transform action.</param>
     /// <param name="ta2">Second transform action.</param>
     /// <returns>True iff given transformactions are same.</returns>
     public static bool operator == (VFTransformActions ta1, VFTransformActions ta2)
      {
         // Equality compares only the two enum fields, so two distinct instances with the same
         // rotation and mirroring count as equal. A null operand throws here.
         return ta1.Rotation == ta2.Rotation && ta1.Mirroring == ta2.Mirroring ;
      }

      /// <summary>
      /// Returns false iff the given transform actions are different.
      /// </summary>
      /// <param name="ta1">First transform action.</param>
      /// <param name="ta2">Second transform action.</param>
      /// <returns>True iff given transformactions are different.</returns>
      public static bool operator != (VFTransformActions ta1, VFTransformActions ta2)
      {
         // This stays the exact negation of ==, so the two operators can never both be true.
         return ta1.Rotation != ta2.Rotation || ta1.Mirroring != ta2.Mirroring ;
      }

      /// <summary>
      /// Returns true iff given object is equal with this transform actions.
      /// </summary>
      /// <param name="obj">Some object to test for equality.</param>
      /// <returns>True iff given object is equal with this transform actions.</returns>
      public override bool Equals(object obj)
      {
         if (obj is VFTransformActions)
            return this == (obj as VFTransformActions);

         // For any other type this falls back to reference equality, so the result is false.
         return base.Equals(obj);
      }

      /// <summary>
      /// Returns a hash code unique for this transform action.
      /// </summary>
      /// <returns>The unique hash value of this actions.</returns>
      public override int GetHashCode()
      {
         // The factor of 4 keeps rotation and mirroring apart in the hash as long as the mirroring
         // values stay below 4, for example Rotation 2 and Mirroring 1 give 9.
         return 4 * (int) Rotation + (int) Mirroring;
      }

   }
    /// <summary>
    /// This class represents a ConnectionPoint.
    /// </summary>
    [Serializable]
    public class VFConnectionPoint : VFDrawingInstrument, IComparable<VFConnectionPoint>
    {
        /// <summary>
        /// The default angle matches the initial value of m_PreferredAngle.
        /// </summary>
        public static readonly int DefaultAngle = 180;
        public static readonly int DefaultZindex = int.MaxValue;

        /// <summary>
        /// This editor only opens the dialog and hands back the value unchanged; the dialog works
        /// on the connection point itself.
        /// </summary>
        private class StringEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                VFConnectionPoint connPt = (VFConnectionPoint)context.Instance;

                // The subscriber to GetDrawingList has to supply the drawing list; with no
                // subscriber this throws before any dialog is shown.
                VFDrawingObjectList drawingObjList = connPt.GetDrawingList.Invoke(connPt);

                if (editorService != null)
                {
                    PossibleSwitchConnectionsDialog dialog = new PossibleSwitchConnectionsDialog(connPt, drawingObjList);
                    editorService.ShowDialog( dialog );
                }

                return value;
            }
        }


        /// <summary>
        /// For internal use only.
        /// It's used to determine the name the ConnectionPoint had before the name
        /// was changed. This is necessary to update the connections in the drawingModel.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        private string m_OldName;

        /// <summary>
        /// This event gets fired, if the PossibleConnections property is about to show.
        /// </summary>
        public event GetDrawingListEvent GetDrawingList;

        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        public VFConnectionPoint()
            : this(PointF.Empty, "VFConnectionPoint")
        {
        }

        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        /// <param name="name">Name of connection point.</param>
        public VFConnectionPoint(string name)
            : this(PointF.Empty, name)
        {
        }

        /// <summary>
        /// Constructor to create a ConnectionPoint with given name and location.
        /// </summary>
        /// <param name="x">Horizontal coordinate of connection point.</param>
        /// <param name="y">Vertical coordinate of connection point.</param>
        /// <param name="name">Name of connection point.</param>
        public VFConnectionPoint(float x, float y, string name)
            : this(new PointF(x, y), name)
        {
        }
        public VFConnectionPoint(float x, float y, string name, int pointAngle, int zindex)
            : this(new PointF(x, y), name)
        {
            // The angle and z-index set here override the defaults assigned by the chained
            // constructor.
            m_PreferredAngle = pointAngle;
            Zindex = zindex;
        }

        /// <summary>
        /// Constructor to create a ConnectionPoint with given name and location.
        /// </summary>
        /// <param name="point">Location of connection point.</param>
        /// <param name="name">Name of connection point.</param>
        public VFConnectionPoint(PointF point, string name)
            : base(name)
        {
            m_Location = point;
            // The old name starts equal to the name, so the first rename handler run finds the
            // connections stored under it.
            m_OldName = name;
            m_Type = "VFConnectionPoint";
            m_LineColor = Color.Red;
            // The highest z-index makes connection points draw above everything else by default.
            m_Zindex = int.MaxValue;
        }

        private List<string> m_PossibleConnectionsForXml = new List< string >();

        /// <summary>
        /// This list holds all possible ConnectionPoints that can be switched to when pressing the handle.
        /// </summary>
        protected List< VFConnectionPoint > m_PossibleConnections = new List< VFConnectionPoint >();

        /// <summary>
        /// This changes the Name property of this object.
        /// ATTENTION: If you want to rename a ConnectionPoint of a drawing model DO NOT USE THIS PROPERTY
        /// but the ChangeNameOfConnectionPoint-Methods of the VFDrawingModel class, so the connections 
        /// also get renamed.
        /// </summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                // The previous name is saved before the base setter runs, in case that setter
                // raises NameChanged; OnConnectionPointNameChanged needs the old name to find the
                // connections to rebind.
                m_OldName = Name;
                base.Name = value;
            }
        }

        //PreferredAngle property
        private int m_PreferredAngle= 180;
        [DisplayName("Preferred Direction")]
        [Description("This will set the preferred direction of connectios from and to this point.")]
        [Category("Appearance")]
        public int PreferredAngle
        {
            get { return m_PreferredAngle; }
            set { m_PreferredAngle = value; }
        }

        /// <summary>
        /// This will return an empty SizeF object, because a conenction point has no size.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override SizeF Size
        {
            get
            {
                // The size is reset to zero on every read, so a size stored by any other path
                // never reaches a caller.
                m_Size = new SizeF(0,0);
                return m_Size;
            }
        }

        /// <summary>
        /// This will always return 1 because connection points have no size.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override float xFactor
        {
            get => 1;
            // Values written here are dropped on purpose, so scaling can never give a connection
            // point a size.
            set {}
        }

        /// <summary>
        /// * This will always return 1 because connection points have no size.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override float yFactor
        {
            get => 1;
            set {}
        }

        /// <summary>
        /// This will always return "" because connection points have no image.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override string ImagePath => "";

        /// <summary>
        /// Contains a list of all ConnectionPoints of this instrument that is a possible other 
        /// ConnectionPoint of this type of this instrument.
        /// </summary>
        [XmlIgnore]
        [Editor(typeof(StringEditor), typeof(UITypeEditor))]
        public List < VFConnectionPoint > PossibleConnections
        {
            get => m_PossibleConnections;
            set { m_PossibleConnections = value; }
        }

        /// <summary>
        /// This property only exists for serialization. It allows the PossibleConnections
        /// list to be present in the XML file while the PossibleConnections, which are so deep in the specialized Drawing objects 
        /// that the XmlSerializer fails, are ignored.
        /// </summary>
        [Browsable(false)]
        public List< string > PossibleConnectionForXml
        {
            get => m_PossibleConnectionsForXml;
            set { m_PossibleConnectionsForXml = value; }
        }

        /// <summary>
        /// This property is ignored, a ConnectionPoint has no DrawingObjects. This is to avoid 
        /// a deep recursure.
        /// </summary>
        [Browsable(false)]
        [Obsolete("ConnectionPoints don't have drawing objects of their own.")]
        public override VFDrawingObjectList DrawingObjects
        {
            get => base.DrawingObjects;
            set => base.DrawingObjects = value;
        }

        /// <summary>
        /// This property is ignored, a ConnectionPoint has no DrawingObjects. This is to avoid 
        /// a deep recursure.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [Obsolete("ConnectionPoints don't have drawing objects of their own.")]
        public override List< VFDrawingObject > DrawingObjectsForXml
        {
            get => base.DrawingObjectsForXml;
            set => base.DrawingObjectsForXml = value;
        }

        /// <summary>
        /// Returns this ConnectionPoint in therms of a IList.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public override IList< VFConnectionPoint > OwnConnectionPoints => new List<VFConnectionPoint> { this };

        /// <summary>
        /// Returns a list with this ConnectionPoint, because ConnectionPoints need no recursure to get all connection points.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override IList< VFConnectionPoint > AllConnectionPoints => OwnConnectionPoints;

        /// <summary>
        /// Gives the position of this Connection Point.
        /// </summary>
        /// <param name="p">A ConnectionPoint.</param>
        public static implicit operator PointF(VFConnectionPoint p)
        {
            return new PointF(p.Location.X, p.Location.Y);
        }

        /// <summary>
        /// This method adds the connection. Because connection points can only have one connection
        /// the connection gets added to ALL connections if it has an owner otherwise it gets added 
        /// to all child connection.
        /// </summary>
        /// <param name="c">This connection gets added to this connection point.</param>
        public override void AddConnection(VFConnection c)
        {
            m_Connections.Add(c);
            // Only a point that is directly one of its owner's own points passes the connection on
            // to the owner; any other point records it as a child connection.
            if (Owner != null && Owner.OwnConnectionPoints.Contains(this))
            {
                m_AllConnections.Add(c);
                Owner.AddConnection(c);
            }
            else
            {
                RegisterChildConnection(c);
            }
        }

        /// <summary>
        /// This method removes the connection. Because connection points can only have one connection
        /// the connection gets removed from ALL connections if it has an owner otherwise it gets removed
        /// from all child connection.
        /// </summary>
        /// <param name="c">This connection gets removed from this drawing object.</param>
        public override void RemoveConnection(VFConnection c)
        {
            // This is the mirror of AddConnection; both have to take the same branch, or the
            // owner's lists drift out of step.
            m_Connections.Remove(c);
            if (Owner != null && Owner.OwnConnectionPoints.Contains(this))
            {
                m_AllConnections.Remove(c);
                Owner.RemoveConnection(c);
            }
            else
            {
                UnregisterChildConnection(c);
            }
        }

        /// <summary>
        /// Draws the instrument on the specified graphics. This will only
        /// draw sth, if the static variable EditMode is true.
        /// </summary>
        /// <param name="g">This instrument gets drawn on this graphics.</param>
        internal override List< VFConnectionPoint > DrawInstrument(Graphics g)
        {

            List< VFConnectionPoint > ret = new List< VFConnectionPoint >();

            // The point always returns itself, even outside edit mode, so callers can still
            // collect every point.
            ret.Add(this);

            // The cross and circle are only drawn in edit mode; at run time the point cannot be
            // seen.
            if (EditMode)
            {
                PointF p = FinalLocation;

                Pen pen = new Pen(GetDrawingLineColor());

                // This draws a 20-pixel cross and a 10-pixel circle centred on the final location.
                g.DrawLine(pen, p.X - 10, p.Y, p.X + 10, p.Y);
                g.DrawLine(pen, p.X, p.Y - 10, p.X, p.Y + 10);
                g.DrawEllipse(pen, p.X - 5, p.Y - 5, 10, 10);
            }

            foreach (VFConnection conn in OwnConnections)
            {
                //draw only if this is its startpoint
                if (conn.Owner1.Equals(this))
                    conn.Draw(g);
            }

            return ret;
        }

        /// <summary>
        /// Returns this connection point (if the name is equal).
        /// </summary>
        /// <param name="p">This is ignored of course bacause ConnectionPoints can be only positioned at one position.</param>
        /// <returns>This (if the name is equal to the one of given name).</returns>
        public override VFConnectionPoint GetNearestPointTo(PointF p)
        {
            return this;
        }

        /// <summary>
        /// Checks if this connection point has given name and returns this connection point if so.
        /// </summary>
        /// <param name="connName">This name is used to check for existance.</param>
        /// <returns>This (if the name is equal to the one of given name).</returns>
        public override VFConnectionPoint GetPointFromName(string connName)
        {
            if (connName == Name)
                return this;

            return null;
        }

        /// <summary>
        /// This method compares this connection point with the given one.
        /// </summary>
        /// <param name="other">Connection point to compare with this one.</param>
        /// <returns>
        /// Less than zero if this is less than the given one.
        /// Zero if this is equal with the given one.
        /// Greater than zero if this is greater than the given one.
        /// </returns>
        public int CompareTo(VFConnectionPoint other)
        {
            // Points are ordered by name only, using the current culture, so two points with the
            // same name but different locations compare as 0 even though Equals is false.
            return string.Compare(Name, other.Name);
        }

        /// <summary>
        /// This method is called after the instrument has been deserialized and it's owner was set.
        /// </summary>
        /// <param name="instruments">Dictionary to use for finding owner by it's owner name.</param>
        public override void ReviveAfterDeserialization(Dictionary< string, VFDrawingInstrument> instruments)
        {
            base.ReviveAfterDeserialization(instruments);
            // The handler is attached only after revival, once the owner is set, because it reads
            // the owner's connections.
            NameChanged += OnConnectionPointNameChanged;
        }

        /// <summary>
        /// This method is called if the name of this connection point was changed tho have the current
        /// connections still bound.
        /// </summary>
        /// <param name="sender">Object, which send this event.</param>
        /// <param name="e">Arguments that tells more about this event</param>
        public void OnConnectionPointNameChanged(object sender, EventArgs e)
        {
            VFDrawingInstrument usedOwner;
            // A point with no owner keeps its connections itself, so it stands in as the
            // instrument name.
            if (Owner == null)
                usedOwner = this;
            else
                usedOwner = Owner;

            foreach (VFConnection conn in usedOwner.OwnConnections)
            {
                if (conn.Start.ConnPtName == m_OldName)
                {
                    conn.Start = new VFConnectionStartEnd(usedOwner.Name, Name);
                    // The names of the point and of the instrument are replaced as substrings, so
                    // a name that also appears elsewhere in the connection name is replaced there
                    // too.
                    string newName = conn.Name.Replace(m_OldName, m_Name).Replace(conn.Start.InstIntName, usedOwner.Name);
                    if (newName != conn.Name)
                        conn.Name = newName;

                    // Calling this after rebinding makes the connection recompute its path to the
                    // renamed point.
                    conn.OnMoveOrResize();
                }
                else if (conn.End.ConnPtName == m_OldName)
                {
                    conn.End = new VFConnectionStartEnd(usedOwner.Name, Name);
                    string newName = conn.Name.Replace(m_OldName, m_Name).Replace(conn.End.InstIntName, usedOwner.Name);
                    if (newName != conn.Name)
                        conn.Name = newName;

                    conn.OnMoveOrResize();
                }
            }

            // Once the update is done, the old name is moved forward so a later rename starts from
            // the current name.
            m_OldName = m_Name;
        }

        /// <summary>
        /// A ConnectionPoint does nothing when moved or resized.
        /// </summary>
        public override void OnMoveOrResize()
        {
        }


        /// <summary>
        /// Updates the private member list of, which the PossibleConnections list is written to XML
        /// and is deserialized later on.
        /// </summary>
        public void UpdatePossibleConnectionsForXml()
        {
            // The list is cleared first so repeated saves do not pile up duplicate names.
            m_PossibleConnectionsForXml.Clear();

            foreach (VFConnectionPoint cp in m_PossibleConnections)
            {
                m_PossibleConnectionsForXml.Add(cp.Name);
            }
        }

        /// <summary>
        /// This method is used to revive the PossibleConnections from the ConnectionPoints with 
        /// the names of PossibleConnectionsForXml in the given list.
        /// </summary>
        /// <param name="list">List with connection points from which the possible connection points are picked.</param>
        public void ReadPossibleConnections(VFDrawingObjectList list)
        {
            foreach (VFDrawingObject drObj in list)
            {
                VFConnectionPoint cp = drObj as VFConnectionPoint;

                if (cp == null)
                    continue;

                // Matching is by name only; every point with a listed name is added, and nothing
                // is cleared first, so calling this twice adds the same points twice.
                if (m_PossibleConnectionsForXml.Contains(cp.Name))
                    m_PossibleConnections.Add(cp);
            }
        }

        /// <summary>
        /// Returns true if given object is connection point with same name and location.
        /// </summary>
        /// <param name="obj">Object to check for equality here.</param>
        /// <returns>True if given object is connection point with same name and location, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is VFConnectionPoint))
                return false;

            VFConnectionPoint other = (VFConnectionPoint)obj;

            // Equality needs both the same location and the same name; GetHashCode uses the same
            // two values.
            if( Location != other.Location )
                return false;
            if( Name != other.Name )
                return false;

            return true;
        }

      /// <summary>
      /// Returns a hash code unique for this connection point.
      /// </summary>
      /// <returns>Hash code unique for this object.</returns>
      public override int GetHashCode()
      {
         // A null Name throws here, although Equals accepts one.
         return Location.GetHashCode() ^ Name.GetHashCode();
      }


      /// <summary>
      /// The transform method prepares this connection point for the transformation. In this case it
      /// adapts the preferred angle it has, so it is rotated or mirrored.
      /// </summary>
      /// <param name="topOwnerBounds"></param>
      /// <param name="transformActions"></param>
      /// <param name="transformedObjects"></param>
      public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
      {
         // The base transform runs first so the location is transformed before the angle is
         // adjusted.
         base.Transform(topOwnerBounds, transformActions, transformedObjects);

         // Rotation and Mirroring of "Floating" Connection Point
         PreferredAngle += GetRotationAngle(transformActions.Rotation);
         // Mirroring is applied after rotation, so the order of the two changes the result.
         PreferredAngle = ApplyMirroring(PreferredAngle, transformActions.Mirroring);
      }

      private static int GetRotationAngle(VFRotateAction rotation)
      {
         switch (rotation)
         {
            case VFRotateAction.Rotate180:
               return 180;
            case VFRotateAction.TiltLeft:
               return -90;
            case VFRotateAction.TiltRight:
               return 90;
         }

         // DontRotate and any other value leave the angle unchanged.
         return 0;
      }

      private static int ApplyMirroring(int angle, VFMirrorAction mirroring)
      {
         if (mirroring == VFMirrorAction.MirrorLeftRight)
            return -angle;

         if (mirroring == VFMirrorAction.MirrorTopBottom)
            return 180 - angle;

         return angle;
      }
    }
}
