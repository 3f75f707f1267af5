/*
 * Wraps the nfeRetAutorizacao operation of the NfeRetAutorizacao3 namespace as a synchronous call
 * that takes and returns raw XML. The caller stores an nfeCabecMsg with cUF and versaoDados in
 * nfeCabecMsgValue and sets the inherited Url before invoking. The base protocol sends that header
 * and the body, then deserializes the response. Because the header is InOut, the reply's header is
 * copied back into nfeCabecMsgValue, so the property may differ after each call.
 */
namespace FenmeVex.wsNFeRetAutorizacaoPR {
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NfeRetAutorizacao3Soap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    public partial class NfeRetAutorizacao3 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public nfeCabecMsg nfeCabecMsgValue { get; set; }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3/nfeRetAutorizacao", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeRetAutorizacaoResult", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
        public System.Xml.XmlNode nfeRetAutorizacao([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")] System.Xml.XmlNode nfeDadosMsg) {
            // Invoke builds the request from the SOAP attributes of the method with this name, so
            // the string and method name must agree. Bare style places the node directly in the
            // body.
            object[] results = this.Invoke("nfeRetAutorizacao", new object[] {
                        nfeDadosMsg});
            // Index 0 carries the nfeRetAutorizacaoResult element, cast back to the node type
            // declared by the return attribute.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string cUF { get; set; }
        
        /// <remarks/>
        public string versaoDados { get; set; }
    }
}
