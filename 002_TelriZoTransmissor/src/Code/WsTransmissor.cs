/*
 * Sends XML requests to a SOAP service at URL and reads back the compressed replies. Each method
 * builds an xmlIntegracao element, serializes it unformatted as UTF-8 and compresses it with Zip.
 * It then calls a fresh service proxy, using a password from Registro_SenhaWS for the domain. The
 * reply is decompressed and parsed. The service's return number and text are copied into the
 * inherited RetNumero and RetTexto. On any exception, RetNumero becomes 1 and RetTexto holds the
 * message.
 */
namespace TelriZo.Transmissor.Code {
    using Zenlenex_Framework.Util;
    using System;
    using System.Text;
    using System.Xml.Linq;

    class WsTransmissor : clPropriedades {
        /// <summary>
        /// Proxy timeout in milliseconds: 600000 ms is ten minutes per call.
        /// </summary>
        int timeout = 600000;

        /// <summary>
        /// Retorna o XML de Integração de Emissão
        /// </summary>
        public XElement Registro_RetornaXMLEmissao(string xDominio, Guid? xIdMov, Guid? xIdStatus, DateTime xDhSolicitacao) {
            TelriZo.Transmissor.wsTransmissor.serviceTransmissor wsTransmissor = new TelriZo.Transmissor.wsTransmissor.serviceTransmissor();
            wsTransmissor.Timeout                = timeout;
            wsTransmissor.Url                    = URL;

            XElement xmlIntegracao = new XElement("xmlIntegracao");
            xmlIntegracao.Add(new XElement("Dominio", xDominio));
            // A null Guid gives an empty IdMov element rather than omitting it; IdStatus is
            // handled the same way.
            xmlIntegracao.Add(new XElement("IdMov", xIdMov));
            xmlIntegracao.Add(new XElement("IdStatus", xIdStatus));
            // XElement writes DateTime content in XML schema format, not the machine's culture
            // format.
            xmlIntegracao.Add(new XElement("DhSolicitacao", xDhSolicitacao));

            try {
                int    iRetNumero = 0;
                string sRetTexto  = string.Empty;

                // Formatting is disabled, so no indentation whitespace is added to the payload
                // before compression.
                byte[] vByteEmt = Zip.ComprimirArquivo(Encoding.UTF8.GetBytes(xmlIntegracao.ToString(SaveOptions.DisableFormatting)));
                Byte[] arrRetorno = wsTransmissor.retXMLTransmissor(vByteEmt, clPropriedades.Registro_SenhaWS(xDominio, -1), out iRetNumero, out sRetTexto);

                RetNumero = iRetNumero;
                RetTexto  = sRetTexto;

                XElement xmlRetorno = null;
                // A null reply is not an error here: the method returns null, and RetNumero and
                // RetTexto hold whatever the service reported.
                if (arrRetorno != null) {
                    xmlRetorno = XElement.Parse(Encoding.UTF8.GetString(Zip.DescomprimirArquivo(arrRetorno)));
                }

                return xmlRetorno;
            } catch(Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro: {e.Message}";
                return null;
            }
        }

        /// <summary>
        /// Processa o XML de Integração de Emissão
        /// </summary>
        public bool Registro_ProcessarXMLEmissao(string xDominio, Guid? xIdMov, int xTpStatus, XElement xXmlEnvio, XElement xXmlRetorno, int xRetNumeroEmi, string xRetTextoEmi) {
            TelriZo.Transmissor.wsTransmissor.serviceTransmissor wsTransmissor = new TelriZo.Transmissor.wsTransmissor.serviceTransmissor();
            wsTransmissor.Timeout                = timeout;
            wsTransmissor.Url                    = URL;

            XElement xmlProcessar = new XElement("xmlIntegracao");
            xmlProcessar.Add(new XElement("Dominio", xDominio));
            xmlProcessar.Add(new XElement("IdMov", xIdMov));
            xmlProcessar.Add(new XElement("TpStatus", xTpStatus));
            // Optional sections are left out when null; a given element is nested whole inside its
            // wrapper.
            if (xXmlEnvio != null) {
                xmlProcessar.Add(new XElement("XMLEnvio", xXmlEnvio));
            }
            if (xXmlRetorno != null) {
                xmlProcessar.Add(new XElement("XMLRetorno", xXmlRetorno));
            }
            xmlProcessar.Add(new XElement("RetNumeroEmi", xRetNumeroEmi));
            xmlProcessar.Add(new XElement("RetTextoEmi", xRetTextoEmi));

            try {
                int    iRetNumero = 0;
                string sRetTexto  = string.Empty;

                byte[] vByteEmt = Zip.ComprimirArquivo(Encoding.UTF8.GetBytes(xmlProcessar.ToString(SaveOptions.DisableFormatting)));
                Byte[] arrRetorno = wsTransmissor.evProcessarXMLTransmissor(vByteEmt, clPropriedades.Registro_SenhaWS(xDominio, -1), out iRetNumero, out sRetTexto);
                                          
                RetNumero = iRetNumero;
                RetTexto  = sRetTexto;

                // Without a reply body the result is false, while the service's number and text
                // stay in RetNumero and RetTexto.
                if (arrRetorno == null) {
                    return false;
                }

                XElement xmlRetorno = XElement.Parse(Encoding.UTF8.GetString(Zip.DescomprimirArquivo(arrRetorno)));                

                // Success is read from the retProc attribute on the reply's root element and
                // converted to bool by Converte.
                return Converte.CBool(Converte.CStringAtributo(xmlRetorno.Attribute("retProc")));
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro: {e.Message}";
                return false;
            }
        }

        /// <summary>
        /// Retorna a URL do WebService
        /// </summary>
        public string URL { get; set; } = "https://transmissao.example/v001/serviceTransmissor.asmx";
    }
}
