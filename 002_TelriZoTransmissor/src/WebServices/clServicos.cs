/*
 * Posts an XML message to a SEFAZ 4.00 web service as a hand-built SOAP 1.2 envelope over
 * HttpWebRequest, with an optional client certificate, and unwraps the reply. Servico maps the
 * process type to the WSDL service name and operation, which build both the namespace and the
 * action.
 */
namespace Zenlenex_WebServices.Recepcao.Code {
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml.Linq;
    using Zenlenex_Framework.Util;
    using TpProcesso = FenmeVex.v400.Esquema.Arquivos.TpProcesso;

    /// <summary>
    /// Chamada SOAP 1.2 aos web services 4.00 da SEFAZ.
    /// </summary>
    public class clServicos : clPropriedades {

        /// <summary>
        /// Envia o XML ao serviço 4.00 do processo, autenticando com o certificado, e devolve o
        /// XML de retorno da SEFAZ. xRetTextoCpl recebe "cStat - xMotivo" do retorno (do
        /// protocolo, quando houver). Erros de rede sobem como WebException.
        /// </summary>
        public string envSefaz(TpProcesso xTpProcesso, string xXml, string xUrl, X509Certificate2 xCertificado, int xTimeout, out string xRetTextoCpl) {
            string[] servico = Servico(xTpProcesso);
            // For example, Autorizacao appends NFeAutorizacao4 to the namespace and
            // nfeAutorizacaoLote to the action after a slash.
            string ns = "http://www.portalfiscal.inf.br/nfe/wsdl/" + servico[0];
            // xXml is concatenated unescaped, so it must already be a well-formed XML fragment. An
            // XML declaration inside it would break the envelope.
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body>" +
                              "<nfeDadosMsg xmlns=\"" + ns + "\">" + xXml + "</nfeDadosMsg></soap12:Body></soap12:Envelope>";

            HttpWebRequest requisicao = (HttpWebRequest)WebRequest.Create(xUrl);
            requisicao.Method = "POST";
            requisicao.Timeout = xTimeout;
            // SOAP 1.2 carries the action as a parameter of the content type rather than in a
            // SOAPAction header.
            requisicao.ContentType = "application/soap+xml; charset=utf-8; action=\"" + ns + "/" + servico[1] + "\"";
            if (xCertificado != null)
                requisicao.ClientCertificates.Add(xCertificado);
            byte[] corpo = Encoding.UTF8.GetBytes(envelope);
            // The body is written before GetResponse, and closing the request stream finishes the
            // upload.
            using (Stream entrada = requisicao.GetRequestStream())
                entrada.Write(corpo, 0, corpo.Length);

            string resposta;
            using (WebResponse retorno = requisicao.GetResponse())
            using (StreamReader leitor = new StreamReader(retorno.GetResponseStream(), Encoding.UTF8))
                resposta = leitor.ReadToEnd();

            // O retorno da SEFAZ é o elemento dentro de nfeResultMsg (o primeiro filho do Body).
            XElement xRetorno = XElement.Parse(resposta).Elements().First(e => e.Name.LocalName == "Body").Elements().First().Elements().First();
            XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";
            // A reply that carries a protocol (infProt) reports its status from there. Otherwise
            // cStat and xMotivo come from the return element itself.
            XElement xStatus = xRetorno.Descendants(nfe + "infProt").FirstOrDefault() ?? xRetorno;
            // A missing cStat or xMotivo leaves its side empty, giving " - " when both are absent.
            xRetTextoCpl = xStatus.Element(nfe + "cStat")?.Value + " - " + xStatus.Element(nfe + "xMotivo")?.Value;
            return xRetorno.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Serviço e operação 4.00 de cada processo.
        /// </summary>
        static string[] Servico(TpProcesso xTpProcesso) {
            // Any process not listed here falls to the protocol query service.
            switch (xTpProcesso) {
                case TpProcesso.Autorizacao:      return new[] { "NFeAutorizacao4", "nfeAutorizacaoLote" };
                case TpProcesso.RetAutorizacao:   return new[] { "NFeRetAutorizacao4", "nfeRetAutorizacaoLote" };
                case TpProcesso.Inutilizacao:     return new[] { "NFeInutilizacao4", "nfeInutilizacaoNF" };
                // Cancellation, CC-e and manifestation are all events, so they are sent to the
                // same event reception service.
                case TpProcesso.Cancelamento:
                case TpProcesso.CCe:
                case TpProcesso.Manifesto:        return new[] { "NFeRecepcaoEvento4", "nfeRecepcaoEvento" };
                case TpProcesso.ConsultaStatus:   return new[] { "NFeStatusServico4", "nfeStatusServicoNF" };
                case TpProcesso.ConsultaCadastro: return new[] { "CadConsultaCadastro4", "consultaCadastro" };
                case TpProcesso.EnviaDPEC:        return new[] { "RecepcaoEPEC", "nfeRecepcaoEPEC" };
                default:                          return new[] { "NFeConsultaProtocolo4", "nfeConsultaNF" };
            }
        }
    }
}
