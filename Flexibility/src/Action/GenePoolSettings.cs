/*
 * Grasshopper component that finds the gene pool wired into its first input and writes count,
 * decimals, bounds and optionally values back into that pool. The pool can be the Genpool type, or
 * a native pool found through reflection on its Count, Decimals, Minimum, Maximum and Value
 * properties. SolveInstance reads and checks the inputs, builds a target value list (given values
 * or the pool's own preserved values, optionally jittered), and compares a text signature of the
 * inputs with the one from the previous run. When the signature, the pool's own settings or Reset
 * call for it, the write is queued through the document's ScheduleSolution rather than done at
 * once. The two scheduled flags let at most one pending write of each kind exist at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.action
{
    /// <summary>
    /// The first output reports the values being written when an update is scheduled, or the pool's
    /// live values otherwise; the second output carries all messages, including errors.
    /// </summary>
    public class GenePoolSettings : GH_Component
    {
        /// <summary>
        /// Signature of the last run that reached a supported pool; it starts null, so the first
        /// solve always counts as changed.
        /// </summary>
        private string _previousInputSignature;
        /// <summary>
        /// True from the moment a custom pool write is queued until its callback starts; while set,
        /// further requests return without queuing anything, so a later request made in that window
        /// is not applied.
        /// </summary>
        private bool _customUpdateScheduled;
        /// <summary>
        /// Same guard as the custom flag, but for native pools, so a custom and a native write can
        /// both be pending at once.
        /// </summary>
        private bool _nativeUpdateScheduled;

        /// <summary>
        /// Registers the component under category "Flexibility", subcategory "Number".
        /// </summary>
        public GenePoolSettings()
          : base("Gene Pool Settings", "GP Settings", "Flexibility\nGene Pool Settings and Set Values", "Flexibility", "Number")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input 0 is used only for its wire: GetConnectedGenePool inspects the source object,
            // and SolveInstance never reads data from this index.
            pManager.AddGenericParameter(
                "Gene Pool",
                "GP",
                "Connect the Genes output of a custom Genpool or a native Grasshopper Gene Pool.",
                GH_ParamAccess.item
            );

            // An unconnected or empty list both mean "preserve the pool's current values".
            pManager.AddNumberParameter(
                "Values",
                "V",
                "Optional target values for the Gene Pool. If empty, current Gene Pool values are preserved.",
                GH_ParamAccess.list
            );

            // Negative values are rejected in SolveInstance and values above 12 are capped to 12.
            pManager.AddIntegerParameter(
                "Decimals",
                "D",
                "Number of decimal places.",
                GH_ParamAccess.item,
                2
            );

            // SolveInstance requires T0 strictly below T1; a reversed or zero-width interval is
            // rejected, not swapped.
            pManager.AddIntervalParameter(
                "Interval",
                "I",
                "Minimum and maximum interval.",
                GH_ParamAccess.item,
                new Interval(0.0, 1.0)
            );

            // Only values above zero are taken as an explicit count; zero or negative falls
            // through to the values count, then to the pool's count.
            pManager.AddIntegerParameter(
                "Count",
                "C",
                "Number of genes. Zero uses the number of input values, or the connected Gene Pool count if Values is empty.",
                GH_ParamAccess.item,
                0
            );

            // Forces a scheduled write even when the input signature and the pool's settings both
            // match.
            pManager.AddBooleanParameter(
                "Reset",
                "R",
                "Force settings and values to be written to the Gene Pool.",
                GH_ParamAccess.item,
                false
            );

            // Clamped to 0..1 and multiplied by the interval width to get the plus-or-minus jitter
            // range around each value.
            pManager.AddNumberParameter(
                "Randomize",
                "Rnd",
                "Jitter amount from 0 to 1. Zero disables randomization.",
                GH_ParamAccess.item,
                0.0
            );

            // Seeds System.Random, so identical inputs and seed repeat the same jitter on every
            // write.
            pManager.AddIntegerParameter(
                "Seed",
                "S",
                "Random seed used by Randomize.",
                GH_ParamAccess.item,
                0
            );

            // Uniqueness is tested after rounding to Decimals, and gives up after a fixed number
            // of tries per value.
            pManager.AddBooleanParameter("NotDuplicate", "ND",
              "If true, ensures that all generated random values are unique within the set.", GH_ParamAccess.item, false);

            // Indexes 1, 6, 7 and 8 are marked optional; Decimals, Interval, Count and Reset carry
            // the defaults registered above.
            pManager[1].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // List output; on any early return this output is left unset and only Status is
            // written.
            pManager.AddNumberParameter(
                "Genes",
                "G",
                "Current Gene Pool values.",
                GH_ParamAccess.list
            );

            // Every return path of SolveInstance writes this output, including validation failures
            // and caught exceptions.
            pManager.AddTextParameter(
                "Status",
                "S",
                "Operation status and detected component type.",
                GH_ParamAccess.item
            );
        }

        /// <summary>
        /// Runs once per solution: reads inputs, locates and classifies the pool, validates, builds
        /// final values, decides whether anything changed, schedules the write, then reports. No
        /// write to the pool happens inside this method; it only queues one.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> values = new List<double>();
            // A missing list and an empty list both give false here, so both lead to the preserve
            // path.
            bool valuesProvided = DA.GetDataList(1, values) && values.Count > 0;

            // These defaults stay in place when GetData cannot read a value, since its return
            // value is ignored below.
            int decimals = 2;
            Interval interval = new Interval(0.0, 1.0);
            int targetCount = 0;
            bool reset = false;
            double randomize = 0.0;
            int seed = 0;
            bool unique = false;

            DA.GetData(2, ref decimals);
            DA.GetData(3, ref interval);
            DA.GetData(4, ref targetCount);
            DA.GetData(5, ref reset);
            DA.GetData(6, ref randomize);
            DA.GetData(7, ref seed);
            DA.GetData(8, ref unique);

            try
            {
                // The pool is found from the wiring of input 0, not from the data flowing through
                // it.
                object connectedGenePool = GetConnectedGenePool();

                if (connectedGenePool == null)
                {
                    DA.SetData(1, "No supported Gene Pool is connected.");
                    return;
                }

                // Used only in the status text, so the user can see what object was detected.
                string componentType = connectedGenePool.GetType().FullName ?? connectedGenePool.GetType().Name;

                // Equal endpoints fail too, e.g. an interval of 3 to 3 stops here.
                if (interval.T0 >= interval.T1)
                {
                    DA.SetData(1, "Interval minimum must be smaller than interval maximum.");
                    return;
                }

                if (decimals < 0)
                {
                    DA.SetData(1, "Decimals cannot be negative.");
                    return;
                }

                // Upper cap at 12, e.g. an input of 15 becomes 12; the capped value is what the
                // signature and the pool receive.
                decimals = Math.Max(0, Math.Min(12, decimals));
                // E.g. -0.3 becomes 0 and turns jitter off, while 1.7 becomes 1, the full interval
                // width.
                randomize = Math.Max(0.0, Math.Min(1.0, randomize));

                // The custom pool reports its own Count; for a native pool whose Count cannot be
                // read, the fallback is the values count, or 1 when preserving. The result is at
                // least 1 either way.
                int connectedCount = ReadConnectedCount(connectedGenePool, valuesProvided ? values.Count : 1);

                // Examples: Count 4 gives 4 whatever else is wired; Count 0 with Values [0.2, 0.5,
                // 0.8] gives 3; Count 0, no values and a pool of 5 genes gives 5.
                int computedCount = targetCount > 0
                    ? targetCount
                    : valuesProvided
                        ? values.Count
                        : connectedCount;

                if (computedCount < 1)
                {
                    DA.SetData(1, "Count must be greater than zero.");
                    return;
                }

                // Convert.ToDecimal throws OverflowException for NaN, infinity or values beyond
                // the decimal range; the catch block below turns that into a status message.
                decimal minimum = Convert.ToDecimal(interval.T0, CultureInfo.InvariantCulture);
                decimal maximum = Convert.ToDecimal(interval.T1, CultureInfo.InvariantCulture);

                // computedCount is the fallback for a native pool whose Count property cannot be
                // read.
                List<double> connectedValues = ReadConnectedValues(connectedGenePool, computedCount);

                // Both builders pad to computedCount by repeating the last source value and
                // truncate longer lists; only the preserved builder clamps into the interval.
                List<double> finalValues = valuesProvided
                    ? BuildTargetValues(values, computedCount)
                    : BuildPreservedValues(connectedValues, computedCount, minimum, maximum);

                // Given values outside the interval abort the run, e.g. interval 0..1 and values
                // [0.2, 1.3] report index 1. Preserved values are already clamped, so they only
                // pass through the decimal round trip, which keeps at most 15 significant digits.
                // Values are not rounded to Decimals here; only the randomized path rounds.
                for (int i = 0; i < finalValues.Count; i++)
                {
                    decimal valueAsDecimal = Convert.ToDecimal(finalValues[i], CultureInfo.InvariantCulture);

                    if (valuesProvided && (valueAsDecimal < minimum || valueAsDecimal > maximum))
                    {
                        DA.SetData(1, "Value at index " + i + " is outside the specified interval.");
                        return;
                    }

                    finalValues[i] = Convert.ToDouble(ClampDecimal(valueAsDecimal, minimum, maximum), CultureInfo.InvariantCulture);
                }

                // Values are included only when given, so the preserve path does not react to
                // changes inside the pool. Those are caught separately by the settings comparison
                // below, which covers count, decimals and bounds but not gene values.
                string inputSignature = BuildInputSignature(
                    valuesProvided ? values : null,
                    valuesProvided,
                    decimals,
                    interval,
                    computedCount,
                    randomize,
                    seed,
                    unique
                );

                // Ordinal comparison of the whole string; a null previous signature on the first
                // run makes this true.
                bool inputsChanged = !string.Equals(
                    _previousInputSignature,
                    inputSignature,
                    StringComparison.Ordinal
                );

                // Null tells the schedulers to write settings only and leave the pool's values
                // alone. It stays null when nothing changed and Reset is off; in that case a
                // mismatch found only in the pool's own settings rewrites count, decimals and
                // bounds but not values.
                List<double> randomizedValues = null;

                if (inputsChanged || reset)
                {
                    // On the preserve path without jitter no values are sent, so the pool keeps
                    // its own values.
                    randomizedValues = valuesProvided
                        ? new List<double>(finalValues)
                        : null;

                    // Jitter applies on both paths, so with Randomize above zero even preserved
                    // values get written back.
                    if (randomize > 0.0)
                    {
                        randomizedValues = BuildRandomizedValues(
                            finalValues,
                            randomize,
                            seed,
                            minimum,
                            maximum,
                            unique,
                            decimals
                        );
                    }
                }

                string foundType;
                bool settingsChangedFromConnectedObject;
                bool actualUpdateRequired;
                List<double> outputValues;

                // Genpool is tested first; IsNativeGenePool also returns false for Genpool, so the
                // two branches cannot both match.
                if (connectedGenePool is Genpool customGenpool)
                {
                    foundType = "Flexibility Custom Genpool";

                    // Compares the pool's live count, decimals and bounds with the computed
                    // targets.
                    settingsChangedFromConnectedObject = CustomSettingsChanged(
                        customGenpool,
                        computedCount,
                        decimals,
                        minimum,
                        maximum
                    );

                    // Any one of the three triggers is enough to queue a write.
                    actualUpdateRequired = reset || inputsChanged || settingsChangedFromConnectedObject;

                    if (actualUpdateRequired)
                    {
                        // The write happens in the next scheduled solution, so this run outputs
                        // the intended values while the pool still holds its old state.
                        ScheduleCustomGenpoolUpdate(
                            customGenpool,
                            randomizedValues,
                            computedCount,
                            decimals,
                            minimum,
                            maximum
                        );

                        // Without jitter or given values this falls back to finalValues, which on
                        // the preserve path are the pool's own values, clamped and padded to
                        // computedCount.
                        outputValues = randomizedValues != null
                            ? new List<double>(randomizedValues)
                            : new List<double>(finalValues);
                    }
                    else
                    {
                        // No write is pending, so the live values are reported; their count equals
                        // computedCount because the count comparison just matched.
                        outputValues = ReadCustomGenpoolValues(customGenpool);
                    }
                }
                else if (IsNativeGenePool(connectedGenePool))
                {
                    foundType = "Native Grasshopper Gene Pool";

                    settingsChangedFromConnectedObject = NativeSettingsChanged(
                        connectedGenePool,
                        computedCount,
                        decimals,
                        minimum,
                        maximum
                    );

                    actualUpdateRequired = reset || inputsChanged || settingsChangedFromConnectedObject;

                    if (actualUpdateRequired)
                    {
                        ScheduleNativeGenePoolUpdate(
                            connectedGenePool,
                            randomizedValues,
                            computedCount,
                            decimals,
                            minimum,
                            maximum
                        );

                        outputValues = randomizedValues != null
                            ? new List<double>(randomizedValues)
                            : new List<double>(finalValues);
                    }
                    else
                    {
                        // Entries whose Value read returns null are skipped, so this list can be
                        // shorter than computedCount.
                        outputValues = ReadNativeGeneValues(connectedGenePool, computedCount);
                    }
                }
                else
                {
                    DA.SetData(
                        1,
                        "The connected source is not a supported Gene Pool." + Environment.NewLine +
                        "Connected type: " + componentType
                    );
                    return;
                }

                // Only a run that reached a supported pool stores its signature; early returns
                // keep the old one, so the next run still sees a change.
                _previousInputSignature = inputSignature;

                DA.SetDataList(0, outputValues);

                StringBuilder status = new StringBuilder();
                // Reports only that a write was queued; whether the pool accepted it is decided
                // later in the scheduled callback.
                status.AppendLine(actualUpdateRequired ? "Gene Pool update scheduled." : "Gene Pool settings are unchanged.");
                status.AppendLine("Type: " + foundType);
                status.AppendLine("Runtime type: " + componentType);
                status.AppendLine("Values: " + (valuesProvided ? "Input values" : "Preserved current values"));
                status.AppendLine("Unique: " + unique.ToString());
                status.AppendLine("Count: " + outputValues.Count.ToString());
                status.AppendLine("Minimum: " + minimum.ToString(CultureInfo.InvariantCulture));
                status.AppendLine("Maximum: " + maximum.ToString(CultureInfo.InvariantCulture));
                status.AppendLine("Decimals: " + decimals.ToString());
                // "R" gives round-trip text, the same format used for the signature.
                status.AppendLine("Randomize: " + randomize.ToString("R", CultureInfo.InvariantCulture));
                status.Append("Seed: " + seed.ToString());

                DA.SetData(1, status.ToString());
            }
            catch (Exception exception)
            {
                // Reflection calls wrap the target's own exception in TargetInvocationException,
                // so the inner message is the useful one. Exceptions thrown inside scheduled
                // callbacks occur later, outside this try block, and do not reach this status
                // output.
                Exception reportedException = exception.InnerException ?? exception;

                DA.SetData(
                    1,
                    "Gene Pool update failed." + Environment.NewLine +
                    reportedException.Message
                );
            }
        }

        /// <summary>
        /// Search order: walk up the source parameter's attribute chain, then its top-level
        /// attributes, then the first non-parameter owner, and last the source parameter itself. At
        /// each step a Genpool is accepted before a native pool.
        /// </summary>
        private object GetConnectedGenePool()
        {
            if (Params == null ||
                Params.Input == null ||
                Params.Input.Count == 0)
            {
                return null;
            }

            // Only the first source of the first input is considered; further wires on that input
            // are ignored.
            IGH_Param inputParameter = Params.Input[0];

            if (inputParameter == null ||
                inputParameter.Sources == null ||
                inputParameter.Sources.Count == 0)
            {
                return null;
            }

            IGH_Param sourceParameter = inputParameter.Sources[0];

            if (sourceParameter == null)
            {
                return null;
            }

            // A component's output parameter has its own attributes first and the owning
            // component's attributes as a parent, so the walk reaches the component.
            IGH_Attributes attributes = sourceParameter.Attributes;

            while (attributes != null)
            {
                IGH_DocumentObject document = attributes.DocObject;

                if (document is Genpool sourceGenpool)
                {
                    return sourceGenpool;
                }

                // Parameters are skipped during the walk so that a parameter which merely has
                // gene-pool-like properties is not chosen before its owner.
                if (document != null &&
                    !(document is IGH_Param) &&
                    IsNativeGenePool(document))
                {
                    return document;
                }

                attributes = attributes.Parent;
            }

            if (sourceParameter.Attributes != null)
            {
                // Second attempt through the top-level attributes, for layouts where the parent
                // chain does not lead to the owner.
                IGH_Attributes topLevelAttributes = sourceParameter.Attributes.GetTopLevel;

                if (topLevelAttributes != null && topLevelAttributes.DocObject != null)
                {
                    object topLevelDocument = topLevelAttributes.DocObject;

                    if (topLevelDocument is Genpool topLevelGenpool)
                    {
                        return topLevelGenpool;
                    }

                    if (IsNativeGenePool(topLevelDocument))
                    {
                        return topLevelDocument;
                    }
                }
            }

            // Takes the first non-parameter document object in the chain, whatever its type, and
            // then applies the same two type tests.
            object fallbackOwner = TryGetOwnerFromAttributes(sourceParameter.Attributes);

            if (fallbackOwner != null)
            {
                if (fallbackOwner is Genpool fallbackGenpool)
                {
                    return fallbackGenpool;
                }

                if (IsNativeGenePool(fallbackOwner))
                {
                    return fallbackOwner;
                }
            }

            // Last resort, for a gene pool object that is itself the source parameter.
            if (IsNativeGenePool(sourceParameter))
            {
                return sourceParameter;
            }

            return null;
        }

        /// <summary>
        /// Returns the first document object up the chain that is not a parameter, or null when
        /// every level is a parameter or has no document object.
        /// </summary>
        private object TryGetOwnerFromAttributes(IGH_Attributes startAttributes)
        {
            IGH_Attributes attributes = startAttributes;

            while (attributes != null)
            {
                if (attributes.DocObject != null &&
                    !(attributes.DocObject is IGH_Param))
                {
                    return attributes.DocObject;
                }

                attributes = attributes.Parent;
            }

            return null;
        }

        /// <summary>
        /// Always returns at least 1, e.g. a custom pool with Count 0 gives 1, and so does a native
        /// pool whose Count reads as -2.
        /// </summary>
        private int ReadConnectedCount(object connectedObject, int fallback)
        {
            if (connectedObject is Genpool customGenpool)
            {
                return Math.Max(1, customGenpool.Count);
            }

            return Math.Max(1, SafeReadIntProperty(connectedObject, "Count", fallback));
        }

        /// <summary>
        /// Routes to the reader matching the pool kind; fallbackCount matters only for a native
        /// pool with an unreadable Count.
        /// </summary>
        private List<double> ReadConnectedValues(object connectedObject, int fallbackCount)
        {
            if (connectedObject is Genpool customGenpool)
            {
                return ReadCustomGenpoolValues(customGenpool);
            }

            return ReadNativeGeneValues(connectedObject, fallbackCount);
        }

        /// <summary>
        /// Missing or unreadable Decimals, Minimum or Maximum fall back to the target value, so
        /// that property counts as unchanged; Count is read directly and always compared.
        /// </summary>
        private bool CustomSettingsChanged(
            Genpool genpool,
            int targetCount,
            int decimals,
            decimal minimum,
            decimal maximum)
        {
            if (genpool == null)
            {
                return true;
            }

            int currentDecimals = SafeReadIntProperty(genpool, "Decimals", decimals);
            decimal currentMinimum = SafeReadDecimalProperty(genpool, "Minimum", minimum);
            decimal currentMaximum = SafeReadDecimalProperty(genpool, "Maximum", maximum);

            return
                genpool.Count != targetCount ||
                currentDecimals != decimals ||
                currentMinimum != minimum ||
                currentMaximum != maximum;
        }

        /// <summary>
        /// Queues a single ApplyExternalSettings call on the custom pool; a null target list means
        /// settings only. ScheduleSolution runs the callback before the next solution starts, after
        /// the given delay in milliseconds.
        /// </summary>
        private void ScheduleCustomGenpoolUpdate(
            Genpool genpool,
            List<double> targetValues,
            int targetCount,
            int decimals,
            decimal minimum,
            decimal maximum)
        {
            // A pending request wins; this one is dropped rather than replacing it.
            if (genpool == null || _customUpdateScheduled)
            {
                return;
            }

            // Without a document nothing is queued and the flag stays false, so a later run can
            // try again.
            GH_Document document = OnPingDocument();

            if (document == null)
            {
                return;
            }

            _customUpdateScheduled = true;

            // The callback runs later, so it gets its own copy, which later changes to the
            // caller's list cannot affect.
            List<double> copiedValues = targetValues == null
                ? null
                : new List<double>(targetValues);

            document.ScheduleSolution(1, delegate (GH_Document scheduledDocument)
            {
                // Cleared first, so the flag is already reset if ApplyExternalSettings throws and
                // later requests are not blocked.
                _customUpdateScheduled = false;

                bool changed = genpool.ApplyExternalSettings(
                    targetCount,
                    decimals,
                    minimum,
                    maximum,
                    copiedValues
                );

                if (changed)
                {
                    // Expires the pool only when it reports a change; false means no immediate
                    // recompute, since the scheduled solution that follows will run it.
                    genpool.ExpireSolution(false);
                }
            });
        }

        /// <summary>
        /// Reads Count values through ValueAt; a null pool or a negative Count yields an empty
        /// list.
        /// </summary>
        private List<double> ReadCustomGenpoolValues(Genpool genpool)
        {
            List<double> values = new List<double>();

            if (genpool == null)
            {
                return values;
            }

            int count = Math.Max(0, genpool.Count);

            for (int i = 0; i < count; i++)
            {
                values.Add(
                    Convert.ToDouble(
                        genpool.ValueAt(i),
                        CultureInfo.InvariantCulture
                    )
                );
            }

            return values;
        }

        /// <summary>
        /// Two independent tests. The first is a type name containing "GenePool" or "Gene_Pool" in
        /// an assembly whose name contains "Grasshopper" or "Galapagos". The second is duck typing,
        /// which accepts any object, from any assembly, that has instance properties named Count,
        /// Decimals, Minimum, Maximum and Value, public or not.
        /// </summary>
        private bool IsNativeGenePool(object target)
        {
            if (target == null)
            {
                return false;
            }

            if (target is Genpool)
            {
                return false;
            }

            Type type = target.GetType();

            string typeName = type.FullName ?? string.Empty;
            string assemblyName = type.Assembly.GetName().Name ?? string.Empty;

            bool nameLooksLikeGenePool =
                typeName.IndexOf("GenePool", StringComparison.OrdinalIgnoreCase) >= 0 ||
                typeName.IndexOf("Gene_Pool", StringComparison.OrdinalIgnoreCase) >= 0;

            bool assemblyLooksLikeGrasshopper =
                assemblyName.IndexOf("Grasshopper", StringComparison.OrdinalIgnoreCase) >= 0 ||
                assemblyName.IndexOf("Galapagos", StringComparison.OrdinalIgnoreCase) >= 0;

            if (nameLooksLikeGenePool && assemblyLooksLikeGrasshopper)
            {
                return true;
            }

            // This checks only that the properties exist; their readability and types are not
            // examined here.
            return
                GetProperty(target, "Count") != null &&
                GetProperty(target, "Decimals") != null &&
                GetProperty(target, "Minimum") != null &&
                GetProperty(target, "Maximum") != null &&
                GetProperty(target, "Value") != null;
        }

        /// <summary>
        /// Any property that cannot be read falls back to its target and so counts as unchanged,
        /// which means a pool exposing none of them never reports a change.
        /// </summary>
        private bool NativeSettingsChanged(
            object genePool,
            int targetCount,
            int decimals,
            decimal minimum,
            decimal maximum)
        {
            int currentCount = SafeReadIntProperty(genePool, "Count", targetCount);
            int currentDecimals = SafeReadIntProperty(genePool, "Decimals", decimals);
            decimal currentMinimum = SafeReadDecimalProperty(genePool, "Minimum", minimum);
            decimal currentMaximum = SafeReadDecimalProperty(genePool, "Maximum", maximum);

            return
                currentCount != targetCount ||
                currentDecimals != decimals ||
                currentMinimum != minimum ||
                currentMaximum != maximum;
        }

        /// <summary>
        /// Writes Decimals, Minimum, Maximum and Count, then values for indexes 0 to targetCount-1,
        /// then expires the pool. Count is set before the values, so the indexes being written
        /// exist after the resize.
        /// </summary>
        private void ScheduleNativeGenePoolUpdate(
            object genePool,
            List<double> targetValues,
            int targetCount,
            int decimals,
            decimal minimum,
            decimal maximum)
        {
            if (genePool == null || _nativeUpdateScheduled)
            {
                return;
            }

            GH_Document document = OnPingDocument();

            if (document == null)
            {
                return;
            }

            _nativeUpdateScheduled = true;

            List<double> copiedValues = targetValues == null
                ? null
                : new List<double>(targetValues);

            // Values are converted to each property's own type by SetPropertyValue, e.g. the
            // decimal Minimum becomes a double if the pool's property is a double.
            document.ScheduleSolution(1, delegate (GH_Document scheduledDocument)
            {
                // Cleared before any write, so an exception from a missing or read-only property
                // leaves the flag reset; the remaining steps of this callback are then skipped.
                _nativeUpdateScheduled = false;

                SetPropertyValue(genePool, "Decimals", decimals);
                SetPropertyValue(genePool, "Minimum", minimum);
                SetPropertyValue(genePool, "Maximum", maximum);
                SetPropertyValue(genePool, "Count", targetCount);

                if (copiedValues != null)
                {
                    // copiedValues has computedCount entries whenever it is non-null, so indexing
                    // up to targetCount stays in range.
                    for (int i = 0; i < targetCount; i++)
                    {
                        SetIndexedPropertyValue(genePool, "Value", i, copiedValues[i]);
                    }
                }

                ExpireTargetSolution(genePool);
            });
        }

        /// <summary>
        /// An unreadable Count uses fallbackCount, and a negative count gives an empty list.
        /// </summary>
        private List<double> ReadNativeGeneValues(object genePool, int fallbackCount)
        {
            List<double> values = new List<double>();

            int count = SafeReadIntProperty(genePool, "Count", fallbackCount);
            count = Math.Max(0, count);

            for (int i = 0; i < count; i++)
            {
                object rawValue = GetIndexedPropertyValue(genePool, "Value", i);

                if (rawValue == null)
                {
                    continue;
                }

                values.Add(
                    Convert.ToDouble(
                        rawValue,
                        CultureInfo.InvariantCulture
                    )
                );
            }

            return values;
        }

        /// <summary>
        /// Pads by repeating the last value and truncates extras, e.g. [0.1, 0.4] with count 4
        /// gives [0.1, 0.4, 0.4, 0.4], and with count 1 gives [0.1]. Values are not clamped here.
        /// </summary>
        private List<double> BuildTargetValues(List<double> values, int targetCount)
        {
            List<double> result = new List<double>(targetCount);

            if (values == null || values.Count == 0 || targetCount < 1)
            {
                return result;
            }

            for (int i = 0; i < targetCount; i++)
            {
                int sourceIndex = i < values.Count
                    ? i
                    : values.Count - 1;

                result.Add(values[sourceIndex]);
            }

            return result;
        }

        /// <summary>
        /// Uses the interval midpoint when the pool gave no values, e.g. 0..1 fills every slot with
        /// 0.5. Otherwise it pads like BuildTargetValues and clamps each entry, e.g. a pool value
        /// of 1.5 with maximum 1 becomes 1.
        /// </summary>
        private List<double> BuildPreservedValues(
            List<double> values,
            int targetCount,
            decimal minimum,
            decimal maximum)
        {
            List<double> result = new List<double>(targetCount);
            decimal fallbackValue = (minimum + maximum) * 0.5m;

            for (int i = 0; i < targetCount; i++)
            {
                decimal value = fallbackValue;

                if (values != null && values.Count > 0)
                {
                    int sourceIndex = i < values.Count
                        ? i
                        : values.Count - 1;

                    value = Convert.ToDecimal(values[sourceIndex], CultureInfo.InvariantCulture);
                }

                result.Add(Convert.ToDouble(ClampDecimal(value, minimum, maximum), CultureInfo.InvariantCulture));
            }

            return result;
        }

        /// <summary>
        /// For each value, draws uniformly in the base value plus or minus deviation, cut to the
        /// interval, and rounds to Decimals; decimal Math.Round rounds midpoints to even. Example:
        /// interval 0..10 with amount 0.1 gives deviation 1. A base of 9.5 then gives lower 8.5 and
        /// upper 10, and a sample of 0.4 yields 9.1.
        /// </summary>
        private List<double> BuildRandomizedValues(
            List<double> values,
            double amount,
            int seed,
            decimal minimum,
            decimal maximum,
            bool unique,
            int decimals)
        {
            List<double> result = new List<double>();

            if (values == null || values.Count == 0)
            {
                return result;
            }

            Random random = new Random(seed);
            // Filled on every accepted draw but consulted only when unique is true.
            HashSet<decimal> usedValues = new HashSet<decimal>();
            decimal range = maximum - minimum;
            decimal deviation = range * (decimal)amount;

            for (int i = 0; i < values.Count; i++)
            {
                decimal baseValue = Convert.ToDecimal(values[i], CultureInfo.InvariantCulture);
                decimal lower = Math.Max(minimum, baseValue - deviation);
                decimal upper = Math.Min(maximum, baseValue + deviation);

                decimal rounded = minimum;
                bool success = false;

                // In unique mode a duplicate is redrawn up to 100 times. Extra draws advance the
                // shared Random, so the values at all later indexes shift as well.
                for (int attempt = 0; attempt < 100; attempt++)
                {
                    // NextDouble is in [0, 1), so the candidate lies in [lower, upper), already
                    // inside the interval before rounding.
                    decimal sample = (decimal)random.NextDouble();
                    decimal candidate = lower + ((upper - lower) * sample);
                    decimal candidateRounded = Math.Round(ClampDecimal(candidate, minimum, maximum), decimals);

                    if (!unique || !usedValues.Contains(candidateRounded))
                    {
                        rounded = candidateRounded;
                        usedValues.Add(candidateRounded);
                        success = true;
                        break;
                    }
                }

                // After 100 duplicates one more draw is accepted even if it repeats and is not
                // recorded. E.g. interval 0..1 with 0 decimals allows only 0 and 1, so a third
                // value must end up here.
                if (!success)
                {
                    decimal fallbackSample = (decimal)random.NextDouble();
                    decimal fallbackCandidate = lower + ((upper - lower) * fallbackSample);
                    rounded = Math.Round(ClampDecimal(fallbackCandidate, minimum, maximum), decimals);
                }

                result.Add(Convert.ToDouble(rounded, CultureInfo.InvariantCulture));
            }

            return result;
        }

        /// <summary>
        /// Joins the normalized inputs with "|" and appends each given value followed by ";".
        /// Example: values [0.2, 0.5, 0.8], 2 decimals, interval 0..1, count 3, no jitter, seed 0
        /// and duplicates allowed give "V|2|0|1|3|0|0|D|0.2;0.5;0.8;". Reset is not part of it.
        /// </summary>
        private string BuildInputSignature(
            List<double> values,
            bool valuesProvided,
            int decimals,
            Interval interval,
            int targetCount,
            double randomize,
            int seed,
            bool unique)
        {
            StringBuilder signature = new StringBuilder();

            signature.Append(valuesProvided ? "V" : "P");
            signature.Append("|");
            signature.Append(decimals);
            signature.Append("|");
            // Round-trip formatting keeps distinct doubles distinct in the text, so a tiny change
            // still alters the signature.
            signature.Append(interval.T0.ToString("R", CultureInfo.InvariantCulture));
            signature.Append("|");
            signature.Append(interval.T1.ToString("R", CultureInfo.InvariantCulture));
            signature.Append("|");
            signature.Append(targetCount);
            signature.Append("|");
            signature.Append(randomize.ToString("R", CultureInfo.InvariantCulture));
            signature.Append("|");
            signature.Append(seed);
            signature.Append("|");
            signature.Append(unique ? "U" : "D");
            signature.Append("|");

            if (valuesProvided && values != null)
            {
                foreach (double value in values)
                {
                    signature.Append(value.ToString("R", CultureInfo.InvariantCulture));
                    signature.Append(";");
                }
            }

            return signature.ToString();
        }

        /// <summary>
        /// The minimum test comes first, so if minimum exceeded maximum the minimum would win;
        /// SolveInstance ensures it does not.
        /// </summary>
        private decimal ClampDecimal(decimal value, decimal minimum, decimal maximum)
        {
            if (value < minimum)
            {
                return minimum;
            }

            if (value > maximum)
            {
                return maximum;
            }

            return value;
        }

        /// <summary>
        /// Looks up public and non-public instance properties by exact name. Type.GetProperty
        /// throws AmbiguousMatchException when several properties share the name, such as
        /// overloaded indexers.
        /// </summary>
        private PropertyInfo GetProperty(object target, string propertyName)
        {
            if (target == null || string.IsNullOrWhiteSpace(propertyName))
            {
                return null;
            }

            return target.GetType().GetProperty(
                propertyName,
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.Instance
            );
        }

        /// <summary>
        /// Returns null for missing or write-only properties; it is used only through the two Safe
        /// readers, which also catch any exception thrown here.
        /// </summary>
        private object GetPropertyValue(object target, string propertyName)
        {
            PropertyInfo property = GetProperty(target, propertyName);

            if (property == null || !property.CanRead)
            {
                return null;
            }

            return property.GetValue(target, null);
        }

        /// <summary>
        /// Throws rather than skipping, so inside the native callback a missing or read-only
        /// setting stops the remaining writes.
        /// </summary>
        private void SetPropertyValue(object target, string propertyName, object value)
        {
            PropertyInfo property = GetProperty(target, propertyName);

            if (property == null)
            {
                throw new InvalidOperationException("Property was not found: " + propertyName);
            }

            if (!property.CanWrite)
            {
                throw new InvalidOperationException("Property cannot be written: " + propertyName);
            }

            object converted = ConvertArgumentForType(property.PropertyType, value);
            property.SetValue(target, converted, null);
        }

        /// <summary>
        /// Handles two shapes: a true indexer named propertyName, using its first index parameter,
        /// or a plain property whose value is a collection read at index.
        /// </summary>
        private object GetIndexedPropertyValue(object target, string propertyName, int index)
        {
            PropertyInfo property = GetProperty(target, propertyName);

            if (property == null || !property.CanRead)
            {
                return null;
            }

            ParameterInfo[] indexParameters = property.GetIndexParameters();

            if (indexParameters.Length == 0)
            {
                object collection = property.GetValue(target, null);
                return ReadCollectionValue(collection, index);
            }

            object convertedIndex = ConvertArgumentForType(indexParameters[0].ParameterType, index);
            return property.GetValue(target, new object[] { convertedIndex });
        }

        /// <summary>
        /// For the collection shape, the property itself need not be writable, because the returned
        /// collection is modified in place; CanWrite is checked only for the indexer shape.
        /// </summary>
        private void SetIndexedPropertyValue(object target, string propertyName, int index, object value)
        {
            PropertyInfo property = GetProperty(target, propertyName);

            if (property == null)
            {
                throw new InvalidOperationException("Indexed property was not found: " + propertyName);
            }

            ParameterInfo[] indexParameters = property.GetIndexParameters();

            if (indexParameters.Length == 0)
            {
                object collection = property.GetValue(target, null);

                if (WriteCollectionValue(collection, index, value))
                {
                    return;
                }

                throw new InvalidOperationException("Property collection cannot be modified: " + propertyName);
            }

            if (!property.CanWrite)
            {
                throw new InvalidOperationException("Indexed property cannot be written: " + propertyName);
            }

            object convertedIndex = ConvertArgumentForType(indexParameters[0].ParameterType, index);
            // For an indexer, PropertyType is the element type, so the value is converted to what
            // one element holds.
            object convertedValue = ConvertArgumentForType(property.PropertyType, value);

            property.SetValue(target, convertedValue, new object[] { convertedIndex });
        }

        /// <summary>
        /// An IList out of range gives null, which ReadNativeGeneValues skips. Other collections go
        /// through an Item indexer called with an int and no bounds check, so failures there throw.
        /// </summary>
        private object ReadCollectionValue(object collection, int index)
        {
            if (collection == null)
            {
                return null;
            }

            if (collection is IList list)
            {
                if (index < 0 || index >= list.Count)
                {
                    return null;
                }

                return list[index];
            }

            PropertyInfo itemProperty = collection.GetType().GetProperty(
                "Item",
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.Instance
            );

            if (itemProperty == null || !itemProperty.CanRead)
            {
                return null;
            }

            return itemProperty.GetValue(collection, new object[] { index });
        }

        /// <summary>
        /// Returns false instead of throwing so the caller can report which property failed. Arrays
        /// implement IList, so array elements are written through the same path.
        /// </summary>
        private bool WriteCollectionValue(object collection, int index, object value)
        {
            if (collection == null)
            {
                return false;
            }

            if (collection is IList list)
            {
                if (index < 0 || index >= list.Count)
                {
                    return false;
                }

                // The element type comes from the current element, or from the value when that
                // slot is null. E.g. a list holding decimals receives a double converted to
                // decimal.
                Type targetType = list[index] != null
                    ? list[index].GetType()
                    : value.GetType();

                list[index] = ConvertArgumentForType(targetType, value);
                return true;
            }

            PropertyInfo itemProperty = collection.GetType().GetProperty(
                "Item",
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.Instance
            );

            if (itemProperty == null || !itemProperty.CanWrite)
            {
                return false;
            }

            object converted = ConvertArgumentForType(itemProperty.PropertyType, value);
            itemProperty.SetValue(collection, converted, new object[] { index });

            return true;
        }

        /// <summary>
        /// Any failure, whether missing, unreadable or unconvertible, returns fallback.
        /// Convert.ToInt32 rounds doubles to the nearest integer with ties to even, e.g. 2.5 gives
        /// 2.
        /// </summary>
        private int SafeReadIntProperty(object target, string propertyName, int fallback)
        {
            try
            {
                object value = GetPropertyValue(target, propertyName);

                return value == null
                    ? fallback
                    : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Same contract as the int reader; a double property is converted to decimal, keeping at
        /// most 15 significant digits.
        /// </summary>
        private decimal SafeReadDecimalProperty(object target, string propertyName, decimal fallback)
        {
            try
            {
                object value = GetPropertyValue(target, propertyName);

                return value == null
                    ? fallback
                    : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt;, returns the value unchanged when already assignable, and
        /// otherwise tries fixed conversions for int, double, float, decimal, bool, string and
        /// enums before a general ChangeType. A null value is passed through as null.
        /// </summary>
        private object ConvertArgumentForType(Type targetType, object value)
        {
            if (value == null)
            {
                return null;
            }

            Type nullableType = Nullable.GetUnderlyingType(targetType);

            if (nullableType != null)
            {
                targetType = nullableType;
            }

            Type sourceType = value.GetType();

            // Covers exact matches and base or interface types, e.g. an object-typed property
            // receives the boxed value unchanged.
            if (targetType.IsAssignableFrom(sourceType))
            {
                return value;
            }

            if (targetType == typeof(int))
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            if (targetType == typeof(double))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            if (targetType == typeof(float))
            {
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }

            if (targetType == typeof(decimal))
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }

            if (targetType == typeof(bool))
            {
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }

            if (targetType == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            if (targetType.IsEnum)
            {
                // Strings are parsed by enum name, ignoring case; numbers are mapped through their
                // underlying value.
                if (value is string enumText)
                {
                    return Enum.Parse(targetType, Convert.ToString(enumText, CultureInfo.InvariantCulture), true);
                }

                return Enum.ToObject(targetType, value);
            }

            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses the Grasshopper interface when present, otherwise any instance ExpireSolution(bool)
        /// found by reflection; if neither exists, nothing is expired.
        /// </summary>
        private void ExpireTargetSolution(object target)
        {
            if (target is IGH_ActiveObject activeObject)
            {
                activeObject.ExpireSolution(false);
                return;
            }

            MethodInfo method = target.GetType().GetMethod(
                "ExpireSolution",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new Type[] { typeof(bool) },
                null
            );

            if (method != null)
            {
                method.Invoke(target, new object[] { false });
            }
        }

        /// <summary>
        /// Icon shown on the canvas and in the toolbar, taken from the project resources.
        /// </summary>
        protected override Bitmap Icon => Resources.GenePoolSettings;

        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved files; changing it breaks
        /// existing definitions that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7edb552c-e651-4b9c-922a-b5d0455929a2");
    }
}
