#pragma warning disable 1591

    namespace CPRMeter.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f070163
            public const int popup_background = 2131165539;
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7f0801ff
            public const int dropdown_item_text = 2131231231;
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0b007f
            public const int dropdown_item = 2131427455;
        }
    }
}
#pragma warning restore 1591
