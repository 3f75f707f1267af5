namespace Zenlenex_WebServices.Recepcao.Code {
    using Zenlenex_Framework.Util;
    using System;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Cliente do serviço de recepção da Zenlenex (arquivos de integração).
    /// </summary>
    public class WsEnvios : clPropriedades {
        /// <summary>
        /// SOAP client timeout in milliseconds: 600000 ms is 10 minutes.
        /// </summary>
        int timeout = 600000;

        /// <summary>
        /// Retorna a URL do WebService
        /// </summary>
        public string URL { get; set; } = "https://recepcao.example/v001/serviceRecepcao.asmx";

        /// <summary>
        /// Envia o XML para a integração da loja e devolve o id da integração, ou null. Um XML
        /// compactado maior que xTamMaximo MB não é enviado.
        /// </summary>
        public string Registro_EnviarArquivoIntegracao(string xDominio, int xIdLoja, int xTpIntegracao, int xTpStatus, Guid xIdArquivo, XElement xXml, int xTamMaximo = 20) {
            XElement xmlIntegracao = new XElement("xmlIntegracao");
            xmlIntegracao.Add(new XElement("Dominio", xDominio));
            xmlIntegracao.Add(new XElement("IdLoja", xIdLoja));
            xmlIntegracao.Add(new XElement("TpIntegracao", xTpIntegracao));
            xmlIntegracao.Add(new XElement("TpStatus", xTpStatus));
            xmlIntegracao.Add(new XElement("IdArquivo", xIdArquivo));
            xmlIntegracao.Add(new XElement("XML", xXml));

            try {
                byte[] vByteEmt = Zip.ComprimirArquivo(Encoding.UTF8.GetBytes(xmlIntegracao.ToString(SaveOptions.DisableFormatting)));
                if (vByteEmt.Length > xTamMaximo * 1024 * 1024) {
                    RetNumero = 1;
                    RetTexto  = $"O arquivo excede o tamanho máximo de {xTamMaximo} MB.";
                    return null;
                }

                serviceRecepcao wsRecepcao = new serviceRecepcao { Timeout = timeout, Url = URL };
                byte[] arrRetorno = wsRecepcao.evEnviarArquivoIntegracao(vByteEmt, clPropriedades.Registro_SenhaWS(xDominio, -1), out int iRetNumero, out string sRetTexto);
                RetNumero = iRetNumero;
                RetTexto  = sRetTexto;

                if (arrRetorno == null)
                    return null;

                // O id da integração vem no atributo idIntegracao da raiz da resposta.
                return Converte.CStringAtributo(XElement.Parse(Encoding.UTF8.GetString(Zip.DescomprimirArquivo(arrRetorno))).Attribute("idIntegracao"));
            } catch (Exception e) {
                RetNumero = 1;
                RetTexto  = $"Erro: {e.Message}";
                return null;
            }
        }
    }
}
