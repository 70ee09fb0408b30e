/*
 * Abstract base for every drawable shape. It holds a local location, an unscaled size, per-axis
 * factors, colors and an optional owning instrument. When an owner is set, the final location,
 * size, factors and visibility are composed recursively up the owner chain, and Draw
 * implementations paint in those final coordinates. For XML, colors travel as strings and the
 * owner travels as a name, re-linked by ReviveAfterDeserialization once all instruments exist.
 * WriteCode emits property statements through a CodeGenerator. The static name table is shared by
 * all objects and is cleared with ResetCodeNames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable()]
    [XmlInclude(typeof(VFEllipseArea))]
    [XmlInclude(typeof(VFPoint))]
    [XmlInclude(typeof(VFRectangleArea))]
    [XmlInclude(typeof(VFEllipseOutline))]
    [XmlInclude(typeof(VFRectangleOutline))]
    [XmlInclude(typeof(VFEllipseFilled))]
    [XmlInclude(typeof(VFRectangleFilled))]
    [XmlInclude(typeof(VFText))]
    [XmlInclude(typeof(VFLine))]
    [XmlInclude(typeof(VFLinePath))]
    [XmlInclude(typeof(VFArrow))]
    [XmlInclude(typeof(VFImage))]
    [XmlInclude(typeof(VFConnection))]
    [XmlInclude(typeof(VFConnectionPoint))]
    [XmlInclude(typeof(VFDrawingInstrument))]
    [XmlInclude(typeof(VFDrawingObject))]

    public abstract class VFDrawingObject : CodeWriteable, IComparable<VFDrawingObject> // Base class
    {

        /// <summary>
        /// Relative to the owner's final location, in the owner's scaled units; absolute when there
        /// is no owner.
        /// </summary>
        protected PointF m_Location = new PointF(0, 0);
        /// <summary>
        /// Unscaled size; the scaled values come from multiplying by FinalXFactor and FinalYFactor.
        /// Can become negative after Transform.
        /// </summary>
        protected SizeF m_Size = new SizeF(50, 50);
        protected float m_LineWidth = 1;
        protected Color m_LineColor = Color.Black;
        protected Color m_FillColor = Color.White;
        protected string m_Name;
        protected bool m_Visible = true;
        protected VFDrawingInstrument m_Owner = null;
        /// <summary>
        /// This object's own per-axis multipliers; they become negative when the object is
        /// mirrored.
        /// </summary>
        protected float m_XFactor = 1, m_YFactor = 1;
        protected int m_Zindex = 0;

        /// <summary>
        /// Static, so the flag applies to every drawing object at once.
        /// </summary>
        protected static bool m_EditMode = true;
        public static readonly Color SelectionColor = Color.Yellow;
        public static readonly Pen SelectionColorPen = new Pen(SelectionColor);

        /// <summary>
        /// Blend weight toward SelectionColor, where 0 means no blend of its own and the owner's
        /// value is used instead.
        /// </summary>
        private double m_UseSelectionColor = 0.0;


        public static bool EditMode { get => m_EditMode; set => m_EditMode = value; }

        [Description("Determines whether the DrawingObject is visible or hidden.")]
        [Category("Appearance")]
        public bool Visible {
            get => m_Visible;
            set => m_Visible = value;
        }

        [Description("The DrawingObject's Name.")]
        [Category("Advanced")]
        public virtual string Name {
            get => m_Name;
            // NameChanged fires after the field is updated, so handlers read the new name.
            set {
                this.m_Name = value;
                if (this.NameChanged != null)
                    this.NameChanged(this, EventArgs.Empty);
            }
        }

        [Description("This will set the index of the Z-Axis and thus allows to bring objects to the front or send to the back.")]
        [DisplayName("Z-Index")]
        [Category("Appearance")]
        public virtual int Zindex {
            get => m_Zindex;
            set => m_Zindex = value;
        }

        [XmlIgnore]
        [TypeConverter(typeof(VFSizeFConverter))]
        [Description("The Size of the DrawingObject can also be changed by dragging the mouse with right mouse button held.")]
        [Category("Advanced")]
        public virtual SizeF Size {
            get => new SizeF(m_Size.Width * FinalXFactor, m_Size.Height * FinalYFactor);
            set {
                // With no owner, the requested value is stored as the unscaled size. If xFactor is
                // 2 and the width is set to 100, Size then reads back 200.
                if (Owner == null) {
                    m_Size = value;
                } else {
                    // This turns the requested size into a factor against the unscaled size times
                    // the owner's total factor. For example, a width of 50 set to 100 under an
                    // unscaled owner gives an xFactor of 2.
                    xFactor = value.Width / (m_Size.Width * Owner.FinalXFactor);
                    // Under an owner, m_Size stays as it is and only the factors change.
                    yFactor = value.Height / (m_Size.Height * Owner.FinalYFactor);
                }

                // Subclasses are told after both branches, whichever way the size was stored.
                OnMoveOrResize();
            }
        }

        [Description("The Location of the DrawingObject can also be changed by dragging the mouse with left mouse button held or with Ctrl + Arrow Keys, where holding Shift will use smaller steps.")]
        [Category("Advanced")]
        [TypeConverter(typeof(VFPointFConverter))]
        public virtual PointF Location {
            get => m_Location;
            set {
                m_Location = value;

                OnMoveOrResize();
            }
        }

        [DisplayName("Line Width")]
        [Category("Appearance")]
        public virtual float LineWidth {
            get => m_LineWidth;
            set => m_LineWidth = value;
        }

        [XmlIgnore]
        [DisplayName("Line Color")]
        [Category("Appearance")]
        public virtual Color LineColor {
            get => m_LineColor;
            set => m_LineColor = value;
        }

        [XmlIgnore]
        [DisplayName("Fill Color")]
        [Category("Appearance")]
        public virtual Color FillColor {
            get => m_FillColor;
            set => m_FillColor = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public double UseSelectionColor {
            // A nonzero own weight wins; otherwise the nearest ancestor's weight applies. A
            // top-level object returns its own value, which may be 0.
            get => m_UseSelectionColor != 0 || m_Owner == null ? m_UseSelectionColor : m_Owner.UseSelectionColor;
            set => m_UseSelectionColor = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool FinalVisible {
            // Hidden whenever any ancestor is hidden, even if this object's own flag is true.
            get => Owner == null ? m_Visible : m_Visible && Owner.FinalVisible;
        }

        [Browsable(false)]
        public virtual float xFactor {
            get => m_XFactor;
            set => m_XFactor = value;
        }

        [Browsable(false)]
        public float FinalXFactor {
            // Product of the factors up the chain; for example, own 2 times owner 1.5 gives 3.
            get => m_Owner == null ? xFactor : xFactor * m_Owner.FinalXFactor;
        }

        [Browsable(false)]
        public virtual float yFactor {
            get => m_YFactor;
            set => m_YFactor = value;
        }

        [Browsable(false)]
        public float FinalYFactor {
            get => m_Owner == null ? yFactor : yFactor * m_Owner.FinalYFactor;
        }

        [XmlElement("Size")]
        [Browsable(false)]
        public SizeF SerialisationSize {
            // Serialized under the name "Size" because Size itself is ignored for XML and returns
            // scaled values.
            get => m_Size;
            set => m_Size = value;
        }

        [Browsable(false)]
        public virtual PointF FinalLocation {
            // Offset scaled by the owner's final factors, not this object's own. For example, an
            // owner at (10,20) with factor 2 and a local (5,5) gives (20,30).
            get {
                if (Owner == null)
                    return Location;

                PointF p = Owner.FinalLocation;
                return new PointF(p.X + Location.X * m_Owner.FinalXFactor, p.Y + Location.Y * m_Owner.FinalYFactor);
            }
        }

        [Browsable(false)]
        public virtual SizeF FinalSize {
            get => new SizeF(m_Size.Width * FinalXFactor, m_Size.Height * FinalYFactor);
        }

        [Browsable(false)]
        [XmlElement("LineColor")]
        public virtual string LineColorString {
            get {
                // The Color properties are ignored for XML, so these string forms carry the colors
                // when saving and loading.
                ColorConverter converter = new ColorConverter();
                return converter.ConvertToString(m_LineColor);
            }
            set {
                ColorConverter converter = new ColorConverter();
                m_LineColor = (Color)converter.ConvertFromString(value);
            }
        }

        [Browsable(false)]
        [XmlElement("FillColor")]
        public virtual string FillColorString {
            get {
                ColorConverter converter = new ColorConverter();
                return converter.ConvertToString(m_FillColor);
            }
            set {
                ColorConverter converter = new ColorConverter();
                m_FillColor = (Color)converter.ConvertFromString(value);
            }
        }

        [Browsable(false)]
        public string OwnerName;

        [XmlIgnore]
        [Browsable(false)]
        public virtual VFDrawingInstrument Owner {
            get => m_Owner;
            set {
                // Only re-links the object; it does not convert coordinates. AddedOwner and
                // RemovedOwner do that work.
                m_Owner = value;
                OwnerName = value == null ? "" : value.Name;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public virtual VFDrawingInstrument FinalOwner {
            // Delegates up the chain, so a top-level object yields null.
            get => m_Owner == null ? null : m_Owner.FinalOwner;
        }


        [XmlIgnore]
        [Browsable(false)]
        public virtual RectangleF Bounds {
            // Local coordinates, with width and height made positive so negated sizes still give a
            // usable rectangle.
            get => VFDrawingHelper.makeRectangleSizePositive(new RectangleF(Location, Size));
        }

        [XmlIgnore]
        [Browsable(false)]
        public RectangleF FinalBounds {
            // Not made positive, so after a rotation or mirror the width or height may be
            // negative.
            get => new RectangleF(FinalLocation, FinalSize);
        }

        public void SetBounds(float x, float y, float width, float height) {
            SetLocation(x, y);
            SetSize(width, height);
        }

        public void SetBounds(RectangleF bounds) { SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height); }

        public void SetLocation(float x, float y) {
            m_Location = new PointF(x, y);
            OnMoveOrResize();
        }

        public void SetLocation(PointF location) { SetLocation(location.X, location.Y); }

        /// <summary>
        /// Writes the unscaled size directly, bypassing the owner factor conversion in the Size
        /// setter.
        /// </summary>
        public void SetSize(float width, float height) { m_Size = new SizeF(width, height); }

        public void SetSize(SizeF size) { SetSize(size.Width, size.Height); }

        /// <summary>
        /// Scaling this object's factors also scales every child's final size and position, since
        /// those multiply through FinalXFactor and FinalYFactor.
        /// </summary>
        public virtual void Scale(float scaleFactor) {
            m_XFactor *= scaleFactor;
            m_YFactor *= scaleFactor;
            m_LineWidth *= scaleFactor;
        }

        public void ScaleToWidth(float targetWidth) {
            // For example, a final width of 50 with a target of 100 scales by 2.
            Scale(targetWidth / FinalSize.Width);
        }

        public override String ToString() { return Name; }
        public virtual double DistanceTo(PointF p) { return VFDrawingHelper.distanceFromPointToRectangle(p, new RectangleF(Location, Size)); }

        public abstract void Draw(Graphics g);

        protected VFDrawingObject() {
        }

        protected VFDrawingObject(string name) {
            m_Name = name;
        }

        public virtual void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments) {
            // The lookup goes by name, so all instruments must be in the dictionary first. A name
            // not present throws KeyNotFoundException.
            m_Owner = OwnerName == null || OwnerName == "" ? null : instruments[OwnerName];
        }

        public virtual void RemovedOwner(VFDrawingInstrument owner) {
            // Runs only after Owner has already been cleared. It folds the old owner's offset and
            // factors into this object, so it stays in place. For example, an owner at (10,10)
            // with factor 2 and a local (5,5) gives (20,20), and the factors double.
            if (this.Owner == null) { // We are the top parent
                m_Location = new PointF(m_Location.X * owner.xFactor + owner.Location.X, m_Location.Y * owner.yFactor + owner.Location.Y);
                m_XFactor *= owner.xFactor;
                m_YFactor *= owner.yFactor;
            }
        }

        public virtual void AddedOwner(VFDrawingInstrument owner) {
            // This is the inverse of RemovedOwner and needs Owner to be set to this owner first.
            // Under that owner, (20,20) with factor 2 maps back to (5,5), and the factors are
            // halved.
            if (Owner != null && Owner.Equals(owner)) {
                m_Location = new PointF((m_Location.X - owner.Location.X) / owner.xFactor, (m_Location.Y - owner.Location.Y) / owner.yFactor);
                m_XFactor /= owner.xFactor;
                m_YFactor /= owner.yFactor;
            }
        }

        public int CompareTo(VFDrawingObject other) { return this.Name.CompareTo(other.Name); }

        // Methods used for code generation
        public virtual void WriteCode(CodeGenerator code) {
            // The object and its owner must be declared in the generated code before any statement
            // refers to them.
            code.RequireCreated(new CodeWriteable[] { this, this.Owner });
            // Reflection on the runtime type lets a subclass suppress a statement by overriding
            // the property with XmlIgnore, as VFRectangleOutline does for FillColorString.
            if (GetType().GetProperty("FillColorString").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("FillColorString = \"");
                code.Append(FillColorString);
                code.Append("\"");
                code.EndStatement();
            }

            if (GetType().GetProperty("LineColorString").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("LineColorString = \"");
                code.Append(LineColorString);
                code.Append("\"");
                code.EndStatement();
            }

            if (GetType().GetProperty("LineWidth").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("LineWidth = ");
                code.Append(LineWidth);
                code.EndStatement();
            }

            code.BeginStatement(this);
            code.Append("SetBounds(");
            // Raw local values are written, and the factors are emitted separately below, so the
            // object is rebuilt with the same scaling.
            code.Append(m_Location.X, m_Location.Y, m_Size.Width, m_Size.Height);
            code.Append(")");
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Name = ");
            code.AppendString(Name);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Owner = ");
            code.AppendName(this.Owner);
            code.EndStatement();

            // OwnerName is emitted as well as Owner so the generated object carries the same name
            // link it would carry after XML loading.
            code.BeginStatement(this);
            code.Append("OwnerName = ");
            code.AppendString(this.Owner == null ? "" : this.Owner.Name);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Visible = ");
            code.Append(Visible);
            code.EndStatement();

            if (GetType().GetProperty("xFactor").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("xFactor = ");
                code.Append(xFactor);
                code.EndStatement();
            }

            if (GetType().GetProperty("yFactor").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("yFactor = ");
                code.Append(yFactor);
                code.EndStatement();
            }

            if (GetType().GetProperty("Zindex").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0) {
                code.BeginStatement(this);
                code.Append("Zindex = ");
                code.Append(Zindex);
                code.EndStatement();
            }
        }

        private Color makeColorWithFactor(Color color1, Color color2, double factor) {
            // Blends linearly by factor, and any factor outside (0,1] leaves color1 as it is. The
            // three-argument FromArgb makes the result fully opaque. For example, black blended
            // with yellow at 0.5 gives (127,127,0).
            if (factor > 0 && factor <= 1)
                return Color.FromArgb((int)(color2.R * factor + color1.R * (1 - factor)), (int)(color2.G * factor + color1.G * (1 - factor)), (int)(color2.B * factor + color1.B * (1 - factor)));
            else
                return color1;
        }

        public virtual void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects) {
            // Connections are left unchanged by this method.
            if (!(this is VFConnection)) {
                // Calculate center position (in owners local coords)
                PointF centerOffset = new PointF(Size.Width / 2, Size.Height / 2); // objects are rotate around their center, so we need to manually change the objects position later on
                PointF centerLocation = new PointF(Location.X + Size.Width / 2, Location.Y + Size.Height / 2);

                // Odd rotation values are handled as quarter turns, which swap width and height
                // and also swap the two factors.
                if ((int)transformActions.Rotation % 2 == 1) {
                    if (transformActions.Rotation == VFRotateAction.TiltRight) {
                        this.m_Size = new SizeF(m_Size.Height * -1, m_Size.Width);
                        // A top-level object turns about its own center. For example, location
                        // (0,0) and size (40,20) become size (-20,40) at (30,-10), which covers x
                        // 10..30 and y -10..30, still centered at (20,10). An owned object instead
                        // turns its offset about the owner's origin.
                        if (m_Owner == null)
                            this.m_Location = new PointF(centerLocation.X + centerOffset.Y, centerLocation.Y - centerOffset.X);
                        else
                            this.m_Location = new PointF(m_Location.Y * -1, m_Location.X);
                    } else if (transformActions.Rotation == VFRotateAction.TiltLeft) {
                        this.m_Size = new SizeF(m_Size.Height, m_Size.Width * -1);
                        if (m_Owner == null)
                            this.m_Location = new PointF(centerLocation.X - centerOffset.Y, centerLocation.Y + centerOffset.X);
                        else
                            this.m_Location = new PointF(m_Location.Y, m_Location.X * -1);
                    }

                    float tmp = this.m_XFactor;
                    this.m_XFactor = this.m_YFactor;
                    this.m_YFactor = tmp;
                } else if (transformActions.Rotation == VFRotateAction.Rotate180) {
                    this.m_Size = new SizeF(m_Size.Width * -1, m_Size.Height * -1);
                    if (m_Owner == null)
                        this.m_Location = new PointF(centerLocation.X + centerOffset.X, centerLocation.Y + centerOffset.Y);
                    else
                        this.m_Location = new PointF(m_Location.X * -1, m_Location.Y * -1);
                }

                // Mirroring moves only top-level objects; children follow through the negated
                // factor. It uses the scaled Size: a width of 40 at x 0 moves to x 40 with xFactor
                // -1, which still covers 0..40.
                if (transformActions.Mirroring == VFMirrorAction.MirrorLeftRight) {
                    if (m_Owner == null) {
                        this.m_Location = new PointF(Size.Width + m_Location.X, m_Location.Y);
                        this.m_XFactor *= -1;
                    }
                } else if (transformActions.Mirroring == VFMirrorAction.MirrorTopBottom) {
                    if (m_Owner == null) {
                        this.m_Location = new PointF(m_Location.X, Size.Height + m_Location.Y);
                        this.m_YFactor *= -1;
                    }
                }
            }
        }

        /// <summary>
        /// For single objects, this passes the object's own bounds and a list holding only itself.
        /// </summary>
        public void Transform(VFTransformActions transformActions) {
            // Setup simple transform for non-recursive objects (i.e. all Objects that aren't Groups)
            List<VFDrawingObject> modified = new List<VFDrawingObject>();
            modified.Add(this);
            Transform(this.Bounds, transformActions, modified);
        }

        public void SetName(string newName) {
            // Unlike the Name setter, this does not raise NameChanged.
            this.m_Name = newName;
        }

        /// <summary>
        /// Group selection paints in the full selection color. Otherwise the line color is blended
        /// using UseSelectionColor, so an owner's weight also applies.
        /// </summary>
        protected Color GetDrawingLineColor() { return this.IsGroupSelected ? SelectionColor : makeColorWithFactor(m_LineColor, SelectionColor, UseSelectionColor); }
        protected Color GetDrawingFillColor() { return this.IsGroupSelected ? SelectionColor : makeColorWithFactor(m_FillColor, SelectionColor, m_UseSelectionColor); }

        /// <summary>
        /// Called by the Location and Size setters and by SetLocation; empty here.
        /// </summary>
        public virtual void OnMoveOrResize() { }


        public event NameChangedEventHandler NameChanged;



        [XmlIgnore]
        [Browsable(false)]
        public bool IsGroupSelected;

        #region Code Generation

        /// <summary>
        /// Static and keyed by instance, so names persist across generation runs until
        /// ResetCodeNames is called.
        /// </summary>
        static IDictionary<VFDrawingObject, string> names = new Dictionary<VFDrawingObject, string>();

        public static string CodeName(VFDrawingObject obj) {
            // A name is assigned on first request from the current entry count, so names depend on
            // the order in which objects are first requested.
            if (!names.ContainsKey(obj)) names.Add(obj, "obj" + names.Count.ToString("D") + 1);
            return names[obj];
        }

        public static void ResetCodeNames() { names.Clear(); }

        public static void EnsureCodeObjectDeclared(StringBuilder code, string tabs, VFDrawingObject obj) {
            // CodeName registers the object while the declaration is written, so a second call for
            // the same object emits nothing.
            if (!names.ContainsKey(obj)) {
                code.Append(tabs);
                code.Append(obj.GetType().FullName);
                code.Append(' ');
                code.Append(CodeName(obj));
                code.Append(" = new ");
                code.Append(obj.GetType().FullName);
                code.Append("();");
                code.AppendLine();
            }
        }

        public static void EnsureCodeObjectsDeclared(StringBuilder code, string tabs, params VFDrawingObject[] objs) {
            foreach (VFDrawingObject o in objs) EnsureCodeObjectDeclared(code, tabs, o);
        }

        #endregion
    }
}
