/*
 * Keeps the ordered list of drawing objects (instruments, connection points, connections, texts)
 * that make up one drawing or the inside of one instrument, and keeps names, connections and the
 * owning instrument's preview in step as objects are added or removed. Instruments hold their own
 * lists, so most lookups and checks recurse into nested lists depth-first. Every change goes
 * through TryInvokeEvent, which raises Changed and marks the list unsaved; batch operations switch
 * events off and raise them once at the end. While Editing is set, Add skips renaming and owner
 * refresh, and switching Editing off runs them for the whole tree. Saving, loading and Copy all go
 * through one shared XmlSerializer, and a freshly deserialized list must go through Setup before
 * its objects are linked to each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.Base.Drawing {
    public class VFDrawingObjectList : CodeWriteable, IEnumerable<VFDrawingObject> {
        /// <summary>
        /// Only this list's own flag; the Editing property also reports true while the enclosing
        /// list is editing.
        /// </summary>
        bool m_IsEditing;

        /// <summary>
        /// The instrument whose contents this list holds, or null for a top-level drawing; it is
        /// not serialized and is hidden from property grids, so it is restored by Setup after
        /// loading.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public VFDrawingInstrument Owner;

        public bool IsDissolving;

        List<VFDrawingObject> m_DrawingObjects = new List<VFDrawingObject>();

        public VFDrawingObjectList() { }

        /// <summary>
        /// Uses AddRange rather than Add, so no renaming, owner assignment or event happens here;
        /// Setup does the linking for deserialized lists.
        /// </summary>
        public VFDrawingObjectList(IList<VFDrawingObject> objectList) {
            DrawingObjects.AddRange(objectList);
        }

        /// <summary>
        /// When false, TryInvokeEvent neither raises Changed nor clears the saved flag; batch
        /// methods save and restore it around their loops.
        /// </summary>
        bool m_InvokeEventEnable = true;
        bool m_IsSaved = true;

        public List<VFDrawingObject> DrawingObjects {
            get {
                return m_DrawingObjects;
            }
            set {
                m_DrawingObjects = value;
            }
        }

        public event ChangedEventHandler Changed;

        [XmlIgnore]
        public bool IsSaved {
            get {
                return m_IsSaved || DrawingObjects.Count == 0;
            }
            set {
                m_IsSaved = value;
            }
        }

        public int Count {
            get {
                return DrawingObjects.Count;
            }
        }

        public bool InvokeEventEnable {
            get {
                return m_InvokeEventEnable;
            }
            set {
                m_InvokeEventEnable = value;
            }
        }

        /// <summary>
        /// True if this list or the list that holds its owner instrument is editing, so one flag
        /// set at the top covers every nested list. Setting it pushes the value down into every
        /// nested instrument list, and clearing it runs sanitize to catch up on the renaming and
        /// image refresh that Add skipped.
        /// </summary>
        public bool Editing {
            get {
                return m_IsEditing ||
                     Owner != null && Owner.Owner != null && Owner.Owner.DrawingObjects.Editing;
            }
            set {
                m_IsEditing = value;
                foreach (VFDrawingObject o in DrawingObjects)
                    if (o is VFDrawingInstrument)
                        (o as VFDrawingInstrument).DrawingObjects.Editing = value;

                if (!value) {
                    sanitize();
                }
            }
        }

        /// <summary>
        /// Uses LINQ Max over the objects' Zindex values, so the list must hold at least one object
        /// or Max throws InvalidOperationException.
        /// </summary>
        public int MaxZIndex {
            get {
                return this.Max(drawingObject => drawingObject.Zindex);
            }
        }

        /// <summary>
        /// Adds a new object to the DrawingObjectList.
        /// </summary>
        /// <param name="obj">The object to be added.</param>
		public void Add(VFDrawingObject obj) {
            // Null objects and objects already in the list are ignored without raising Changed.
            if (obj == null)
                return;
            if (DrawingObjects.Contains(obj))
                return;

            // Hooks the point's own handler to its name change so that the point can react when it
            // is renamed.
            if (obj is VFConnectionPoint) {
                obj.NameChanged += (obj as VFConnectionPoint).OnConnectionPointNameChanged;
            }

            // Outside edit mode the object may be renamed before it is inserted, so its name is
            // unique across the whole hierarchy.
            if (!Editing) {
                string newName = GetUniqueDrawingObjectName(obj);
                if (newName != obj.Name) obj.Name = newName;
            }

            DrawingObjects.Add(obj);

            // An added instrument's inner names are checked only after it is in the list, so they
            // are compared against a hierarchy that already contains it.
            if (obj is VFDrawingInstrument && !Editing) {
                (obj as VFDrawingInstrument).CheckDrawingObjectNames();
            }

            // The owner is assigned before the owner refresh below, so that refresh sees the
            // object as belonging to this list.
            obj.Owner = Owner;
            if (!Editing && Owner != null) {
                if (obj is VFDrawingInstrument) {
                    Owner.ReadConnectionPointsFromList((obj as VFDrawingInstrument).DrawingObjects);
                }

                // A non-standalone owner shows its contents as a picture, so its image and size
                // are rebuilt from the updated list.
                if (!Owner.IsStandalone) {
                    Owner.Image = ToImage();
                    RectangleF bounds = GetBounds();
                    Owner.SetSize(bounds.Width, bounds.Height);
                }
            }

            TryInvokeEvent();
        }

        /// <summary>
        /// Renames, depth-first, every object whose name clashes with another one in the hierarchy,
        /// and objects inside nested instruments too; it raises no event itself.
        /// </summary>
        public void CheckDrawingObjectNames() {
            foreach (VFDrawingObject o in DrawingObjects) {
                string newName = GetUniqueDrawingObjectName(o);
                if (newName != o.Name) o.Name = newName;

                if (o is VFDrawingInstrument) {
                    (o as VFDrawingInstrument).CheckDrawingObjectNames();
                }
            }
        }

        /// <summary>
        /// Catches up after edit mode on the work Add skipped: renaming, and rebuilding the owner's
        /// image and size (only when the list is not empty), then having the owner read its own
        /// connection points again.
        /// </summary>
        void sanitize() {
            CheckDrawingObjectNames();

            if (Owner != null && !Owner.IsStandalone && DrawingObjects.Count > 0) {
                Owner.Image = ToImage();
                RectangleF bounds = GetBounds();
                Owner.SetSize(bounds.Width, bounds.Height);
            }

            if (Owner != null) {
                Owner.ReadOwnConnectionPointsFromList();
            }
        }

        public void AddObjects(IEnumerable<VFDrawingObject> objects) {
            AddObjects(objects.ToArray());
        }

        /// <summary>
        /// Events are off while the objects are added, so subscribers see one Changed call for the
        /// whole batch; the caller's previous setting is put back, not forced to true.
        /// </summary>
        public void AddObjects(params VFDrawingObject[] objects) {
            bool oldInvokeEnable = InvokeEventEnable;
            InvokeEventEnable = false;

            foreach (VFDrawingObject obj in objects) {
                Add(obj);
            }

            InvokeEventEnable = oldInvokeEnable;
            TryInvokeEvent();
        }

        public void AddConnectionsOnTop(IEnumerable<VFConnection> objects) {
            AddConnectionsOnTop(objects.ToArray());
        }

        /// <summary>
        /// All given connections get the same Zindex, one above the current highest, with
        /// AutoZindex off so they keep it. For example, with a highest Zindex of 4 every connection
        /// gets 5. The list must not be empty, because of MaxZIndex.
        /// </summary>
        public void AddConnectionsOnTop(params VFConnection[] objects) {
            int maxZIndex = MaxZIndex;
            foreach (VFConnection o in objects) {
                o.AutoZindex = false;
                o.Zindex = maxZIndex + 1;
            }
            AddObjects(objects);
        }

        /// <summary>
        /// Connections and instruments go through their own removal so that connection
        /// registrations are undone; any other object is just taken out of the list.
        /// </summary>
        public void Remove(VFDrawingObject obj) {
            if (obj is VFConnection) {
                RemoveConnection(obj as VFConnection);
                return;
            }
            if (obj is VFDrawingInstrument) {
                RemoveInstrument(obj as VFDrawingInstrument);
                return;
            }
            DrawingObjects.Remove(obj);
            TryInvokeEvent();
        }

        /// <summary>
        /// Events are held back during the removal so that only one Changed is raised. If no object
        /// has the name, nothing is removed but Changed is still raised.
        /// </summary>
        public void Remove(string name) {
            bool invokeEventEnable = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            Remove(GetVFDrawingObject(name));
            m_InvokeEventEnable = invokeEventEnable;
            TryInvokeEvent();
        }

        /// <summary>
        /// Takes the object out of the list only, with none of the connection unregistering that
        /// Remove does.
        /// </summary>
        public void RemoveFromList(VFDrawingObject obj) {
            DrawingObjects.Remove(obj);
            TryInvokeEvent();
        }

        public void RemoveFromList(string name) {
            DrawingObjects.Remove(GetVFDrawingObject(name));
            TryInvokeEvent();
        }

        /// <summary>
        /// Searches this level only and returns the first object with an exactly equal name, or
        /// null.
        /// </summary>
        public VFDrawingObject GetVFDrawingObject(string name) {
            foreach (VFDrawingObject d in DrawingObjects) {
                if (d.Name == name) {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks at this level first, then depth-first through nested instruments in list order,
        /// and stops at the first match.
        /// </summary>
        public VFDrawingObject GetVFDrawingObjectNested(string name) {
            VFDrawingObject result = GetVFDrawingObject(name);

            if (result == null) {
                foreach (VFDrawingObject o in DrawingObjects) {
                    if (o is VFDrawingInstrument) {
                        if ((result = (o as VFDrawingInstrument).DrawingObjects.GetVFDrawingObjectNested(name)) != null) {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lazy pre-order walk: an object is yielded before the contents of its own list, so an
        /// instrument that is itself a T comes before its children.
        /// </summary>
        public IEnumerable<T> FindAllNested<T>() where T : VFDrawingObject {
            foreach (VFDrawingObject o in DrawingObjects) {
                if (o is T) {
                    yield return o as T;
                }
                if (o is VFDrawingInstrument) {
                    foreach (T s in (o as VFDrawingInstrument).DrawingObjects.FindAllNested<T>()) {
                        yield return s;
                    }
                }
            }
        }

        /// <summary>
        /// The types nested inside VFDrawingObject are passed as extra known types, so objects of
        /// those types in the list can be written and read back as list elements.
        /// </summary>
        static readonly System.Xml.Serialization.XmlSerializer serializer
            = new System.Xml.Serialization.XmlSerializer(typeof(List<VFDrawingObject>), typeof(VFDrawingObject).GetNestedTypes());

        /// <summary>
        /// Instruments refresh their XML connection names before connection points do the same, and
        /// then the drawing is moved so its top-left corner sits at 0,0. That move stays in place
        /// after saving.
        /// </summary>
        public void Save(string path) {
            foreach (VFDrawingObject d in DrawingObjects) {
                if (d is VFDrawingInstrument) (d as VFDrawingInstrument).UpdateXmlPossibleConnectionsNames();
            }

            foreach (VFDrawingObject d in DrawingObjects) {
                if (d is VFConnectionPoint) (d as VFConnectionPoint).UpdatePossibleConnectionsForXml();
            }

            this.MoveTo(new PointF(0, 0));

            VFImage.m_SaveMode = true;
            StreamWriter writer = new StreamWriter(path);
            serializer.Serialize(writer, DrawingObjects);
            writer.Close();

            // The written file is checked by loading it again; the loaded list is discarded and
            // only serves as the test.
            try {
                Load(path);
            } catch (Exception e) {
                if (Services.UserInteraction.ShowMessage("The created save file is corrupt! Retry saving?", "Error", OptionsE.YesNo, IconE.Error) == ResultE.Yes) {
                    // An InvalidOperationException from the reload leads to the question about
                    // names, and answering yes runs CheckDrawingObjectNames before the second
                    // write.
                    if (e is InvalidOperationException && Services.UserInteraction.ShowMessage("It seems some drawing objects' names are wrong. Do you want the Connection Diagram Editor to rename your drawing objects? (Custom names will usually not be lost.)", "Question", OptionsE.YesNo, IconE.Question) == ResultE.Yes)
                        CheckDrawingObjectNames();

                    writer = new StreamWriter(path);
                    serializer.Serialize(writer, DrawingObjects);
                    writer.Close();
                    try {
                        Load(path);
                    } catch {
                        if (Services.UserInteraction.ShowMessage("Saving failed again. Should the corrupt save file be deleted?", "Question", OptionsE.YesNo, IconE.Question) == ResultE.Yes) {
                            try {
                                File.Delete(path);
                            } catch { }
                        }
                        return;
                    }
                    Services.UserInteraction.ShowMessage("Saving succeeded.", "Info", OptionsE.OK, IconE.Information);
                } else {
                    if (Services.UserInteraction.ShowMessage("Should the corrupt save file be deleted?", "Question", OptionsE.YesNo, IconE.Question) == ResultE.Yes) {
                        try {
                            File.Delete(path);
                        } catch { }
                    }
                    return;
                }
            }
            // The save-mode flag and IsSaved are only reset on the path that reaches this point;
            // the early returns above leave both as they are.
            VFImage.m_SaveMode = false;
            IsSaved = true;
        }

        /// <summary>
        /// Shifts every object by the same offset so that the top-left corner of the bounds lands
        /// on newOrigin. For example, bounds at (15,30) and a newOrigin of (0,0) move every object
        /// by (-15,-30). Nothing moves if the corner is already there.
        /// </summary>
        void MoveTo(PointF newOrigin) {
            RectangleF bounds = GetBounds();

            float movX = newOrigin.X - bounds.X;
            float movY = newOrigin.Y - bounds.Y;
            if (movX != 0 || movY != 0) {
                foreach (VFDrawingObject o in DrawingObjects) {
                    o.SetLocation(o.Location.X + movX, o.Location.Y + movY);
                }
            }
        }

        /// <summary>
        /// The finally block closes the reader and clears the static save-mode flag even when
        /// deserialization throws. The result is not yet linked, so callers must run Setup on it.
        /// </summary>
        internal static VFDrawingObjectList LoadOnly(string path) {
            VFImage.m_SaveMode = true;
            StreamReader reader = new StreamReader(path);
            try {
                return new VFDrawingObjectList(serializer.Deserialize(reader) as List<VFDrawingObject>);
            } finally {
                reader.Close();
                VFImage.m_SaveMode = false;
            }
        }

        /// <summary>
        /// The order matters. Instruments first read their own connection points and possible
        /// connections, and then the top-level points resolve theirs against this list. After that
        /// the name-to-instrument map is built, ownership is set, and last every object is revived
        /// with the map so connections can find their instruments by name.
        /// </summary>
        public void Setup(VFDrawingInstrument owner) {
            foreach (VFDrawingObject o in DrawingObjects) {
                if (o is VFDrawingInstrument) {
                    (o as VFDrawingInstrument).ReadOwnConnectionPointsFromList();
                    (o as VFDrawingInstrument).ReadPossibleConnections();
                }
            }

            foreach (VFDrawingObject o in DrawingObjects) {
                if (o is VFConnectionPoint) {
                    (o as VFConnectionPoint).ReadPossibleConnections(this);
                }
            }

            Dictionary<string, VFDrawingInstrument> allInstrumentsDict = LookForAllInstrumentsIn(this);

            // The owner may already be in the map, or be absent from it; it is added under its own
            // name only when it is not already a value there.
            if (owner != null) {
                owner.SetOwnership();
                if (!allInstrumentsDict.ContainsValue(owner))
                    allInstrumentsDict.Add(owner.Name, owner);
            }
            foreach (VFDrawingObject o in DrawingObjects) {
                if (o is VFDrawingInstrument) {
                    (o as VFDrawingInstrument).SetOwnership();
                }
            }

            if (owner != null) {
                owner.ReviveAfterDeserialization(allInstrumentsDict);
            }
            foreach (VFDrawingObject o in DrawingObjects) {
                // Objects only get a new Owner when one is passed in, so Load with null keeps
                // whatever Owner deserialization left.
                if (owner != null) o.Owner = owner;
                o.ReviveAfterDeserialization(allInstrumentsDict);
            }

            TryInvokeEvent();
        }

        /// <summary>
        /// IsSaved is set after Setup because Setup raises Changed, which would otherwise mark the
        /// list as unsaved.
        /// </summary>
        public static VFDrawingObjectList Load(string path) {
            VFDrawingObjectList result = LoadOnly(path);
            result.Setup(null);
            result.IsSaved = true;
            return result;
        }

        /// <summary>
        /// Walks the list and the lists of nested instruments depth-first and maps each name to an
        /// instrument. When two instruments share a name, the first one found keeps it and the
        /// later ones are left out.
        /// </summary>
        public static Dictionary<string, VFDrawingInstrument> LookForAllInstrumentsIn(VFDrawingObjectList dolist) {
            Dictionary<string, VFDrawingInstrument> allInstruments = new Dictionary<string, VFDrawingInstrument>();

            foreach (VFDrawingObject o in dolist.DrawingObjects) {
                if (o is VFDrawingInstrument) {
                    if (!allInstruments.ContainsKey(o.Name))
                        allInstruments.Add(o.Name, o as VFDrawingInstrument);

                    foreach (VFDrawingInstrument i in LookForAllInstrumentsIn((o as VFDrawingInstrument).DrawingObjects).Values)
                        if (!allInstruments.ContainsKey(i.Name))
                            allInstruments.Add(i.Name, i);
                }
            }
            return allInstruments;
        }

        /// <summary>
        /// Collects the connections at this level and, through recursion, inside nested
        /// instruments, in list order; nothing is removed as a duplicate.
        /// </summary>
        public static List<VFConnection> LookForAllConnectionsIn(VFDrawingObjectList dolist) {
            List<VFConnection> connectionsList = new List<VFConnection>();

            foreach (VFDrawingObject o in dolist.DrawingObjects) {
                if (o is VFConnection) {
                    connectionsList.Add(o as VFConnection);
                } else if (o is VFDrawingInstrument) {
                    connectionsList.AddRange(LookForAllConnectionsIn((o as VFDrawingInstrument).DrawingObjects));
                }
            }

            return connectionsList;
        }

        /// <summary>
        /// Sorts a copy so that the stored order is unchanged. List.Sort is not stable, so objects
        /// with equal Zindex may come out in any order. Lower Zindex comes first and is drawn
        /// first, so it ends up underneath.
        /// </summary>
        public List<VFDrawingObject> DrawingObjectsSortedUsingZIndex() {
            List<VFDrawingObject> drawingObjects = new List<VFDrawingObject>(DrawingObjects);

            drawingObjects.Sort((x, y) => x != null && y != null ? x.Zindex.CompareTo(y.Zindex) : 0);

            return drawingObjects;
        }

        /// <summary>
        /// The drawing is moved temporarily so its bounds start at the origin, and the bitmap gets
        /// two extra pixels each way. For example, bounds of 100.7 by 50.2 give a 102 by 52 image.
        /// Edit mode is switched off while drawing, and connection points are not drawn. An empty
        /// list, or any exception, gives null.
        /// </summary>
        public Bitmap ToImage() {
            try {
                if (DrawingObjects.Count > 0) {
                    RectangleF bounds = GetBounds();
                    MoveTo(PointF.Empty);
                    bool oldEditMode = VFDrawingObject.EditMode;
                    VFDrawingObject.EditMode = false;

                    Bitmap drawing = new Bitmap((int)bounds.Width + 2, (int)bounds.Height + 2);
                    Graphics g = Graphics.FromImage(drawing);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.Clear(Color.White);

                    foreach (VFDrawingObject o in DrawingObjectsSortedUsingZIndex()) {
                        if (!(o is VFConnectionPoint))
                            o.Draw(g);
                    }

                    VFDrawingObject.EditMode = oldEditMode;
                    // Puts the objects back at their original top-left corner.
                    MoveTo(bounds.Location);

                    return drawing;
                } else {
                    return null;
                }
            } catch { return null; }
        }

        /// <summary>
        /// Draws the drawing, scaled by the given factor, into an image. It has to contain VFDrawingObjects.
        /// </summary>
        /// <param name="scaleFactor">The factor the drawing is scaled by.</param>
        public Bitmap ToImage(float scaleFactor) {
            // Scales up, draws, then scales by the reciprocal to return. For example, 2 is undone
            // by 0.5. Any float rounding from the two steps stays in the objects' sizes and
            // locations.
            Scale(scaleFactor);
            Bitmap image = ToImage();
            Scale(1 / scaleFactor);
            return image;
        }

        /// <summary>
        /// Returns the rectangle all objects in the DrawingObjectList fit in exactly.
        /// </summary>
        /// <returns>The rectangle all objects in the DrawingObjectList fit in exactly.</returns>
        public RectangleF GetBounds() {
            if (DrawingObjects.Count > 0) {
                // Starts at MaxValue for X and Y so the first object always sets the minimum.
                // Width and height start at Epsilon and only grow.
                RectangleF drawingBounds = new RectangleF(float.MaxValue, float.MaxValue, float.Epsilon, float.Epsilon);

                foreach (VFDrawingObject o in DrawingObjects) {
                    RectangleF bounds = o.Bounds;
                    drawingBounds.X = Math.Min(drawingBounds.X, bounds.X);
                    drawingBounds.Y = Math.Min(drawingBounds.Y, bounds.Y);
                }
                // A second pass is needed because each right and bottom edge is measured from the
                // final minimum. For example, objects at (10,20,30×20) and (50,5,10×10) give X=10
                // and Y=5, width max(40−10, 60−10)=50 and height max(40−5, 15−5)=35.
                foreach (VFDrawingObject o in DrawingObjects) {
                    RectangleF bounds = o.Bounds;
                    drawingBounds.Width = Math.Max(drawingBounds.Width, bounds.Right - drawingBounds.X);
                    drawingBounds.Height = Math.Max(drawingBounds.Height, bounds.Bottom - drawingBounds.Y);
                }
                return drawingBounds;
            } else {
                return new RectangleF(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Adds a new connection from one instrument to another.
        /// </summary>
        /// <param name="i1">From</param>
        /// <param name="p1">From</param>
        /// <param name="i2">To</param>
        /// <param name="p2">To</param>
        public VFConnection AddConnection(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2) {
            // A connection point must either have no owner or belong to the given instrument. The
            // new connection goes straight into the list, bypassing Add, so it is not renamed and
            // gets no owner.
            if (p1.Owner != null && p1.Owner != i1) {
                throw new ArgumentException("The instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
            }
            if (p2.Owner != null && p2.Owner != i2) {
                throw new ArgumentException("The instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");
            }

            VFConnection newConnection = new VFConnection(i1, p1, i2, p2);
            DrawingObjects.Add(newConnection);

            TryInvokeEvent();

            return newConnection;
        }

        /// <summary>
        /// Instruments are looked up at this level only. The point loops do not stop early, so if
        /// two points share a name the last one wins.
        /// </summary>
        public VFConnection AddConnection(string i1Name, string p1Name, string i2Name, string p2Name) {
            VFDrawingInstrument i1 = GetVFDrawingObject(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = GetVFDrawingObject(i2Name) as VFDrawingInstrument;

            VFConnectionPoint p1 = null;
            VFConnectionPoint p2 = null;

            foreach (VFConnectionPoint p in i1.OwnConnectionPoints) {
                if (p.Name == p1Name) {
                    p1 = p;
                }
            }
            foreach (VFConnectionPoint p in i2.OwnConnectionPoints) {
                if (p.Name == p2Name) {
                    p2 = p;
                }
            }

            if (p1 == null) {
                throw new ArgumentException("Instrument " + i1.Name + " does not contain the Connection Point " + p1Name + "!", "i1 + p1");
            }
            if (p2 == null) {
                throw new ArgumentException("Instrument " + i2.Name + " does not contain the Connection Point " + p2Name + "!", "i2 + p2");
            }

            return AddConnection(i1, p1, i2, p2);
        }

        /// <summary>
        /// All four names are looked up through the nested search, so the points may sit at any
        /// depth.
        /// </summary>
        public VFConnection AddConnectionNested(string i1Name, string p1Name, string i2Name, string p2Name) {
            VFDrawingInstrument i1 = GetVFDrawingObjectNested(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = GetVFDrawingObjectNested(i2Name) as VFDrawingInstrument;

            VFConnectionPoint p1 = GetVFDrawingObjectNested(p1Name) as VFConnectionPoint;
            VFConnectionPoint p2 = GetVFDrawingObjectNested(p2Name) as VFConnectionPoint;

            return AddConnection(i1, p1, i2, p2);
        }

        /// <summary>
        /// Adds a connection between two ConnectionPoints.
        /// </summary>
        /// <param name="p1">From</param>
        /// <param name="p2">To</param>
        public VFConnection AddConnection(VFConnectionPoint p1, VFConnectionPoint p2) {
            // A point that has no owner is passed as the instrument end itself.
            VFConnection newConnection = new VFConnection(p1.Owner == null ? (VFDrawingInstrument)p1 : p1.Owner, p1, p2.Owner == null ? (VFDrawingInstrument)p2 : p2.Owner, p2);
            DrawingObjects.Add(newConnection);

            TryInvokeEvent();
            return newConnection;
        }

        /// <summary>
        /// Removes a connection from one instrument to another.
        /// </summary>
        /// <param name="i1">From</param>
        /// <param name="p1">From</param>
        /// <param name="i2">To</param>
        /// <param name="p2">To</param>
        public void RemoveConnection(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2) {
            if (p1.Owner != null && p1.Owner != i1) {
                throw new ArgumentException("The instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
            }
            if (p2.Owner != null && p2.Owner != i2) {
                throw new ArgumentException("The instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");
            }

            bool oldInvokeEnable = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            // The filtering works on copies, so the point's own connection list is never changed
            // while it is being looped over.
            List<VFConnection> temp = new List<VFConnection>(p1.OwnConnections);
            foreach (VFConnection c in new List<VFConnection>(temp)) {
                if (c.Start.InstIntName != i1.Name || c.Start.ConnPtName != p1.Name || c.End.InstIntName != i2.Name || c.End.ConnPtName != p2.Name) {
                    temp.Remove(c);
                }
            }
            for (int i = 0; i < temp.Count; i++) {
                RemoveConnection(temp[i]);
            }
            m_InvokeEventEnable = oldInvokeEnable;

            TryInvokeEvent();
        }

        /// <summary>
        /// All four objects are looked up at this level only, and each one is type-checked before
        /// the removal.
        /// </summary>
        public void RemoveConnection(string i1Name, string p1Name, string i2Name, string p2Name) {
            VFDrawingObject i1 = GetVFDrawingObject(i1Name);
            VFDrawingObject i2 = GetVFDrawingObject(i2Name);

            VFDrawingObject p1 = GetVFDrawingObject(p1Name);
            VFDrawingObject p2 = GetVFDrawingObject(p2Name);

            if (!(i1 is VFDrawingInstrument)) {
                throw new ArgumentException(i1Name + " is not a VFDrawingInstrument!");
            }
            if (!(i2 is VFDrawingInstrument)) {
                throw new ArgumentException(i2Name + " is not a VFDrawingInstrument!");
            }
            if (!(p1 is VFConnectionPoint)) {
                throw new ArgumentException(p1Name + " is not a VFConnectionPoint!");
            }
            if (!(p2 is VFConnectionPoint)) {
                throw new ArgumentException(p2Name + " is not a VFConnectionPoint!");
            }

            RemoveConnection(i1 as VFDrawingInstrument, p1 as VFConnectionPoint, i2 as VFDrawingInstrument, p2 as VFConnectionPoint);
        }

        public void RemoveConnectionNested(string i1Name, string p1Name, string i2Name, string p2Name) {
            VFDrawingInstrument i1 = GetVFDrawingObjectNested(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = GetVFDrawingObjectNested(i2Name) as VFDrawingInstrument;

            VFConnectionPoint p1 = GetVFDrawingObjectNested(p1Name) as VFConnectionPoint;
            VFConnectionPoint p2 = GetVFDrawingObjectNested(p2Name) as VFConnectionPoint;

            RemoveConnection(i1, p1, i2, p2);
        }

        /// <summary>
        /// The connection is unregistered from both instruments before it leaves the list, so
        /// neither instrument keeps a reference to it.
        /// </summary>
        public void RemoveConnection(VFConnection c) {
            c.Owner1.UnregisterChildConnection(c);
            c.Owner2.UnregisterChildConnection(c);
            DrawingObjects.Remove(c);
            TryInvokeEvent();
        }

        /// <summary>
        /// The instrument's connections are copied first because removing each connection changes
        /// the instrument's collections. Events are held back until the instrument itself is gone.
        /// </summary>
        public void RemoveInstrument(VFDrawingInstrument i) {
            bool oldInvokeEnable = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            foreach (VFConnection c in new List<VFConnection>(i.AllConnections)) {
                RemoveConnection(c);
            }
            DrawingObjects.Remove(i);
            m_InvokeEventEnable = oldInvokeEnable;
            TryInvokeEvent();
        }

        /// <summary>
        /// Moves a connection from one connectionpoint to another one
        /// </summary>
        /// <param name="c">The VFConnection you want to move</param>
        /// <param name="from">The VFConnectionpoint the VFConnection is starting or ending at.</param>
        /// <param name="to">The Connectionpoint the VFConnection should be moved to.</param>
        public void MoveConnection(VFConnection c, VFConnectionPoint from, VFConnectionPoint to) {
            if (c.Start.ConnPtName == from.Name) {
                from.RemoveConnection(c);
                to.AddConnection(c);

                c.Start = new VFConnectionStartEnd(to.Owner.Name, to.Name);
                c.Owner1 = to.Owner;
                TryInvokeEvent();
            } else if (c.End.ConnPtName == from.Name) {
                from.RemoveConnection(c);
                to.AddConnection(c);

                c.End = new VFConnectionStartEnd(to.Owner.Name, to.Name);
                c.Owner2 = to.Owner;
                TryInvokeEvent();
            } else {
                throw new ArgumentException("The specified VFConnection does neither start nor end at the specified VFConnectionPoint", "from");
            }
        }

        /// <summary>
        /// Moves all VFConnections at a VFConnectionpoint to another Connectionpoint
        /// </summary>
        /// <param name="constant">The constant connectionpoint every connection at it will be moved.</param>
        /// <param name="from">Every connection at the constant invonnectionpoint that starts or ends at this connectionpoint will be moved.</param>
        /// <param name="to">The new connectionpoint all other connections will be moved to.</param>
        public void MoveConnection(VFConnectionPoint constant, VFConnectionPoint from, VFConnectionPoint to) {
            List<VFConnection> temp = new List<VFConnection>(constant.OwnConnections);
            int couldMove = temp.Count;

            bool oldInvokeEnable = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            for (int i = 0; i < temp.Count; i++) {
                try {
                    MoveConnection(temp[i], from, to);
                } catch (ArgumentException) {
                    couldMove--;
                }
            }
            m_InvokeEventEnable = oldInvokeEnable;

            if (couldMove == 0) {
                throw new ArgumentException("A connection between the specified ConnectionPoints does not exist!", "constant + from");
            }

            TryInvokeEvent();
        }

        /// <summary>
        /// Replaces a text in every VFText of this list
        /// </summary>
        /// <param name="lookIntoText">if TRUE it will search for the old text in every text. If FALSE the old text has to be exactly the old text.</param>
        public void ReplaceText(string oldText, string newText, bool lookIntoText) {
            List<VFText> textList = new List<VFText>();
            foreach (VFDrawingObject o in DrawingObjects) {
                if (o is VFText) {
                    textList.Add(o as VFText);
                }
            }

            if (lookIntoText) {
                foreach (VFText o in textList) o.Text = o.Text.Replace(oldText, newText);
            } else {
                foreach (VFText o in textList) if (o.Text == oldText) o.Text = newText;
            }

            TryInvokeEvent();
        }

        /// <summary>
        /// Replaces a text in every VFText of this list and of all nested instruments
        /// </summary>
        /// <param name="lookIntoText">if TRUE it will search for the old text in every text. If FALSE the old text has to be exactly the old text.</param>
        public void ReplaceTextNested(string oldText, string newText, bool lookIntoText) {
            if (lookIntoText) {
                foreach (VFText o in FindAllNested<VFText>()) o.Text = o.Text.Replace(oldText, newText);
            } else {
                foreach (VFText o in FindAllNested<VFText>()) if (o.Text == oldText) o.Text = newText;
            }

            TryInvokeEvent();
        }

        /// <summary>
        /// Checks the name against every other object in the hierarchy: the owner's whole hierarchy
        /// when there is an owner, otherwise this list plus everything inside its instruments. An
        /// empty name starts as "VFDrawingObject", and the object itself is left out of the
        /// comparison.
        /// </summary>
        public string GetUniqueDrawingObjectName(VFDrawingObject obj) {
            string name = obj.Name;
            if (name == "") {
                name = "VFDrawingObject";
            }

            List<VFDrawingObject> allObjects;
            if (Owner == null) {
                allObjects = new List<VFDrawingObject>();
                if (DrawingObjects != null && DrawingObjects.Count > 0) {
                    foreach (VFDrawingObject o in DrawingObjects) {
                        if (o is VFDrawingInstrument) {
                            allObjects.AddRange((o as VFDrawingInstrument).GetAllDrawingObjects());
                        }
                        allObjects.Add(o);
                    }
                }
            } else {
                allObjects = Owner.GetAllDrawingObjectsInHierarchy();
            }
            allObjects.Remove(obj);

            List<string> allObjectsNames = new List<string>();

            bool nameTaken = false;
            foreach (VFDrawingObject o in allObjects) {
                if (name == o.Name) {
                    nameTaken = true;
                    break;
                }
            }

            if (nameTaken) {
                // For an object without an owner, any "#suffix" is cut off and the lowest free
                // number is appended. For example, "Res" or "Res#3" become "Res#1", or "Res#2" if
                // "Res#1" exists. A '#' at position 0 is not treated as a suffix, so "#a" becomes
                // "#a#1". An owned object is instead prefixed with its owner's name and a dot, and
                // that result is not checked again.
                int index = name.LastIndexOf('#');

                if (obj.Owner == null) {
                    name = name.Substring(0, index < 1 ? name.Length : index) + '#';

                    int number = 1;
                    foreach (VFDrawingObject o in allObjects) {
                        if (o.Name.StartsWith(name) && !allObjectsNames.Contains(o.Name))
                            allObjectsNames.Add(o.Name);
                    }
                    while (allObjectsNames.Contains(name + number))
                        number++;
                    name += number;
                } else {
                    name = obj.Owner.Name + '.' + name;
                }
            }

            return name;
        }


        /// <summary>
        /// Makes a deep copy by writing the objects to a temporary file and reading them back, then
        /// links the copy to the same owner through Setup and carries over the saved state.
        /// </summary>
        public VFDrawingObjectList Copy() {
            string tempFileName = Path.GetTempFileName();
            FileStream fileStream = new FileStream(tempFileName, FileMode.Create);
            serializer.Serialize(fileStream, DrawingObjects);

            fileStream.Seek(0, SeekOrigin.Begin);

            VFDrawingObjectList newList = new VFDrawingObjectList(serializer.Deserialize(fileStream) as List<VFDrawingObject>);

            fileStream.Close();

            File.Delete(tempFileName);

            newList.Setup(Owner);
            newList.IsSaved = IsSaved;

            return newList;
        }

        /// <summary>
        /// Invokes the Changed event, if allowed.
        /// </summary>
		public void TryInvokeEvent() {
            if (m_InvokeEventEnable && Changed != null) {
                Changed(this, EventArgs.Empty);
                m_IsSaved = false;
            }
        }

        /// <summary>
        /// Scales all objects within the drawing.
        /// </summary>
        public void Scale(float scaleFactor) {
            foreach (VFDrawingObject o in DrawingObjects) {
                o.Scale(scaleFactor);
                o.Location = new PointF(o.Location.X * scaleFactor, o.Location.Y * scaleFactor);
            }
        }

        /// <summary>
        /// The generated code sets Editing first, so that the Add calls it emits later skip
        /// renaming and owner refresh. Each Add is emitted only after that object's own code has
        /// been written, and RequireWritten makes sure that this happens.
        /// </summary>
        public void WriteCode(CodeGenerator code) {
            if (DrawingObjects.Count > 0) {
                code.BeginStatement(this);
                code.Append("Editing = true");
                code.EndStatement();
                foreach (VFDrawingObject obj in DrawingObjects) {
                    code.AfterWritten(obj, () => {
                        code.BeginStatement(this);
                        code.Append("Add(");
                        code.AppendName(obj);
                        code.Append(")");
                        code.EndStatement();
                    });
                    code.RequireWritten(obj);
                }
            }
        }

        public IEnumerator<VFDrawingObject> GetEnumerator() {
            return DrawingObjects.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return DrawingObjects.GetEnumerator();
        }

        /// <summary>
        /// Merges two DrawingObjectLists. The other one now is part of the original list for dissolving instruments
        /// </summary>
        public void MergeObjects(VFDrawingObjectList newDrawingObjects) {
            foreach (VFDrawingObject o in newDrawingObjects.DrawingObjects) {
                this.Add(o);
            }
        }
    }
}
