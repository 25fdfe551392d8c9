/*
 * Defines the settings object a property grid edits, and the modal dialog that shows it. Settings
 * nests a communication group and a general group, each marked expandable so the grid shows their
 * properties as sub-rows under the display names given. The converters fill the grid's drop-down
 * lists: most limit a value to their list, while the port list also accepts typed text. ShowForm
 * binds a copy to the grid and hands back the dialog result with that copy, so the caller decides
 * whether to keep it.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Edits the communication and general settings in a property grid.
    /// </summary>
    public partial class frmSettings : Form
    {
        /// <summary>
        /// ExpandableObjectConverter lets the grid open Settings, and below it each group, into
        /// child rows.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class Settings
        {
            [DisplayName("Communication")]
            public ComSettings Com { get; set; }
            [DisplayName("General")]
            public GeneralSettings General { get; set; }

            public Settings(ComSettings Com, GeneralSettings General)
            {
                this.Com = Com;
                this.General = General;
            }

            /// <summary>
            /// Builds a new Settings around copies of both groups, so edits to the copy never reach
            /// the original's groups. Both groups must be non-null, since each is dereferenced
            /// here.
            /// </summary>
            internal Settings Copy()
            {
                return new Settings(Com.Copy(), General.Copy());
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class ComSettings
        {
            /// <summary>
            /// The list comes from SerialCommunication.GetSerialPorts each time the grid asks for
            /// it, and typed names are kept as well.
            /// </summary>
            [DisplayName("Port"), Description("Port name, chosen from the list or typed."), TypeConverter(typeof(PortNameConverter))]
            public String PortName { get; set; }
            [DisplayName("Baud rate"), TypeConverter(typeof(BaudRateConverter))]
            public Int32 BaudRate { get; set; }
            /// <summary>
            /// Parity is stored as the name of a System.IO.Ports.Parity member, such as "None" or
            /// "Even", not as the enum itself.
            /// </summary>
            [DisplayName("Parity"), TypeConverter(typeof(ParityConverter))]
            public String Parity { get; set; }
            [DisplayName("Data bits"), TypeConverter(typeof(DataBitsConverter))]
            public Int32 DataBits { get; set; }
            [DisplayName("Stop bits"), TypeConverter(typeof(StopBitsConverter))]
            public Int32 StopBits { get; set; }
            /// <summary>
            /// ReadOnly keeps the grid from editing flow control; it only shows whatever value the
            /// constructor got.
            /// </summary>
            [DisplayName("Flow control"), ReadOnly(true)]
            public String FlowControl { get; set; }
            [DisplayName("DTR"), TypeConverter(typeof(OnOffConverter))]
            public Boolean DtrEnable { get; set; }
            [DisplayName("RTS"), TypeConverter(typeof(OnOffConverter))]
            public Boolean RtsEnable { get; set; }

            public ComSettings(String PortName, Int32 BaudRate, String Parity, Int32 DataBits, Int32 StopBits, String FlowControl, Boolean DtrEnable, Boolean RtsEnable)
            {
                this.PortName = PortName;
                this.BaudRate = BaudRate;
                this.Parity = Parity;
                this.DataBits = DataBits;
                this.StopBits = StopBits;
                this.FlowControl = FlowControl;
                this.DtrEnable = DtrEnable;
                this.RtsEnable = RtsEnable;
            }

            /// <summary>
            /// A shallow MemberwiseClone is enough because every property is a string, Int32 or
            /// Boolean, and strings cannot be changed in place.
            /// </summary>
            internal ComSettings Copy()
            {
                return (ComSettings)MemberwiseClone();
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class GeneralSettings
        {
            [DisplayName("Show settings on startup"), TypeConverter(typeof(YesNoConverter))]
            public Boolean ShowSettingsOnStartup { get; set; }

            public GeneralSettings(Boolean ShowSettingsOnStartup)
            {
                this.ShowSettingsOnStartup = ShowSettingsOnStartup;
            }

            internal GeneralSettings Copy()
            {
                return (GeneralSettings)MemberwiseClone();
            }
        }

        /// <summary>
        /// Offers the serial ports found, and lets other names be typed, such as /tmp/ttyRT0.
        /// </summary>
        internal class PortNameConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            /// <summary>
            /// Returning false lets the grid accept a name that is not among the ports found.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return false; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(SerialCommunication.GetSerialPorts().ToArray());
            }
        }

        internal class BaudRateConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            /// <summary>
            /// An exclusive list turns the grid cell into a pick-only drop-down.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Cast<Int32> unboxes each enum value directly, which works only while BaudRates
                // has Int32 as its underlying type; GetValues returns the members sorted by value.
                return new StandardValuesCollection(Enum.GetValues(typeof(SerialCommunication.BaudRates)).Cast<Int32>().ToArray());
            }
        }

        internal class ParityConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(Enum.GetNames(typeof(Parity)));
            }
        }

        internal class DataBitsConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Data bits are limited to 7 or 8; no other size is offered.
                return new StandardValuesCollection(new Int32[] { 7, 8 });
            }
        }

        internal class StopBitsConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Stop bits is a plain count, 1 or 2, not a System.IO.Ports.StopBits value.
                return new StandardValuesCollection(new Int32[] { 1, 2 });
            }
        }

        public frmSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns { DialogResult, edited Settings }. The grid edits a copy, so Cancel leaves the
        /// caller's settings as they were.
        /// </summary>
        public static Object[] ShowForm(Settings Settings)
        {
            using (frmSettings _Form = new frmSettings())
            {
                // The grid edits only _Edited; on Cancel the caller ignores the second element and
                // keeps its own object unchanged.
                Settings _Edited = Settings.Copy();
                _Form.pgdSettings.SelectedObject = _Edited;
                // Opens both groups at once, so every setting is visible without clicking.
                _Form.pgdSettings.ExpandAllGridItems();
                // ShowDialog blocks until the dialog closes. Its DialogResult goes first in the
                // array and the edited copy second, and the using block disposes the form right
                // after.
                return new Object[] { _Form.ShowDialog(), _Edited };
            }
        }
    }
}
