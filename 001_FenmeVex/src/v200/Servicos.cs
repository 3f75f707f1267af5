/*
 * Sends NF-e requests to SOAP 1.2 web services: a batch-receipt lookup, a document status lookup
 * and an event submission, and pulls the key fields out of each answer. All three methods follow
 * the same sequence: clear the outputs, parse the request XML and build the message header with
 * the state code and data version. They then load the caller's certificate, stop if it is missing
 * or expired, and warn through xObservacao when expiry is less than a month away. Finally they
 * attach the certificate, call the service, wrap the returned content in a named root and read
 * tags from it with ZenlenexXml.RetTag. Results come back three ways: the returned XML (empty on
 * failure), the out parameters, and RetNumero/RetTexto, which hold 0 and a summary line on success
 * or 1 and an error message on failure.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using Zenlenex_Framework.Util;
using System.Security.Cryptography.X509Certificates;
using System.Linq;

namespace FenmeVex.v200
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("FenmeVex.v200.Servicos")]
    [ComVisible(true)]
    public class Servicos
    {
        /// <summary>
        /// Both result properties are overwritten at the start of every call, so they describe only
        /// the most recent one.
        /// </summary>
        public string RetTexto { get; set; }
        public int RetNumero { get; set; }

        /// <summary>
        /// Consulta o Retorno da Autorização do Lote de NFe.
        /// </summary>
        /// <param name="xWS">Endereço de Acesso WebService</param>
        /// <param name="xArquivoXml">Arquivo Xml de Envio</param>
        /// <returns>Xml de Retorno ou vazio em caso de Falha</returns>
        public string NFeRetAutorizacao(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            xObservacao = string.Empty;
            xProtocolo = string.Empty;
            xMotivo = string.Empty;
            xStatus = string.Empty;
            xData = string.Empty;
            try
            {
                XmlDocument arqxml = new XmlDocument();
                // Whitespace is kept so the element passed to the service matches the caller's
                // text exactly; a malformed request throws here and ends in the catch block with
                // RetNumero 1.
                arqxml.PreserveWhitespace = true;
                arqxml.LoadXml(xArquivoXml);
                Certificado objCertificado = new Certificado();
                wsNFeRetAutorizacaoV3.nfeCabecMsg xCab = new wsNFeRetAutorizacaoV3.nfeCabecMsg();
                xCab.cUF = xCUF.ToString();
                // Data version 2.00 matches the consReciNFe version written by
                // Arquivos.xmlRetAutorizacao.
                xCab.versaoDados = "2.00";
                using wsNFeRetAutorizacaoV3.NfeRetAutorizacao xWs = new wsNFeRetAutorizacaoV3.NfeRetAutorizacao();
                xWs.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
                xWs.Url = xWS;
                // A null certificate ends the call with RetNumero 1 before any request is sent.
                X509Certificate2 certificado = objCertificado.RetornarCertificado(xCertificado);
                if (certificado == null)
                {
                    RetNumero = 1;
                    RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
                    return string.Empty;
                }
                else
                {
                    //Verificar Data Vencimento do Certificado
                    var xVencimento = CertUtils.RetornaDVencCertificado(certificado);
                    // A certificate counts as expired only when its expiry is earlier than today's
                    // date, so one that expires today still passes.
                    if (xVencimento < DateTime.Now.Date)
                    {
                        RetNumero = 1;
                        RetTexto = "O Certificado Digital informado Expirou no dia " + xVencimento.ToString("dd/MM/yyyy");
                        return string.Empty;
                    }
                    else
                    {
                        // The comparison is against the current time plus one month. A certificate
                        // that expires in 20 days sets the warning but the request still goes out;
                        // one that expires in 40 days sets nothing.
                        if (xVencimento < DateTime.Now.AddMonths(1)) { xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + xVencimento.ToString("dd/MM/yyyy"); }
                    }
                    //Atribui o certificado à requisição
                    xWs.ClientCertificates.Add(certificado);
                    //Inicializa o cabeçalho da mensagem na propriedade que foi criada no Reference.cs
                    xWs.nfeCabecMsgValue = xCab;
                    //Invoca o método que envia o XML para o SEFAZ
                    System.Xml.XmlNode xResult = xWs.nfeRetAutorizacaoLote(arqxml.DocumentElement);
                    xWs.Dispose();
                    // Wrapping the response content in retAutNFe gives the returned string a
                    // single root named after the response type.
                    string retorno = "<retAutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.00\">" + xResult.InnerXml + "</retAutNFe>";
                    string rProtocolo = string.Empty;
                    string rMotivo = string.Empty;
                    string rStatus = string.Empty;
                    string rRecebimento = string.Empty;
                    //Tratar o Retorno
                    rProtocolo = ZenlenexXml.RetTag(retorno, "nProt");
                    // When a protocol block is present, xMotivo and cStat are read from the text
                    // starting at its first occurrence, so they describe that protocol and not
                    // whatever comes before it. Otherwise both are read from the whole response,
                    // as nProt and dhRecbto always are.
                    if (retorno.IndexOf("infProt") >= 0)
                    {
                        rMotivo = ZenlenexXml.RetTag(retorno.Substring(retorno.IndexOf("infProt")), "xMotivo");
                        rStatus = ZenlenexXml.RetTag(retorno.Substring(retorno.IndexOf("infProt")), "cStat");
                    }
                    else
                    {
                        rMotivo = ZenlenexXml.RetTag(retorno, "xMotivo");
                        rStatus = ZenlenexXml.RetTag(retorno, "cStat");
                    }
                    rRecebimento = ZenlenexXml.RetTag(retorno, "dhRecbto");
                    //Variáveis de Retorno
                    xProtocolo = Converte.CString(rProtocolo, 500);
                    xMotivo = Converte.CString(rMotivo, 500);
                    xStatus = Converte.CString(rStatus, 500);
                    xData = Converte.CString(rRecebimento, 500);
                    //Formatar retorno
                    RetNumero = 0;
                    // The summary line is built from the raw extracted values, not from the
                    // converted out values.
                    RetTexto = rMotivo + " - " + rStatus + " Data: " + rRecebimento;
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a SOAP or network fault from the service call, clears
                // every out value and reports the message with RetNumero 1.
                RetNumero = 1;
                RetTexto = "Erro na Verificação do Recibo do Lote. Detalhe: " + ex.Message;
                xProtocolo = string.Empty;
                xMotivo = string.Empty;
                xStatus = string.Empty;
                xData = string.Empty;
                xObservacao = string.Empty;
                return string.Empty;
            }
        }

        /// <summary>
        /// Consulta NFe.
        /// </summary>
        /// <param name="xWS">Endereço de Acesso WebService</param>
        /// <param name="xArquivoXml">Arquivo Xml de Envio</param>
        /// <returns>Xml de Retorno ou vazio em caso de Falha</returns>
        public string NFeConsulta(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            xProtocolo = string.Empty;
            xMotivo = string.Empty;
            xStatus = string.Empty;
            xData = string.Empty;
            xObservacao = string.Empty;
            try
            {
                XmlDocument arqxml = new XmlDocument();
                arqxml.PreserveWhitespace = true;
                arqxml.LoadXml(xArquivoXml);
                Certificado objCertificado = new Certificado();
                wsNFeConsultaV3.nfeCabecMsg xCab = new wsNFeConsultaV3.nfeCabecMsg();
                xCab.cUF = xCUF.ToString();
                // Data version 2.01 matches the consSitNFe version written by
                // Arquivos.xmlConsulta.
                xCab.versaoDados = "2.01";
                using wsNFeConsultaV3.NfeConsulta2 xWs = new wsNFeConsultaV3.NfeConsulta2();
                xWs.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
                xWs.Url = xWS;
                // Certificate loading and the expiry rules below work exactly as in
                // NFeRetAutorizacao.
                X509Certificate2 certificado = objCertificado.RetornarCertificado(xCertificado);
                if (certificado == null)
                {
                    RetNumero = 1;
                    RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
                    return string.Empty;
                }
                else
                {
                    //Verificar Data Vencimento do Certificado
                    var xVencimento = CertUtils.RetornaDVencCertificado(certificado);
                    if (xVencimento < DateTime.Now.Date)
                    {
                        RetNumero = 1;
                        RetTexto = "O Certificado Digital informado Expirou no dia " + xVencimento.ToString("dd/MM/yyyy");
                        return string.Empty;
                    }
                    else
                    {
                        if (xVencimento < DateTime.Now.AddMonths(1)) { xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + xVencimento.ToString("dd/MM/yyyy"); }
                    }
                    xWs.ClientCertificates.Add(certificado);
                    xWs.nfeCabecMsgValue = xCab;
                    System.Xml.XmlNode xResult = xWs.nfeConsultaNF2(arqxml.DocumentElement);
                    xWs.Dispose();
                    string retorno = xResult.InnerXml;
                    // The response is wrapped in retConsSitNFe, and every tag is searched across
                    // the whole of it, with no narrowing to a protocol block.
                    retorno = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.01\">" + retorno + "</retConsSitNFe>";
                    string rProtocolo = string.Empty;
                    string rMotivo = string.Empty;
                    string rStatus = string.Empty;
                    string rRecebimento = string.Empty;
                    //Tratar o Retorno
                    rProtocolo = ZenlenexXml.RetTag(retorno, "nProt");
                    rMotivo = ZenlenexXml.RetTag(retorno, "xMotivo");
                    rStatus = ZenlenexXml.RetTag(retorno, "cStat");
                    rRecebimento = ZenlenexXml.RetTag(retorno, "dhRecbto");
                    //Variáveis de Retorno
                    xProtocolo = Converte.CString(rProtocolo, 100);
                    xMotivo = Converte.CString(rMotivo, 100);
                    xStatus = Converte.CString(rStatus, 100);
                    xData = Converte.CString(rRecebimento, 100);
                    //Formatar retorno
                    RetNumero = 0;
                    // Unlike NFeRetAutorizacao, this summary line is built from the converted out
                    // values.
                    RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, the certificate lookup or the service call all end here
                // with RetNumero 1 and empty protocol, reason, status and date.
                RetNumero = 1;
                RetTexto = "Erro na Verificação de Situação. Detalhe: " + ex.Message;
                xProtocolo = string.Empty;
                xMotivo = string.Empty;
                xStatus = string.Empty;
                xData = string.Empty;
                return string.Empty;
            }
        }

        /// <summary>
        /// Envio Eventos NFe.
        /// </summary>
        /// <param name="xWS">Endereço de Acesso WebService</param>
        /// <param name="xArqXml">Arquivo Xml de Envio</param>
        /// <returns>Xml de Retorno ou vazio em caso de Falha</returns>
        public string NFeEvento(string xWS, int xCUF, string xCertificado, string xArqXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            xMotivo = string.Empty;
            xStatus = string.Empty;
            xData = string.Empty;
            xProtocolo = string.Empty;
            xObservacao = string.Empty;
            try
            {
                // The original request text is still needed after the call, because it becomes
                // part of the procEventoNFe document built for accepted events.
                string xArquivoXml = xArqXml;
                XmlDocument arqxml = new XmlDocument();
                arqxml.PreserveWhitespace = true;
                arqxml.LoadXml(xArquivoXml);
                Certificado objCertificado = new Certificado();
                wsNFeRecepcaoEventoV3.nfeCabecMsg xCab = new wsNFeRecepcaoEventoV3.nfeCabecMsg();
                xCab.cUF = xCUF.ToString();
                // Data version 1.00 matches the evento and envEvento version attributes written by
                // Arquivos.
                xCab.versaoDados = "1.00";
                using wsNFeRecepcaoEventoV3.RecepcaoEvento xWs = new wsNFeRecepcaoEventoV3.RecepcaoEvento();
                xWs.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
                xWs.Url = xWS;
                X509Certificate2 certificado = objCertificado.RetornarCertificado(xCertificado);
                if (certificado == null)
                {
                    RetNumero = 1;
                    RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
                    return string.Empty;
                }
                else
                {
                    //Verificar Data Vencimento do Certificado
                    var xVencimento = CertUtils.RetornaDVencCertificado(certificado);
                    if (xVencimento < DateTime.Now.Date)
                    {
                        RetNumero = 1;
                        RetTexto = "O Certificado Digital informado Expirou no dia " + xVencimento.ToString("dd/MM/yyyy");
                        return string.Empty;
                    }
                    else
                    {
                        if (xVencimento < DateTime.Now.AddMonths(1)) { xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + xVencimento.ToString("dd/MM/yyyy"); }
                    }
                    xWs.ClientCertificates.Add(certificado);
                    xWs.nfeCabecMsgValue = xCab;
                    // Expects xArqXml to be an envEvento document.
                    System.Xml.XmlNode xResult = xWs.nfeRecepcaoEvento(arqxml.DocumentElement);
                    xWs.Dispose();
                    // The response's inner content is wrapped in a retEvento root with version
                    // 1.00.
                    string retorno = xResult.InnerXml;
                    retorno = "<retEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + retorno + "</retEvento>";
                    // Fields are read from the infEvento content when RetTag finds it; an empty
                    // result falls back to searching the whole wrapped response.
                    string retTagInfEvento = ZenlenexXml.RetTag(retorno, "infEvento");
                    //Ajustar caso Sefaz mudar o retorno
                    if (string.IsNullOrEmpty(retTagInfEvento)) { retTagInfEvento = retorno; }
                    //Variaveis de Retorno
                    string xMotivoRet = string.Empty;
                    string xCodStatusRet = string.Empty;
                    string xDataRet = string.Empty;
                    string xProtocoloRet = string.Empty;
                    xMotivoRet = ZenlenexXml.RetTag(retTagInfEvento, "xMotivo");
                    xCodStatusRet = ZenlenexXml.RetTag(retTagInfEvento, "cStat");
                    // The date comes from dhRegEvento here, not from dhRecbto as in the other two
                    // methods.
                    xDataRet = ZenlenexXml.RetTag(retTagInfEvento, "dhRegEvento");
                    xProtocoloRet = ZenlenexXml.RetTag(retTagInfEvento, "nProt");
                    xMotivo = Converte.CString(xMotivoRet, 100);
                    xStatus = Converte.CString(xCodStatusRet, 100);
                    xData = Converte.CString(xDataRet, 100);
                    // When the unconverted cStat is one of the five listed codes, the returned XML
                    // becomes a procEventoNFe document: a new declaration, then the sent request
                    // cut after its first "?>", then the wrapped response. For a request that
                    // starts with the 38-character declaration from Arquivos, IndexOf("?>") is 36,
                    // so the cut falls at 38. Any other status returns only the wrapped retEvento,
                    // with no declaration.
                    xProtocolo = Converte.CString(xProtocoloRet, 100);
                    // Evento registrado, monta o procEventoNFe
                    if ((new string[] { "135", "136", "155", "101", "151" }.Contains(xCodStatusRet)))
                    {
                        // The sent document's own XML declaration, when there is one, is dropped.
                        retorno = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + xArqXml.Substring(xArqXml.StartsWith("<?xml") ? xArqXml.IndexOf("?>") + 2 : 0).Trim() + retorno.Trim() + "</procEventoNFe>";
                    }
                    //Formatar retorno
                    RetNumero = 0;
                    // RetNumero is 0 whenever the service answered, whatever its status code, so
                    // the caller must read xStatus to tell an accepted event from a rejected one.
                    RetTexto = xMotivoRet + " - " + xCodStatusRet + " Data: " + xDataRet;
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                xMotivo = string.Empty;
                xStatus = string.Empty;
                xData = string.Empty;
                xObservacao = string.Empty;
                // Exceptions end here with RetNumero 1 and an empty returned string.
                RetNumero = 1;
                RetTexto = "Erro na Consultar Cadastro. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }
    }
}
