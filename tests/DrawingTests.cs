/*
 * Checks the 8b10b pattern parser, line paths and connection diagrams of the drawing library. The
 * diagram facts build two instruments joined by one bent connection, then send it round two ways.
 * One way compiles CodeGenerator output in memory and invokes it by reflection; the other saves
 * and loads a temporary XML file. AssertConnection applies the same checks to whichever copy comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class PatternParser8b10bTests
    {
        [Fact]
        public void SymbolsAreEncodedWithRunningDisparityAndDecodedBack()
        {
            var parser = new PatternParser(1);
            // Disparity is carried in and out by ref, so a later call can continue the same symbol
            // stream.
            int disparity = 0;

            // K28.5 at RD- turns the disparity positive, D21.5 is balanced, K28.5 at RD+ turns it
            // back, and D17.7 at RD- takes the alternate 0111 ending.
            string bits = parser.Convert10bSymbolsToBinary(false, ref disparity, "K28.5, D21.5, K28.5, D17.7");

            Assert.Equal("0011111010, 1010101010, 1100000101, 1000110111", bits);
            Assert.Equal(2, disparity);
            // Decoding the bit string gives back the original symbol list, so here the two
            // conversions undo each other.
            Assert.Equal("K28.5, D21.5, K28.5, D17.7", parser.Convert10bitBinaryTo10bSymbols(bits));
        }

        [Fact]
        public void UnknownSymbolThrowsAndUndecodableBlocksAreMarked()
        {
            var parser = new PatternParser(1);
            int disparity = 0;

            // K5.3 is not a symbol the encoder knows, so encoding throws instead of producing
            // bits.
            Assert.Throws<Exception>(() => parser.Convert10bSymbolsToBinary(false, ref disparity, "K5.3"));
            // All ones decodes in neither part; 101010 (D21) followed by 0000 only in its 6b part.
            Assert.Equal("N/A, K28.5, D21.XXX", parser.TryConvertBinaryTo8bSymbols("1111111111 0011111010 1010100000", 0));
        }
    }

    public class LinePathTests
    {
        [Fact]
        public void EmptyAndStraightPathsDrawAndScale()
        {
            var path = new VFLinePath();
            using (var bitmap = new Bitmap(50, 50))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // A new path has no vectors yet and draws nothing.
                path.Draw(g);
                // A horizontal path has no height; only its width scales.
                path.AddLine(20, 0);
                // A height of 0 matches the flat path; the test expects the size to read back as
                // set and drawing to succeed.
                path.Size = new SizeF(40, 0);
                Assert.Equal(new SizeF(40, 0), path.Size);
                path.Draw(g);
            }
        }
    }

    public class ConnectionDiagramTests
    {
        /// <summary>
        /// Two instruments, "Gen" with point "Out" and "Scope" with point "In", joined by a
        /// connection with one bend point at (200, 30).
        /// </summary>
        private static VFDrawingObjectList MakeDiagram()
        {
            var list = new VFDrawingObjectList();
            list.AddObjects(MakeInstrument("Gen", "Out", 0), MakeInstrument("Scope", "In", 300));
            // AppendPointAt adds the bend point that the assertions later expect at (200, 30).
            list.AddConnection("Gen", "Out", "Scope", "In").AppendPointAt(200, 30);
            return list;
        }

        private static VFDrawingInstrument MakeInstrument(string name, string point, float x)
        {
            var instrument = new VFDrawingInstrument(name) { Type = "Instrument" };
            // The 100 by 60 outline is the instrument's body; the connection point sits at (100,
            // 30), midway down its right edge.
            instrument.DrawingObjects.Add(new VFRectangleOutline(new RectangleF(0, 0, 100, 60)));
            instrument.AddConnectionPoint(new VFConnectionPoint(100, 30, point));
            // Moving the instrument shifts its point too: Scope at 300 puts In at (400, 30), the
            // FixedPoint2 checked below.
            instrument.SetLocation(x, 0);
            return instrument;
        }

        private static void AssertConnection(VFDrawingObjectList list)
        {
            // Single fails unless exactly one connection survives the round trip.
            VFConnection connection = VFDrawingObjectList.LookForAllConnectionsIn(list).Single();
            Assert.Equal("Gen", connection.Owner1.Name);
            Assert.Equal("In", connection.Point2.Name);
            Assert.Equal(new VFConnectionStartEnd("Scope", "In"), connection.End);
            Assert.Equal(new PointF(400, 30), connection.FixedPoint2);
            Assert.Equal(new PointF(200, 30), (PointF)connection.Points.Single());
        }

        private static VFDrawingObjectList Rebuild(VFDrawingObjectList list)
        {
            // The header and footer wrap the generated statements in a static Make method, so the
            // generated body must leave its result in a variable named drawingObjects; the empty
            // dictionary attaches no boolean expressions to any object.
            var generator = new CodeGenerator(list, new Dictionary<VFDrawingObject, IBooleanExpression>(),
                names => "public static class Diagram { public static TelbeRen.ValiFrame.Base.Drawing.VFDrawingObjectList Make() {\n",
                names => "return drawingObjects; } }\n");
            string code = generator.Generate();

            // The references cover System, System.Drawing and the drawing library itself, which
            // the generated code uses.
            var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Drawing.dll", typeof(VFDrawingObjectList).Assembly.Location }) { GenerateInMemory = true };
            System.CodeDom.Compiler.CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
            // Compiler errors are joined into the assertion message so a failure shows what the
            // generated code got wrong.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<System.CodeDom.Compiler.CompilerError>()));
            // Make is static, so it is invoked with no target and no arguments.
            return (VFDrawingObjectList)results.CompiledAssembly.GetType("Diagram").GetMethod("Make").Invoke(null, null);
        }

        [Fact]
        public void GeneratedCodeRebuildsTheConnection()
        {
            AssertConnection(Rebuild(MakeDiagram()));
        }

        [Fact]
        public void GeneratedCodeKeepsTheDirectionAndOrderOfAStandaloneInstrumentsPoints()
        {
            var instrument = new VFDrawingInstrument("Probe") { Type = "Instrument", IsStandalone = true };
            // The last two arguments are the preferred angle 90 and z-index 5 that are read back
            // after generation.
            instrument.AddConnectionPoint(new VFConnectionPoint(100, 30, "Tip", 90, 5));
            var list = new VFDrawingObjectList();
            list.AddObjects(instrument);

            VFConnectionPoint point = ((VFDrawingInstrument)Rebuild(list).Single()).OwnConnectionPoints.Single();
            Assert.Equal(new[] { 90, 5 }, new[] { point.PreferredAngle, point.Zindex });
        }

        [Fact]
        public void SavedDiagramLoadsWithItsConnection()
        {
            // A GUID in the name keeps runs from sharing a file; the finally block deletes it even
            // when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "diagram-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                MakeDiagram().Save(path);
                AssertConnection(VFDrawingObjectList.Load(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
