namespace TelriZo.Transmissor.wsTransmissor {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="serviceTransmissorSoap", Namespace="http://zenlenex.net.br/")]
    public partial class serviceTransmissor : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback retXMLTransmissorOperationCompleted;
        
        private System.Threading.SendOrPostCallback evProcessarXMLTransmissorOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public serviceTransmissor() {
            this.Url = global::TelriZo.Transmissor.Properties.Settings.Default.TelriZo_Transmissor_wsTransmissor_serviceTransmissor;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event retXMLTransmissorCompletedEventHandler retXMLTransmissorCompleted;
        
        /// <remarks/>
        public event evProcessarXMLTransmissorCompletedEventHandler evProcessarXMLTransmissorCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zenlenex.net.br/retXMLTransmissor", RequestNamespace="http://zenlenex.net.br/", ResponseNamespace="http://zenlenex.net.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] retXMLTransmissor([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto) {
            object[] results = this.Invoke("retXMLTransmissor", new object[] {
                        xBytesParametros,
                        xSenha});
            xRetNumero = ((int)(results[1]));
            xRetTexto = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void retXMLTransmissorAsync(byte[] xBytesParametros, string xSenha) {
            this.retXMLTransmissorAsync(xBytesParametros, xSenha, null);
        }
        
        /// <remarks/>
        public void retXMLTransmissorAsync(byte[] xBytesParametros, string xSenha, object userState) {
            if ((this.retXMLTransmissorOperationCompleted == null)) {
                this.retXMLTransmissorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnretXMLTransmissorOperationCompleted);
            }
            this.InvokeAsync("retXMLTransmissor", new object[] {
                        xBytesParametros,
                        xSenha}, this.retXMLTransmissorOperationCompleted, userState);
        }
        
        private void OnretXMLTransmissorOperationCompleted(object arg) {
            if ((this.retXMLTransmissorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.retXMLTransmissorCompleted(this, new retXMLTransmissorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zenlenex.net.br/evProcessarXMLTransmissor", RequestNamespace="http://zenlenex.net.br/", ResponseNamespace="http://zenlenex.net.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] evProcessarXMLTransmissor([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto) {
            object[] results = this.Invoke("evProcessarXMLTransmissor", new object[] {
                        xBytesParametros,
                        xSenha});
            xRetNumero = ((int)(results[1]));
            xRetTexto = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void evProcessarXMLTransmissorAsync(byte[] xBytesParametros, string xSenha) {
            this.evProcessarXMLTransmissorAsync(xBytesParametros, xSenha, null);
        }
        
        /// <remarks/>
        public void evProcessarXMLTransmissorAsync(byte[] xBytesParametros, string xSenha, object userState) {
            if ((this.evProcessarXMLTransmissorOperationCompleted == null)) {
                this.evProcessarXMLTransmissorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnevProcessarXMLTransmissorOperationCompleted);
            }
            this.InvokeAsync("evProcessarXMLTransmissor", new object[] {
                        xBytesParametros,
                        xSenha}, this.evProcessarXMLTransmissorOperationCompleted, userState);
        }
        
        private void OnevProcessarXMLTransmissorOperationCompleted(object arg) {
            if ((this.evProcessarXMLTransmissorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.evProcessarXMLTransmissorCompleted(this, new evProcessarXMLTransmissorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
