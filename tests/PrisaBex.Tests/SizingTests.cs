/*
 * Runs pipe sizing on small drawings built with DrawingBuilder and checks the loads, run lengths,
 * chosen diameters, sizing tables, pressures and regulator results it writes onto the objects.
 * runSizing returns an error list, and an empty list means the drawing sized without faults.
 * firstError covers the cases that must fail: it requires at least one error, checks that the
 * first error's object is flagged, and returns the first error's code. DrawingBuilder().TwoPsi()
 * gives a higher supply pressure, which makes regulators available.
 */
using System.Linq;
using Xunit;

namespace PrisaBex.Tests
{
    public class SizingTests
    {
        /// <summary>
        /// Asserts sizing fails and that the failing object carries hasResizeError, then returns
        /// the first code for the caller to compare.
        /// </summary>
        static TPBLMPipeSizeCalculator.PipeSizingErrors firstError(DrawingBuilder b)
        {
            TPPipeSizingErrorList errors = b.form.runSizing();
            Assert.NotEmpty(errors);
            Assert.True(errors[0].obj.hasResizeError);
            return errors[0].code;
        }

        [Fact]
        public void TeeDrawingGetsTableSizesSummedLoadsAndFallingPressures()
        {
            DrawingBuilder b = new DrawingBuilder();
            TPPipeObject main, toFurnace, toHeater;
            b.TeeToTwoAppliances(out main, out toFurnace, out toHeater);
            // Sizing is marked invalid before the run.
            b.doc.invalidateSizing();

            Assert.Empty(b.form.runSizing());

            // loads summed toward the source; runs measured to the farthest appliance
            Assert.Equal(new float[] { 140, 100, 40 }, new float[] { main.workingLoad, toFurnace.workingLoad, toHeater.workingLoad });
            Assert.Equal(new float[] { 50, 50, 30 }, new float[] { main.workingLength, toFurnace.workingLength, toHeater.workingLength });
            // natural gas, iron, 0.5 in. W.C. drop: at 50 ft 1/2" carries 72 and 3/4" 150; at 30 ft 1/2" carries 94
            Assert.Equal(0.75f, main.adjustedDiameter);
            Assert.Equal(0.75f, toFurnace.adjustedDiameter);
            Assert.Equal(0.5f, toHeater.adjustedDiameter);
            Assert.Equal("NG iron 0.5 in. W.C. drop", main.sizingTableUsed);
            Assert.Equal("", b.doc.sizingOptions.sizingValidityMsg);

            // The consumer-typed connection is the pipe's inlet and the supplier-typed one its
            // outlet.
            TPConnectionPoint mainIn = main.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer);
            TPConnectionPoint mainOut = main.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier);
            TPConnectionPoint furnaceOut = toFurnace.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier);
            Assert.Equal(7f, mainIn.soplPressure);
            // The outlet pressure equals the inlet's 7 minus the section drop, to 4 decimals.
            Assert.Equal(7f - main.sectionPressureDrop, mainOut.soplPressure, 4);
            Assert.True(main.sectionPressureDrop > 0);
            // Pressure keeps falling past the main, but stays within the 0.5 in. W.C. table drop:
            // 7 - 0.5 = 6.5.
            Assert.True(furnaceOut.soplPressure < mainOut.soplPressure && furnaceOut.soplPressure >= 6.5f);
        }

        [Fact]
        public void RegulatorInTheRunGetsAPartNumber()
        {
            DrawingBuilder b = new DrawingBuilder().TwoPsi();
            TPApplianceObject meter = b.Appliance("Gas Meter", 0, 0);
            TPApplianceObject regulator = b.Appliance("Line Regulator", 3000, 0);
            TPApplianceObject furnace = b.Appliance("Gas Furnace", 6000, 0);
            TPPipeObject upstream = b.Pipe(meter.connectionPoints[0], regulator.connectionPoints[0], 40);
            TPPipeObject downstream = b.Pipe(regulator.connectionPoints[1], furnace.connectionPoints[0], 20);

            Assert.Empty(b.form.runSizing());

            Assert.Equal("GR-NG-2P-7-140", regulator.partNo);
            // Upstream of the regulator the 2 psi supply is sized on the 1 psi drop table;
            // downstream the regulated 7 in. W.C. uses the 0.5 in. W.C. table.
            Assert.Equal("NG iron 1 psi drop", upstream.sizingTableUsed);
            Assert.Equal("NG iron 0.5 in. W.C. drop", downstream.sizingTableUsed);
            Assert.Same(regulator, downstream.pressureSource);
            Assert.Equal(7f, downstream.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer).soplPressure);

            // two regulators in series, the upstream one placed first: the load reaches the supply
            b = new DrawingBuilder().TwoPsi();
            meter = b.Appliance("Gas Meter", 0, 0);
            TPApplianceObject first = b.Appliance("Line Regulator", 3000, 0);
            TPApplianceObject second = b.Appliance("Line Regulator", 6000, 0);
            furnace = b.Appliance("Gas Furnace", 9000, 0);
            upstream = b.Pipe(meter.connectionPoints[0], first.connectionPoints[0], 40);
            TPPipeObject between = b.Pipe(first.connectionPoints[1], second.connectionPoints[0], 20);
            b.Pipe(second.connectionPoints[1], furnace.connectionPoints[0], 20);
            Assert.Empty(b.form.runSizing());
            // The furnace's 100 passes unchanged through the first regulator and the pipe between
            // them.
            Assert.Equal(new float[] { 100, 100, 100 }, new float[] { upstream.workingLoad, first.workingLoad, between.workingLoad });

            // a user-set regulator feeds its own outlet pressure downstream
            b = new DrawingBuilder().TwoPsi();
            meter = b.Appliance("Gas Meter", 0, 0);
            regulator = b.Appliance("User Set Regulator", 3000, 0);
            furnace = b.Appliance("Gas Furnace", 6000, 0);
            b.Pipe(meter.connectionPoints[0], regulator.connectionPoints[0], 40);
            downstream = b.Pipe(regulator.connectionPoints[1], furnace.connectionPoints[0], 20);
            // Outlet 11 and drop 3 select the 3 in. W.C. drop table, and the regulator's working
            // minimum is 11 - 3 = 8.
            regulator.regulatorOutletPressure = 11f;
            regulator.regulatorPressureDrop = 3f;
            Assert.Empty(b.form.runSizing());
            Assert.Equal("NG iron 3 in. W.C. drop", downstream.sizingTableUsed);
            Assert.Equal(11f, downstream.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer).soplPressure);
            Assert.Equal(8f, regulator.workingMinPressure);
        }

        [Fact]
        public void ConnectionFaultsStopTheFirstPass()
        {
            // an appliance joined to nothing
            DrawingBuilder b = new DrawingBuilder();
            b.Appliance("Gas Meter", 0, 0);
            b.Appliance("Gas Furnace", 3000, 0);
            // With no pipes at all, the furnace is reported as unconnected.
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_unconnectedObject, firstError(b));

            // two branches of one tee that meet again at a second tee
            b = new DrawingBuilder();
            TPApplianceObject meter = b.Appliance("Gas Meter", 0, 0);
            TPPipeFittingObject tee1 = b.Fitting("tee", 3000, 0), tee2 = b.Fitting("tee", 6000, 0);
            TPApplianceObject furnace = b.Appliance("Gas Furnace", 9000, 0);
            b.Pipe(meter.connectionPoints[0], tee1.connectionPoints[0], 10);
            b.Pipe(tee1.connectionPoints[1], tee2.connectionPoints[0], 10);
            // The second branch of tee1 enters tee2 as well, closing a loop.
            b.Pipe(tee1.connectionPoints[2], tee2.connectionPoints[2], 10);
            b.Pipe(tee2.connectionPoints[1], furnace.connectionPoints[0], 10);
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_loopingConnectionDetected, firstError(b));

            // a regulator whose outlet is fed by a second branch from the supply
            b = new DrawingBuilder().TwoPsi();
            meter = b.Appliance("Gas Meter", 0, 0);
            TPPipeFittingObject tee = b.Fitting("tee", 3000, 0);
            TPApplianceObject regulator = b.Appliance("Line Regulator", 6000, 0);
            b.Pipe(meter.connectionPoints[0], tee.connectionPoints[0], 10);
            b.Pipe(tee.connectionPoints[1], regulator.connectionPoints[0], 10);
            // The tee's second branch reaches the regulator's outlet side.
            b.Pipe(tee.connectionPoints[2], regulator.connectionPoints[1], 10);
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_misConnectedRegulator, firstError(b));
            // The fault stops the run before any pipe is adjusted.
            Assert.DoesNotContain(b.doc.tracObjects.OfType<TPPipeObject>(), p => p.adjusted);

            // a loop behind a regulator joined outlet first: the search for its inlet ends
            b = new DrawingBuilder().TwoPsi();
            meter = b.Appliance("Gas Meter", 0, 0);
            regulator = b.Appliance("Line Regulator", 3000, 0);
            tee1 = b.Fitting("tee", 6000, 0);
            tee2 = b.Fitting("tee", 9000, 0);
            furnace = b.Appliance("Gas Furnace", 12000, 0);
            // The meter feeds the regulator's outlet, and its inlet leads into the looped tees.
            b.Pipe(meter.connectionPoints[0], regulator.connectionPoints[1], 10);
            b.Pipe(regulator.connectionPoints[0], tee1.connectionPoints[0], 10);
            b.Pipe(tee1.connectionPoints[1], tee2.connectionPoints[0], 10);
            b.Pipe(tee1.connectionPoints[2], tee2.connectionPoints[2], 10);
            b.Pipe(tee2.connectionPoints[1], furnace.connectionPoints[0], 10);
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_loopingConnectionDetected, firstError(b));
        }

        [Fact]
        public void SizeFaultsAreReportedAgainstTheirPipes()
        {
            // a fixed 1/2" pipe where the table calls for 3/4"
            DrawingBuilder b = new DrawingBuilder();
            TPApplianceObject meter = b.Appliance("Gas Meter", 0, 0);
            TPApplianceObject furnace = b.Appliance("Gas Furnace", 3000, 0);
            // The last argument fixes the diameter at 1/2"; at 50 ft the furnace's 100 needs 3/4",
            // since 1/2" carries only 72.
            TPPipeObject fixedPipe = b.Pipe(meter.connectionPoints[0], furnace.connectionPoints[0], 50, 0.5f);
            TPPipeSizingErrorList errors = b.form.runSizing();
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_pipeDiameterLessThanCalculated, errors.Single().code);
            Assert.Same(fixedPipe, errors[0].obj);
            Assert.Contains("smaller than the calculated size", errors[0].message);

            // a run longer than the longest row of the table
            b = new DrawingBuilder();
            meter = b.Appliance("Gas Meter", 0, 0);
            furnace = b.Appliance("Gas Furnace", 3000, 0);
            // A run of 600 exceeds the table's longest row, so no size can be read.
            b.Pipe(meter.connectionPoints[0], furnace.connectionPoints[0], 600);
            Assert.Equal(TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeLengthTooLongForTable, firstError(b));
        }
    }
}
