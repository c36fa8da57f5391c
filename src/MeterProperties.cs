/*
 * Property-sheet models for gas consumers, gas suppliers and two kinds of regulator. Each derives
 * from TTObjectProperties and passes the name, label visibility and part number to its base. In
 * every class the kind string is read-only. A consumer exposes an editable maximum consumption. A
 * supplier stores the negated constructor argument as its capacity and shows it through
 * SupplierCapacityConverter. The calculated regulator shows every value read-only, with pipe size
 * formatted by PipeSizeConverter2. The user-set regulator has no pipe size and leaves output
 * pressure and branch drop editable.
 */
using System;
using System.ComponentModel;

namespace PrisaBex
{
    [DefaultPropertyAttribute("consumption")]
    public class TTConsumerProperties : TTObjectProperties
    {
        string _consumerKind;
        /// <summary>
        /// Holds the value shown as Max Consumption; it is editable in the grid because it carries
        /// no ReadOnly attribute.
        /// </summary>
        float _consumerConsumption;


        [DisplayName("Kind")]
        [DescriptionAttribute("Kind of gas consumer.")]
        [ReadOnlyAttribute(true)]
        [Category("Appliance")]
        public string consumerKind
        {
            get { return _consumerKind; }
            set { _consumerKind = value; }
        }

        [DisplayName("Max Consumption (MBTU)")]
        [DescriptionAttribute("Maximum gas consumption in Kilo British Thermal Units.")]
        [Category("Appliance")]
        public float consumption
        {
            get { return _consumerConsumption; }
            set { _consumerConsumption = value; }
        }
	
        /// <summary>
        /// Stores the kind and consumption exactly as given, with no range checks, so zero or
        /// negative consumption is kept as passed.
        /// </summary>
        public TTConsumerProperties(string consumerName,
                                    string thePartNo,
                                    Boolean labelIsVisible,
                                    string consumerKind,
                                    float consumerConsumption)
            : base(consumerName, labelIsVisible, thePartNo)
        {
            this.consumerKind = consumerKind;
            this.consumption = consumerConsumption;
        }
    }

    [DefaultPropertyAttribute("capacity")]
    public class TTSupplierProperties : TTObjectProperties
    {
        /// <summary>
        /// The supplier reuses consumer-named fields. _consumerConsumption backs the capacity
        /// property, so it holds a supply amount, not a consumption.
        /// </summary>
        string _consumerKind;
        float _consumerConsumption;

        [ReadOnlyAttribute(true)]
        [DisplayName("Kind")]
        [DescriptionAttribute("Kind of gas supplier.")]
        [Category("Gas Source")]
        public string consumerKind
        {
            get { return _consumerKind; }
            set { _consumerKind = value; }
        }

        /// <summary>
        /// Marked optional in its description. Its display and parsing in the grid go through
        /// SupplierCapacityConverter rather than plain float formatting.
        /// </summary>
        [Category("Gas Source")]
        [Description("Optional: Maximum gas available supply in Kilo British Thermal Units.")]
        [DisplayName("Max Capacity (MBTU)")]
        [TypeConverterAttribute(typeof(SupplierCapacityConverter))]
        public float capacity
        {
            get { return _consumerConsumption; }
            set { _consumerConsumption = value; }
        }

        public TTSupplierProperties(string consumerName,
                                    string thePartNo,
                                    Boolean labelIsVisible,
                                    string consumerKind,
                                    float minusSupplyCapacity)
            : base(consumerName, labelIsVisible, thePartNo)
        {
            this.consumerKind = consumerKind;
            // Negation turns the stored value positive: an argument of -250 gives a capacity of
            // 250, and 0 stays 0.
            this.capacity = -minusSupplyCapacity;
        }
    }

    [DefaultPropertyAttribute("capacity")]
    public class TTRegulatorProperties : TTObjectProperties
    {
        /// <summary>
        /// Four backing fields for the calculated regulator; all four are set only through the
        /// constructor, since every property is ReadOnly in the grid.
        /// </summary>
        private string _consumerKind;
        private float _outputPressure;
        private float _pressureDrop;
        private float _pipeSize;

        [Description("Kind of regulator.")]
        [Category("Regulator")]
        [ReadOnly(true)]
        [DisplayName("Kind")]
        public string consumerKind
        {
            get { return _consumerKind; }
            set { _consumerKind = value; }
        }


        [DisplayName("Output Pressure")]
        [Description("Output pressure of the regulator in Inches Water Column.")]
        [Category("Regulator")]
        [ReadOnlyAttribute(true)]
        public float outputPressure
        {
            get { return _outputPressure; }
            set { _outputPressure = value; }
        }

        /// <summary>
        /// Read-only in the grid; PipeSizeConverter2 controls how the size value is displayed.
        /// </summary>
        [DisplayName("Pipe Size")]
        [Description("The size of pipe connectors on a calculate regulator.")]
        [TypeConverterAttribute(typeof(PipeSizeConverter2))]
        [ReadOnlyAttribute(true)]
        [Category("Regulator")]
        public float pipeSize
        {
            get { return _pipeSize; }
            set { _pipeSize = value; }
        }

        /// <summary>
        /// Stored under the name outputPressureDrop, but it is filled from the constructor's
        /// pressureDrop argument.
        /// </summary>
        [Category("Regulator")]
        [Description("Maxium Pressure drop allowed for the branch after the regulator.")]
        [DisplayName("Branch Drop")]
        [ReadOnlyAttribute(true)]
        public float outputPressureDrop
        {
            get { return _pressureDrop; }
            set { _pressureDrop = value; }
        }

        /// <summary>
        /// The values arrive in the order output pressure, drop, pipe size, and each is assigned to
        /// its property unchanged.
        /// </summary>
        public TTRegulatorProperties(string consumerName,
                                     string thePartNo,
                                     Boolean labelIsVisible,
                                     string consumerKind,
                                     float outputPressure,
                                     float pressureDrop,
                                     float pipeSize)
            : base(consumerName, labelIsVisible, thePartNo)
        {
            this.consumerKind = consumerKind;
            this.outputPressure = outputPressure;
            this.outputPressureDrop = pressureDrop;
            this.pipeSize = pipeSize;
        }
    }

    [DefaultPropertyAttribute("capacity")]
    public class TTUserSetRegulatorProperties : TTObjectProperties
    {
        /// <summary>
        /// Same as the calculated regulator but with no pipe size field; only the kind string is
        /// locked.
        /// </summary>
        private string _consumerKind;
        private float _outputPressure;
        private float _pressureDrop;


        [DisplayName("Kind")]
        [Description("Kind of regulator.")]
        [Category("Regulator")]
        [ReadOnly(true)]
        public string consumerKind
        {
            get { return _consumerKind; }
            set { _consumerKind = value; }
        }

        /// <summary>
        /// Without a ReadOnly attribute, this output pressure can be typed in by the user in the
        /// grid.
        /// </summary>
        [Description("Output pressure of the regulator in Inches Water Column.")]
        [DisplayName("Output Pressure")]
        [Category("Regulator")]
        public float outputPressure
        {
            get { return _outputPressure; }
            set { _outputPressure = value; }
        }

        /// <summary>
        /// The branch drop is editable here too, unlike in TTRegulatorProperties.
        /// </summary>
        [DisplayName("Branch Drop")]
        [Description("Maxium Pressure drop allowed for the branch after the regulator.")]
        [Category("Regulator")]
        public float outputPressureDrop
        {
            get { return _pressureDrop; }
            set { _pressureDrop = value; }
        }

        /// <summary>
        /// Takes no pipe size. Output pressure and drop are stored unchanged for the user to adjust
        /// later.
        /// </summary>
        public TTUserSetRegulatorProperties(string consumerName,
                                     string thePartNo,
                                     Boolean labelIsVisible,
                                     string consumerKind,
                                     float outputPressure,
                                     float pressureDrop)
            : base(consumerName, labelIsVisible, thePartNo)
        {
            this.consumerKind = consumerKind;
            this.outputPressure = outputPressure;
            this.outputPressureDrop = pressureDrop;
        }
    }


}
