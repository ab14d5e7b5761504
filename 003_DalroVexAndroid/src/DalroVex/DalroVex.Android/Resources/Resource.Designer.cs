#pragma warning disable 1591

namespace DalroVex.Droid {
    
    
    /// <summary>
    ///  Helper class that wraps the package Resource
    ///  This file was automatically generated and should NOT be modified.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public Resource() {
        }
        
        public class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        public class String {
            
            // aapt resource value: 0x7f0c0000
            public static int app_name = 2130771968;
            
            // aapt resource value: 0x7f0c0001
            public static int hello = 2130771969;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
