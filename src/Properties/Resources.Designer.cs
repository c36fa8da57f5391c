namespace PrisaBex.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrisaBex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AboutText {
            get {
                return ResourceManager.GetString("AboutText", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Air_Handler {
            get {
                object obj = ResourceManager.GetObject("Air_Handler", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] Appliance_List {
            get {
                object obj = ResourceManager.GetObject("Appliance_List", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Cross_Joint {
            get {
                object obj = ResourceManager.GetObject("Cross_Joint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Double_Oven {
            get {
                object obj = ResourceManager.GetObject("Double_Oven", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Elbow_Left_Up {
            get {
                object obj = ResourceManager.GetObject("Elbow_Left_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap End_Cap {
            get {
                object obj = ResourceManager.GetObject("End_Cap", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] EngineeringTemplates {
            get {
                object obj = ResourceManager.GetObject("EngineeringTemplates", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Fisher_Burner {
            get {
                object obj = ResourceManager.GetObject("Fisher_Burner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Boiler {
            get {
                object obj = ResourceManager.GetObject("Gas_Boiler", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Cooktop {
            get {
                object obj = ResourceManager.GetObject("Gas_Cooktop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Dryer {
            get {
                object obj = ResourceManager.GetObject("Gas_Dryer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Firepit {
            get {
                object obj = ResourceManager.GetObject("Gas_Firepit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Fireplace {
            get {
                object obj = ResourceManager.GetObject("Gas_Fireplace", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Furnace {
            get {
                object obj = ResourceManager.GetObject("Gas_Furnace", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Generator {
            get {
                object obj = ResourceManager.GetObject("Gas_Generator", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Grill {
            get {
                object obj = ResourceManager.GetObject("Gas_Grill", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Hot_Water_Heater {
            get {
                object obj = ResourceManager.GetObject("Gas_Hot_Water_Heater", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Lamp {
            get {
                object obj = ResourceManager.GetObject("Gas_Lamp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Meter {
            get {
                object obj = ResourceManager.GetObject("Gas_Meter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Pool_Heater {
            get {
                object obj = ResourceManager.GetObject("Gas_Pool_Heater", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gas_Range {
            get {
                object obj = ResourceManager.GetObject("Gas_Range", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Generic_Gas_Flame {
            get {
                object obj = ResourceManager.GetObject("Generic_Gas_Flame", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Makeup_Air_Unit {
            get {
                object obj = ResourceManager.GetObject("Makeup_Air_Unit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Alt_End_Section_Down {
            get {
                object obj = ResourceManager.GetObject("Manifold_Alt_End_Section_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Alt_End_Section_Up {
            get {
                object obj = ResourceManager.GetObject("Manifold_Alt_End_Section_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Double_Section {
            get {
                object obj = ResourceManager.GetObject("Manifold_Double_Section", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_End_Section_Down {
            get {
                object obj = ResourceManager.GetObject("Manifold_End_Section_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_End_Section_Up {
            get {
                object obj = ResourceManager.GetObject("Manifold_End_Section_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Front_Section_Down {
            get {
                object obj = ResourceManager.GetObject("Manifold_Front_Section_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Front_Section_Up {
            get {
                object obj = ResourceManager.GetObject("Manifold_Front_Section_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifold_Tap_Down {
            get {
                object obj = ResourceManager.GetObject("Manifold_Tap_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Manifolded_Added_Section_Down {
            get {
                object obj = ResourceManager.GetObject("Manifolded_Added_Section_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap On_Demand_Water_Heater {
            get {
                object obj = ResourceManager.GetObject("On_Demand_Water_Heater", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] Pan_Hand_Icon {
            get {
                object obj = ResourceManager.GetObject("Pan_Hand_Icon", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Patio_Heater {
            get {
                object obj = ResourceManager.GetObject("Patio_Heater", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Pressure_Regulator_1 {
            get {
                object obj = ResourceManager.GetObject("Pressure_Regulator_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Pressure_Regulator_2 {
            get {
                object obj = ResourceManager.GetObject("Pressure_Regulator_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Pressure_Regulator_OPD {
            get {
                object obj = ResourceManager.GetObject("Pressure_Regulator_OPD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Pressure_Regulator_OPD_2 {
            get {
                object obj = ResourceManager.GetObject("Pressure_Regulator_OPD_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Propane_2nd_Stage_Regulator {
            get {
                object obj = ResourceManager.GetObject("Propane_2nd_Stage_Regulator", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Reducer {
            get {
                object obj = ResourceManager.GetObject("Reducer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] RegulatorSpecifier {
            get {
                object obj = ResourceManager.GetObject("RegulatorSpecifier", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Right_Angle_Joint_Left_Down {
            get {
                object obj = ResourceManager.GetObject("Right_Angle_Joint_Left_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Right_Angle_Joint_Left_Up {
            get {
                object obj = ResourceManager.GetObject("Right_Angle_Joint_Left_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Right_Angle_Joint_Right_Down {
            get {
                object obj = ResourceManager.GetObject("Right_Angle_Joint_Right_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Right_Angle_Joint_Right_Up {
            get {
                object obj = ResourceManager.GetObject("Right_Angle_Joint_Right_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Rooftop_Unit {
            get {
                object obj = ResourceManager.GetObject("Rooftop_Unit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Shutoff_Horz {
            get {
                object obj = ResourceManager.GetObject("Shutoff_Horz", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Single_Oven {
            get {
                object obj = ResourceManager.GetObject("Single_Oven", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] SizingTables {
            get {
                object obj = ResourceManager.GetObject("SizingTables", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string SOPL_DisclaimerText {
            get {
                return ResourceManager.GetString("SOPL_DisclaimerText", resourceCulture);
            }
        }
        
        internal static byte[] SOPL_Tables {
            get {
                object obj = ResourceManager.GetObject("SOPL_Tables", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Space_Heater {
            get {
                object obj = ResourceManager.GetObject("Space_Heater", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Straight_Joint_Horz {
            get {
                object obj = ResourceManager.GetObject("Straight_Joint_Horz", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Straight_Joint_Vert {
            get {
                object obj = ResourceManager.GetObject("Straight_Joint_Vert", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Tee_Joint_Down {
            get {
                object obj = ResourceManager.GetObject("Tee_Joint_Down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Tee_Joint_Up {
            get {
                object obj = ResourceManager.GetObject("Tee_Joint_Up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap evtedex_counterstrike_logo {
            get {
                object obj = ResourceManager.GetObject("evtedex_counterstrike_logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
