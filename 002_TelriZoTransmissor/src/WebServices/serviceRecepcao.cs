/*
 * SOAP proxy for the reception service's single upload operation, used by WsEnvios.
 */
namespace Zenlenex_WebServices.Recepcao.Code {
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="serviceRecepcaoSoap", Namespace="http://zenlenex.net.br/")]
    public partial class serviceRecepcao : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zenlenex.net.br/evEnviarArquivoIntegracao", RequestNamespace="http://zenlenex.net.br/", ResponseNamespace="http://zenlenex.net.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] evEnviarArquivoIntegracao([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xBytesParametros, string xSenha, out int xRetNumero, out string xRetTexto) {
            // Sends the compressed integration XML with the domain password, using the timeout and
            // URL the caller set on this proxy.
            object[] results = this.Invoke("evEnviarArquivoIntegracao", new object[] {
                        xBytesParametros,
                        xSenha});
            // Invoke puts the return value at index 0 and the out parameters after it, in
            // signature order.
            xRetNumero = ((int)(results[1]));
            xRetTexto = ((string)(results[2]));
            // Callers read a null result as no response.
            return ((byte[])(results[0]));
        }
    }
}
