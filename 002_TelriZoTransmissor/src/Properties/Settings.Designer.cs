using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Configuration;

namespace TelriZo.Transmissor.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("0")]
        public int IdLoja {
            get {
                return ((int)(this["IdLoja"]));
            }
            set {
                this["IdLoja"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string Dominio {
            get {
                return ((string)(this["Dominio"]));
            }
            set {
                this["Dominio"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("0")]
        public int CodCobranca {
            get {
                return ((int)(this["CodCobranca"]));
            }
            set {
                this["CodCobranca"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("0")]
        public int PermNFeCFe {
            get {
                return ((int)(this["PermNFeCFe"]));
            }
            set {
                this["PermNFeCFe"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalTrocaArquivos {
            get {
                return ((string)(this["LocalTrocaArquivos"]));
            }
            set {
                this["LocalTrocaArquivos"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NovaAtualizacao {
            get {
                return ((bool)(this["NovaAtualizacao"]));
            }
            set {
                this["NovaAtualizacao"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ZenlenexFit {
            get {
                return ((bool)(this["ZenlenexFit"]));
            }
            set {
                this["ZenlenexFit"] = value;
            }
        }
        
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://ws.example/v001/serviceTransmissor.asmx")]
        public string TelriZo_Transmissor_wsTransmissor_serviceTransmissor {
            get {
                return ((string)(this["TelriZo_Transmissor_wsTransmissor_serviceTransmissor"]));
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string UrlHubTransmissor {
            get {
                return ((string)(this["UrlHubTransmissor"]));
            }
            set {
                this["UrlHubTransmissor"] = value;
            }
        }
        
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string StringConexaoHubTransmissor {
            get {
                return ((string)(this["StringConexaoHubTransmissor"]));
            }
            set {
                this["StringConexaoHubTransmissor"] = value;
            }
        }
    }
}
