/*
 * SOAP client proxy for the master service. Each method sends the compressed parameter bytes and
 * the password as document/literal wrapped parameters, and returns the response bytes plus a code
 * and a text through out parameters.
 */
namespace Zenlenex_WebServices.Master.Code {
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="serviceMasterSoap", Namespace="http://zenlenex.net.br/")]
    public partial class serviceMaster : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zenlenex.net.br/retLocalizarDominio", RequestNamespace="http://zenlenex.net.br/", ResponseNamespace="http://zenlenex.net.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] retLocalizarDominio([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto) {
            // Invoke returns the return value first and then the out parameters in declaration
            // order, and the indexes below follow that order.
            object[] results = this.Invoke("retLocalizarDominio", new object[] {
                        xBytesParametros,
                        xSenha});
            xRetNumero = ((int)(results[1]));
            xRetTexto = ((string)(results[2]));
            // The bytes travel as base64 in the message and are decoded by the serializer. Callers
            // treat null as no data.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zenlenex.net.br/retCorZenlenex", RequestNamespace="http://zenlenex.net.br/", ResponseNamespace="http://zenlenex.net.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] retCorZenlenex([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto) {
            // It has the same shape as retLocalizarDominio; only the operation name and the SOAP
            // action differ.
            object[] results = this.Invoke("retCorZenlenex", new object[] {
                        xBytesParametros,
                        xSenha});
            // Index 1 is xRetNumero and index 2 is xRetTexto, matching their order in the
            // signature.
            xRetNumero = ((int)(results[1]));
            xRetTexto = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
    }
}
