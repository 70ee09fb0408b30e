using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using System.Windows.Forms;
using System.IO;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// A drawable instrument on the ValiFrameEditor.
    /// <para>This class contains DrawingObjects as well as ConnectionPoints.</para>
    /// <para>Instrument files can either be standalone (*.vfi) or folder-based (*.vfinst)(with drawobjects).</para>
    /// </summary>
    [Serializable]
    public class VFDrawingInstrument : VFImage
    {
        #region Fields
        /// <summary>
        /// List with all ConnectionPoints for this instrument but without ConnectionPoints from inside objects inside this instrument
        /// </summary>
        protected List<VFConnectionPoint> m_Points;
        /// <summary>
        /// List with all ConnectionPoints for this instrument including ConnectionPoints from inside objects inside this instrument
        /// </summary>
        protected List<VFConnectionPoint> m_AllPoints;
        private string m_XmlFileName;
        /// <summary>
        /// List of own Connections (Only existing from current Instrument to inside instruments).
        /// This list is not actively used but works as a tie to the xml schema version.
        /// Since the own Connections should obtain their Start and End Instruments as well on ReadXML() the GetAndAddOwnConnections()-method is called upon this to get the Connections form the other paramters (DrawingObjects and AllConnections)
        /// </summary>
        protected List<VFConnection> m_Connections;
        /// <summary>
        /// List with all Connections for this instrument including Connections between inside objects inside this instrument
        /// </summary>
        protected List<VFConnection> m_AllConnections;
        /// <summary>
        /// Unique type string of this instrument set by the connected library
        /// </summary>
        protected string m_Type;
        private bool m_IsStandalone;
        /// <summary>
        /// DrawingObjectList with DrawingObjects inside this instrument. Also responsible for the drawing order.
        /// </summary>
        protected VFDrawingObjectList m_DrawingObjects;
        /// <summary>
        /// List with all DrawingObjects in the Hierarchy that are not inside a DrawingInstrument. (Not actively used) whenever a object is created outside a instrument it is added, if the object gets read by deserialization it is not there, so in GetAllDrawingObjectInHierarchy this list is needed.
        /// Used to include newly created external objects. Still those objects are also needed to be added via ValiFrameEditor.AddExternalSelectedObjectsToTopLevel
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public static VFDrawingObjectList TopLevelDOList;
        #endregion

        /// <summary>
        /// Constructs a new instance of VFDrawingInstrument. All protected instrumentary variables are initialized.
        /// </summary>
        public VFDrawingInstrument()
        {
            m_Connections = new List<VFConnection>();
            m_AllConnections = new List<VFConnection>();
            DrawingObjects = new VFDrawingObjectList();
            DrawingObjects.Owner = this;
            m_Points = new List<VFConnectionPoint>();
            m_AllPoints = new List<VFConnectionPoint>();
        }

        /// <summary>
        /// Constructs a new instance of VFDrawingInstrument. All protected instrumentary variables are initialized
        /// and the Name variable is set.
        /// </summary>
        /// <param name="name">Name for this VFDrawingInstrument</param>
        public VFDrawingInstrument(string name) : this()
        {
            m_Name = name;
        }

        /// <summary>
        /// Standard constructor for a new instance of VFDrawingInstrument. If xmlFileName is a file with the ending *.vfi, then 
        /// the objects and connectionpoints will be read from another more compact xml schema and the image from xmlFileName will
        /// be loaded. Otherwise, with xmlFileName as a folder with DrawingObjects (the file drawing.xml wihtin it), the
        /// listed objects will be read from VFDrawingObjectList.LoadOnly() and as a result also the m_DrawingInstrumentPath-Filedir
        /// will be specified, which then loads the instrument picture from the actual instrument folder.
        /// </summary>
        /// <param name="xml">xmlFileName as a *.vfi file or a folder with objects (with a drawing.xml within it)</param>
        public VFDrawingInstrument(string xml, string root)
            : this()
        {
            // m_Points is reassigned here even though the chained constructor already created it,
            // so any points added between the two are dropped; the XML reading below fills this
            // fresh list.
            m_Points = new List<VFConnectionPoint>();

            //root is the path where the instruments exists. xml contains either full path or only the path to instrument file after the root.
            //set the full path of the instrument
            if (root == string.Empty || root == null)
            {
                // With no root given, a relative xml path is used as it is.
                root = string.Empty;
            }

            if (System.IO.Path.IsPathRooted(xml))
            {
                XmlFileName = xml;
            }
            else
            {
                XmlFileName = System.IO.Path.Combine(root, xml);
            }

            //get the directory path of the instrument
            root = System.IO.Path.GetDirectoryName(XmlFileName);
            
            //check if this is a standalon instrument (.vfi)
            IsStandalone = Path.GetExtension(XmlFileName).Equals(".vfi", StringComparison.OrdinalIgnoreCase);
            if ( IsStandalone )
            {
                //read the xml instrument file
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(XmlFileName);
                // Setting XmlResolver to null stops the reader from fetching external entities or
                // DTDs named in the instrument file.
                reader.XmlResolver = null;
                while ( !reader.EOF )
                {
                    // MoveToContent skips whitespace, comments and declarations; every branch that
                    // does not consume an element calls Read, so the loop always advances and ends
                    // at EOF.
                    if (reader.MoveToContent() == System.Xml.XmlNodeType.Element)
                    {
                        //the name of the instrument
                        if ( reader.Name == "name" )
                        {
                            m_Type = reader.ReadElementString();
                        }
                        //the path within the *.vfi file to the image (*.png)
                        else if ( reader.Name == "path" )
                        {
                            // The stored image path is already joined with the instrument folder,
                            // so the rooted check further down normally leaves it unchanged.
                            ImagePath = Path.Combine(root, reader.ReadElementString());
                        }
                        //the list of connectionPoints
                        else if ( reader.Name == "points"  )
                        {
                            // ReadSubtree limits the inner loop to the points element; the outer
                            // reader continues after it once the subtree is done.
                            System.Xml.XmlReader subtree = reader.ReadSubtree();
                            while ( !subtree.EOF )
                            {
                                if (subtree.MoveToContent() == System.Xml.XmlNodeType.Element)
                                {
                                    if ( subtree.Name == "point" )
                                    {
                                        string name = null;
                                        string angle = null;
                                        string zindex = null;
                                        if( subtree.HasAttributes )
                                        {
                                            name = subtree["name"];
                                            angle = subtree["angle"];
                                            zindex = subtree["zindex"];
                                        }

                                        // Missing or empty attributes fall back to defaults; the
                                        // name may repeat across points because AddConnectionPoint
                                        // makes it unique.
                                        if( string.IsNullOrEmpty(name) ) name = "VFConnectionPoint";
                                        if( string.IsNullOrEmpty(angle) ) angle = VFConnectionPoint.DefaultAngle.ToString();
                                        if( string.IsNullOrEmpty(zindex) ) zindex = VFConnectionPoint.DefaultZindex.ToString();
                                        
                                        int ang;
                                        // A non-numeric angle or zindex falls back to the default
                                        // instead of throwing.
                                        if ( !int.TryParse(angle, out ang) )
                                        {
                                            ang = VFConnectionPoint.DefaultAngle;
                                        }

                                        int zin;
                                        if ( !int.TryParse(zindex, out zin) )
                                        {
                                            zin = VFConnectionPoint.DefaultZindex;
                                        }


                                        //the value is separeted by some "|" e.g. "<location>1|2</location>"
                                        string loc = subtree.ReadElementString();
                                        // The element text must hold at least two values split by
                                        // '|'; "12.5|40" gives x = 12.5 and y = 40. One value
                                        // throws IndexOutOfRangeException and bad numbers throw
                                        // FormatException. float.Parse uses the invariant culture's
                                        // decimal separator.
                                        string[] locs = loc.Split(new char[] { '|' });
                                        float x = float.Parse(locs[0], System.Globalization.CultureInfo.InvariantCulture);
                                        float y = float.Parse(locs[1], System.Globalization.CultureInfo.InvariantCulture);


                                        VFConnectionPoint p = new VFConnectionPoint(x, y, name, ang, zin);


                                        // AddConnectionPoint sets the owner, makes the name unique
                                        // and also puts the point into DrawingObjects.
                                        AddConnectionPoint(p);
                                    }
                                    else subtree.Read();
                                }
                                else subtree.Read();
                            }
                        }
                        else reader.Read();
                    }
                    else reader.Read();
                }
                reader.Close();


                try
                {
                    string path = m_ImagePath;
                    if ( !Path.IsPathRooted(path) )
                    {
                        path = Path.Combine(Path.GetDirectoryName(m_XmlFileName), path);
                    }
                    // The bitmap is copied from the stream so the stream can be closed; a GDI+
                    // image made straight from a stream needs that stream to stay open.
                    FileStream imageFileStream = new FileStream(path, FileMode.Open,  System.IO.FileAccess.Read);
                    m_Image = new Bitmap(Image.FromStream(imageFileStream));
                    imageFileStream.Close();
                }
                catch
                {
                   //archive not loaded or something like that
                }

                // When the image is missing or fails to load, a 1x1 size keeps later scale factor
                // divisions (value / m_Size) away from zero.
                if ( m_Image == null ) //some kind of error
                {
                    m_Size = new SizeF(1,1);
                }
                else
                {
                    m_Size = m_Image.Size;
                }
            }
            else
            {
                DrawingObjects = VFDrawingObjectList.LoadOnly(XmlFileName);

                // don't move this line because depends on the m_DrawingObjects
                DrawingObjects.Owner = this;    // without this line the objects loaded from the vfi inside the vfinst will null owner reference
                DrawingObjects.Setup(this);     // without this line the c# standard objects will not be able to check input parameters.

                // For folder instruments the type comes from the file name as passed in, without
                // extension; "Scope.vfinst" gives "Scope".
                m_Type = Path.GetFileNameWithoutExtension(xml);

                // Points have to be read before OnMoveOrResize so their positions are updated
                // together with the other objects.
                ReadOwnConnectionPointsFromList();

                OnMoveOrResize();

                // The size is taken from the union bounds of the loaded objects after they have
                // been positioned.
                m_Size = DrawingObjects.GetBounds().Size;
            }

            NameChanged += new NameChangedEventHandler(OnInstrumentNameChanged);

            // Setting Name after the handler is attached raises NameChanged, so points are renamed
            // under the new instrument name.
            Name = Type;
        }

        private Image GetImage()
        {
            if (m_Image != null)
                return m_Image;

            // Instruments without an image are rendered from their drawing objects; a 1x1 bitmap
            // stands in when that yields nothing, so callers never get null.
            Image image = DrawingObjects.ToImage();

            if (image == null)
            {
                image = new Bitmap(1, 1);
            }

            return image;
        }

        /// <summary>
        /// Constructor that takes a DrawingObjectList for Initialization instead of a string to the instrument path
        /// </summary>
        /// <param name="objects">The DrawingObjectList for this instrument</param>
        public VFDrawingInstrument(VFDrawingObjectList objects) : this()
        {
            DrawingObjects = objects;
            DrawingObjects.Owner = this;
            // SetOwnership detaches objects from any earlier owner list and prefixes dotted names
            // with this instrument's name.
            SetOwnership();
            m_Size = DrawingObjects.GetBounds().Size;
            OnMoveOrResize();
        }

        /// <summary>
        /// Gets or prvately sets the XmlFileName
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public string XmlFileName
        {
            get { return m_XmlFileName; }
            private set { m_XmlFileName = value; }
        }

        /// <summary>
        /// Gets the unique Type of the VFInstrument
        /// </summary>
        [Browsable(false)]
        public string Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Gets or sets the image (preferably through ImagePath though)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public Image Image
        {
            get
            {
                return GetImage();
            }
            set 
            { 
                m_Image = value;
                // A null value throws here on Size; the size always follows the new image.
                m_Size = value.Size;
            }
        }

        /// <summary>
        /// Gets the unscaled size of the instrument.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override SizeF Size
        {
            get
            {
                // Size is the stored base size times the scale factors; a 100x50 base with factors
                // 2 and 0.5 gives 200x25.
                return new SizeF(m_Size.Width * xFactor, m_Size.Height * yFactor);
            }
            set
            {
                // The base constructor may set Size before m_Points exists; then the base size is
                // stored directly instead of turning into scale factors.
                if (m_Points == null) // during constructor
                {
                    m_Size = value;
                    return;
                }

                // A zero base width or height gives an infinite or NaN factor.
                xFactor = value.Width / m_Size.Width;
                yFactor = value.Height / m_Size.Height;

                OnMoveOrResize();
            }
        }

        /// <summary>
        /// Gets a copy of the ConnectionPoints of this instrument directly in this instrument's list, not including the ConnectionPoints of inside objects
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public virtual IList<VFConnectionPoint> OwnConnectionPoints
        {
            get
            {
                // The returned copy can be changed without touching the instrument's own list.
                return new List<VFConnectionPoint>(m_Points);
            }
        }

        /// <summary>
        /// Gets a copy of all the ConnectionPoints of this instrument and their children.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public virtual IList<VFConnectionPoint> AllConnectionPoints
        {
            get
            {
                return new List<VFConnectionPoint>(m_AllPoints);
            }
        }

        /// <summary>
        /// Gets or sets the path of the image for this instrument
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public override string ImagePath
        {
            get
            {
                return base.ImagePath;
            }
            set
            {
                base.ImagePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the DrawingObjectList where this instrument gets its DrawingObjects from (hierarchical structure!)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public virtual VFDrawingObjectList DrawingObjects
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

        [System.Xml.Serialization.XmlElement("DrawingObjects")]
        [Browsable(false)]
        public virtual List<VFDrawingObject> DrawingObjectsForXml
        {
            get
            {
                return m_DrawingObjects.DrawingObjects;
            }
            set
            {
                m_DrawingObjects = new VFDrawingObjectList(value);
            }
        }

        /// <summary>
        /// Gets or sets whether this instrument is standalone (*.vfi, without DrawingObjects) or the archive with objects inside (*.vfinst)
        /// </summary>
        [Browsable(false)]
        public bool IsStandalone
        {
            get
            {
                return m_IsStandalone;
            }
            set
            {
                m_IsStandalone = value;
            }
        }

        /// <summary>
        /// Gets a copy of the Connections directly in this instrument's list, not including the Connections of inside objects
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public IList<VFConnection> OwnConnections
        {
            get
            {
                // Unlike the point lists, this returns the live list, so changes to it change the
                // instrument.
                return m_Connections;
            }
        }

        /// <summary>
        /// Gets a copy of all the Connections of this instrument and their children.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public IList<VFConnection> AllConnections
        {
            get
            {
                return m_AllConnections;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public override VFDrawingInstrument FinalOwner
        {
            get
            {
                // Following Owner upward ends at the root instrument, whose Owner is null.
                if (m_Owner == null)
                    return this;

                return m_Owner.FinalOwner;
            }
        }

        /// <summary>
        /// Function to check whether the name of the supplied point is unique among all the ConnectionPoints belonging to objects in this instrument and if not, return a new name that is unique.
        /// </summary>
        /// <param name="point">Name to be checked.</param>
        /// <returns></returns>
        public string GetUniqueConnectionPointName(VFConnectionPoint point)
        {
            //check if name is unique, if not make it unique
            string name = point.Name;
            // An empty name always counts as not unique and is replaced below.
            bool notUnique = name == "";

            if (!notUnique)
            {
                // Points are compared against the other points in this instrument only, with the
                // point itself excluded through Equals.
                for (int i = 0; i < m_Points.Count && !notUnique; i++)
                {
                    if (m_Points[i].Name == name && !m_Points[i].Equals(point))
                        notUnique = true;
                }
            }

            if (!notUnique)
                return name;

            int link = 0;

            if (name == "")
                name = "VFConnectionPoint";

            name += "#";
            // Everything from the first '#' on is dropped and "#n" added; "CLK#3" becomes "CLK#"
            // and then gets the first free number, e.g. "CLK#0".
            name = name.Substring(0, name.IndexOf('#')) + "#";
            for (int i = 0; i < m_Points.Count; i++)
            {
                if (m_Points[i].Name == name + link && !m_Points[i].Equals(point))
                {
                    link++;
                    // The scan restarts after each clash, so the number found matches no other
                    // point; for n points this runs at most O(n²) checks.
                    i = -1;
                }
            }

            return name + link;
        }

        public virtual VFConnectionPoint GetNearestPointTo(PointF p)
        {
            double dist = double.MaxValue;
            
            // Each nested instrument adds only its own nearest point, so the search is done level
            // by level but gives the overall nearest.
            List<VFConnectionPoint> connPoints = new List<VFConnectionPoint>(m_Points);

            foreach (VFDrawingObject dObj in DrawingObjects)
            {
                if (dObj is VFDrawingInstrument)
                {
                    VFConnectionPoint instanceConnPoint = (dObj as VFDrawingInstrument).GetNearestPointTo(p);
                    if (instanceConnPoint != null)
                        connPoints.Add(instanceConnPoint);
                }
            }

            if (connPoints.Count == 0)
                return null;

            // The first candidate stands in as the result when every distance is NaN or infinite.
            VFConnectionPoint nearest = connPoints[0];

            foreach (VFConnectionPoint point in connPoints)
            {
                double dist2 = VFDrawingHelper.distanceBetween(point.FinalLocation, p);

                if (dist2 < dist)
                {
                    dist = dist2;
                    nearest = point;
                }
            }

            return nearest;
        }

        public virtual VFConnectionPoint GetPointFromName(String connName)
        {
            //prefix separtor is '#'
            string prefix = connName.Contains("#") ? connName.Remove(connName.IndexOf('#')) : connName;
            IList<VFConnectionPoint> connPoints = new List<VFConnectionPoint>();

            foreach (VFConnectionPoint point in m_Points)//own connp
            {
                //cut hierarchical instrument name if available to maps int names
                string pointName = point.Name.Contains(".") ? point.Name.Substring(point.Name.LastIndexOf('.') + 1) : point.Name;
                //if full name found
                if (pointName.Equals(connName))
                {
                    return point;
                }
                //if short integer name or other partial name
                else if (point.Name.StartsWith(prefix))
                {
                    if(!point.Name.Contains("#") || point.Name.IndexOf('#') == prefix.Length) //int values name do not have '#'
                        connPoints.Add(point);
                }
            }

            if ( DrawingObjects != null )
            {
                foreach (VFDrawingObject drawingObject in DrawingObjects)
                {
                    if ( drawingObject is VFDrawingInstrument ) //Its a instrument!
                    {
                        VFDrawingInstrument instrument = drawingObject as VFDrawingInstrument;

                        VFConnectionPoint cp = instrument.GetPointFromName(connName);

                        if (cp != null)
                        {
                            // An exact match in a child wins right away; anything else counts as
                            // only one candidate.
                            if (cp.Name == connName)
                            {
                                return cp;
                            }
                            connPoints.Add(cp);
                        }
                    }
                }
            }

            // Only a match that is not ambiguous is returned; no candidate or several give null.
            if (connPoints.Count == 1)
            {
                return connPoints[0];
            }

            return null;
        }


        /// <summary>
        /// Draws this Instrument onto a Graphics Object
        /// </summary>
        /// <param name="g">Graphic Object onto which to draw</param>
        public override void Draw(Graphics g)
        {
            DrawInstrument(g);
        }


        /// <summary>
        /// Draws the instrument. If it is standalone, only its image is drawn. Otherwise, it draws all its objects and children.
        /// Includes connection points that are not circled in their own Zorder.
        /// </summary>
        /// <param name="g">Graphic Object onto which to draw</param>
        internal virtual List<VFConnectionPoint> DrawInstrument(Graphics g)
        {
            List<VFConnectionPoint> connPoints = new List<VFConnectionPoint>();
            //If instrument is invisible, don't draw.
            if (!m_Visible) return connPoints;
            if ( !IsStandalone )
            {
                foreach (VFDrawingObject drawingObject in DrawingObjects.DrawingObjectsSortedUsingZIndex())
                {
                    //if object is Instrument, draw recursively
                    if ( drawingObject is VFDrawingInstrument )
                    {
                        VFDrawingInstrument instrument = drawingObject as VFDrawingInstrument;

                        connPoints.AddRange(instrument.DrawInstrument(g));
                    }
                    else drawingObject.Draw(g); //else, draw object on the canvas
                }

                // The selection frame is drawn after the children, so it lies on top of them.
                if (IsGroupSelected)
                {
                    g.DrawRectangle(SelectionColorPen, VFDrawingHelper.makeRectangleSizePositiveInteger(FinalBounds));
                }

            }
            else
            {
                connPoints.AddRange(m_Points);

                foreach (VFConnectionPoint conPoint in m_Points)
                {
                    conPoint.DrawInstrument(g);
                }

                base.Draw(g);
            }
            // Only the root instrument draws the collected points, after every object, so points
            // sit above all nested content whatever their z-order.
            if (m_Owner == null)
            {
                foreach (var connPoint in connPoints)
                {
                    connPoint.DrawInstrument(g);
                }
            }
            return connPoints;
        }

        /// <summary>
        /// Reads the connection points directly in this instrument's DrawingObjectList
        /// </summary>
        public void ReadOwnConnectionPointsFromList()
        {
            // Clearing first lets a repeated call rebuild the list without duplicates; m_AllPoints
            // is not cleared.
            m_Points.Clear();
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if ( obj is VFConnectionPoint )
                {
                    AddConnectionPoint(obj as VFConnectionPoint);
                }
            }
        }

        public void ReadPossibleConnections()
        {
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFConnectionPoint)
                {
                    (obj as VFConnectionPoint).ReadPossibleConnections(DrawingObjects);
                }
            }
        }

        public void UpdateXmlPossibleConnectionsNames()
        {
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFConnectionPoint)
                {
                    (obj as VFConnectionPoint).UpdatePossibleConnectionsForXml();
                }
            }
        }
	
        /// <summary>
        /// Calls an internal static method that reads the connections of child instruments in the supplied instrument.
        /// Must be a valid child, otherwise an exception will be raised.
        /// </summary>
        /// <param name="instrument">Instrument whose child instruments' connections should be added.</param>
        public void ReadConnectionPointsFromList(VFDrawingObjectList list)
        {
            VFDrawingInstrument instr = list.Owner;
            // Owners are followed upward to check that this instrument is an ancestor of list, the
            // list's owner included.
            while (instr != this && instr != null)
                instr = instr.Owner;

            if (instr == null)
                throw new ArgumentException("List was not a child DrawingObjectList!", "list");

            ReadConnectionPointsFromList_NoCheck(list);
        }

        /// <summary>
        /// Recursive internal function to add connection points of child instruments to this instrument.
        /// Requires the instrument check in the public method.
        /// </summary>
        /// <param name="instrument"></param>
        private void ReadConnectionPointsFromList_NoCheck(VFDrawingObjectList list)
        {
            foreach (VFDrawingObject obj in list)
            {
                if (obj is VFConnectionPoint)
                {
                    RegisterChildConnectionPoint(obj as VFConnectionPoint);
                }
                else if (obj is VFDrawingInstrument)
                {
                    ReadConnectionPointsFromList_NoCheck((obj as VFDrawingInstrument).DrawingObjects);
                    // Each nested instrument's collected points are added as well, besides the
                    // points found by walking into it.
                    foreach ( VFConnectionPoint point in (obj as VFDrawingInstrument).AllConnectionPoints)
                    {
                        RegisterChildConnectionPoint(point);
                    }
                }
            }
        }


        /// <summary>
        /// Adds the point p to the instrument (this) as a connectionPoint and checks if the Name is unique. 
        /// Plus attaches the Event NameChanged to this instument if p changes its name
        /// </summary>
        /// <param name="p">The connectionPoint</param>
        /// <returns>The unique name of this new connectionPoint</returns>
        public string AddConnectionPoint(VFConnectionPoint p)
        {
            // The owner is set before the name check, which runs against this instrument's
            // m_Points.
            p.Owner = this;
            string oldName = p.Name;
            string name = GetUniqueConnectionPointName(p);

            //if name is different now, change point name and all connection names
            if (name != oldName)
            {
                p.Name = name; //set new name
                //set all connection names to new point name
                foreach (VFConnection conn in p.OwnConnections)
                {
                    if (conn.Start.ConnPtName == oldName)
                        conn.Start = new VFConnectionStartEnd(p.Name, p.Name);
                    else if (conn.End.ConnPtName == oldName)
                        conn.End = new VFConnectionStartEnd(p.Name, p.Name);
                    else break;
                }
            }

            if ( !m_Points.Contains(p) )
            {
                m_Points.Add(p);
            }
            
            RegisterChildConnectionPoint(p);
            p.Owner = this;

            // Each call adds the handler again, so a point added more than once gets it more than
            // once.
            p.NameChanged += new NameChangedEventHandler(p.OnConnectionPointNameChanged);

            p.OnMoveOrResize();

            // The point is put into the drawing list as well, so it is drawn and serialized with
            // the other objects; m_DrawingObjects is null only before construction finishes.
            if (m_DrawingObjects != null  && !m_DrawingObjects.DrawingObjects.Contains(p))
            {
                m_DrawingObjects.Add(p);
            }

            return p.Name;
        }

        /// <summary>
        /// Registers (Adds) a connection point that is inside this instrument pasted to here through m_Points list
        /// </summary>
        /// <param name="p">The ConnectionPoint to be registered.</param>
        public void RegisterChildConnectionPoint(VFConnectionPoint p)
        {
            if (!m_AllPoints.Contains(p))
                m_AllPoints.Add(p);
        }



        /// <summary>
        /// Adds a connection to this instrument and all it's owning instruments.
        /// </summary>
        /// <param name="c"></param>
        public virtual void AddConnection(VFConnection c)
        {
            m_Connections.Add(c);
            RegisterChildConnection(c);
        }

        /// <summary>
        /// Removes a connection from this instrument and all its owning instruments.
        /// </summary>
        /// <param name="c"></param>
        public virtual void RemoveConnection(VFConnection c)
        {
            m_Connections.Remove(c);
            UnregisterChildConnection(c);
        }

        /// <summary>
        /// Registers (Adds) a connection that is inside this instrument pasted to here through m_AllConnection list
        /// </summary>
        /// <param name="connection"></param>
        public void RegisterChildConnection(VFConnection connection)
        {
            // A connection is listed at every level up to the root, so the root's AllConnections
            // holds all connections in the tree.
            AllConnections.Add(connection);
            if (Owner != null)
            {
                Owner.RegisterChildConnection(connection);
            }
        }

        /// <summary>
        /// Removes a connection that is inside this instrument pasted to here through m_AllConnection list
        /// </summary>
        /// <param name="connection"></param>
        public void UnregisterChildConnection(VFConnection connection)
        {
            AllConnections.Remove(connection);
            if ( Owner != null )
            {
                Owner.UnregisterChildConnection(connection);
            }
        }


        /// <summary>
        /// Checks for every object in the DrawingObjects list whether their owner is this instrument and if not,
        /// correct this.
        /// </summary>
        public void SetOwnership()
        {
            if (DrawingObjects == null)
                return;

            foreach (VFDrawingObject obj in m_DrawingObjects)
            {
                if (obj.Owner != null && obj.Owner != this)
                {
                    // An object moved from another instrument is taken out of that instrument's
                    // list first so it is never owned twice.
                    obj.Owner.DrawingObjects.RemoveFromList(obj);
                }
                obj.Owner = this;
                
                if (obj.Name.Contains("."))
                {
                    // Only names that already contain a dot get a new prefix; "OLD.PIN" under
                    // "IDL" becomes "IDL.PIN", and a name with no dot stays as it is.
                    obj.Name = obj.Name.Substring(obj.Name.IndexOf(".") + 1);
                    obj.Name = obj.Owner.Name + "." + obj.Name;
                }
                //update all children
                if (obj is VFDrawingInstrument)
                {
                    (obj as VFDrawingInstrument).SetOwnership();
                }
            }
        }

        public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
        {
            base.ReviveAfterDeserialization(instruments);

            if (DrawingObjects.Owner == null)
                DrawingObjects.Owner = this;

            // Event handlers are not serialized and have to be attached again after
            // deserialization.
            NameChanged += new NameChangedEventHandler(OnInstrumentNameChanged);
            
            ReadOwnConnectionPointsFromList();

            foreach (VFDrawingObject drawingObject in DrawingObjects)
            {
                drawingObject.ReviveAfterDeserialization(instruments);
            }
        }

        /// <summary>
        /// Get a List of every DrawingObjects in the hierarchy.
        /// Should be used whenever something is copied to ensure that not the reference of a main VFI-component is copied which changes if one
        /// vfi connects to the other and a new unique name is assigned (e.g. THRPIN becomes IDL.THRPIN). This way when copied to another vfi
        /// the reference is shown as a external conection.
        /// </summary>
        /// <returns></returns>
        public List<VFDrawingObject> GetAllDrawingObjectsInHierarchy()
        {
            // Every call climbs to the root, so the result is the same whichever nested instrument
            // starts the call.
            if (m_Owner == null) //end of references reached. Haven't called GetAllDrawingObjects for FinalOwner yet but this instance is a owner.
            {
                List<VFDrawingObject> list = new List<VFDrawingObject>();
				
                if (TopLevelDOList != null)
                {
                    foreach (VFDrawingObject drawingObject in TopLevelDOList.DrawingObjects)
                    {
                        list.Add(drawingObject);
                        if (drawingObject is VFDrawingInstrument) // Its a instrument!
                        {
                            list.AddRange((drawingObject as VFDrawingInstrument).GetAllDrawingObjects());
                        }
                    }
					
                    // When this root is not among the top-level objects, the top-level list is
                    // thrown away and only this instrument's own hierarchy is returned.
                    if (!list.Contains(this))
                    {
                        list = new List<VFDrawingObject>();
                    }
                }
				
                List<VFDrawingObject> drawingObjects = GetAllDrawingObjects();
                foreach (VFDrawingObject drawingObject in drawingObjects)
                {
                    if (!list.Contains(drawingObject))
                        list.Add(drawingObject);
                }
				
                return list;
            }
            return m_Owner.GetAllDrawingObjectsInHierarchy();
        }

        /// <summary>
        /// Gets all drawing objects including all instruments in DrawingObjects.
        /// </summary>
        /// <returns>All drawing objects including all instruments in DrawingObjects.</returns>
        public List<VFDrawingObject> GetAllDrawingObjects()
        {
            List<VFDrawingObject> list = new List<VFDrawingObject>();

            if ( DrawingObjects == null || DrawingObjects.Count == 0 )
            {
                return list;
            }

            foreach (VFDrawingObject drawingObject in DrawingObjects)
            {
                list.Add(drawingObject);
                // The check against this guards against an instrument that holds itself, which
                // would recurse without end.
                if (drawingObject is VFDrawingInstrument && drawingObject != this ) // Its a instrument but not me, too!!
                {
                    list.AddRange((drawingObject as VFDrawingInstrument).GetAllDrawingObjects());
                }
            }

            return list;
        }

        public void CheckDrawingObjectNames()
        {
            if (DrawingObjects == null || DrawingObjects.Count == 0)
            {
                return;
            }

            DrawingObjects.Owner = this;

            DrawingObjects.CheckDrawingObjectNames();
        }

        /// <summary>
        /// Create standalone code that creates all elements of this instrument, given it is standalone.
        /// Do not use this method for writing code - consider using WriteObject on the library object.
        /// </summary>
        /// <param name="code">The code writer.</param>

        public override void WriteCode(CodeGenerator code)
        {
            WriteCode(code, null);
        }

        /// <summary>
        /// This method should not be used explicitly.
        /// The appropriate method is 'WriteCode(CodeGenerator code)'.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="filePath"></param>

        public void WriteCode(CodeGenerator code, string filePath)
        {
            // A folder instrument with a file path is written as a constructor call that reloads
            // the folder, so its objects are not written out one by one.
            if (filePath != null && IsStandalone == false)
                code.Create(this, "new " + typeof(VFDrawingInstrument).FullName + "(@\"" +
                    filePath + "\", \"\")");

            base.WriteCode(code);

            code.BeginStatement(this);
            code.Append("Type = ");
            code.AppendString(Type);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("IsStandalone = ");
            code.Append(IsStandalone);
            code.EndStatement();

            if (IsStandalone)
            {
                // Editing brackets the AddConnectionPoint calls in the generated code.
                code.BeginStatement(this);
                code.Append("DrawingObjects.Editing = true");
                code.EndStatement();

                foreach (VFConnectionPoint cpt in OwnConnectionPoints)
                {
                    code.BeginStatement(this);
                    code.Append("AddConnectionPoint(new "
                            + "TelbeRen.ValiFrame.Base.Drawing.VFConnectionPoint(");
                    // The generated calls keep each point's location, name, angle and zindex.
                    code.Append(cpt.Location.X, cpt.Location.Y);
                    code.Append(", ");
                    code.AppendString(cpt.Name);
                    code.Append(", ");
                    code.Append(cpt.PreferredAngle, cpt.Zindex);
                    code.Append("))");
                    code.EndStatement();
                }

                code.BeginStatement(this);
                code.Append("DrawingObjects.Editing = false");
                code.EndStatement();
            }
            else if (DrawingObjects != null && filePath == null)
            {
                // The list has to be written before this instrument refers to it by name.
                code.RequireWritten(DrawingObjects);
                
                code.BeginStatement(this);
                code.Append("DrawingObjects = ");
                code.AppendName(DrawingObjects);
                code.EndStatement();

                code.BeginStatement(this);
                // The generated code calls SetOwnership and then OnMoveOrResize, the same order as
                // the list constructor, so owners are set before positions are recomputed.
                code.Append("SetOwnership()");
                code.EndStatement();

                code.BeginStatement(this);
                code.Append("OnMoveOrResize()");
                code.EndStatement();
            }
        }

        public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
        {
            foreach (VFDrawingObject drawingObject in DrawingObjects)
            {
                // Children are transformed before the instrument so they share the top owner
                // bounds unchanged.
                drawingObject.Transform(topOwnerBounds, transformActions, transformedObjects);
            }

            base.Transform(topOwnerBounds, transformActions, transformedObjects);
        }

        /// <summary>
        /// Function that has to be calles after changing the position/size of the instrument. This function updates the 
        /// graphics stuff like position, size and connection points
        /// </summary>
        public override void OnMoveOrResize()
        {
            // Any exception from a child or connection update is swallowed, so one failing object
            // stops the rest from updating without any message.
            try
            {
                if (m_Points == null)
                    m_Points = new List<VFConnectionPoint>();

                foreach (VFDrawingObject obj in DrawingObjects)
                    obj.OnMoveOrResize();

                foreach (VFConnection conn in OwnConnections)
                    conn.OnMoveOrResize();
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Function to scale the instrument with the supplied factor
        /// </summary>
        /// <param name="scaleFactor"></param>
        public override void Scale(float scaleFactor)
        {
            base.Scale(scaleFactor);
            OnMoveOrResize();
        }

        /// <summary>
        /// Eventhandler for the InstrumentNameChanged-Event. This gets called if the name of this instrument changes.
        /// </summary>
        /// <param name="sender">Who initiated the event</param>
        /// <param name="e">EventArgs param</param>
        public void OnInstrumentNameChanged(object sender, EventArgs e)
        {
            // Points react to the instrument rename first; the uniqueness check then runs on the
            // names that result.
            foreach (VFConnectionPoint connPoint in m_Points)
                connPoint.OnConnectionPointNameChanged(this, EventArgs.Empty);

            foreach (VFConnectionPoint point in m_Points)
            {
                // A handler is added on every rename, so the same point collects duplicate
                // handlers over time.
                point.NameChanged += new NameChangedEventHandler(point.OnConnectionPointNameChanged);

                string oldPointName = point.Name;
                string pointName = GetUniqueConnectionPointName(point);

                if (oldPointName != pointName)
                {
                    point.Name = pointName;
                    foreach (VFConnection conn in point.OwnConnections)
                    {
                        
                        if (conn.Start.ConnPtName == oldPointName)
                        {
                            // When the connection end refers to the point by its own old name, the
                            // instrument part takes the new point name; otherwise it takes this
                            // instrument's name.
                            string instName = conn.Start.InstIntName == oldPointName ? point.Name : Name;
                            conn.Start = new VFConnectionStartEnd(instName, point.Name);
                        }
                        else if (conn.End.ConnPtName == oldPointName)
                        {
                            string instName = conn.End.InstIntName == oldPointName ? point.Name : Name;
                            conn.End = new VFConnectionStartEnd(instName, point.Name);
                        }
                        else
                            break;

                        conn.OnMoveOrResize();
                    }
                }
            }

            // Child names with dots are prefixed again with the new instrument name.
            SetOwnership();
        }

        /// <summary>
        /// This is triggered when a instrument is pasted into another one to update the ConnectionPoints' references to the parent instrument.
        /// </summary>
        /// <param name="owner"></param>
        public override void RemovedOwner(VFDrawingInstrument owner)
        {
            base.RemovedOwner(owner);

            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFDrawingInstrument)
                {
                    (obj as VFDrawingInstrument).RemovedOwner(owner);
                }
            }
        }

        /// <summary>
        /// This is triggered when a instrument is pasted into another one to add the ConnectionPoints' references to the parent instrument.
        /// </summary>
        /// <param name="owner"></param>
        public override void AddedOwner(VFDrawingInstrument owner)
        {
            base.AddedOwner(owner);

            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFDrawingInstrument)
                {
                    (obj as VFDrawingInstrument).AddedOwner(owner);
                }
            }
        }

        /// <summary>
        /// Resets the size of this VFInstrument to its original image size.
        /// </summary>
        public override void ResetSize()
        {
            Image i = m_Image;
            if (!m_IsStandalone)
                i = m_DrawingObjects.ToImage();

            if (i != null)
                m_Size = i.Size;

            base.ResetSize();
        }
    }
}
