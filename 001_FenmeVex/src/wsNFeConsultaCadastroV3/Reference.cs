/*
 * Provides the consultaCadastro2 operation of the CadConsultaCadastro2 namespace as a synchronous
 * request that takes and returns raw XML. The caller assigns an nfeCabecMsg holding cUF and
 * versaoDados to nfeCabecMsgValue and sets the inherited Url. Then the method passes the body to
 * the base SoapHttpClientProtocol, which sends both and parses the response. With the InOut
 * direction, a response header is copied back into nfeCabecMsgValue.
 */
namespace FenmeVex.wsNFeConsultaCadastroV3 {
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CadConsultaCadastro2Soap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    public partial class CadConsultaCadastro2 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public nfeCabecMsg nfeCabecMsgValue { get; set; }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2/consultaCadastro2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("consultaCadastro2Result", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
        public System.Xml.XmlNode consultaCadastro2([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")] System.Xml.XmlNode nfeDadosMsg) {
            // The string must match the method name, because Invoke looks up the method's
            // attributes by it to build the request. The body node travels bare as nfeDadosMsg.
            object[] results = this.Invoke("consultaCadastro2", new object[] {
                        nfeDadosMsg});
            // results[0] holds the consultaCadastro2Result node. Service faults arrive as
            // exceptions thrown from Invoke rather than through this value.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string cUF { get; set; }
        
        /// <remarks/>
        public string versaoDados { get; set; }
    }
}
