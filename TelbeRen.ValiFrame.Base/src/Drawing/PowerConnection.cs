/*
 * Factory helpers that create VFConnection lines with a fixed look for each signal kind: power
 * lines are 4 wide and dashed with unrounded ends, SMA lines are 3 wide and smooth with an
 * optional color, and the differential helpers build a positive-to-positive and a
 * negative-to-negative line as a pair. The SMP variant places an SmpSmaAdapter on each receiver
 * point and wires the transmitter to the adapters instead. The Z-index helpers adjust the lines
 * and the far instrument after creation when a data pair sits below its owner. SmaDifferentialPair
 * is the pair object these helpers pass around.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Sets correct drawing intent for power connections.
    /// </summary>
    public static class PowerConnection
    {
        /// <summary>
        /// Offset passed to VFConnection.MakeAutoShaped for power lines; SMA auto-shaped lines use
        /// 0 unless the caller supplies an offset.
        /// </summary>
        public const float AutoShapeOffset = 50;

        private static readonly int LineWidth = 4;
        private static readonly DashStyle Style = DashStyle.Dash;

        public static VFConnection MakeSingle(ISinglePowerSource source, ISinglePowerSink sink)
        {
            return Make(source.PowerOutput, sink.PowerInput);
        }

        public static VFConnection MakeSingleAutoShaped(ISinglePowerSource source, ISinglePowerSink sink)
        {
            return MakeAutoShaped(source.PowerOutput, sink.PowerInput);
        }

        /// <summary>
        /// Pairs outputs and inputs by index, so both sides need at least two entries; only entries
        /// 0 and 1 are connected.
        /// </summary>
        public static VFConnection[] MakeDifferential(IDifferentialPowerSource source, IDifferentialPowerSink sink)
        {
            var connections = new VFConnection[]{
                Make(source.DifferentialPowerOutput[0], sink.DifferentialPowerInput[0]),
                Make(source.DifferentialPowerOutput[1], sink.DifferentialPowerInput[1])};
            return connections;
        }

        /// <summary>
        /// Make and MakeAutoShaped differ only in how the route is built; both then apply the same
        /// width, dash style and unrounded ends.
        /// </summary>
        static private VFConnection Make(VFConnectionPoint source, VFConnectionPoint sink)
        {
            var con = new VFConnection(source, sink);
            con.LineWidth = LineWidth;
            con.DashStyle = Style;
            con.RoundStart = false;
            con.RoundEnd = false;
            return con;
        }

        static private VFConnection MakeAutoShaped(VFConnectionPoint source, VFConnectionPoint sink)
        {
            var con = VFConnection.MakeAutoShaped(source, sink, AutoShapeOffset);
            con.LineWidth = LineWidth;
            con.DashStyle = Style;
            con.RoundStart = false;
            con.RoundEnd = false;
            return con;
        }
    }

    /// <summary>
    /// Sets correct drawing intent for SMA connection
    /// </summary>
    public static class SmaConnection
    {
        /// <summary>
        /// Line width for every SMA line, including the differential and adapter lines built
        /// through SmaConnection.
        /// </summary>
        private static readonly int Width = 3;

        public static VFConnection Make(VFConnectionPoint source, VFConnectionPoint sink, Color? color = null)
        {
            var con = new VFConnection(source, sink);
            con.LineWidth = Width;
            con.Smooth = true;
            // A null color leaves the line color that VFConnection gave it.
            if (color != null)
            {
                con.LineColor = (Color)color;
            }
            return con;
        }

        public static VFConnection MakeAutoShaped(VFConnectionPoint source, VFConnectionPoint sink, Color? color = null)
        {
            // A call with two arguments picks this overload, because the float overload has no
            // default; a numeric third argument picks the float overload.
            var con = VFConnection.MakeAutoShaped(source, sink, 0);
            con.LineWidth = Width;
            con.Smooth = true;
            if (color != null)
            {
                con.LineColor = (Color)color;
            }
            return con;
        }

        /// <summary>
        /// Unlike the color overloads, this one sets no color.
        /// </summary>
        public static VFConnection MakeAutoShaped(VFConnectionPoint source, VFConnectionPoint sink, float offset)
        {
            var con = VFConnection.MakeAutoShaped(source, sink, offset);
            con.LineWidth = Width;
            con.Smooth = true;
            return con;
        }

        private static readonly Color TriggerColor = Color.Orange;

        public static VFConnection MakeTriggerConnection(VFConnectionPoint source, VFConnectionPoint sink)
        {
            // The trigger color is set after Make, so it replaces whatever color Make left.
            var con = Make(source, sink);
            con.LineColor = TriggerColor;
            return con;
        }

        public static VFConnection MakeTriggerConnectionAutoShaped(VFConnectionPoint source, VFConnectionPoint sink)
        {
            var con = MakeAutoShaped(source, sink);
            con.LineColor = TriggerColor;
            return con;
        }
    }

    /// <summary>
    /// Sets correct drawing intent for SMA connection
    /// </summary>
    public static class SmaDifferentialConnection
    {
        public static readonly Color DefaultColor = Color.Blue;

        /// <summary>
        /// The interface overloads take each side's data pair and pass it to the pair overload
        /// below.
        /// </summary>
        public static VFConnection[] Make(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver)
        {
            return Make(transmitter.DataOutputs, receiver.DataInputs, DefaultColor);
        }

        public static VFConnection[] Make(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, Color color)
        {
            return Make(transmitter.DataOutputs, receiver.DataInputs, color);
        }

        public static VFConnection[] Make(SmaDifferentialPair transmitter, SmaDifferentialPair receiver)
        {
            return Make(transmitter, receiver, DefaultColor);
        }

        /// <summary>
        /// Both lines are made without a color and then set to the same one, so a pair is always
        /// drawn in a single color.
        /// </summary>
        public static VFConnection[] Make(SmaDifferentialPair transmitter, SmaDifferentialPair receiver, Color color)
        {
            var connections = new VFConnection[]{
                SmaConnection.Make(transmitter.Positive, receiver.Positive),
                SmaConnection.Make(transmitter.Negative, receiver.Negative)};
            foreach (VFConnection c in connections)
            {
                c.LineColor = color;
            }
            return connections;
        }

        public static VFConnection[] MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs, DefaultColor);
        }

        public static VFConnection[] MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, Color color)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs, color);
        }

        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair transmitter, SmaDifferentialPair receiver)
        {
            return MakeAutoShaped(transmitter, receiver, DefaultColor);
        }

        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair transmitter, SmaDifferentialPair receiver, Color color)
        {
            // Same as Make, but routed through SmaConnection.MakeAutoShaped with offset 0.
            var connections = new VFConnection[]{
                SmaConnection.MakeAutoShaped(transmitter.Positive, receiver.Positive),
                SmaConnection.MakeAutoShaped(transmitter.Negative, receiver.Negative)};
            foreach (VFConnection c in connections)
            {
                c.LineColor = color;
            }
            return connections;
        }

        /// <summary>
        /// Always uses DefaultColor; no overload takes both an offset and a color.
        /// </summary>
        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair transmitter, SmaDifferentialPair receiver, float offset)
        {
            var connections = new VFConnection[]{
                SmaConnection.MakeAutoShaped(transmitter.Positive, receiver.Positive, offset),
                SmaConnection.MakeAutoShaped(transmitter.Negative, receiver.Negative, offset)};
            foreach (VFConnection c in connections)
            {
                c.LineColor = DefaultColor;
            }
            return connections;
        }

        public static void CorrectZindexIfDataOuputsAreBehindSender(ISmaDataTransmitter sender, ISmaDataReceiver receiver, System.Collections.Generic.IEnumerable<VFConnection> differentialConnection)
        {
            // The casts need sender and receiver to be VFDrawingInstrument objects, otherwise
            // InvalidCastException is thrown; here the sender owns the pair and the receiver is
            // the far end.
            CorrectZindexIfDataPairIsBehind(sender.DataOutputs, (VFDrawingInstrument)sender, (VFDrawingInstrument)receiver, differentialConnection);
        }

        public static void CorrectZindexIfDataOuputsAreBehindSender(SmaDifferentialPair dataOutputs, VFDrawingInstrument sender, VFDrawingInstrument receiver, System.Collections.Generic.IEnumerable<VFConnection> differentialConnection)
        {
            CorrectZindexIfDataPairIsBehind(dataOutputs, sender, receiver, differentialConnection);
        }


        public static void CorrectZindexIfDataInputsAreBehindReceiver(ISmaDataTransmitter sender, ISmaDataReceiver receiver, System.Collections.Generic.IEnumerable<VFConnection> differentialConnection)
        {
            // Roles swap here: the receiver's inputs are checked against the receiver, and the
            // sender is the far end that gets moved down.
            CorrectZindexIfDataPairIsBehind(receiver.DataInputs, (VFDrawingInstrument)receiver, (VFDrawingInstrument)sender, differentialConnection);
        }

        public static void CorrectZindexIfDataPairIsBehind(SmaDifferentialPair dataPair, VFDrawingInstrument dataPairOwner, VFDrawingInstrument otherEndOfConnection, System.Collections.Generic.IEnumerable<VFConnection> differentialConnection)
        {
            // Only the positive point is compared. With owner Zindex 1000 and positive point 999,
            // both lines get 999 with AutoZindex off and the far instrument gets 998; when the
            // point is at 1000 or above, nothing changes.
            if (dataPair.Positive.Zindex < dataPairOwner.Zindex)
            {
                int newZindex = dataPair.Positive.Zindex;

                foreach (VFConnection connection in differentialConnection)
                {
                    connection.AutoZindex = false;
                    connection.Zindex = newZindex;
                }
                otherEndOfConnection.Zindex = newZindex - 1;
            }
        }
    }

    /// <summary>
    /// Holds the positive and negative connection points of one differential SMA port; both are set
    /// only in the constructor.
    /// </summary>
    public class SmaDifferentialPair {
        public SmaDifferentialPair(VFConnectionPoint positive, VFConnectionPoint negative) {
            Positive = positive;
            Negative = negative;
        }

        public VFConnectionPoint Positive { get; private set; }
        public VFConnectionPoint Negative { get; private set; }

        public override string ToString()
        {
            return "Pos: " + Positive.Name + ", Neg: " + Negative.Name;
        }

        /// <summary>
        /// Equal only for the exact same runtime type with both points equal under ==, so a
        /// subclass instance never equals a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType()) {
                return false;
            }
            SmaDifferentialPair o = (obj as SmaDifferentialPair);
            return Positive == o.Positive && Negative == o.Negative;
        }

        public override int GetHashCode()
        {
            // XOR gives swapped pairs the same hash; Equals still tells them apart.
            return Positive.GetHashCode() ^ Negative.GetHashCode();
        }
    }

    public static class SmaThroughSmpAdapterDifferentialConnection
    {
        public static readonly Color DefaultColor = Color.Blue;

        public static System.Collections.Generic.IEnumerable<VFDrawingObject> MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs, DefaultColor);
        }

        public static System.Collections.Generic.IEnumerable<VFDrawingObject> MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, Color color)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs, color);
        }

        public static System.Collections.Generic.IEnumerable<VFDrawingObject> MakeAutoShaped(SmaDifferentialPair transmitter, SmaDifferentialPair receiver)
        {
            return MakeAutoShaped(transmitter, receiver, DefaultColor);
        }

        public static System.Collections.Generic.IEnumerable<VFDrawingObject> MakeAutoShaped(SmaDifferentialPair transmitter, SmaDifferentialPair receiver, Color color)
        {
            var result = new System.Collections.Generic.List<VFDrawingObject>();
            // Each receiver point gets its own adapter, and the transmitter lines end at the
            // adapters' SmpConnector points rather than at the receiver. The result lists the two
            // adapters, then the positive and negative lines, so the caller receives all four
            // objects to add to the drawing.
            var adapterPositive = SmpSmaAdapter.Create(receiver.Positive);
            var adapterNegative = SmpSmaAdapter.Create(receiver.Negative);
            var connectors = new VFConnection[]{
                SmaConnection.MakeAutoShaped(transmitter.Positive, adapterPositive.SmpConnector, color),
                SmaConnection.MakeAutoShaped(transmitter.Negative, adapterNegative.SmpConnector, color)};
            result.Add(adapterPositive);
            result.Add(adapterNegative);
            result.Add(connectors[0]);
            result.Add(connectors[1]);
            return result;
        }
    }
}
