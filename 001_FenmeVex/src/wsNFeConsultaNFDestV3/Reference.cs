/*
 * Turns the nfeConsultaNFDest operation of the NFeConsultaDest namespace into a blocking method on
 * XML nodes. Request metadata travels in a SOAP header taken from nfeCabecMsgValue, so cUF,
 * versaoDados and the inherited Url must be set first. SoapHttpClientProtocol serializes the
 * header and the body, posts them, and parses the reply. Because the header is marked InOut, the
 * service's returned header replaces the value in nfeCabecMsgValue after the call.
 */
namespace FenmeVex.wsNFeConsultaNFDestV3 {
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NFeConsultaDestSoap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
    public partial class NFeConsultaDest : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public nfeCabecMsg nfeCabecMsgValue { get; set; }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("nfeCabecMsgValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest/nfeConsultaNFDest", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeConsultaNFDestResult", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
        public System.Xml.XmlNode nfeConsultaNFDest([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")] System.Xml.XmlNode nfeDadosMsg) {
            // Invoke uses this name to find the method's SOAP attributes, so it has to stay equal
            // to the method name. Bare style writes the node directly as the body element.
            object[] results = this.Invoke("nfeConsultaNFDest", new object[] {
                        nfeDadosMsg});
            // The sole result, the nfeConsultaNFDestResult element, sits at index 0 and is cast
            // back to the node type.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest", IsNullable=false)]
    public partial class nfeCabecMsg : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string cUF { get; set; }
        
        /// <remarks/>
        public string versaoDados { get; set; }
    }
}
