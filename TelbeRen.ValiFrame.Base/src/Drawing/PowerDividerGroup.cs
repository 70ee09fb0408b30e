/*
 * Groups two identical power dividers, one for each half of a differential signal, and exposes
 * their connectors as pairs, both by side and by data role. Make builds the dividers, wires their
 * side and middle connectors into right, left and bottom pairs, places them and sets a
 * description. TransformPowerDividers later rotates or mirrors both dividers and relabels the side
 * pairs so each still names the side it now faces. The input and output role pairs are fixed at
 * construction and keep pointing to the same connectors.
 */
using System.Drawing;
using VFBase;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class PowerDividerGroup : Group, ISmaDataTransmitter, ISmaDataReceiver
    {
        private PowerDivider m_Positive;
        private PowerDivider m_Negative;

        private SmaDifferentialPair m_RightConnectors;
        private SmaDifferentialPair m_LeftConnectors;
        private SmaDifferentialPair m_TopConnectors;
        private SmaDifferentialPair m_BottomConnectors;

        /// <summary>
        /// These role aliases are assigned once in the constructor: inputs are the middle
        /// connectors, outputs are side connector 2 and secondary outputs are side connector 1.
        /// </summary>
        private SmaDifferentialPair m_DataInputs;
        private SmaDifferentialPair m_DataOutputs;
        private SmaDifferentialPair m_SecondaryDataOutputs;

        private string m_Description;

        public static PowerDividerGroup Make(string rootFolder, string name = "")
        {
            // Passes null as the path, which MakePowerDivider replaces with the default drawing.
            return Make(rootFolder, null, name);
        }

        public static PowerDividerGroup Make(string rootFolder, string instrumentPathInRoot, string name = "")
        {
            return Make(VFRotateAction.DontRotate, rootFolder, instrumentPathInRoot, name);
        }

        public static PowerDividerGroup Make(VFRotateAction rotation, string rootFolder, string instrumentPathInRoot, string name)
        {
            var grp = new PowerDividerGroup(rootFolder, instrumentPathInRoot);

            grp.PlaceElements();

            // For example, the name "Rx" gives "the Rx Power Dividers", and the *Description
            // properties append this text.
            grp.m_Description = "the " + name + " Power Dividers";

            return grp;
        }

        private PowerDividerGroup(string rootFolder, string instrumentPathInRoot)
        {
            m_Positive = MakePowerDivider(rootFolder, instrumentPathInRoot);
            m_Negative = MakePowerDivider(rootFolder, instrumentPathInRoot);

            m_RightConnectors = new SmaDifferentialPair(m_Positive.SideConnector1, m_Negative.SideConnector1);
            m_LeftConnectors = new SmaDifferentialPair(m_Positive.SideConnector2, m_Negative.SideConnector2);
            m_BottomConnectors = new SmaDifferentialPair(m_Positive.MiddleConnector, m_Negative.MiddleConnector);
            // The dividers have no top connector, so the top pair holds two fresh, unattached
            // points; these still get a preferred angle.
            m_TopConnectors = new SmaDifferentialPair(new VFConnectionPoint(), new VFConnectionPoint());

            m_DataInputs = m_BottomConnectors;
            m_DataOutputs = m_LeftConnectors;
            m_SecondaryDataOutputs = m_RightConnectors;
        }

        private PowerDivider MakePowerDivider(string rootFolder, string instrumentPathInRoot)
        {
            // Because IsNullOrEmpty is called as an extension method, a null path can reach it. A
            // null or empty path selects the default 11636B drawing.
            if (instrumentPathInRoot.IsNullOrEmpty())
            {
                return PowerDivider.MiddleConnectorTowardsBottom(rootFolder, @"Instruments\Photographic\11636B.vfi");
            }
            return PowerDivider.MiddleConnectorTowardsBottom(rootFolder, instrumentPathInRoot);
        }

        /// <summary>
        /// Swaps only which divider each field refers to. The connector pairs built in the
        /// constructor keep their original halves, so the swap changes only which divider
        /// PlaceElements offsets and the order in which TransformPowerDividers adds them back.
        /// </summary>
        public void SwitchPositiveAndNegative()
        {
            var temp = m_Positive;
            m_Positive = m_Negative;
            m_Negative = temp;
        }

        public SmaDifferentialPair RightConnectors
        {
            get { return m_RightConnectors; }
        }

        public SmaDifferentialPair LeftConnectors
        {
            get { return m_LeftConnectors; }
        }

        public SmaDifferentialPair TopConnectors
        {
            get { return m_TopConnectors; }
        }

        public SmaDifferentialPair BottomConnectors
        {
            get { return m_BottomConnectors; }
        }

        public SmaDifferentialPair DataOutputs
        {
            get { return m_DataOutputs; }
        }

        public string DataOutputsDescription
        {
            get { return @"side Connector of " + Description; }
        }

        public SmaDifferentialPair SecondaryDataOutputs
        {
            get { return m_SecondaryDataOutputs; }
        }

        public string SecondaryDataOutputsDescription
        {
            get { return @"side Connector of " + Description; }
        }

        public SmaDifferentialPair DataInputs
        {
            get { return m_DataInputs; }
        }

        public string DataInputsDescription
        {
            get { return @"middle Connector of " + Description; }
        }

        public string Description
        {
            get { return m_Description; }
        }


        public override void PlaceElements()
        {
            // Offsets the positive divider by 1.5 widths and 2 heights from the negative divider
            // at the origin, so a 40 by 30 divider lands at (60, 60).
            m_Positive.SetLocation(new PointF(1.5f*m_Positive.Size.Width, 2.0f*m_Positive.Size.Height));
            m_Negative.SetLocation(new PointF(0, 0));
            SetAllPreferredAngles();

            m_DrawingObjects.Add(m_Positive);
            m_DrawingObjects.Add(m_Negative);
        }

        private void SetAllPreferredAngles()
        {
            // Each angle follows its side: 0 is top, 90 is right, 180 is bottom and 270 is left.
            SetPreferredAngle(RightConnectors, 90);
            SetPreferredAngle(LeftConnectors, 270);
            SetPreferredAngle(TopConnectors, 0);
            SetPreferredAngle(BottomConnectors, 180);
        }

        private void SetPreferredAngle(SmaDifferentialPair pair, int angle)
        {
            pair.Positive.PreferredAngle = angle;
            pair.Negative.PreferredAngle = angle;
        }

        public void TransformPowerDividers(VFTransformActions transformActions)
        {
            // Detaches both dividers (Owner set to null) and removes them from the group before
            // transforming, then adds them back with the negative divider first.
            m_Negative.Owner = null;
            m_Positive.Owner = null;
            m_DrawingObjects.Remove(m_Negative);
            m_DrawingObjects.Remove(m_Positive);
            m_Positive.Transform(transformActions);
            m_Negative.Transform(transformActions);
            m_DrawingObjects.Add(m_Negative);
            m_DrawingObjects.Add(m_Positive);

            // After a left tilt the former bottom pair faces right, the left pair faces bottom,
            // the top pair faces left and the right pair faces top. A right tilt turns the other
            // way.
            if (transformActions.Rotation == VFRotateAction.TiltLeft)
            {
                var temp = m_RightConnectors;
                m_RightConnectors = m_BottomConnectors;
                m_BottomConnectors = m_LeftConnectors;
                m_LeftConnectors = m_TopConnectors;
                m_TopConnectors = temp;
            }
            else if (transformActions.Rotation == VFRotateAction.TiltRight)
            {
                var temp = m_RightConnectors;
                m_RightConnectors = m_TopConnectors;
                m_TopConnectors = m_LeftConnectors;
                m_LeftConnectors = m_BottomConnectors;
                m_BottomConnectors = temp;
            }
            else if (transformActions.Rotation == VFRotateAction.Rotate180)
            {
                var temp = m_RightConnectors;
                m_RightConnectors = m_LeftConnectors;
                m_LeftConnectors = temp;
                temp = m_TopConnectors;
                m_TopConnectors = m_BottomConnectors;
                m_BottomConnectors = temp;
            }

            // Mirroring is applied after the rotation and swaps only the two sides on its axis.
            if (transformActions.Mirroring == VFMirrorAction.MirrorLeftRight)
            {
                var temp = m_RightConnectors;
                m_RightConnectors = m_LeftConnectors;
                m_LeftConnectors = temp;
            }
            else if (transformActions.Mirroring == VFMirrorAction.MirrorTopBottom)
            {
                var temp = m_BottomConnectors;
                m_BottomConnectors = m_TopConnectors;
                m_TopConnectors = temp;
            }

            // Reassigns angles so each pair's points match the side they now face. For example,
            // after a left tilt the middle connectors get 90.
            SetAllPreferredAngles();
        }
    }
}
