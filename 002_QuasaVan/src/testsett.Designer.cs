namespace QuasaVan {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class testsett : global::System.Configuration.ApplicationSettingsBase {
        
        private static testsett defaultInstance = ((testsett)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new testsett())));

        public static testsett Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("44, 44, 44")]
        public global::System.Drawing.Color barChartRightColor {
            get {
                return ((global::System.Drawing.Color)(this["barChartRightColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("224, 224, 224")]
        public global::System.Drawing.Color barChartLeftColor {
            get {
                return ((global::System.Drawing.Color)(this["barChartLeftColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("41, 49, 9")]
        public global::System.Drawing.Color statisticsRingColor {
            get {
                return ((global::System.Drawing.Color)(this["statisticsRingColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("179, 38, 0")]
        public global::System.Drawing.Color statisticsRingHighLightColor {
            get {
                return ((global::System.Drawing.Color)(this["statisticsRingHighLightColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color backgroundColor {
            get {
                return ((global::System.Drawing.Color)(this["backgroundColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Firebrick")]
        public global::System.Drawing.Color statisticsLabelColor {
            get {
                return ((global::System.Drawing.Color)(this["statisticsLabelColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LimeGreen")]
        public global::System.Drawing.Color clockAndCounterColor {
            get {
                return ((global::System.Drawing.Color)(this["clockAndCounterColor"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("51, 51, 251")]
        public global::System.Drawing.Color earthTopAmbient {
            get {
                return ((global::System.Drawing.Color)(this["earthTopAmbient"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("153, 153, 53")]
        public global::System.Drawing.Color earthTopDiffuse {
            get {
                return ((global::System.Drawing.Color)(this["earthTopDiffuse"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("76, 76, 176")]
        public global::System.Drawing.Color earthTopSpecular {
            get {
                return ((global::System.Drawing.Color)(this["earthTopSpecular"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30, 36, 207")]
        public global::System.Drawing.Color earthBottomAmbient {
            get {
                return ((global::System.Drawing.Color)(this["earthBottomAmbient"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("142, 170, 232")]
        public global::System.Drawing.Color earthBottomDiffuse {
            get {
                return ((global::System.Drawing.Color)(this["earthBottomDiffuse"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Fuchsia")]
        public global::System.Drawing.Color earthBottomSpecular {
            get {
                return ((global::System.Drawing.Color)(this["earthBottomSpecular"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127, 25, 200")]
        public global::System.Drawing.Color earthBarHighlightAmbient {
            get {
                return ((global::System.Drawing.Color)(this["earthBarHighlightAmbient"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color earthBarHighlightDiffuse {
            get {
                return ((global::System.Drawing.Color)(this["earthBarHighlightDiffuse"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public global::System.Drawing.Color earthBarTopAmbient {
            get {
                return ((global::System.Drawing.Color)(this["earthBarTopAmbient"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public global::System.Drawing.Color earthBarTopDiffuse {
            get {
                return ((global::System.Drawing.Color)(this["earthBarTopDiffuse"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 128, 128")]
        public global::System.Drawing.Color earthBarTopSpecular {
            get {
                return ((global::System.Drawing.Color)(this["earthBarTopSpecular"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("203, 243, 46")]
        public global::System.Drawing.Color barChartActiveColor {
            get {
                return ((global::System.Drawing.Color)(this["barChartActiveColor"]));
            }
        }
    }
}
