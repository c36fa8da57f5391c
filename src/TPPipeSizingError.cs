/*
 * Pairs a sizing error code with the drawing object it was found on, and turns the pair into a
 * readable message made of the object's identifier text, a colon and a sentence. textForCode maps
 * each listed code to a fixed sentence and falls back to the code's number, so every enum value
 * gets some message. The list type only collects errors and adds no behavior of its own.
 */
using System.Collections.Generic;

namespace PrisaBex
{
    /// <summary>
    /// One problem found by a sizing pass, naming the object it concerns.
    /// </summary>
    public class TPPipeSizingError
    {
        /// <summary>
        /// The object the error is reported against; message calls into it, so it must not be null
        /// when message is read.
        /// </summary>
        public TPBaseObject obj { get; set; }
        /// <summary>
        /// Any value of the enum is accepted here, whether or not textForCode lists it.
        /// </summary>
        public TPBLMPipeSizeCalculator.PipeSizingErrors code { get; set; }

        /// <summary>
        /// Both values are stored as given and without checks, and both properties stay settable
        /// afterwards, so an error can be pointed at another object before its message is built.
        /// </summary>
        public TPPipeSizingError(TPBaseObject obj, TPBLMPipeSizeCalculator.PipeSizingErrors code)
        {
            this.obj = obj;
            this.code = code;
        }

        /// <summary>
        /// Built afresh on each read, so it follows later changes to obj, to code and to the
        /// object's own identifier text. For an object whose identifier text is Pipe 3 and the code
        /// PSE_PipeHasNoAssignedDiameter, the result is Pipe 3: the pipe has no size.
        /// </summary>
        public string message
        {
            get { return obj.textIdentifierForErrorMsg() + ": " + textForCode(code); }
        }

        /// <summary>
        /// Each sentence starts in lower case and ends with a full stop because message puts it
        /// after the identifier and colon. The method is static, so callers can get a code's text
        /// without an error object.
        /// </summary>
        public static string textForCode(TPBLMPipeSizeCalculator.PipeSizingErrors code)
        {
            switch (code)
            {
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_NoError: return "no error.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_supplierNotConnectToAnything: return "the gas source is not connected to anything.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_supplierNeedsJustOneConnection: return "the gas source must have exactly one connection.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_objectShouldBeConnectedToAPipe: return "this object should be connected to a pipe.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_pipeMissingConnection: return "the pipe must be connected at both ends.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_fittingHasNoOtherConnections: return "the fitting needs at least two connections.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_applianceExtraConnections: return "an appliance may have only one connection.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_misConnectedSupplier: return "the gas source is fed from downstream.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_misConnectedRegulator: return "the regulator is connected the wrong way or not at both sides.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_noRegulatorPartNo: return "no regulator part carries this load at these pressures.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_unconnectedObject: return "the object is not connected to the gas source.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_internalErrorNoSupplyPressure: return "no supply pressure was found for this run.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_regulatorConnectionError: return "the regulator's inlet and outlet could not be told apart.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_regulatorNotForGasPressure: return "the regulator does not suit the supply pressure.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_loopingConnectionDetected: return "the piping forms a loop.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_pipeDiameterLessThanCalculated: return "the fixed pipe size is smaller than the calculated size.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_capacityNotFound: return "no pipe size in the sizing tables carries this load.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLNegative: return "the pressure falls below zero along this pipe.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLEntryNotFound: return "no pressure drop data for this pipe kind and size.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLExcessivePressureDrop: return "the pressure at the end of this pipe is below the allowed minimum.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeSizeNotValidForThisPipe: return "this size is not made for this kind of pipe.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeNotDecreasingSizeByType: return "the pipe is larger than the pipe of the same kind upstream of it.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeHasNoAssignedDiameter: return "the pipe has no size.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeLengthTooLongForTable: return "the run is longer than the sizing table goes.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeDropPerFootTooHigh: return "the pressure drop per foot is too high.";
                case TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PressureAtApplianceTooHigh: return "the pressure at the appliance is too high; a regulator is needed.";
                // A code not listed above, such as a value cast from an integer, still gets a
                // message: a code whose value is 40 reads sizing error 40.
                default: return "sizing error " + ((int)code).ToString() + ".";
            }
        }
    }

    /// <summary>
    /// The errors of a sizing run, in the order the passes found them.
    /// </summary>
    public class TPPipeSizingErrorList : List<TPPipeSizingError>
    {
    }
}
