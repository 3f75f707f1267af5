/*
 * Sends NF-e requests to SOAP web services and reads their replies, one public method per
 * operation, for both COM and .NET callers. Most methods follow the same path: reset RetNumero,
 * RetTexto and the out values; load the caller's XML with whitespace preserved; look up the
 * certificate and stop if it is missing or expired; attach it, plus a header with cUF and a data
 * version, to a generated proxy; post the root element; then wrap the reply's inner XML in a
 * namespaced root and pull cStat, xMotivo and other fields from it with RetTag. The outcome lives
 * in the two shared properties, so callers read them after each call. Some methods first hand the
 * call to a private PR or BA variant, based on the cUF value.
 */
namespace FenmeVex.v310 {
  using System;
  using System.Xml;
  using System.Xml.Linq;
  using Zenlenex_Framework.Util;
  using System.Linq;
  using System.Web.Services.Protocols;
  using System.Security.Cryptography.X509Certificates;

  /// <summary>
  /// Exposes the class to COM through a dual class interface built from its public members, and
  /// registers it under this ProgId so COM hosts can create it by name. COM callers receive out
  /// parameters as by-reference arguments, and they read each call's outcome through the two
  /// properties below.
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
  [System.Runtime.InteropServices.ProgId("FenmeVex.v310.Servicos")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class Servicos {

    /// <summary>
    /// Describes the last call. After a reply it holds the service's xMotivo and cStat, plus a date
    /// where the method has one; after a failure it holds a fixed or exception-based message. Each
    /// public method resets it before doing its work, either directly or through the variant it
    /// hands off to. It therefore describes only the latest call on this instance, and concurrent
    /// calls on one instance overwrite each other.
    /// </summary>
    public string RetTexto { get; set; }
    /// <summary>
    /// Outcome flag for the last call. It is 0 once a reply was parsed, and 1 when the certificate
    /// was missing or expired or an exception was caught. In the distribution, destination and
    /// download methods it is also 1 when cStat falls outside the accepted codes. Check this flag
    /// rather than the returned string, because those methods still return XML when they set it to
    /// 1.
    /// </summary>
    public int RetNumero { get; set; }

    /// <summary>
    /// Posts a signed batch to the authorization operation and returns the reply wrapped in a
    /// retEnviNFe root. xRecibo, xMotivo and xStatus come from nRec, xMotivo and cStat. xObservacao
    /// carries a certificate expiry warning when the date is near. Any failure returns an empty
    /// string with RetNumero 1.
    /// </summary>
    public string NFeAutorizacao(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xRecibo, out string xMotivo, out string xStatus, out string xObservacao) {
      // Code 41 is handed to the PR variant before any default is set. This is allowed because the
      // PR method assigns every out parameter itself on each of its paths.
      if (xCUF == 41)
        return NFeAutorizacaoPR(xWS, xCUF, xCertificado, xArquivoXml, out xRecibo, out xMotivo, out xStatus, out xObservacao);
      // The outputs are given defaults before the try. The early certificate returns and the catch
      // can then leave with every out value assigned, which C# requires.
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xObservacao = string.Empty;
      xRecibo = string.Empty;
      try {
        // The text is passed exactly as given. Any change made here after signing would break the
        // signature.
        // PreserveWhitespace keeps the loaded document byte for byte. Reformatting signed XML
        // would change the digest the service checks.
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        // Malformed or empty input makes LoadXml throw. The catch then reports it with RetNumero 1
        // before any network call is made.
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        // The SOAP header names the cUF value and the layout version of the body. The 3.10 set
        // here matches the versao written on the wrapper root further down.
        wsNFeAutorizacaoV3.nfeCabecMsg objcabec = new wsNFeAutorizacaoV3.nfeCabecMsg();
        // cUF is sent as the plain decimal text of the integer: 35 becomes "35".
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeAutorizacaoV3.NfeAutorizacao objService = new wsNFeAutorizacaoV3.NfeAutorizacao();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        // RetornarCertificado resolves xCertificado to a certificate. A null result ends the call
        // here with RetNumero 1 and an empty string, before any traffic is sent.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // The date from RetornaDVencCertificado is compared with today at midnight. A certificate
        // dated today still passes, and one dated yesterday fails. Example: on 11/03 a date of
        // 10/03 gives the Expirou message and RetNumero 1, while a date of 11/03 continues.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // The warning window ends at the current moment one month ahead. A date before it only
        // sets xObservacao and does not stop the call. Example: at 10:00 on 15/01, a certificate
        // ending 10/02 warns and one ending 20/02 does not. From 31/01 the window ends on the last
        // day of February, because AddMonths clamps the day.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        // The certificate goes into ClientCertificates so the HTTPS connection can present it. The
        // header object goes into the proxy's header field so it travels with the request.
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 

        // The request body is the document's root element, with or without a declaration ahead.
        XmlNode xRetorno = objService.nfeAutorizacaoLote(XmlAssinado.DocumentElement);
        // The proxy is disposed as soon as the reply node is returned; only that node is used from
        // here on.
        objService.Dispose();

        // InnerXml keeps only the children of the reply node, so they are rewrapped in retEnviNFe
        // with the portal namespace and versao 3.10, giving the caller a text with one root. A
        // null reply throws on this line and the catch takes over.
        string strRetorno = xRetorno.InnerXml;
        strRetorno = "<retEnviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retEnviNFe>";
        string xmlRetMotivo = string.Empty;
        string xmlRetRecibo = string.Empty;
        string xmlRetStatus = string.Empty;
        // The three fields are found by tag name in the wrapped text: nRec becomes xRecibo, and
        // cStat and xMotivo carry the service's verdict.
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetRecibo = ZenlenexXml.RetTag(strRetorno, "nRec");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");

        // The out values pass through Converte.CString with 100 as its second argument. RetTexto
        // below is built from these converted values, not from the raw tag text.
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xRecibo = Converte.CString(xmlRetRecibo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);

        RetNumero = 0;
        // RetTexto joins motive and status with a dash: xMotivo M and cStat S read "M - S".
        // RetNumero 0 only means a reply was parsed. Whether the batch was accepted has to be read
        // from xStatus.
        RetTexto = xMotivo + " - " + xStatus;

        return strRetorno;
      } catch (Exception ex) {
        // Parse errors, certificate lookup errors, network errors and SOAP faults all end up here.
        // xObservacao is not cleared, so an expiry warning set before the failure still reaches
        // the caller.
        RetNumero = 1;
        RetTexto = "Erro na Solicitação. Detalhe: " + ex.Message;
        xMotivo = string.Empty;
        xRecibo = string.Empty;
        xStatus = string.Empty;
        return string.Empty;
      }
    }

    /// <summary>
    /// Sends a batch and splits the reply into two documents. The batch-level part is wrapped in
    /// retEnviNFe and handed out through xRetArqXmlEnvio. When the reply holds protNFe, the
    /// protocol part is rewrapped as retConsSitNFe and becomes the return value; otherwise the
    /// batch part is returned. Code 41 goes to the PR variant.
    /// </summary>
    public string NFeAutorizacaoSincrono(string xWS, int xCUF, string xCertificado, string xArquivoXml
      , out string xRecibo, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao, out string xRetArqXmlEnvio) {
      if (xCUF == 41)
        return NFeAutorizacaoSincronoPR(xWS, xCUF, xCertificado, xArquivoXml, out xRecibo, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao, out xRetArqXmlEnvio);
      // Defaults for all seven out values, because the certificate checks below can return before
      // any of them is set.
      RetNumero = 0;
      RetTexto = string.Empty;
      xObservacao = string.Empty;
      xRecibo = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xRetArqXmlEnvio = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeAutorizacaoV3.nfeCabecMsg objcabec = new wsNFeAutorizacaoV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        // Here the certificate is checked before the proxy exists. The proxy is then created in
        // one initializer with the certificate, URL and header already in place.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        // The collection initializer adds x509cert to ClientCertificates. The other settings let
        // authenticated connections be reused across requests and make the proxy follow HTTP
        // redirects.
        wsNFeAutorizacaoV3.NfeAutorizacao objService = new wsNFeAutorizacaoV3.NfeAutorizacao {
          ClientCertificates = { x509cert },
          UnsafeAuthenticatedConnectionSharing = true,
          AllowAutoRedirect = true,
          Url = xWS,
          nfeCabecMsgValue = objcabec
        };
        // The whole reply node is kept in xRetorno. Both parts below are cut from its inner XML.
        XmlNode xRetorno = objService.nfeAutorizacaoLote(XmlAssinado.DocumentElement);

        // protNFe's content is pulled out first. The same tag is then removed from the reply to
        // leave the batch-level part. If the removal leaves an empty string, the full inner XML is
        // used instead.
        string strretConsSitNFe = ZenlenexXml.RetTag(xRetorno.InnerXml, "protNFe");

        string strRetorno = ZenlenexXml.ReplaceTag(xRetorno.InnerXml, "protNFe", "");
        if (string.IsNullOrEmpty(strRetorno))
          strRetorno = xRetorno.InnerXml;
        // The batch part gets a retEnviNFe root. The extracted protocol content is put back inside
        // a protNFe element with versao 3.10, under a retConsSitNFe root.
        strRetorno = "<retEnviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retEnviNFe>";

        // The protocol wrapper is added only when something was extracted. An empty
        // strretConsSitNFe therefore stays empty, and the batch part is returned later instead.
        if (!string.IsNullOrWhiteSpace(strretConsSitNFe))
          strretConsSitNFe = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\"><protNFe versao =\"3.10\">" + strretConsSitNFe + "</protNFe></retConsSitNFe>";

        // nRec is read from the batch part, since the protocol part is not expected to carry a
        // receipt.
        string xmlRetRecibo = ZenlenexXml.RetTag(strRetorno, "nRec");

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Protocol fields take priority. xMotivo, cStat and dhRecbto fall back to the batch part
        // when the protocol text gives nothing. nProt has no fallback, so xProtocolo stays empty
        // when the reply had no protNFe. Example: a reply with batch-level cStat S and no protNFe
        // yields xStatus S and an empty xProtocolo.
        xmlRetProtocolo = ZenlenexXml.RetTag(strretConsSitNFe, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strretConsSitNFe, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strretConsSitNFe, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strretConsSitNFe, "dhRecbto");
        if (string.IsNullOrEmpty(xmlRetMotivo))
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        if (string.IsNullOrEmpty(xmlRetStatus))
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        if (string.IsNullOrEmpty(xmlRetData))
          xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        // All five values pass through Converte.CString with 100 before being handed out, and
        // RetTexto is built from the converted values.
        xRecibo = Converte.CString(xmlRetRecibo, 100);
        xProtocolo = Converte.CString(xmlRetProtocolo, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        RetNumero = 0;
        // Example: motive M, status S and date D give "M - S Data: D".
        RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;

        // On success xRetArqXmlEnvio receives the batch part even when the return value is the
        // protocol document, so the caller keeps both.
        xRetArqXmlEnvio = strRetorno;

        // The return value is the protocol document when protNFe was found, and the batch part
        // otherwise.
        if (string.IsNullOrEmpty(strretConsSitNFe))
          return strRetorno;
        else
          return strretConsSitNFe;
      } catch (Exception ex) {
        // The catch clears the protocol, motive, status, date and observation values and returns
        // an empty string. RetTexto carries the exception message.
        RetNumero = 1;
        RetTexto = "Erro na Verificação do Recibo do Lote. Detalhe: " + ex.Message + "\n\n" + ex.Message;
        xProtocolo = string.Empty;
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;
        return string.Empty;
      }
    }

    /// <summary>
    /// Queries the result of a batch and returns the reply wrapped in retAutNFe. The protocol
    /// number, motive, status and receipt date come back through the out values. Motive and status
    /// come from the protocol entry when the reply has infProt. Code 41 goes to the PR variant.
    /// </summary>
    public string NFeRetAutorizacao(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      if (xCUF == 41)
        return NFeRetAutorizacaoPR(xWS, xCUF, xCertificado, xArquivoXml, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao);
      RetNumero = 0;
      RetTexto = string.Empty;
      xObservacao = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        // The header and proxy types come from the ret-autorizacao proxy namespace. Up to the
        // call, the steps match NFeAutorizacao, including both certificate checks.
        wsNFeRetAutorizacaoV3.nfeCabecMsg objcabec = new wsNFeRetAutorizacaoV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeRetAutorizacaoV3.NfeRetAutorizacao objService = new wsNFeRetAutorizacaoV3.NfeRetAutorizacao();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        // Lets authenticated connections be reused between requests and follows HTTP redirects.
        // Both are settings of the HTTP client protocol base class.
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        System.Security.Cryptography.X509Certificates.X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A date inside the one-month window only fills xObservacao; the query still goes ahead.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");

        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The ret-autorizacao operation receives the caller's request root, and the proxy is
        // released as soon as the node comes back.
        XmlNode xRetorno = objService.nfeRetAutorizacaoLote(XmlAssinado.DocumentElement);
        objService.Dispose();

        // The reply's children go straight into a retAutNFe root with the portal namespace and
        // versao 3.10.
        string strRetorno = "<retAutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + xRetorno.InnerXml + "</retAutNFe>";

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // nProt is searched in the whole reply.
        xmlRetProtocolo = ZenlenexXml.RetTag(strRetorno, "nProt");
        // When infProt occurs, motive and status are read from the text beginning at its first
        // occurrence. Any cStat or xMotivo that comes before it, such as the reply's own, is
        // therefore out of reach. Without infProt the whole reply is searched. The test is a plain
        // substring search, so infProt anywhere in the text, even inside a longer name, counts.
        if (strRetorno.IndexOf("infProt") >= 0) {
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno.Substring(strRetorno.IndexOf("infProt")), "xMotivo");
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno.Substring(strRetorno.IndexOf("infProt")), "cStat");
        } else {
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        }
        // dhRecbto is read from the whole reply whether or not infProt is present.
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        // These four use 500 as the Converte.CString argument, where most other methods pass 100.
        xProtocolo = Converte.CString(xmlRetProtocolo, 500);
        xMotivo = Converte.CString(xmlRetMotivo, 500);
        xStatus = Converte.CString(xmlRetStatus, 500);
        xData = Converte.CString(xmlRetData, 500);

        RetNumero = 0;
        // RetTexto is built from the raw tag values here, not from the converted out values.
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;

        return strRetorno;
      } catch (Exception ex) {
        RetNumero = 1;
        // The catch clears every out value, including xObservacao, and returns an empty string.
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
    /// Queries an invoice's situation and returns the reply wrapped in retConsSitNFe, with
    /// protocol, motive, status and receipt date as out values. Code 41 goes to the PR variant.
    /// Code 29 goes to the BA variant unless the URL contains nfce.
    /// </summary>
    public string NFeConsulta(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      if (xCUF == 41)
        return NFeConsultaPR(xWS, xCUF, xCertificado, xArquivoXml, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao);
      // The nfce test is a case-sensitive Contains on xWS, so a URL with NFCe in capitals does not
      // match and still goes to the BA variant. This runs outside the try, so xWS must not be null
      // when xCUF is 29.
      if (xCUF == 29 && !xWS.Contains("nfce")) {
        return NFeConsultaBA(xWS, xCUF, xCertificado, xArquivoXml, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao);
      }

      // Defaults are set only after both hand-offs, since the variants set their own.
      RetNumero = 0;
      RetTexto = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        // The request is loaded with whitespace kept, as in the other methods, so the signed
        // content is posted unchanged.
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaV3.nfeCabecMsg objcabec = new wsNFeConsultaV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeConsultaV3.NfeConsulta2 objService = new wsNFeConsultaV3.NfeConsulta2();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A missing certificate ends the query with the fixed message and an empty result, before
        // the proxy is used.
        System.Security.Cryptography.X509Certificates.X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // The expiry is compared with today's date, so a certificate expiring today is still
        // accepted.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The query is posted with the request root, and the proxy is disposed before any parsing.
        XmlNode xRetorno = objService.nfeConsultaNF2(XmlAssinado.DocumentElement);
        objService.Dispose();

        // The reply's children are wrapped in retConsSitNFe, so the returned text has a namespaced
        // root matching the 3.10 header.
        string strRetorno = xRetorno.InnerXml;
        strRetorno = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retConsSitNFe>";

        // The wrapped reply is also parsed into an XDocument. Malformed reply content therefore
        // throws here and is reported through the catch, even though the fields below are read
        // from the string with RetTag.
        XNamespace Ns = "http://www.portalfiscal.inf.br/nfe";
        XDocument xRetEnvioNFe = XDocument.Parse(strRetorno);
        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // nProt, dhRecbto, cStat and xMotivo are looked up by tag name across the whole wrapped
        // reply.
        xmlRetProtocolo = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");

        xProtocolo = Converte.CString(xmlRetProtocolo, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        RetNumero = 0;
        // Example: motive M, status S and date D give RetTexto "M - S Data: D", built from the
        // converted values.
        RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;

        return strRetorno;
      } catch (Exception ex) {
        // The catch does not reset xObservacao, so an expiry warning survives a failed query.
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
    /// Posts the caller's request to the inutilizacao operation and returns the reply's inner XML
    /// as it is, without the wrapping root most other methods add. Protocol, motive, status and
    /// receipt date are read from it. Code 41 routes to the PR variant and 29 to the BA variant.
    /// </summary>
    public string NFeInutilizacao(string xWS, int xCUF, string xCertificado, string xArqXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      if (xCUF == 41)
        return NFeInutilizacaoPR(xWS, xCUF, xCertificado, xArqXml, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao);
      else if (xCUF == 29)
        return NFeInutilizacaoBA(xWS, xCUF, xCertificado, xArqXml, out xProtocolo, out xMotivo, out xStatus, out xData, out xObservacao);
      // Reached only for codes other than 41 and 29.
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xProtocolo = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeInutilizacaoV3.nfeCabecMsg objcabec = new wsNFeInutilizacaoV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeInutilizacaoV3.NfeInutilizacao2 objService = new wsNFeInutilizacaoV3.NfeInutilizacao2();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // The certificate is resolved after the proxy is configured. A null result still returns
        // before the proxy is sent anything.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A certificate close to expiry adds the ATENÇÃO text to xObservacao and lets the request
        // go on.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The request root is posted to the inutilizacao operation, and the proxy is disposed
        // right after.
        XmlNode xRetorno = objService.nfeInutilizacaoNF2(XmlAssinado.DocumentElement);
        objService.Dispose();
        // The returned text is only the reply node's children. A caller that needs a single root
        // element must add one, because this method and its PR and BA variants do not.
        string strRetorno = xRetorno.InnerXml;

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xDetErro = string.Empty;
        string xmlRetNProt = string.Empty;
        string xmlRetDhRecbto = string.Empty;
        // The four fields are read by tag name straight from the unwrapped inner XML.
        xmlRetNProt = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetDhRecbto = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xProtocolo = Converte.CString(xmlRetNProt, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetDhRecbto, 100);

        RetNumero = 0;
        // RetTexto uses the raw tag values, for example "M - S Data: D".
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetDhRecbto;

        return strRetorno;
      } catch (Exception ex) {
        // A failure clears every out value, including xObservacao, and returns an empty string.
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xProtocolo = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Solicitação de Inutilização. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    /// <summary>
    /// Posts a consultaCadastro2 request and returns the reply wrapped in retConsCad, with motive,
    /// status and dhRecbto as out values. No cUF routing applies: every code uses the same proxy
    /// type, and the URL decides the endpoint.
    /// </summary>
    public string NFeCadastro(string xWS, int xCUF, string xCertificado, string xArqXml, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaCadastroV3.nfeCabecMsg objcabec = new wsNFeConsultaCadastroV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        // This service uses data version 2.00 in the header, and the wrapper root below carries
        // the same versao.
        objcabec.versaoDados = "2.00";
        wsNFeConsultaCadastroV3.CadConsultaCadastro2 objService = new wsNFeConsultaCadastroV3.CadConsultaCadastro2();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // The same two certificate checks run before the request is sent: missing, then expired.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");

        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The request root is posted to consultaCadastro2, and the proxy is disposed as soon as
        // the reply node is in hand.
        XmlNode xRetorno = objService.consultaCadastro2(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;

        // The reply's children get a single retConsCad root with the portal namespace.
        strRetorno = "<retConsCad xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.00\">" + strRetorno + "</retConsCad>";

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Motive, status and date are read by tag name from the wrapped text; no protocol number
        // is exposed for this operation.
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;

        return strRetorno;
      } catch (Exception ex) {
        // The catch clears the out values, sets RetNumero 1 and returns an empty string.
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Consultar Cadastro. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    /// <summary>
    /// Posts an event request and returns the reply wrapped in retEvento. Motive, status,
    /// registration date and protocol come from the infEvento part when present. When cStat is one
    /// of five listed codes, the return value becomes a procEventoNFe document that joins the sent
    /// event to the reply.
    /// </summary>
    public string NFeEvento(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xProtocolo = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeRecepcaoEventoV3.nfeCabecMsg objcabec = new wsNFeRecepcaoEventoV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        // Events use data version 1.00 both in the header and in the retEvento wrapper.
        objcabec.versaoDados = "1.00";
        wsNFeRecepcaoEventoV3.RecepcaoEvento objService = new wsNFeRecepcaoEventoV3.RecepcaoEvento();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 

        // The event request root is posted to nfeRecepcaoEvento, and the proxy is disposed right
        // after.
        XmlNode xRetorno = objService.nfeRecepcaoEvento(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;
        strRetorno = "<retEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + strRetorno + "</retEvento>";

        // Fields are read from the infEvento text when RetTag finds it. Otherwise the whole
        // wrapped reply is searched, so a reply without that element still yields cStat and
        // xMotivo.
        string xRetEvento = ZenlenexXml.RetTag(strRetorno, "infEvento");
        if (string.IsNullOrEmpty(xRetEvento))
          xRetEvento = strRetorno;

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        string xmlRetProtocolo = string.Empty;
        xmlRetMotivo = ZenlenexXml.RetTag(xRetEvento, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(xRetEvento, "cStat");
        // The date for events comes from dhRegEvento, not dhRecbto as in the other methods.
        xmlRetData = ZenlenexXml.RetTag(xRetEvento, "dhRegEvento");
        xmlRetProtocolo = ZenlenexXml.RetTag(xRetEvento, "nProt");

        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);
        // The block below tests the raw cStat. For the five listed codes it builds procEventoNFe
        // from the caller's request and the wrapped reply. A leading XML declaration is skipped by
        // starting just after the first "?>": for example, <?xml version="1.0"?><envEvento/>
        // leaves <envEvento/>. Input with whitespace before "<?xml" fails StartsWith, so its
        // declaration stays and ends up inside the new root.
        xProtocolo = Converte.CString(xmlRetProtocolo, 100);

        //portanto aqui irei concatenar manualmente a TAG do evento enviado com a TAG do retorno.
        if (new string[] { "135", "136", "155", "101", "151" }.Contains(xmlRetStatus))
          strRetorno = "<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + xArqXml.Substring(xArqXml.StartsWith("<?xml") ? xArqXml.IndexOf("?>") + 2 : 0).Trim() + strRetorno.Trim() + "</procEventoNFe>";

        // RetNumero is 0 for any parsed reply. The five codes change only the return value, not
        // the flag.
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;

        return strRetorno;
      } catch (Exception ex) {
        // The catch clears motive, status, date and observation. RetTexto carries the exception
        // message.
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Consultar Cadastro. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    /// <summary>
    /// Distribution query that returns maxNSU and ultNSU as numbers, with the reply wrapped in
    /// retDistDFeInt. Only cStat 137 or 138 sets RetNumero 0. Any other code sets RetNumero 1 but
    /// still returns the wrapped reply for inspection. An exception returns null from this overload
    /// instead of an empty string.
    /// </summary>
    public string NFeDistDFeInteresse(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xMotivo, out string xStatus, out string xData, out long xMaxNSU, out long xUltNSU, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      // Both NSU values start at 0 and the catch does not reset them, so a failure before they are
      // read reports 0.
      xMaxNSU = 0L;
      xUltNSU = 0L;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaNFDestV3.nfeCabecMsg objcabec = new wsNFeConsultaNFDestV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "1.01";
        wsNFeDistribuicaoDFe.NFeDistribuicaoDFe objService = new wsNFeDistribuicaoDFe.NFeDistribuicaoDFe();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // The certificate checks match the other methods: a missing certificate or a date before
        // today ends the call before posting.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        // The request root goes to nfeDistDFeInteresse, and the proxy is disposed after the reply
        // node returns.
        XmlNode xRetorno = objService.nfeDistDFeInteresse(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;

        // The wrapper root retDistDFeInt with versao 1.01 gives the reply a single namespaced
        // root.
        strRetorno = "<retDistDFeInt xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" + strRetorno + "</retDistDFeInt>";

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        string xmlRetMaxNSU = string.Empty;
        string xmlRetUltNSU = string.Empty;
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhResp");
        // maxNSU and ultNSU are read as text and converted with Converte.CLong into the long out
        // values.
        xmlRetMaxNSU = ZenlenexXml.RetTag(strRetorno, "maxNSU");
        xmlRetUltNSU = ZenlenexXml.RetTag(strRetorno, "ultNSU");

        // These Converte.CString calls pass no second argument, unlike the 100 that most other
        // methods pass.
        xMotivo = Converte.CString(xmlRetMotivo);
        xStatus = Converte.CString(xmlRetStatus);
        xData = Converte.CString(xmlRetData);
        xMaxNSU = Converte.CLong(xmlRetMaxNSU);
        xUltNSU = Converte.CLong(xmlRetUltNSU);

        // The check uses the converted xStatus. Example: cStat 138 gives RetNumero 0, while cStat
        // 100 gives RetNumero 1 with motive and status in RetTexto, and the reply is still
        // returned.
        if (!new string[] { "137", "138" }.Contains(xStatus)) {
          RetNumero = 1;
          RetTexto = xMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
          return strRetorno;
        }
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
        return strRetorno;
      } catch (Exception ex) {
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Consultar Destinatário. Detalhe: " + ex.Message;
        // This overload returns null on an exception, so callers must handle null as well as the
        // wrapped reply.
        return null;
      }
    }

    /// <summary>
    /// Same request and wrapping as the overload above, but it exposes indCont as an int instead of
    /// the NSU values. The two overloads differ only in their out types. COM clients see one of
    /// them under a name with a numeric suffix, since COM has no overloading. Failures here return
    /// an empty string.
    /// </summary>
    public string NFeDistDFeInteresse(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xMotivo, out string xStatus, out string xData, out int xIndCont, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      // xIndCont starts at 0 and the catch does not reset it, so a failed call reports 0.
      xIndCont = 0;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaNFDestV3.nfeCabecMsg objcabec = new wsNFeConsultaNFDestV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "1.01";
        wsNFeDistribuicaoDFe.NFeDistribuicaoDFe objService = new wsNFeDistribuicaoDFe.NFeDistribuicaoDFe();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        // The request root is posted to nfeDistDFeInteresse, and the proxy is released once the
        // node returns.
        XmlNode xRetorno = objService.nfeDistDFeInteresse(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;

        strRetorno = "<retDistDFeInt xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" + strRetorno + "</retDistDFeInt>";

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        string xmlRetIndCont = string.Empty;
        string xmlRetUltNSU = string.Empty;
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhResp");
        xmlRetIndCont = ZenlenexXml.RetTag(strRetorno, "indCont");
        xmlRetUltNSU = ZenlenexXml.RetTag(strRetorno, "ultNSU");

        xMotivo = Converte.CString(xmlRetMotivo);
        xStatus = Converte.CString(xmlRetStatus);

        xData = Converte.CString(xmlRetData);
        // indCont is converted with Converte.CInt into the int out value.
        xIndCont = Converte.CInt(xmlRetIndCont);

        // Same rule as the long overload: cStat 137 or 138 gives RetNumero 0, and anything else
        // gives 1 while still returning the reply.
        if (!new string[] { "137", "138" }.Contains(xStatus)) {
          RetNumero = 1;
          RetTexto = xMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
          return strRetorno;
        }
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
        return strRetorno;
      } catch (Exception ex) {
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Consultar Destinatário. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    /// <summary>
    /// Posts to the distribution proxy's nfeDistDFeInteresse operation and wraps the reply in
    /// retDownloadNFe with versao 1.00. Motive, status and dhResp are read as direct children of
    /// that root through LINQ to XML. Only cStat 138 counts as success.
    /// </summary>
    public string NFeDownloadMDFe(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeDownloadNFV3.nfeCabecMsg objcabec = new wsNFeDownloadNFV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "1.00";
        wsNFeDistribuicaoDFe.NFeDistribuicaoDFe objService = new wsNFeDistribuicaoDFe.NFeDistribuicaoDFe();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        // The request root is posted to nfeDistDFeInteresse on the distribution proxy, and the
        // proxy is disposed afterwards.
        XmlNode xRetorno = objService.nfeDistDFeInteresse(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;

        strRetorno = "<retDownloadNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + strRetorno + "</retDownloadNFe>";

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Element lookups are namespace-qualified and find direct children only. If xMotivo, cStat
        // or dhResp is missing or nested deeper, Element returns null, .Value throws, and the
        // catch reports it with RetNumero 1.
        XNamespace Ns = "http://www.portalfiscal.inf.br/nfe";
        XDocument xRetNFe = XDocument.Parse(strRetorno);
        xmlRetMotivo = xRetNFe.Element(Ns + "retDownloadNFe").Element(Ns + "xMotivo").Value;
        xmlRetStatus = xRetNFe.Element(Ns + "retDownloadNFe").Element(Ns + "cStat").Value;
        xmlRetData = xRetNFe.Element(Ns + "retDownloadNFe").Element(Ns + "dhResp").Value;

        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);

        xData = Converte.CString(xmlRetData, 100);

        // Only 138 is accepted here. Any other status gives RetNumero 1, and the reply is still
        // returned.
        if (!new string[] { "138" }.Contains(xmlRetStatus)) {
          RetNumero = 1;
          RetTexto = xMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
          return strRetorno;
        }
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
        return strRetorno;
      } catch (Exception ex) {
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro ao fazer Download NFe. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    //Servicos: http://www.nfe.fazenda.gov.br/portal/disponibilidade.aspx?versao=0.00&tipoConteudo=Skeg5FfUpXY=
    //Objeto do Serviço: http://www.nfe.fazenda.gov.br/portal/exibirArquivo.aspx?conteudo=2GtUnN5IuSI=
    public string NFeConsultaDest(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xMotivo, out string xStatus, out string xData, out int xIndCont, out string xUltNSU, out string xObservacao) {
      // Posts to nfeConsultaNFDest with header version 1.01 and wraps the reply in retConsNFeDest.
      // indCont is exposed as an int and ultNSU as text, and only cStat 137 or 138 is accepted.
      // xUltNSU starts as "0" and the catch resets neither it nor xIndCont, so a failed call
      // reports "0" and 0.
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xIndCont = 0;
      xUltNSU = "0";
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaNFDestV3.nfeCabecMsg objcabec = new wsNFeConsultaNFDestV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "1.01";
        wsNFeConsultaNFDestV3.NFeConsultaDest objService = new wsNFeConsultaNFDestV3.NFeConsultaDest();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        // Here the header is assigned to the proxy before posting, which the two distribution
        // methods above do not do.
        objService.nfeCabecMsgValue = objcabec;
        XmlNode xRetorno = objService.nfeConsultaNFDest(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;
        // The wrapper root retConsNFeDest with versao 1.01 matches the header version.
        strRetorno = "<retConsNFeDest xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" + strRetorno + "</retConsNFeDest>";
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        string xmlRetIndCont = string.Empty;
        string xmlRetUltNSU = string.Empty;
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhResp");
        xmlRetIndCont = ZenlenexXml.RetTag(strRetorno, "indCont");
        xmlRetUltNSU = ZenlenexXml.RetTag(strRetorno, "ultNSU");

        xMotivo = Converte.CString(xmlRetMotivo);
        xStatus = Converte.CString(xmlRetStatus);

        xData = Converte.CString(xmlRetData);
        xIndCont = Converte.CInt(xmlRetIndCont);
        // ultNSU is handed out as text through Converte.CString. NFeDistDFeInteresse converts the
        // same tag with CLong instead.
        xUltNSU = Converte.CString(xmlRetUltNSU);

        // Status 137 or 138 gives RetNumero 0. Any other code gives 1, and the wrapped reply is
        // still returned.
        if (!new string[] { "137", "138" }.Contains(xStatus)) {
          RetNumero = 1;
          RetTexto = xMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
          return strRetorno;
        }
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
        return strRetorno;
      } catch (Exception ex) {
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro na Consultar Destinatário. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }

    //Servicos: http://www.nfe.fazenda.gov.br/portal/disponibilidade.aspx?versao=0.00&tipoConteudo=Skeg5FfUpXY=
    //Objeto do Serviço: http://www.nfe.fazenda.gov.br/portal/exibirArquivo.aspx?conteudo=2GtUnN5IuSI=
    public string NFeDownloadNFe(string xWS, int xCUF, string xCertificado, string xArqXml
      , out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      // Posts a download request to nfeDownloadNF with header version 1.00 and wraps the reply in
      // retDownloadNFe. Motive, status and dhResp are read from its retNFe child. Only cStat 139
      // or 140 counts as success; other codes give RetNumero 1 and still return the reply.
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeDownloadNFV3.nfeCabecMsg objcabec = new wsNFeDownloadNFV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "1.00";
        wsNFeDownloadNFV3.NfeDownloadNF objService = new wsNFeDownloadNFV3.NfeDownloadNF();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The request root is posted to nfeDownloadNF, and the proxy is disposed right after.
        XmlNode xRetorno = objService.nfeDownloadNF(XmlAssinado.DocumentElement);
        objService.Dispose();
        string strRetorno = xRetorno.InnerXml;
        strRetorno = "<retDownloadNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" + strRetorno + "</retDownloadNFe>";

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        XNamespace Ns = "http://www.portalfiscal.inf.br/nfe";
        XDocument xRetNFe = XDocument.Parse(strRetorno);
        // retDownloadNFe and its retNFe child are found by namespace-qualified name. A missing
        // retNFe makes xProtEvento null, and the ToString calls below throw into the catch.
        XElement xRetDownloadNFe = xRetNFe.Element(Ns + "retDownloadNFe");
        XElement xProtEvento = xRetDownloadNFe.Element(Ns + "retNFe");

        // retNFe is turned back into text for RetTag, so fields outside that element are not seen.
        xmlRetMotivo = ZenlenexXml.RetTag(xProtEvento.ToString(), "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(xProtEvento.ToString(), "cStat");
        xmlRetData = ZenlenexXml.RetTag(xProtEvento.ToString(), "dhResp");

        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);

        xData = Converte.CString(xmlRetData, 100);

        // 139 and 140 give RetNumero 0. Any other status gives RetNumero 1, and the reply is still
        // returned.
        if (!new string[] { "139", "140" }.Contains(xmlRetStatus)) {
          RetNumero = 1;
          RetTexto = xMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
          return strRetorno;
        }
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;
        return strRetorno;
      } catch (Exception ex) {
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;

        RetNumero = 1;
        RetTexto = "Erro ao fazer Download NFe. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }
    
    /// <summary>
    /// Convenience overload: resolves xCertificado to a certificate and passes it to the overload
    /// below. Any exception from the lookup sets RetNumero 1 with the certificate message and
    /// returns true.
    /// </summary>
    public bool NFeStatusServico(string xWS, int xCUF, string xCertificado, string xArqXml) {
      try {
        Certificado objCertificado = new Certificado();
        var x509cert = objCertificado.RetornarCertificado(xCertificado);
        return NFeStatusServico(xWS, xCUF, x509cert, xArqXml);
      } catch {
        RetNumero = 1;
        RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
        return true;
      }
    }

    /// <summary>
    /// Returns true when cStat is 999 or 107, and also on each failure path: a null certificate, an
    /// expired certificate, or an exception. Callers must read RetNumero to tell a failure from a
    /// reply. No near-expiry warning is produced, because the method has no observation output.
    /// </summary>
    public bool NFeStatusServico(string xWS, int xCUF, X509Certificate2 x509cert, string xArqXml) {
      RetNumero = 0;
      RetTexto = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        // The input is parsed before the null-certificate test. Malformed input with no
        // certificate therefore reports the parse exception instead of the certificate message.
        XmlAssinado.LoadXml(xArqXml);
        wsNFeStatusServicoV3.nfeCabecMsg objcabec = new wsNFeStatusServicoV3.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeStatusServicoV3.NfeStatusServico2 objService = new wsNFeStatusServicoV3.NfeStatusServico2();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return true;
        }
        // Same expiry rule as elsewhere: a date before today sets RetNumero 1 and returns true.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return true;
        }
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The status request root is posted to nfeStatusServicoNF2, and the proxy is disposed
        // after the reply returns.
        System.Xml.XmlNode xRetorno = objService.nfeStatusServicoNF2(XmlAssinado.DocumentElement);
        objService.Dispose();

        XNamespace Ns = "http://www.portalfiscal.inf.br/nfe";
        // OuterXml is parsed here, not InnerXml as elsewhere, so the reply node itself must be the
        // retConsStatServ root that the lookups below expect. If it is not, Element returns null
        // and .Value throws into the catch.
        XDocument xRetEnvioNFe = XDocument.Parse(xRetorno.OuterXml.ToString());

        // The reply is passed to Log.SalvarLogDia in compact form before any field is read, so a
        // reply whose lookups fail below has already been handed to the log.
        Log.SalvarLogDia("NFeStatusServico", xRetEnvioNFe.ToString(SaveOptions.DisableFormatting));
        RetNumero = 0;
        RetTexto = xRetEnvioNFe.Element(Ns + "retConsStatServ").Element(Ns + "xMotivo").Value;
        // cStat is converted with Converte.CInt. Example: "107" gives 107 and true, while "108"
        // gives 108 and false.
        int numeroRetorno = Converte.CInt(xRetEnvioNFe.Element(Ns + "retConsStatServ").Element(Ns + "cStat").Value);
        return numeroRetorno == 999 || numeroRetorno == 107;
      } catch (Exception ex) {
        // A caught exception still returns true, with RetNumero 1 and the exception text in
        // RetTexto.
        RetNumero = 1;
        RetTexto = "Erro ao fazer a Consulta do Serviço. Detalhe: " + ex.Message;
        return true;
      }
    }

    #region Metodos PR
    /// <summary>
    /// PR variant of NFeAutorizacao, reached when xCUF is 41. It has the same steps and outputs,
    /// but uses the NfeAutorizacao3 proxy, which also reuses authenticated connections and follows
    /// redirects.
    /// </summary>
    private string NFeAutorizacaoPR(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xRecibo, out string xMotivo, out string xStatus, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xObservacao = string.Empty;
      xRecibo = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeAutorizacaoPR.nfeCabecMsg objcabec = new wsNFeAutorizacaoPR.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeAutorizacaoPR.NfeAutorizacao3 objService = new wsNFeAutorizacaoPR.NfeAutorizacao3();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A missing certificate ends the call with an empty string, as in the general method.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // The date is compared with today at midnight, so a certificate expiring today is still
        // accepted.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A date within one month of now fills xObservacao and does not stop the call.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The batch root is posted to nfeAutorizacaoLote, and the proxy is disposed right after.
        XmlNode xRetorno = objService.nfeAutorizacaoLote(XmlAssinado.DocumentElement);
        objService.Dispose();

        // The children are wrapped in retEnviNFe so the caller receives one namespaced root, just
        // as in the general method.
        string strRetorno = xRetorno.InnerXml;
        strRetorno = "<retEnviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retEnviNFe>";
        string xmlRetMotivo = string.Empty;
        string xmlRetRecibo = string.Empty;
        string xmlRetStatus = string.Empty;
        // nRec, xMotivo and cStat are read by tag name from the wrapped text.
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetRecibo = ZenlenexXml.RetTag(strRetorno, "nRec");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");

        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xRecibo = Converte.CString(xmlRetRecibo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);

        // RetTexto is "motive - status" from the converted values, for example "M - S".
        RetNumero = 0;
        RetTexto = xMotivo + " - " + xStatus;

        return strRetorno;
      } catch (Exception ex) {
        // The catch leaves xObservacao untouched, so an expiry warning survives a failure.
        RetNumero = 1;
        RetTexto = "Erro na Solicitação. Detalhe: " + ex.Message;
        xMotivo = string.Empty;
        xRecibo = string.Empty;
        xStatus = string.Empty;
        return string.Empty;
      }
    }

    /// <summary>
    /// Public PR variant of NFeAutorizacaoSincrono, also reached through it when xCUF is 41. It
    /// splits the reply into a batch part and a protocol part the same way. Before parsing, it
    /// passes the full reply to Log.SalvarLog under the name testeNFCE.
    /// </summary>
    public string NFeAutorizacaoSincronoPR(string xWS, int xCUF, string xCertificado, string xArquivoXml
      , out string xRecibo, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao, out string xRetArqXmlEnvio) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xObservacao = string.Empty;
      xRecibo = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xRetArqXmlEnvio = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeAutorizacaoPR.nfeCabecMsg objcabec = new wsNFeAutorizacaoPR.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeAutorizacaoPR.NfeAutorizacao3 objService = new wsNFeAutorizacaoPR.NfeAutorizacao3();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // The certificate checks run before posting. Any early return leaves the defaults set just
        // above.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }

        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // The near-expiry text goes to xObservacao, and the call continues.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The batch root is posted to nfeAutorizacaoLote, and the proxy is disposed before the
        // reply is handled.
        XmlNode xRetorno = objService.nfeAutorizacaoLote(XmlAssinado.DocumentElement);
        objService.Dispose();

        // The whole reply node, outer tags included, is logged before any parsing, so a failure in
        // the steps below happens only after the log call.
        Log.SalvarLog("testeNFCE", xRetorno.OuterXml);

        // protNFe content becomes the protocol document. The reply minus protNFe, or the full
        // reply if that removal leaves nothing, becomes the batch part.
        string strretConsSitNFe = ZenlenexXml.RetTag(xRetorno.InnerXml, "protNFe");

        string strRetorno = ZenlenexXml.ReplaceTag(xRetorno.InnerXml, "protNFe", "");
        if (string.IsNullOrEmpty(strRetorno))
          strRetorno = xRetorno.InnerXml;
        strRetorno = "<retEnviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retEnviNFe>";

        // The protocol wrapper is added only when protNFe content was found.
        if (!string.IsNullOrWhiteSpace(strretConsSitNFe))
          strretConsSitNFe = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\"><protNFe versao =\"3.10\">" + strretConsSitNFe + "</protNFe></retConsSitNFe>";

        // The receipt comes from the batch part.
        string xmlRetRecibo = ZenlenexXml.RetTag(strRetorno, "nRec");

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Protocol values come first. Motive, status and date fall back to the batch part; nProt
        // has no fallback.
        xmlRetProtocolo = ZenlenexXml.RetTag(strretConsSitNFe, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strretConsSitNFe, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strretConsSitNFe, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strretConsSitNFe, "dhRecbto");
        if (string.IsNullOrEmpty(xmlRetMotivo))
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        if (string.IsNullOrEmpty(xmlRetStatus))
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        if (string.IsNullOrEmpty(xmlRetData))
          xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        // The five values pass through Converte.CString with 100 before being handed out.
        xRecibo = Converte.CString(xmlRetRecibo, 100);
        xProtocolo = Converte.CString(xmlRetProtocolo, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        RetNumero = 0;
        RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;

        // On success the batch part goes to xRetArqXmlEnvio whichever document is returned.
        xRetArqXmlEnvio = strRetorno;

        // The protocol document is returned when present, otherwise the batch part.
        if (string.IsNullOrEmpty(strretConsSitNFe))
          return strRetorno;
        else
          return strretConsSitNFe;
      } catch (Exception ex) {
        // The catch clears protocol, motive, status, date and observation and returns an empty
        // string.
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
    /// PR variant of NFeRetAutorizacao. It uses NfeRetAutorizacao3, whose operation is named
    /// nfeRetAutorizacao rather than nfeRetAutorizacaoLote. Parsing and outputs are the same.
    /// </summary>
    private string NFeRetAutorizacaoPR(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xObservacao = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeRetAutorizacaoPR.nfeCabecMsg objcabec = new wsNFeRetAutorizacaoPR.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeRetAutorizacaoPR.NfeRetAutorizacao3 objService = new wsNFeRetAutorizacaoPR.NfeRetAutorizacao3();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A null certificate ends the call before the proxy is used.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // A date before today gives the Expirou message and an empty result.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A certificate expiring within a month only adds the warning text.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The query root is posted, and the proxy is disposed as soon as the reply node is
        // returned.
        XmlNode xRetorno = objService.nfeRetAutorizacao(XmlAssinado.DocumentElement);
        objService.Dispose();

        // The reply's children are wrapped in retAutNFe with versao 3.10.
        string strRetorno = "<retAutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + xRetorno.InnerXml + "</retAutNFe>";

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // nProt is searched across the whole reply.
        xmlRetProtocolo = ZenlenexXml.RetTag(strRetorno, "nProt");
        // Motive and status come from the text beginning at the first infProt when present, and
        // from the whole reply otherwise. dhRecbto always uses the whole reply.
        if (strRetorno.IndexOf("infProt") >= 0) {
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno.Substring(strRetorno.IndexOf("infProt")), "xMotivo");
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno.Substring(strRetorno.IndexOf("infProt")), "cStat");
        } else {
          xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
          xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        }
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        // 500 is the argument here, matching the general ret-autorizacao method.
        xProtocolo = Converte.CString(xmlRetProtocolo, 500);
        xMotivo = Converte.CString(xmlRetMotivo, 500);
        xStatus = Converte.CString(xmlRetStatus, 500);
        xData = Converte.CString(xmlRetData, 500);

        // RetTexto uses the raw tag values, for example "M - S Data: D".
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetData;

        return strRetorno;
      } catch (Exception ex) {
        // The catch clears every out value, including xObservacao.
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
    /// PR variant of NFeConsulta, using NfeConsulta3 and its nfeConsultaNF operation. It has no
    /// XDocument parse, so a malformed reply is not rejected here, and the fields are read straight
    /// from the wrapped string.
    /// </summary>
    private string NFeConsultaPR(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaPR.nfeCabecMsg objcabec = new wsNFeConsultaPR.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeConsultaPR.NfeConsulta3 objService = new wsNFeConsultaPR.NfeConsulta3();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A missing certificate returns an empty string with RetNumero 1.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // A certificate dated before today stops the query.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A date within one month of now only sets xObservacao.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The query root is posted, and the proxy is disposed right after.
        XmlNode xRetorno = objService.nfeConsultaNF(XmlAssinado.DocumentElement);
        objService.Dispose();

        string strRetorno = xRetorno.InnerXml;

        // The wrapper root retConsSitNFe with versao 3.10 gives the reply a single namespaced
        // root.
        strRetorno = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retConsSitNFe>";

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Protocol, motive, status and receipt date are read by tag name from the wrapped text.
        xmlRetProtocolo = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xProtocolo = Converte.CString(xmlRetProtocolo, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        RetNumero = 0;
        RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;

        return strRetorno;
      } catch (Exception ex) {
        // xObservacao is not reset here, so an expiry warning survives a failed query.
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
    /// PR variant of NFeInutilizacao using NfeInutilizacao3. Like the general method, it returns
    /// the reply's inner XML unwrapped.
    /// </summary>
    private string NFeInutilizacaoPR(string xWS, int xCUF, string xCertificado, string xArqXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xProtocolo = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeInutilizacaoPR.nfeCabecMsg objcabec = new wsNFeInutilizacaoPR.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeInutilizacaoPR.NfeInutilizacao3 objService = new wsNFeInutilizacaoPR.NfeInutilizacao3();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A null certificate ends the call before posting.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // A date before today returns the Expirou message.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A date within one month only adds the warning text.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The request root is posted to nfeInutilizacaoNF, and the proxy is disposed after the
        // reply returns.
        XmlNode xRetorno = objService.nfeInutilizacaoNF(XmlAssinado.DocumentElement);
        objService.Dispose();
        // No root is added; the caller gets the reply node's children as they came.
        string strRetorno = xRetorno.InnerXml;

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xDetErro = string.Empty;
        string xmlRetNProt = string.Empty;
        string xmlRetDhRecbto = string.Empty;
        // The four fields are read by tag name from the unwrapped text.
        xmlRetNProt = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetDhRecbto = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xProtocolo = Converte.CString(xmlRetNProt, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetDhRecbto, 100);

        // RetTexto uses the raw values, for example "M - S Data: D".
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetDhRecbto;

        return strRetorno;
      } catch (Exception ex) {
        // A failure clears every out value and returns an empty string.
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xProtocolo = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;
        RetNumero = 1;
        RetTexto = "Erro na Solicitação de Inutilização. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }
    #endregion

    #region Metodos BA
    /// <summary>
    /// BA variant of NFeConsulta, reached when xCUF is 29 and the URL lacks nfce. It uses the
    /// wsNFeConsultaBA proxy and wraps the reply in retConsSitNFe, following the same steps as the
    /// PR variant.
    /// </summary>
    private string NFeConsultaBA(string xWS, int xCUF, string xCertificado, string xArquivoXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xProtocolo = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArquivoXml);
        Certificado objCertificado = new Certificado();
        wsNFeConsultaBA.nfeCabecMsg objcabec = new wsNFeConsultaBA.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeConsultaBA.NfeConsulta objService = new wsNFeConsultaBA.NfeConsulta();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A missing certificate returns an empty string with RetNumero 1.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // A date before today stops the query with the Expirou message.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // Near expiry only fills xObservacao.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The query root is posted to nfeConsultaNF, and the proxy is disposed right after.
        XmlNode xRetorno = objService.nfeConsultaNF(XmlAssinado.DocumentElement);
        objService.Dispose();

        string strRetorno = xRetorno.InnerXml;

        // The wrapper root retConsSitNFe with versao 3.10 gives one namespaced root.
        strRetorno = "<retConsSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + strRetorno + "</retConsSitNFe>";

        string xmlRetProtocolo = string.Empty;
        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xmlRetData = string.Empty;
        // Protocol, motive, status and date are read by tag name from the wrapped text, with no
        // XDocument parse.
        xmlRetProtocolo = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetData = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xProtocolo = Converte.CString(xmlRetProtocolo, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetData, 100);

        // RetTexto is built from the converted values, for example "M - S Data: D".
        RetNumero = 0;
        RetTexto = xMotivo + " - " + xStatus + " Data: " + xData;

        return strRetorno;
      } catch (Exception ex) {
        // xObservacao is kept on failure, so an expiry warning survives.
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
    /// BA variant of NFeInutilizacao, reached for xCUF 29. It uses the wsNFeInutilizacaoBA proxy's
    /// nfeInutilizacaoNF operation and returns the inner XML unwrapped.
    /// </summary>
    private string NFeInutilizacaoBA(string xWS, int xCUF, string xCertificado, string xArqXml, out string xProtocolo, out string xMotivo, out string xStatus, out string xData, out string xObservacao) {
      RetNumero = 0;
      RetTexto = string.Empty;
      xMotivo = string.Empty;
      xStatus = string.Empty;
      xProtocolo = string.Empty;
      xData = string.Empty;
      xObservacao = string.Empty;
      try {
        XmlDocument XmlAssinado = new XmlDocument() { PreserveWhitespace = true };
        XmlAssinado.LoadXml(xArqXml);
        Certificado objCertificado = new Certificado();
        wsNFeInutilizacaoBA.nfeCabecMsg objcabec = new wsNFeInutilizacaoBA.nfeCabecMsg();
        objcabec.cUF = xCUF.ToString();
        objcabec.versaoDados = "3.10";
        wsNFeInutilizacaoBA.NfeInutilizacao objService = new wsNFeInutilizacaoBA.NfeInutilizacao();
        objService.SoapVersion = SoapProtocolVersion.Soap12;
        objService.Url = xWS;
        objService.UnsafeAuthenticatedConnectionSharing = true;
        objService.AllowAutoRedirect = true;
        // A null certificate ends the call before posting.
        X509Certificate2 x509cert = objCertificado.RetornarCertificado(xCertificado);
        if (x509cert == null) {
          RetNumero = 1;
          RetTexto = "Não foi Possível realizar a leitura do Certificado Digital";
          return string.Empty;
        }
        // A date before today returns the Expirou message and an empty string.
        DateTime dVencCert = CertUtils.RetornaDVencCertificado(x509cert);
        if (dVencCert < DateTime.Now.Date) {
          RetNumero = 1;
          RetTexto = "O Certificado Digital informado Expirou no dia " + dVencCert.ToString("dd/MM/yyyy");
          return string.Empty;
        }
        // A date within one month only adds the warning.
        if (dVencCert < DateTime.Now.AddMonths(1))
          xObservacao = "ATENÇÃO. Seu Certificado Digital expirará no dia " + dVencCert.ToString("dd/MM/yyyy");
        objService.ClientCertificates.Add(x509cert);
        objService.nfeCabecMsgValue = objcabec; 
        
        // The request root is posted, and the proxy is disposed after the reply returns.
        XmlNode xRetorno = objService.nfeInutilizacaoNF(XmlAssinado.DocumentElement);
        objService.Dispose();
        // The caller receives the reply's children without an added root.
        string strRetorno = xRetorno.InnerXml;

        string xmlRetMotivo = string.Empty;
        string xmlRetStatus = string.Empty;
        string xDetErro = string.Empty;
        string xmlRetNProt = string.Empty;
        string xmlRetDhRecbto = string.Empty;
        // Fields are read by tag name from the unwrapped inner XML.
        xmlRetNProt = ZenlenexXml.RetTag(strRetorno, "nProt");
        xmlRetMotivo = ZenlenexXml.RetTag(strRetorno, "xMotivo");
        xmlRetStatus = ZenlenexXml.RetTag(strRetorno, "cStat");
        xmlRetDhRecbto = ZenlenexXml.RetTag(strRetorno, "dhRecbto");

        xProtocolo = Converte.CString(xmlRetNProt, 100);
        xMotivo = Converte.CString(xmlRetMotivo, 100);
        xStatus = Converte.CString(xmlRetStatus, 100);
        xData = Converte.CString(xmlRetDhRecbto, 100);

        // RetTexto uses the raw tag values, for example "M - S Data: D".
        RetNumero = 0;
        RetTexto = xmlRetMotivo + " - " + xmlRetStatus + " Data: " + xmlRetDhRecbto;

        return strRetorno;
      } catch (Exception ex) {
        // A failure clears all out values, including xObservacao, and returns an empty string.
        xMotivo = string.Empty;
        xStatus = string.Empty;
        xProtocolo = string.Empty;
        xData = string.Empty;
        xObservacao = string.Empty;
        RetNumero = 1;
        RetTexto = "Erro na Solicitação de Inutilização. Detalhe: " + ex.Message;
        return string.Empty;
      }
    }
    #endregion
  }
}
