/*
 * Wraps a power divider drawing loaded from a vfi file and rotated so that its middle connector
 * faces a chosen side. Each public factory maps a direction to a VFRotateAction and goes through
 * CreatePowerDividerInternal. That method loads and transforms the instrument, then passes it to
 * the private constructor, which adds it as a child. The connector properties look up points on
 * that inner instrument by the property's own name.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the PowerDivider. This device is used to make sure that 
    /// two or more test instruments (e.g. DUT and oscilloscope) use the same
    /// reference clock.
    /// </summary>
    public class PowerDivider : VFDrawingInstrument
    {
        private const string DefaultPowerDivider = @"Instruments\Photographic\11636B.vfi";

        VFDrawingInstrument m_InternalDivider;

        /// <summary>
        /// Top uses TiltLeft, bottom uses TiltRight, right uses no rotation and left uses
        /// Rotate180. Passing filePathInRoot replaces the default 11636B file.
        /// </summary>
        public static PowerDivider MiddleConnectorTowardsTop(string root, string filePathInRoot = DefaultPowerDivider)
        {
            return CreatePowerDividerInternal(root, filePathInRoot, VFRotateAction.TiltLeft);
        }

        public static PowerDivider MiddleConnectorTowardsBottom(string root, string filePathInRoot = DefaultPowerDivider)
        {
            return CreatePowerDividerInternal(root, filePathInRoot, VFRotateAction.TiltRight);
        }

        public static PowerDivider MiddleConnectorTowardsRight(string root, string filePathInRoot = DefaultPowerDivider)
        {
            return CreatePowerDividerInternal(root, filePathInRoot, VFRotateAction.DontRotate);
        }

        public static PowerDivider MiddleConnectorTowardsLeft(string root, string filePathInRoot = DefaultPowerDivider)
        {
            return CreatePowerDividerInternal(root, filePathInRoot, VFRotateAction.Rotate180);
        }

        private static PowerDivider CreatePowerDividerInternal(string root, string filePathInRoot, VFRotateAction rotation)
        {
            var powerDivider = new VFDrawingInstrument(filePathInRoot, root);
            powerDivider.Transform(new VFTransformActions(rotation, VFMirrorAction.DontMirror));
            return new PowerDivider(powerDivider);
        }

        private PowerDivider(VFDrawingInstrument internalDivider)
        {
            m_InternalDivider = internalDivider;
            m_DrawingObjects.Add(internalDivider);
        }

        /// <summary>
        /// nameof gives "MiddleConnector", "SideConnector1" and "SideConnector2", so the loaded
        /// file must name its points exactly so. Renaming one of these properties changes the name
        /// that is looked up.
        /// </summary>
        public VFConnectionPoint MiddleConnector => m_InternalDivider.GetPointFromName(nameof(MiddleConnector));

        public VFConnectionPoint SideConnector1 => m_InternalDivider.GetPointFromName(nameof(SideConnector1));

        public VFConnectionPoint SideConnector2 => m_InternalDivider.GetPointFromName(nameof(SideConnector2));

        public string Description => nameof(PowerDivider); 

        public string MiddleConnectorDescription => "Middle Connector of the " + Description;

        public string SideConnector1Description => "Side Connector of the " + Description;

        public string SideConnector2Description => "Second Side Connector of the " + Description;
    }
}
