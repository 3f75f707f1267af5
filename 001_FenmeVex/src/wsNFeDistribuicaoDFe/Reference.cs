/*
 * Wraps the nfeDistDFeInteresse operation of the NFeDistribuicaoDFe namespace as a synchronous
 * call over XML nodes. Unlike the other clients, this class declares no SOAP header, so only the
 * body node and the inherited Url drive the request. The base class serializes the node, posts it,
 * and deserializes the answer.
 */
namespace FenmeVex.wsNFeDistribuicaoDFe {
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NFeDistribuicaoDFeSoap12", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe")]
    public partial class NFeDistribuicaoDFe : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe/nfeDistDFeInteresse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("nfeDistDFeInteresseResult", Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe")]
        public System.Xml.XmlNode nfeDistDFeInteresse([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe")] System.Xml.XmlNode nfeDadosMsg) {
            // The name must match the method so that Invoke can read its SOAP attributes. Bare
            // style sends the node directly as nfeDadosMsg.
            object[] results = this.Invoke("nfeDistDFeInteresse", new object[] {
                        nfeDadosMsg});
            // The first element is the nfeDistDFeInteresseResult node from the reply.
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
}
