/*
 * Sizes a gas pipe network drawn in the owner's document in five passes. The passes share the
 * source, leaf, regulator and pipe lists and each object's working fields, so they must run in
 * order starting with sizingPass1. Pass 1 checks connections, finds which side of each regulator
 * faces a supply, and walks downstream from every source to set the direction of each pipe,
 * reporting loops and stray objects. Pass 2 walks from each leaf up to its source, adding up loads
 * and run lengths and copying the source's pressure and allowed drop onto the path. Pass 3 picks
 * regulator part numbers and pipe diameters, pass 4 pushes pressures downstream through
 * propagateSOPLPressure, and pass 5 runs the downstream size check and flags consumers fed above
 * the pressure limit.
 */
using System.Collections.Generic;

namespace PrisaBex {
    /// <summary>
    /// Results are written into the document's objects (working fields, connection types, part
    /// numbers, adjusted diameters), and problems go into the caller's TPPipeSizingErrorList; each
    /// pass returns false when it finds a problem.
    /// </summary>
    public class TPBLMPipeSizeCalculator {
        public const float MAX_PRESSURE_DROP_PER_FOOT = 10f;
        /// <summary>
        /// Upper limit for workingPressure at a consumer-only appliance, checked in sizingPass5 in
        /// the same units as that working pressure.
        /// </summary>
        public const float MAX_ALLOWED_APPLIANCE_PRESSURE = 14f;

        /// <summary>
        /// Gives access to the document whose tracObjects and docOptions every pass reads.
        /// </summary>
        private TPDrawingSurface owner;
        /// <summary>
        /// Suppliers and regulators, filled by sizingPass1; each one is a starting point for the
        /// downstream walks of passes 1, 4 and 5.
        /// </summary>
        private List<TPApplianceObject> sources = new List<TPApplianceObject>();
        /// <summary>
        /// Consumer-only appliances and regulators, the starting points of the upward walks in
        /// sizingPass2 and of the pressure check in sizingPass5. A regulator is in both this list
        /// and sources, because it draws from above and feeds below.
        /// </summary>
        private List<TPApplianceObject> leaves = new List<TPApplianceObject>();
        /// <summary>
        /// Every pipe in the document, sized in sizingPass3.
        /// </summary>
        private List<TPPipeObject> pipesToSize = new List<TPPipeObject>();
        /// <summary>
        /// Every regulator. Pass 1 reorders this list while orienting regulators, and pass 3 picks
        /// part numbers from it.
        /// </summary>
        private List<TPApplianceObject> regulatorsToTest = new List<TPApplianceObject>();
        // fittings already searched by the current regulator search, so a loop is walked once
        private HashSet<TPBaseObject> chasedFittings = new HashSet<TPBaseObject>();

        public TPBLMPipeSizeCalculator(TPDrawingSurface ourOwner) {
            this.owner = ourOwner;
        }

        /// <summary>
        /// Both regulator classes are handled the same way, except where a user-set regulator's own
        /// outlet pressure and drop replace the document defaults.
        /// </summary>
        private static bool isRegulator(TPApplianceObject appliance) {
            return appliance.appClass == TPApplianceObject.ApplianceClass.AC_Regulator ||
                appliance.appClass == TPApplianceObject.ApplianceClass.AC_UserSetRegulator;
        }

        // checks the connections of every object and collects sources, leaves, regulators and pipes
        public bool sizingPass1(TPPipeSizingErrorList errors) {
            bool result = true;
            // The lists are cleared so a repeated call starts fresh. Every error below returns at
            // once, so one call reports at most one problem.
            this.sources.Clear();
            this.leaves.Clear();
            this.pipesToSize.Clear();
            this.regulatorsToTest.Clear();

            // First loop: resets every working value left by an earlier run and checks each
            // object's connection count before any walk relies on them.
            foreach (TPBaseObject tracObject in this.owner.doc.tracObjects) {
                tracObject.touched = false;
                tracObject.workingLength = 0f;
                tracObject.workingLoad = 0f;
                tracObject.pressureSource = null;
                tracObject.workingMaxSingleLoad = 0f;
                tracObject.workingMinPressure = 0f;
                tracObject.sectionPressureDrop = 0f;
                tracObject.workingPressure = 0f;
                tracObject.workingDrop = 0f;
                tracObject.hasResizeError = false;
                foreach (TPConnectionPoint point in tracObject.connectionPoints) {
                    point.soplPressure = 0f;
                }

                // The count from affectedConnections drives every check below; a pipe-run object
                // with a count of zero is reported as unconnected.
                int connectionCount = tracObject.affectedConnections().Count;
                if (tracObject.pipeRunObject && connectionCount == 0) {
                    errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_unconnectedObject));
                    return false;
                }

                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance) {
                    TPApplianceObject appliance = (TPApplianceObject)tracObject;
                    appliance.regulatorTested = false;
                    // A consumer or a supplier may have at most one connection, and a regulator
                    // exactly two, which orientation later marks as inlet and outlet.
                    switch (appliance.appClass) {
                        case TPApplianceObject.ApplianceClass.AC_ConsumerOnly:
                            if (connectionCount > 1) {
                                errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_applianceExtraConnections));
                                return false;
                            }
                            break;

                        case TPApplianceObject.ApplianceClass.AC_Regulator:
                        case TPApplianceObject.ApplianceClass.AC_UserSetRegulator:
                            if (connectionCount != 2) {
                                errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_misConnectedRegulator));
                                return false;
                            }
                            break;

                        case TPApplianceObject.ApplianceClass.AC_SupplierOnly:
                            if (connectionCount > 1) {
                                errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_supplierNeedsJustOneConnection));
                                return false;
                            }
                            break;
                    }
                }

                // A pipe needs exactly two connections, one at each end.
                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
                    if (connectionCount != 2) {
                        errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_pipeMissingConnection));
                        return false;
                    }

                    TPPipeObject pipe = (TPPipeObject)tracObject;
                    // A fixed-size pipe has its diameter looked up among the standard sizes. A
                    // diameter with no match, or a pipeIdentifier not named below, passes without
                    // a check.
                    if (!pipe.flowAdjustable) {
                        EvteDexSizeObject standardSize = null;
                        foreach (EvteDexSizeObject size in TracAvailableObjectLists.availableTracObjects.standardPipeSizes) {
                            if (pipe.diameter == size.diameter) {
                                standardSize = size;
                                break;
                            }
                        }

                        if (standardSize != null) {
                            // The identifier "iron" needs validForBlackIron; the other three
                            // listed identifiers need validForCS.
                            switch (pipe.pipeIdentifier) {
                                case "iron":
                                    if (!standardSize.validForBlackIron) {
                                        errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_PipeSizeNotValidForThisPipe));
                                        return false;
                                    }
                                    break;

                                case "counterStrike":
                                case "PS2":
                                case "evteDex":
                                    if (!standardSize.validForCS) {
                                        errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_PipeSizeNotValidForThisPipe));
                                        return false;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // A fitting must join at least two objects: the one feeding it and at least one it
                // feeds.
                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_PipeFitting && connectionCount < 2) {
                    errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_fittingHasNoOtherConnections));
                    return false;
                }
            }

            // Second loop: sorts appliances into sources, leaves and regulators and collects the
            // pipes. It runs only after every object has passed the first loop.
            foreach (TPBaseObject tracObject in this.owner.doc.tracObjects) {
                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance) {
                    TPApplianceObject appliance = (TPApplianceObject)tracObject;
                    appliance.regulatorTested = false;

                    if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly || isRegulator(appliance)) {
                        this.sources.Add(appliance);
                    }

                    if (isRegulator(appliance)) {
                        // The regulator's definition is looked up by its identifier. Both the
                        // definition's own check and a floor of one POUNDS_INCHES on
                        // supplyPressureLo must pass.
                        TracApplianceObject definition = TracAvailableObjectLists.availableTracObjects.applianceListByIdentifier[appliance.identifier];
                        if (!definition.regulatorAppropriateForThisSystemPressure(this.owner.doc.docOptions.supplyPressureLo)) {
                            errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_regulatorNotForGasPressure));
                            return false;
                        }

                        if (this.owner.doc.docOptions.supplyPressureLo < 1f * TracAvailableObjectLists.POUNDS_INCHES) {
                            errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_regulatorNotForGasPressure));
                            return false;
                        }
                    }

                    if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly || isRegulator(appliance)) {
                        this.leaves.Add(appliance);
                        if (appliance.appClass != TPApplianceObject.ApplianceClass.AC_ConsumerOnly) {
                            this.regulatorsToTest.Add(appliance);
                        }
                    }
                }

                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
                    TPPipeObject pipe = (TPPipeObject)tracObject;
                    // adjusted stays false until sizingPass3 assigns a diameter.
                    pipe.adjusted = false;
                    this.pipesToSize.Add(pipe);
                }
            }

            // work out which side of every regulator faces the supply
            int retries = 0;
            // index moves on only once the regulator at that position is settled. A deferred
            // regulator is moved to the end of the list, so the next one slides into index and is
            // not skipped.
            int index = 0;
            while (index < this.regulatorsToTest.Count) {
                TPApplianceObject regulator = this.regulatorsToTest[index];
                if (!regulator.regulatorTested) {
                    this.chasedFittings.Clear();
                    // Point 0 is chased first; reaching a supply means point 0 is the inlet
                    // (CT_Consumer) and point 1 the outlet (CT_Supplier). secondResult starts as
                    // RTR_HitSource so an unused second chase can never trigger the deferral test
                    // below.
                    RegulatorTestResult firstResult = this.ChaseUpTheConnection(regulator.connectionPoints[0]);
                    RegulatorTestResult secondResult = RegulatorTestResult.RTR_HitSource;
                    if (firstResult == RegulatorTestResult.RTR_HitSource) {
                        regulator.connectionPoints[0].type = TPConnectionPoint.ConnectionTypes.CT_Consumer;
                        regulator.connectionPoints[1].type = TPConnectionPoint.ConnectionTypes.CT_Supplier;
                        regulator.regulatorTested = true;
                    }

                    // Point 1 is chased only when point 0 found no supply. The fitting record is
                    // cleared first so the first search does not cut the second one short.
                    if (!regulator.regulatorTested) {
                        this.chasedFittings.Clear();
                        secondResult = this.ChaseUpTheConnection(regulator.connectionPoints[1]);
                        if (secondResult == RegulatorTestResult.RTR_HitSource) {
                            regulator.connectionPoints[0].type = TPConnectionPoint.ConnectionTypes.CT_Supplier;
                            regulator.connectionPoints[1].type = TPConnectionPoint.ConnectionTypes.CT_Consumer;
                            regulator.regulatorTested = true;
                        }
                    }

                    // A regulator that found no supply but met an untested regulator may be fed
                    // through that one, so it is deferred. Example: with regulator A above B and
                    // list order [B, A], B meets untested A and moves behind it, giving [A, B]; A
                    // is oriented from the supplier, then B reaches A's outlet and is oriented.
                    if (!regulator.regulatorTested &&
                        (firstResult == RegulatorTestResult.RTR_HitUntestedRegulator || secondResult == RegulatorTestResult.RTR_HitUntestedRegulator)) {
                        // Every regulator before index is already oriented, so when this one is
                        // last, deferring it again would change nothing. The 200-retry cap ends
                        // cycles in which regulators only meet each other.
                        if (index == this.regulatorsToTest.Count - 1) {
                            errors.Add(new TPPipeSizingError(regulator, PipeSizingErrors.PSE_regulatorConnectionError));
                            return false;
                        }

                        if (++retries > 200) {
                            errors.Add(new TPPipeSizingError(regulator, PipeSizingErrors.PSE_regulatorConnectionError));
                            return false;
                        }

                        // try this one again after the others have been tested
                        this.regulatorsToTest.RemoveAt(index);
                        this.regulatorsToTest.Add(regulator);
                        continue;
                    }

                    // Neither side reached a supply or an untested regulator, so nothing feeds
                    // this regulator.
                    if (!regulator.regulatorTested) {
                        errors.Add(new TPPipeSizingError(regulator, PipeSizingErrors.PSE_regulatorConnectionError));
                        return false;
                    }
                }
                index++;
            }

            // Walks downstream from each source's outlet with followAConnection, which marks every
            // object it reaches as touched and sets the CT_Consumer and CT_Supplier types on pipe
            // ends.
            foreach (TPApplianceObject source in this.sources) {
                if (source.touched) {
                    errors.Add(new TPPipeSizingError(source, PipeSizingErrors.PSE_loopingConnectionDetected));
                    return false;
                }

                source.touched = true;
                // A regulator's outlet is the CT_Supplier point set during orientation; a
                // supplier's outlet is its single connection.
                TPConnectionPoint outlet = null;
                if (isRegulator(source)) {
                    outlet = source.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier);
                    if (outlet == null) {
                        errors.Add(new TPPipeSizingError(source, PipeSizingErrors.PSE_supplierNotConnectToAnything));
                        return false;
                    }
                } else if (source.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly) {
                    List<TPConnectionPoint> connections = source.affectedConnections();
                    if (connections.Count != 1) {
                        if (connections.Count == 0) {
                            errors.Add(new TPPipeSizingError(source, PipeSizingErrors.PSE_supplierNotConnectToAnything));
                        } else {
                            errors.Add(new TPPipeSizingError(source, PipeSizingErrors.PSE_supplierNeedsJustOneConnection));
                        }
                        return false;
                    }
                    outlet = connections[0];
                }

                // An outlet with nothing linked to it counts as an unconnected source.
                if (outlet != null && outlet.linkedTo != null) {
                    result = this.followAConnection(outlet, errors);
                    if (!result) {
                        return result;
                    }
                } else {
                    errors.Add(new TPPipeSizingError(source, PipeSizingErrors.PSE_supplierNotConnectToAnything));
                    return false;
                }
            }

            // An object still untouched lies on no walk from any source, so it is reported as
            // unconnected.
            foreach (TPBaseObject tracObject in this.owner.doc.tracObjects) {
                if (!tracObject.touched) {
                    errors.Add(new TPPipeSizingError(tracObject, PipeSizingErrors.PSE_unconnectedObject));
                    return false;
                }
            }

            return result;
        }

        // gathers loads and lengths from every leaf back to its source
        public bool sizingPass2(float supply, float maxDrop, TPPipeSizingErrorList errors) {
            bool result = true;
            // First walk from every leaf, in list order. A fitting adds up the loads hanging from
            // its supplier-sex points, so a walk from an earlier leaf counts zero for branches not
            // yet walked. Later walks over the same fitting overwrite the upstream values with the
            // fuller totals.
            foreach (TPApplianceObject leaf in this.leaves) {
                if (!ProcessLeaf(leaf, supply, maxDrop, errors)) {
                    return false;
                }
            }

            // Reaching a regulator from below sets its flag, because its load only becomes known
            // after the leaves under it are walked. Flagged leaves are walked again, and the loop
            // repeats after any walk, since a walk flags the regulator above it.
            bool recalculate = true;
            while (recalculate) {
                recalculate = false;
                foreach (TPApplianceObject leaf in this.leaves) {
                    if (leaf.regulatorNeedsRecalculation) {
                        result = ProcessLeaf(leaf, supply, maxDrop, errors);
                        if (!result) {
                            return result;
                        }
                        recalculate = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks from one leaf toward its source by repeatedly stepping to the owner linked at
        /// findSupplier(), carrying the load, the largest single load and the total pipe length
        /// gathered so far. The walk ends at a supplier, or at a regulator other than the starting
        /// leaf. That object's pressure and drop are then copied onto every object in path.
        /// </summary>
        private static bool ProcessLeaf(TPApplianceObject leaf, float supply, float supplyDrop, TPPipeSizingErrorList errors) {
            float load = 0f;
            float maxSingleLoad = 0f;
            float length = 0f;
            float pressure = 0f;
            float drop = 0f;
            List<TPBaseObject> path = new List<TPBaseObject>();
            // Cleared first, so a regulator walked as a leaf is walked again only if a later walk
            // from below flags it.
            leaf.regulatorNeedsRecalculation = false;

            TPBaseObject current = leaf;
            while (current != null) {
                // Inserting at the front keeps path ordered from the top of the run down to the
                // leaf.
                path.Insert(0, current);
                switch (current.objectType) {
                    case TPBaseObject.EvteDexTypes.TPT_Appliance: {
                            TPApplianceObject appliance = (TPApplianceObject)current;
                            // path.Count > 1 leaves out the starting leaf, so a regulator walked
                            // as a leaf climbs past itself toward its own feed instead of stopping
                            // at once.
                            if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly ||
                                (isRegulator(appliance) && path.Count > 1)) {
                                if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly) {
                                    pressure = supply;
                                    drop = supplyDrop;
                                } else if (isRegulator(appliance)) {
                                    pressure = appliance.doc.docOptions.defaultRegulatorOutput;
                                    drop = appliance.doc.docOptions.defaultRegulatorPressureDrop;
                                    if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_UserSetRegulator) {
                                        pressure = appliance.regulatorOutletPressure;
                                        drop = appliance.regulatorPressureDrop;
                                    }
                                    // Flagging the regulator makes sizingPass2 walk it again as a
                                    // leaf, carrying its updated load further up.
                                    appliance.regulatorNeedsRecalculation = true;
                                } else {
                                    errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_internalErrorNoSupplyPressure));
                                    return false;
                                }

                                // The top object gets the load of this walk only, replacing any
                                // earlier value, while its largest single load can only grow.
                                current.workingLoad = load;
                                if (current.workingMaxSingleLoad < maxSingleLoad) {
                                    current.workingMaxSingleLoad = maxSingleLoad;
                                }
                                current = null;
                            } else {
                                // A consumer starts the chain with its own consumption. A
                                // regulator keeps the workingLoad it received as the top of
                                // earlier walks, so it passes its downstream total upward.
                                // Example: consumers of 40 and 60 joined by a fitting below a
                                // regulator leave it 100, with a largest single load of 60.
                                if (!isRegulator(appliance)) {
                                    appliance.workingLoad = appliance.consumption;
                                    appliance.workingMaxSingleLoad = appliance.consumption;
                                }
                                load += appliance.workingLoad;
                                if (maxSingleLoad < appliance.workingMaxSingleLoad) {
                                    maxSingleLoad = appliance.workingMaxSingleLoad;
                                }
                                current = appliance.findSupplier().linkedTo.owner;
                            }
                            break;
                        }

                    case TPBaseObject.EvteDexTypes.TPT_Pipe: {
                            TPPipeObject pipe = (TPPipeObject)current;
                            // A pipe takes the load of the current walk; a later walk through the
                            // same pipe replaces it.
                            current.workingLoad = load;
                            current.workingMaxSingleLoad = maxSingleLoad;
                            // Only pipe lengths add to length; fittings and appliances add
                            // nothing.
                            length += pipe.length;
                            current = pipe.findSupplier().linkedTo.owner;
                            break;
                        }

                    case TPBaseObject.EvteDexTypes.TPT_PipeFitting: {
                            TPPipeFittingObject fitting = (TPPipeFittingObject)current;
                            // The fitting's load is rebuilt from zero as the sum over its
                            // supplier-sex neighbours. Example: consumers of 30 and 20 on two
                            // branches give the fitting 30 + 0 on the first walk and 30 + 20 = 50
                            // on the second, and 50 then becomes the load for the pipes above.
                            fitting.workingLoad = 0f;
                            fitting.workingMaxSingleLoad = 0f;
                            foreach (TPConnectionPoint point in fitting.connectionPoints) {
                                if (point.sex == TPConnectionPoint.ConnectionTypes.CT_Supplier && point.linkedTo != null) {
                                    fitting.workingLoad += point.linkedTo.owner.workingLoad;
                                    if (fitting.workingMaxSingleLoad < point.linkedTo.owner.workingMaxSingleLoad) {
                                        fitting.workingMaxSingleLoad = point.linkedTo.owner.workingMaxSingleLoad;
                                    }
                                }
                            }
                            // The walk carries the fitting's total onward, not just this branch's
                            // load, so the pipes above get the whole demand.
                            load = fitting.workingLoad;
                            maxSingleLoad = fitting.workingMaxSingleLoad;
                            // A fitting keeps the longest pipe distance from any leaf up to it.
                            if (fitting.workingLength < length) {
                                fitting.workingLength = length;
                            }
                            current = fitting.findSupplier().linkedTo.owner;
                            break;
                        }
                }
            }

            // Every object on the path gets the source's pressure and allowed drop, and each pipe
            // keeps the longest total source-to-leaf length of any walk through it. Example: pipes
            // of 10 from the supply to a fitting, 25 on to consumer A and 40 on to consumer B give
            // walks of 35 and 50, so the shared pipe and B's pipe keep 50 and A's pipe keeps 35.
            foreach (TPBaseObject tracObject in path) {
                tracObject.workingPressure = pressure;
                tracObject.workingDrop = drop;
                if (tracObject.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
                    TPPipeObject pipe = (TPPipeObject)tracObject;
                    if (pipe.workingLength < length) {
                        pipe.workingLength = length;
                    }
                }
            }

            return true;
        }

        // picks regulator part numbers and sizes the pipes
        public bool sizingPass3(GasSource gas, float drop, TPPipeSizingErrorList errors) {
            // Only generic regulators without a manually set, non-empty part number get a part
            // chosen; all others keep theirs.
            foreach (TPApplianceObject regulator in this.regulatorsToTest) {
                bool genericRegulator = regulator.identifier == "regulator8" || regulator.identifier == "OPDregulator";
                bool manuallySet = regulator.regulatorPartManuallySet && !TPDocumentWriter.Empty(regulator.partNo);
                if (!genericRegulator || manuallySet) {
                    continue;
                }

                // The old part number is cleared before matching, so a regulator with no candidate
                // ends up with none.
                regulator.partNo = null;
                TPGasSupplyProperties options = this.owner.doc.docOptions;
                List<RegulatorPartNumber> candidates = new List<RegulatorPartNumber>();
                // A candidate must match the gas kind, fall within the supply pressure range and
                // share the document's upstream drop and output pressure, and its load limits must
                // cover the regulator's totals from sizingPass2.
                foreach (RegulatorPartNumber part in TracAvailableObjectLists.availableTracObjects.regulatorPartNumbers) {
                    if (part.gasKind == options.sourceKind &&
                        part.systemPressure >= options.supplyPressureLo &&
                        part.systemPressure <= options.supplyPressureHi &&
                        part.upstreamPressureDrop == options.maxPressureDrop &&
                        part.outputPressure == options.defaultRegulatorOutput &&
                        part.maxLoad >= regulator.workingLoad &&
                        part.maxSingleLoad >= regulator.workingMaxSingleLoad) {
                        candidates.Add(part);
                    }
                }

                if (candidates.Count == 0) {
                    // A missing part is recorded, but the other regulators and the pipe sizing
                    // still go ahead.
                    errors.Add(new TPPipeSizingError(regulator, PipeSizingErrors.PSE_noRegulatorPartNo));
                } else {
                    // the smallest regulator that can carry the load
                    RegulatorPartNumber best = null;
                    // When maxLoad values tie, the earliest candidate in list order is kept.
                    foreach (RegulatorPartNumber part in candidates) {
                        if (best == null) {
                            best = part;
                        } else if (part.maxLoad < best.maxLoad) {
                            best = part;
                        }
                    }
                    regulator.partNo = best.partNo;
                    // The chosen part also sets the regulator's pipe diameter and outlet pressure.
                    regulator.regulatorPipeDiameter = best.diameter;
                    regulator.regulatorOutletPressure = best.outputPressure;
                }
            }

            // Each pipe is sized through PipeDiameterGiven from its pass 2 pressure, drop, total
            // length and load, which also reports the table used and any error.
            foreach (TPPipeObject pipe in this.pipesToSize) {
                string tableUsed;
                PipeSizingErrors sizingError;
                float diameter = TracAvailableObjectLists.availableTracObjects.PipeDiameterGiven(
                    gas, pipe.workingPressure, pipe.workingDrop, pipe.pipeIdentifier, pipe.workingLength, pipe.workingLoad,
                    out tableUsed, out sizingError);
                pipe.sizingTableUsed = tableUsed;
                if (sizingError != PipeSizingErrors.PSE_NoError) {
                    errors.Add(new TPPipeSizingError(pipe, sizingError));
                } else if (!pipe.flowAdjustable) {
                    if (pipe.diameter < diameter) {
                        errors.Add(new TPPipeSizingError(pipe, PipeSizingErrors.PSE_pipeDiameterLessThanCalculated));
                    }
                    pipe.adjusted = true;
                    pipe.adjustedDiameter = pipe.diameter;
                } else {
                    pipe.adjusted = true;
                    pipe.adjustedDiameter = diameter;
                }
            }

            // Any error in the list fails this pass, including errors added before it was called.
            return errors.Count == 0;
        }

        // pushes the supply pressures downstream from every source
        public bool sizingPass4(TPPipeSizingErrorList errors) {
            // The errors already in the list are counted so that only errors added during this
            // pass make it fail.
            int errorCount = errors.Count;
            foreach (TPApplianceObject source in this.sources) {
                // A supplier feeds at supplyPressureLo and may fall to that value minus
                // maxPressureDrop; a regulator feeds at its output and may fall by its own drop.
                // Example: a supply of 11 with a maximum drop of 3 gives a floor of 8.
                float pressure = 0f;
                switch (source.appClass) {
                    case TPApplianceObject.ApplianceClass.AC_SupplierOnly:
                        pressure = this.owner.doc.docOptions.supplyPressureLo;
                        source.workingMinPressure = pressure - this.owner.doc.docOptions.maxPressureDrop;
                        break;

                    case TPApplianceObject.ApplianceClass.AC_Regulator:
                    case TPApplianceObject.ApplianceClass.AC_UserSetRegulator:
                        // As in pass 2, a user-set regulator uses its own outlet pressure and drop.
                        pressure = this.owner.doc.docOptions.defaultRegulatorOutput;
                        source.workingMinPressure = pressure - this.owner.doc.docOptions.defaultRegulatorPressureDrop;
                        if (source.appClass == TPApplianceObject.ApplianceClass.AC_UserSetRegulator) {
                            pressure = source.regulatorOutletPressure;
                            source.workingMinPressure = pressure - source.regulatorPressureDrop;
                        }
                        break;
                }

                // Only supplier-sex connections face downstream. Each one sets its own
                // soplPressure and starts propagateSOPLPressure on the linked object with the
                // source's floor; a false result ends the pass at once.
                foreach (TPConnectionPoint point in source.affectedConnections()) {
                    if (point.sex != TPConnectionPoint.ConnectionTypes.CT_Supplier) {
                        continue;
                    }

                    point.soplPressure = pressure;
                    bool result = point.linkedTo.propagateSOPLPressure(point.soplPressure, source.workingMinPressure, source, errors);
                    if (!result) {
                        return result;
                    }
                }
            }

            return errors.Count <= errorCount;
        }

        // checks pipe sizes downstream and the pressure at each appliance
        public bool sizingPass5(TPPipeSizingErrorList errors) {
            int errorCount = errors.Count;
            foreach (TPApplianceObject source in this.sources) {
                // sizesSeen is shared by all outlets of one source and renewed for the next
                // source, so downStreamSizeCheck compares sizes within one source's network only.
                Dictionary<string, float> sizesSeen = new Dictionary<string, float>();
                foreach (TPConnectionPoint point in source.affectedConnections()) {
                    if (point.sex != TPConnectionPoint.ConnectionTypes.CT_Supplier) {
                        continue;
                    }

                    bool result = point.linkedTo.downStreamSizeCheck(errors, sizesSeen);
                    if (!result) {
                        return result;
                    }
                }
            }

            // A consumer's workingPressure was set in pass 2 to the pressure of the source at the
            // top of its walk, and that is what is checked against the limit here.
            foreach (TPApplianceObject leaf in this.leaves) {
                if (leaf.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly && leaf.workingPressure > MAX_ALLOWED_APPLIANCE_PRESSURE) {
                    errors.Add(new TPPipeSizingError(leaf, PipeSizingErrors.PSE_PressureAtApplianceTooHigh));
                }
            }

            return errors.Count <= errorCount;
        }

        /// <summary>
        /// Searches away from a regulator through pipes and fittings for a supplier. Only
        /// chasedFittings records what was searched, so the downstream walk in pass 1 is
        /// unaffected.
        /// </summary>
        private RegulatorTestResult ChaseUpTheConnection(TPConnectionPoint connectionToFollow) {
            // An open connection ends the search without finding a supply.
            if (connectionToFollow.linkedTo == null) {
                return RegulatorTestResult.RTR_StruckOut;
            }

            TPBaseObject next = connectionToFollow.linkedTo.owner;
            // An appliance ends the search. A supplier, or a tested regulator reached at its
            // outlet, counts as a supply; an untested regulator is reported so the caller can
            // defer; a consumer, or a regulator met at its inlet, is a dead end.
            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance) {
                TPApplianceObject appliance = (TPApplianceObject)next;
                if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly) {
                    return RegulatorTestResult.RTR_HitSource;
                }

                if (isRegulator(appliance)) {
                    if (!appliance.regulatorTested) {
                        return RegulatorTestResult.RTR_HitUntestedRegulator;
                    }

                    if (appliance.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier) == connectionToFollow.linkedTo) {
                        return RegulatorTestResult.RTR_HitSource;
                    }
                }

                return RegulatorTestResult.RTR_StruckOut;
            }

            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
                // A pipe passes the search on to its far end.
                List<TPConnectionPoint> others = next.otherConnections(connectionToFollow.linkedTo);
                if (others.Count < 1) {
                    return RegulatorTestResult.RTR_StruckOut;
                }
                return this.ChaseUpTheConnection(others[0]);
            }

            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_PipeFitting) {
                RegulatorTestResult overall = RegulatorTestResult.RTR_StruckOut;
                // a fitting met again closes a loop, which has been searched already
                if (!this.chasedFittings.Add(next)) {
                    return overall;
                }
                // Branches are tried in turn. The first branch that reaches a supply wins;
                // otherwise an untested regulator met on any branch outranks dead ends.
                foreach (TPConnectionPoint point in next.otherConnections(connectionToFollow.linkedTo)) {
                    if (point.linkedTo == null) {
                        continue;
                    }

                    RegulatorTestResult branchResult = this.ChaseUpTheConnection(point);
                    if (branchResult == RegulatorTestResult.RTR_HitSource) {
                        return RegulatorTestResult.RTR_HitSource;
                    }
                    if (branchResult == RegulatorTestResult.RTR_HitUntestedRegulator) {
                        overall = RegulatorTestResult.RTR_HitUntestedRegulator;
                    }
                }
                return overall;
            }

            return RegulatorTestResult.RTR_StruckOut;
        }

        /// <summary>
        /// Recursive downstream walk used by sizingPass1 from a source's outlet. Pipes and fittings
        /// are entered once each, with entry ends set to CT_Consumer and exit ends to CT_Supplier,
        /// and the walk stops at consumers and at regulator inlets. An object reached twice shows a
        /// loop, since a tree reaches each object by one route only. Any error returns false at
        /// once and stops the whole walk.
        /// </summary>
        public bool followAConnection(TPConnectionPoint connectionToFollow, TPPipeSizingErrorList errors) {
            TPBaseObject next = connectionToFollow.linkedTo.owner;

            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
                TPPipeObject pipe = (TPPipeObject)next;
                if (pipe.touched) {
                    errors.Add(new TPPipeSizingError(pipe, PipeSizingErrors.PSE_loopingConnectionDetected));
                    return false;
                }

                pipe.touched = true;
                List<TPConnectionPoint> others = pipe.otherConnections(connectionToFollow.linkedTo);
                // A pipe without exactly one far end cannot pass gas on.
                if (others.Count != 1) {
                    errors.Add(new TPPipeSizingError(pipe, PipeSizingErrors.PSE_pipeMissingConnection));
                    return false;
                }

                // The end where gas enters becomes CT_Consumer and the far end CT_Supplier, fixing
                // the pipe's direction as seen from this source.
                connectionToFollow.linkedTo.type = TPConnectionPoint.ConnectionTypes.CT_Consumer;
                others[0].type = TPConnectionPoint.ConnectionTypes.CT_Supplier;
                return this.followAConnection(others[0], errors);
            }

            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_PipeFitting) {
                TPPipeFittingObject fitting = (TPPipeFittingObject)next;
                if (fitting.touched) {
                    errors.Add(new TPPipeSizingError(fitting, PipeSizingErrors.PSE_loopingConnectionDetected));
                    return false;
                }

                fitting.touched = true;
                List<TPConnectionPoint> others = fitting.otherConnections(connectionToFollow.linkedTo);
                if (others.Count < 1) {
                    errors.Add(new TPPipeSizingError(fitting, PipeSizingErrors.PSE_fittingHasNoOtherConnections));
                    return false;
                }

                // The fitting's point types are reset relative to the entry point before each of
                // the other branches is followed.
                fitting.resetConnectionPointsToMatchReality(connectionToFollow.linkedTo);
                foreach (TPConnectionPoint point in others) {
                    bool result = this.followAConnection(point, errors);
                    if (!result) {
                        return result;
                    }
                }
                return true;
            }

            if (next.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance) {
                TPApplianceObject appliance = (TPApplianceObject)next;
                if (appliance.appClass == TPApplianceObject.ApplianceClass.AC_SupplierOnly) {
                    errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_misConnectedSupplier));
                    return false;
                }

                if (isRegulator(appliance)) {
                    // a regulator must be fed through its inlet
                    if (connectionToFollow.linkedTo != next.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer)) {
                        errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_misConnectedRegulator));
                        return false;
                    }
                    // The walk stops at the regulator; its outlet side is walked when the sources
                    // loop reaches it.
                    return true;
                }

                if (appliance.touched) {
                    errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_loopingConnectionDetected));
                    return false;
                }

                appliance.touched = true;
                // A consumer must be a dead end, so any further connection is an error.
                if (appliance.otherConnections(connectionToFollow.linkedTo).Count > 0) {
                    errors.Add(new TPPipeSizingError(appliance, PipeSizingErrors.PSE_applianceExtraConnections));
                    return false;
                }
                return true;
            }

            // Reaching any other kind of object is reported against the object whose connection
            // was followed.
            errors.Add(new TPPipeSizingError(connectionToFollow.owner, PipeSizingErrors.PSE_objectShouldBeConnectedToAPipe));
            return false;
        }

        /// <summary>
        /// Error codes carried by TPPipeSizingError. PSE_NoError is the value sizingPass3 treats as
        /// success from PipeDiameterGiven.
        /// </summary>
        public enum PipeSizingErrors {
            PSE_NoError = 0,
            PSE_supplierNotConnectToAnything = 1,
            PSE_supplierNeedsJustOneConnection = 2,
            PSE_objectShouldBeConnectedToAPipe = 3,
            PSE_pipeMissingConnection = 4,
            PSE_fittingHasNoOtherConnections = 5,
            PSE_applianceExtraConnections = 6,
            PSE_misConnectedSupplier = 7,
            PSE_misConnectedRegulator = 8,
            PSE_noRegulatorPartNo = 9,
            PSE_unconnectedObject = 10,
            PSE_internalErrorNoSupplyPressure = 11,
            PSE_regulatorConnectionError = 12,
            PSE_regulatorNotForGasPressure = 13,
            PSE_loopingConnectionDetected = 14,
            PSE_pipeDiameterLessThanCalculated = 15,
            PSE_capacityNotFound = 16,
            PSE_SOPLNegative = 17,
            PSE_SOPLEntryNotFound = 18,
            PSE_SOPLExcessivePressureDrop = 19,
            PSE_PipeSizeNotValidForThisPipe = 20,
            PSE_PipeNotDecreasingSizeByType = 21,
            PSE_PipeHasNoAssignedDiameter = 22,
            PSE_PipeLengthTooLongForTable = 23,
            PSE_PipeDropPerFootTooHigh = 24,
            PSE_PressureAtApplianceTooHigh = 25,
        }

        public enum PipeSizingMethod {
            PSM_LR = 0,
            PSM_BLM = 1,
            PSM_SOPL = 2,
        }

        /// <summary>
        /// Outcomes of ChaseUpTheConnection. They are combined at fittings so that a found supply
        /// beats an untested regulator, which in turn beats a dead end.
        /// </summary>
        private enum RegulatorTestResult {
            RTR_HitSource = 0,
            RTR_StruckOut = 1,
            RTR_HitUntestedRegulator = 2,
        }
    }
}
