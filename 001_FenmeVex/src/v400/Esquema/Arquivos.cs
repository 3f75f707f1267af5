/*
 * Builds the request XML for the NF-e web services: the authorization batch, status and receipt
 * queries, number-range voiding, the cancellation, correction-letter and recipient-manifestation
 * events, and the taxpayer-registry lookup. It also builds the distribution wrappers that join a
 * sent document with its response. Most instance builders assemble the text by string
 * concatenation, clear RetNumero and RetTexto on entry, and report failure by setting RetNumero to
 * 1 rather than throwing. The static Registro_AssinaValidaXML overloads run the send pipeline.
 * They choose the element to sign from the process type and sign it. For authorization they add
 * the NFC-e QR code block and wrap the result in enviNFe, and for events they wrap it in
 * envEvento. Then they validate against the schema and report failure by throwing.
 * xmlAutorizacaoFinal needs an already signed document, because it reads the signature's
 * DigestValue and inserts its block before Signature.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using Zenlenex_Framework.Util;

namespace FenmeVex.v400.Esquema
{
    [ProgId("FenmeVex.v400.Esquema.PL009v.Arquivos")]
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class Arquivos
    {
        #region Propriedades

        /// <summary>
        /// Status of the last instance builder call: reset to 0 on entry and set to 1 on failure. A
        /// builder that fails returns an empty string.
        /// </summary>
        public int RetNumero { get; set; }
        /// <summary>
        /// Holds the failure message when RetNumero is 1. On success xmlAutorizacao also copies the
        /// full generated XML here and xmlProcEvento stores a success message; the other builders
        /// leave it empty.
        /// </summary>
        public string RetTexto { get; set; }

        #endregion Propriedades

        /// <summary>
        /// Efetua a Leitura de todo o Arquivo XML
        /// </summary>
        /// <param name="xIde"></param>
        /// <param name="xEmit"></param>
        /// <param name="xDest"></param>
        /// <param name="xAutXml"></param>
        /// <param name="xDet"></param>
        /// <param name="xTotal"></param>
        /// <param name="xTransp"></param>
        /// <param name="xVol"></param>
        /// <param name="xCobr"></param>
        /// <param name="xDup"></param>
        /// <param name="xInfAdic"></param>
        /// <param name="xNFRef"></param>
        /// <param name="xDi"></param>
        /// <param name="xDetExport"></param>
        /// <param name="xPag"></param>
        /// <param name="xCard"></param>
        /// <param name="xExporta"></param>
        /// <param name="xCompra"></param>
        /// <returns>XML de Envio da Tag NFe</returns>
        public string xmlAutorizacao(System.Data.DataTable xIde,
            System.Data.DataTable xEmit,
            System.Data.DataTable xDest,
            System.Data.DataTable xAutXml,
            System.Data.DataTable xDet,
            System.Data.DataTable xTotal,
            System.Data.DataTable xTransp,
            System.Data.DataTable xVol,
            System.Data.DataTable xCobr,
            System.Data.DataTable xDup,
            System.Data.DataTable xInfAdic,
            System.Data.DataTable xNFRef,
            System.Data.DataTable xDi,
            System.Data.DataTable xAdi,
            System.Data.DataTable xDetExport,
            System.Data.DataTable xPag,
            System.Data.DataTable xCard,
            System.Data.DataTable xExporta,
            System.Data.DataTable xCompra,
            System.Data.DataTable xRastro)
        {
            // Clearing the status first means a caller reading RetNumero after the call never sees
            // a value left over from an earlier call on the same instance.
            RetNumero = 0;
            RetTexto = string.Empty;

            // xIde must have at least one row. This read runs before the try, so an empty table or
            // a missing ide_id column throws to the caller instead of setting RetNumero. The 'NFe'
            // prefix plus the converted key forms the infNFe Id, and xmlAutorizacaoFinal strips
            // those three characters off again with Substring(3).
            string lId = "NFe" + Zenlenex_Framework.Util.Converte.CString(xIde.Rows[0]["ide_id"], 44); 
            StringBuilder lSbXml = new StringBuilder();
            try
            {
                // The declaration and the namespace are literal text. Each section below is a
                // finished string fragment from PL009v.Tabelas, so this method does no escaping of
                // its own.
                lSbXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                lSbXml.Append("<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                // The versao attribute comes from ide_versao. xmlAutorizacaoFinal reads it back
                // and takes its older QR code branch only when it is exactly 3.10.
                lSbXml.Append("<infNFe Id=\"" + lId + "\" versao=\"" + Zenlenex_Framework.Util.Converte.CString(xIde.Rows[0]["ide_versao"], 5) + "\">");
                // The fragments are joined in this fixed order, which becomes the order of the
                // child elements of infNFe, so reordering the calls reorders the XML. Paired
                // tables go to one section builder: references with ide, DI, additions, export
                // detail and traceability with the items, volumes with transport, duplicates with
                // billing, and cards with payment. RetornaDet also receives ide_indfinal from the
                // first ide row. An exception in any section builder lands in the catch below.
                lSbXml.Append(FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaIde(xIde, xNFRef) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaEmit(xEmit) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaDest(xDest) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaAutXml(xAutXml) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaDet(xDet, xDi, xAdi, xDetExport, xRastro, Zenlenex_Framework.Util.Converte.ToInt(xIde.Rows[0]["ide_indfinal"])) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaTotal(xTotal) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaTransp(xTransp, xVol) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaCobDup(xCobr, xDup) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaPagCard(xPag,xCard) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaInfAdic(xInfAdic) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaExporta(xExporta) +
                              FenmeVex.v400.Esquema.PL009v.Tabelas.RetornaCompra(xCompra));

                lSbXml.Append("</infNFe>");
                lSbXml.Append("</NFe>");

                if (RetNumero == 1)
                {
                    return string.Empty;
                }
                else
                {
                    // On success the finished XML is returned and a copy is kept in RetTexto for
                    // COM callers.
                    RetTexto = lSbXml.ToString();
                    RetNumero = 0;
                    return lSbXml.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while building is turned into status 1 and a message
                // carrying the exception text. The exception is not rethrown, so callers must
                // check RetNumero or the empty result.
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Autorização. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Efetua a Leitura de todo o Arquivo XML de Consulta
        /// </summary>
        /// <param name="xtpAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xId">Id do Arquivo XML Autorizado</param>
        /// <returns>XML de Envio da Consulta</returns>
        public string xmlConsulta(int xtpAmb, string xId)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // Both values are inserted without escaping or checks: xtpAmb is written in
                // decimal and xId goes inside chNFe exactly as passed. A null xId produces an
                // empty chNFe rather than an error.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">" +
                        "<tpAmb>" + xtpAmb + "</tpAmb>" +
                        "<xServ>CONSULTAR</xServ>" +
                        "<chNFe>" + xId + "</chNFe>" +
                    "</consSitNFe>";
            }
            catch (Exception ex)
            {
                // Same failure contract as the other builders: status 1, a message with the
                // exception text, and an empty result.
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Verificação. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Efetua a Leitura de todo o Arquivo XML de Consulta Retorno Autorização
        /// </summary>
        /// <param name="xtbAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xNRec">Número do Recibo</param>
        /// <returns>XML de Envio da Consulta Retorno Autorização</returns>
        public string xmlRetAutorizacao(int xtbAmb, string xNRec)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                // Builds consReciNFe for the receipt number xNRec. The number is inserted as
                // passed, and a null or empty receipt yields an empty nRec element rather than a
                // failure.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                       "<consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">" +
                       "<tpAmb>" + xtbAmb.ToString() + "</tpAmb>" +
                       "<nRec>" + xNRec + "</nRec>" +
                       "</consReciNFe>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Consulta de Lote. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o Xml de Distribuição
        /// </summary>
        /// <param name="xArqXml">Variavel com o Arquivo Xml de Envio</param>
        /// <param name="xArqRetXml">Variavel com o Arquivo Xml de Retorno</param>
        /// <returns>Xml de Distribuição</returns>
        public string xmlProcNFe(string xArqXml, string xArqRetXml)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                // Builds nfeProc by nesting two extracted fragments: what ZenlenexXml.RetTag finds
                // under NFe in the sent XML, and what it finds under protNFe in the response.
                StringBuilder lSbConteudo = new StringBuilder();
                lSbConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                lSbConteudo.Append("<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">");
                lSbConteudo.Append("<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">");

                // The extracted NFe content sits between an NFe start tag and end tag written
                // here, so the outer element and its namespace declaration always come from this
                // method, not from xArqXml.
                lSbConteudo.Append(ZenlenexXml.RetTag(xArqXml, "NFe"));

                lSbConteudo.Append("</NFe>");
                // protNFe is written with a fixed versao of 4.00, whatever version the response
                // carried.
                lSbConteudo.Append("<protNFe versao=\"4.00\">");
                lSbConteudo.Append(ZenlenexXml.RetTag(xArqRetXml, "protNFe"));
                lSbConteudo.Append("</protNFe>");
                lSbConteudo.Append("</nfeProc>");
                // On success RetTexto stays empty here, unlike in xmlProcEvento.
                return lSbConteudo.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Gerar Arquivo de Distribuição. \n\r" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o Xml Evento de Distribuição
        /// </summary>
        /// <param name="xArqXml">Variavel com o Arquivo Xml de Envio</param>
        /// <param name="xArqRetXml">Variavel com o Arquivo Xml de Retorno</param>
        /// <returns>Xml de Distribuição</returns>
        public string xmlProcEvento(string xArqXml, string xArqRetXml)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                StringBuilder lSbConteudo = new StringBuilder();
                lSbConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // The wrapper's versao is 1.00, the same version the event builders below write
                // into evento.
                lSbConteudo.Append("<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");

                // No tag is extracted here, unlike in xmlProcNFe. Both strings are appended
                // verbatim, the sent event first and the response second, so they must already be
                // bare elements: an XML declaration in either would end up inside procEventoNFe.
                lSbConteudo.Append(xArqXml);
                lSbConteudo.Append(xArqRetXml);

                lSbConteudo.Append("</procEventoNFe>");
                // This builder is the one that sets a success message in RetTexto.
                RetNumero = 0;
                RetTexto = "Sucesso ao criar o Arquivo de Distribuição.";
                return lSbConteudo.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Gerar Arquivo de Distribuição. \n\r" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o Xml de Inutilização
        /// </summary>
        /// <param name="xtpAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xCUF">Código da UF do Emitente da NF-e.</param>
        /// <param name="xSerie">número da Série da NF-e objeto da inutilização.</param>
        /// <param name="xCNPJ">CNPJ do Emitente</param>
        /// <param name="xNInicial">N° da Nota Inicial</param>
        /// <param name="xNFinal">N° da Nota Final</param>
        /// <param name="xAno">Ano da Inutilização</param>
        /// <param name="xJustificativa">Justificativa da Inutilização</param>
        /// <param name="xMod">Modelo de Documentos Fiscais eletrônicos (55 – NF-e; 57- CT-e; 58 – MDF-e; 65 – NFC-e)</param>
        /// <returns>Xml da Inutilização</returns>
        public string xmlInutilizacao(int xtpAmb, int xCUF, int xSerie, string xCNPJ, int xNInicial, int xNFinal, string xAno, string xJustificativa, string xMod = "55")
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            string lRetorno = string.Empty;

            try
            {
                // The infInut Id is a plain concatenation of 'ID', cUF in decimal, xAno and xMod,
                // the CNPJ as passed, the series padded to three digits by ToString("000"), and
                // both note numbers padded to nine digits. xAno and xMod are strings, so they
                // enter exactly as passed. Example: xCUF 35, xMod "55", xSerie 1, xNInicial 10 and
                // xNFinal 20 give "ID35" + xAno + CNPJ + "55001000000010000000020". A series of
                // 1000 stays four digits, because ToString("000") pads but never truncates.
                string lEmite = "ID" +
                    xCUF.ToString() +
                    string.Format("{0:D2}", xAno) +
                    xCNPJ +
                    string.Format("{0:D2}", xMod) +
                    string.Format("{0:D3}", xSerie.ToString("000")) +
                    string.Format("{0:D9}", xNInicial) +
                    string.Format("{0:D9}", xNFinal);

                // In the body the series and note numbers are written unpadded (serie 1, nNFIni
                // 10) while the Id uses the padded forms. Only the justification goes through
                // SecurityElement.Escape, which turns &, <, >, quotes and apostrophes into
                // entities. A null xJustificativa throws on ToString and is reported through the
                // catch.
                string lId = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                       "<inutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">" +
                       "<infInut Id=\"" + lEmite + "\">" +
                       "<tpAmb>" + xtpAmb + "</tpAmb>" +
                       "<xServ>INUTILIZAR</xServ>" +
                       "<cUF>" + xCUF.ToString() + "</cUF>" +
                       "<ano>" + string.Format("{0:D2}", xAno) + "</ano>" +
                       "<CNPJ>" + xCNPJ + "</CNPJ>" +
                       "<mod>" + xMod + "</mod>" +
                       "<serie>" + xSerie.ToString() + "</serie>" +
                       "<nNFIni>" + xNInicial.ToString() + "</nNFIni>" +
                       "<nNFFin>" + xNFinal.ToString() + "</nNFFin>" +
                       "<xJust>" + System.Security.SecurityElement.Escape(xJustificativa.ToString()) + "</xJust>" +
                       "</infInut></inutNFe>";
                return lId;
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Inutilização. Detalhe: " + ex.Message;
                // lRetorno is never assigned after its declaration, so a failure returns an empty
                // string.
                return lRetorno;
            }
        }

        /// <summary>
        /// Retorna o Xml de Cancelamento
        /// </summary>
        /// <param name="xtpAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xCUF">Código da UF do Emitente da NF-e.</param>
        /// <param name="xDoc">CNPJ do Emitente</param>
        /// <param name="xchNFe">Chave de Acesso da NF-e</param>
        /// <param name="xdhEvento">Data de evento formato UTC (AAAA-MM-DDTHH:MM:SSTZD)</param>
        /// <param name="xnSeqEvento">Sequencia do Cancelamento</param>
        /// <param name="xJust">Justificativa do Cancelamento</param>
        /// <param name="xnProtAutorizacao">Numero do Protocolo de Autorização da NFe</param>
        /// <returns>Xml do Cancelamento</returns>
        public string xmlEventoCancelamento(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xJust, string xnProtAutorizacao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            string lRetorno = string.Empty;

            try
            {
                // Only dots, commas, dashes and slashes are removed. A CPF written with two dots
                // and a dash (14 characters) therefore shrinks to its 11 digits, but spaces or
                // other characters stay and change the length. A null xDoc throws here and is
                // reported by the catch.
                xDoc = xDoc.Replace(".", string.Empty).Replace(",", string.Empty).Replace("-", string.Empty).Replace("/", string.Empty);
                int lDocLength = xDoc.Length;
                string lDoc = string.Empty;
                // The cleaned length alone chooses the element: 14 gives CNPJ, 11 gives CPF. Any
                // other length sets status 1 and returns an empty string without building the
                // event. The characters are not checked for being digits.
                switch (lDocLength)
                {
                    case 14:
                        lDoc = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    case 11:
                        lDoc = "<CPF>" + xDoc + "</CPF>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return lRetorno;
                }
                StringBuilder lSbConteudo = new StringBuilder();
                lSbConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                lSbConteudo.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");

                // The event Id is 'ID', the fixed event code that is also written to tpEvento
                // below, the key as passed, and the sequence padded to two digits. Sequence 1
                // gives '01', while 100 gives '100' and makes the Id one character longer.
                // infEvento is the element Ret_TagAssinatura names for signing this process.
                lSbConteudo.Append("<infEvento Id='ID" + "110111" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                // cOrgao takes the state code from xCUF, the same number passed as the emitter's
                // UF.
                lSbConteudo.Append("<cOrgao>" + xCUF.ToString() + "</cOrgao>");
                lSbConteudo.Append("<tpAmb>" + xtpAmb.ToString() + "</tpAmb>");
                lSbConteudo.Append(lDoc);
                lSbConteudo.Append("<chNFe>" + xchNFe + "</chNFe>");
                // dhEvento is inserted as passed. No date formatting or time-zone conversion
                // happens here, so the caller must supply the final text.
                lSbConteudo.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                lSbConteudo.Append("<tpEvento>110111</tpEvento>");
                lSbConteudo.Append("<nSeqEvento>" + xnSeqEvento.ToString() + "</nSeqEvento>");
                lSbConteudo.Append("<verEvento>1.00</verEvento>");
                lSbConteudo.Append("<detEvento versao='1.00'>");
                lSbConteudo.Append("<descEvento>Cancelamento</descEvento>");
                // The authorization protocol number is inserted without escaping. Of all the
                // values in this event, only the justification is escaped.
                lSbConteudo.Append("<nProt>" + xnProtAutorizacao + "</nProt>");
                lSbConteudo.Append("<xJust>" + System.Security.SecurityElement.Escape(xJust) + "</xJust>");
                lSbConteudo.Append("</detEvento>");
                lSbConteudo.Append("</infEvento>");
                lSbConteudo.Append("</evento>");
                return lSbConteudo.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento. Detalhe: " + ex.Message;
                return lRetorno;
            }
        }

        /// <summary>
        /// Retorna o Xml de Manifestação do Destinatário
        /// </summary>
        /// <param name="xtpAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xCUF">Código da UF do Emitente da NF-e.</param>
        /// <param name="xDoc">CNPJ/CPF do Destinatário para confirmação</param>
        /// <param name="xchNFe">Chave de Acesso da NF-e</param>
        /// <param name="xdhEvento">Data de evento formato UTC (AAAA-MM-DDTHH:MM:SSTZD)</param>
        /// <param name="xnSeqEvento">Sequencia do Evento</param>
        /// <param name="xTpManifestacao">Tipo de Manifestação</param>
        /// <param name="xJust">Justificativa</param>
        /// <returns>Xml da Manifestação</returns>
        public string xmlEventoManifestacao(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, tpManifestacao xTpManifestacao, string xJust)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            string lRetorno = string.Empty;

            try
            {
                // Same cleanup and CPF/CNPJ choice as in xmlEventoCancelamento. Here xDoc
                // identifies the recipient that is manifesting.
                xDoc = xDoc.Replace(".", string.Empty).Replace(",", string.Empty).Replace("-", string.Empty).Replace("/", string.Empty);
                int lDocLength = xDoc.Length;
                string lDoc = string.Empty;
                switch (lDocLength)
                {
                    case 14:
                        lDoc = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    case 11:
                        lDoc = "<CPF>" + xDoc + "</CPF>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return lRetorno;
                }
                StringBuilder lSbConteudo = new StringBuilder();
                lSbConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                lSbConteudo.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");

                // The enum's numeric value is both the event code in the Id and tpEvento. For
                // example, Ciencia_da_Operacao contributes 210210, so the Id reads 'ID210210' +
                // key + the two-digit sequence.
                lSbConteudo.Append("<infEvento Id='ID" + ((int)xTpManifestacao) + xchNFe + xnSeqEvento.ToString("00") + "'>");
                lSbConteudo.Append("<cOrgao>" + xCUF.ToString() + "</cOrgao>");
                lSbConteudo.Append("<tpAmb>" + xtpAmb.ToString() + "</tpAmb>");
                lSbConteudo.Append(lDoc);
                lSbConteudo.Append("<chNFe>" + xchNFe + "</chNFe>");
                lSbConteudo.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                lSbConteudo.Append("<tpEvento>" + ((int)xTpManifestacao) + "</tpEvento>");
                lSbConteudo.Append("<nSeqEvento>" + xnSeqEvento.ToString() + "</nSeqEvento>");
                lSbConteudo.Append("<verEvento>1.00</verEvento>");
                lSbConteudo.Append("<detEvento versao='1.00'>");
                // descEvento is the enum member's name with underscores turned into spaces, so
                // Operacao_nao_Realizada becomes 'Operacao nao Realizada'. Renaming a member
                // changes this output text.
                lSbConteudo.Append("<descEvento>" + xTpManifestacao.ToString().Replace("_", " ") + "</descEvento>");
                // The justification is optional here: a null or empty xJust omits the element
                // entirely, while the cancellation event always writes one.
                if (!String.IsNullOrEmpty(xJust))
                {
                    lSbConteudo.Append("<xJust>" + System.Security.SecurityElement.Escape(xJust) + "</xJust>");
                }
                lSbConteudo.Append("</detEvento>");
                lSbConteudo.Append("</infEvento>");
                lSbConteudo.Append("</evento>");
                return lSbConteudo.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento da Manifestacao. Detalhe: " + ex.Message;
                return lRetorno;
            }
        }

        /// <summary>
        /// Retorna o Xml de Carta de Correção
        /// </summary>
        /// <param name="xtpAmb">Tipo de Ambiente: 1 – Produção 2 – Homologação</param>
        /// <param name="xCUF">Código da UF do Emitente da NF-e.</param>
        /// <param name="xDoc">CNPJ do Emitente</param>
        /// <param name="xchNFe">Chave de Acesso da NF-e</param>
        /// <param name="xdhEvento">Data de evento formato UTC (AAAA-MM-DDTHH:MM:SSTZD)</param>
        /// <param name="xnSeqEvento">Sequencia da Carta de Correção</param>
        /// <param name="xCorrecao">Correção</param>
        /// <returns>Xml da Carta de Correção</returns>
        public string xmlEventoCCe(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xCorrecao)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            string lRetorno = string.Empty;

            try
            {
                // Same cleanup and CPF/CNPJ choice as in the other two event builders.
                xDoc = xDoc.Replace(".", string.Empty).Replace(",", string.Empty).Replace("-", string.Empty).Replace("/", string.Empty);
                int lDocLength = xDoc.Length;
                string lDoc = string.Empty;
                switch (lDocLength)
                {
                    case 14:
                        lDoc = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    case 11:
                        lDoc = "<CPF>" + xDoc + "</CPF>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return lRetorno;
                }
                StringBuilder lSbConteudo = new StringBuilder();
                lSbConteudo.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                lSbConteudo.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");

                // The correction letter's fixed event code goes into the Id and into tpEvento,
                // with the same two-digit padding of the sequence.
                lSbConteudo.Append("<infEvento Id='ID" + "110110" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                lSbConteudo.Append("<cOrgao>" + xCUF.ToString() + "</cOrgao>");
                lSbConteudo.Append("<tpAmb>" + xtpAmb.ToString() + "</tpAmb>");
                lSbConteudo.Append(lDoc);
                lSbConteudo.Append("<chNFe>" + xchNFe + "</chNFe>");
                lSbConteudo.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                lSbConteudo.Append("<tpEvento>110110</tpEvento>");
                lSbConteudo.Append("<nSeqEvento>" + xnSeqEvento.ToString() + "</nSeqEvento>");
                lSbConteudo.Append("<verEvento>1.00</verEvento>");
                lSbConteudo.Append("<detEvento versao='1.00'>");
                lSbConteudo.Append("<descEvento>Carta de Correcao</descEvento>");
                // The correction text is escaped. xCondUso, on the next line, is appended without
                // escaping.
                lSbConteudo.Append("<xCorrecao>" + System.Security.SecurityElement.Escape(xCorrecao) + "</xCorrecao>");
                lSbConteudo.Append("<xCondUso>" + RetCondUso() + "</xCondUso>");
                lSbConteudo.Append("</detEvento>");
                lSbConteudo.Append("</infEvento>");
                lSbConteudo.Append("</evento>");
                return lSbConteudo.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento Carta de Correção. Detalhe: " + ex.Message;
                return lRetorno;
            }
        }

        /// <summary>
        /// Returns the fixed conditions-of-use text that xmlEventoCCe places in xCondUso. The
        /// StringBuilder only wraps a single literal. Because the caller inserts it unescaped, any
        /// edit to the text must avoid &amp;, &lt; and &gt;.
        /// </summary>
        private string RetCondUso()
        {
            StringBuilder lSbConteudo = new StringBuilder();
            lSbConteudo.Append("A Carta de Correção é disciplinada pelo § 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.");
            return lSbConteudo.ToString();
        }

        /// <summary>
        /// Adiciona URL de consulta da NFCe conforme defininição da SEFAZ
        /// </summary>
        /// <param name="xXml"></param>
        /// <param name="xIdCodSegurancaContribuinte"></param>
        /// <param name="xCodSegurancaContribuinte"></param>
        /// <param name="xEnderecoConsultaQRCodeNFCe"></param>
        /// <param name="xEnderecoConsultaDanfe"></param>
        /// <param name="xVersaoQrCode"></param>
        /// <returns></returns>
        public string xmlAutorizacaoFinal(string xXml, string xIdCodSegurancaContribuinte, string xCodSegurancaContribuinte, string xEnderecoConsultaQRCodeNFCe, string xEnderecoConsultaDanfe, int xVersaoQrCode)
        {
            // Only documents containing the exact text <mod>65</mod> get the supplementary block.
            // Anything else, including a mod element written with whitespace or a namespace
            // prefix, is returned unchanged. This method leaves RetNumero and RetTexto untouched
            // and lets parsing or lookup exceptions propagate.
            if (xXml.IndexOf("<mod>65</mod>") < 0)
            {
                return xXml;
            }

            // Lookups are namespace-qualified: infNFe and its children use the fiscal namespace,
            // and Signature with its descendants uses the XML-DSig namespace. Both infNFe and
            // Signature must be direct children of the parsed root.
            XNamespace xmlns = XNamespace.Get("http://www.portalfiscal.inf.br/nfe");
            XNamespace ds = XNamespace.Get("http://www.w3.org/2000/09/xmldsig#");

            var xmlNFCe = XElement.Parse(xXml);
            string retQRCode = "";
            string urlChave = "";

            // versao chooses the payload format. xVersaoQrCode only matters when versao is not
            // 3.10.
            string versao = xmlNFCe.Element(xmlns + "infNFe").Attribute("versao").Value;

            if (versao.Equals("3.10"))
            {
                string cDest;
                try
                {
                    // cDest carries the recipient's CNPJ if dest has one and otherwise its CPF. A
                    // dest with neither makes Element return null, and the .Value call throws into
                    // the catch, which leaves cDest empty instead of aborting.
                    if (xmlNFCe.Element(xmlns + "infNFe").Descendants(xmlns + "dest").Any())
                    {
                        if (xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "dest").Descendants(xmlns + "CNPJ").Any())
                        {
                            cDest = "&cDest=" + Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "dest").Element(xmlns + "CNPJ").Value);
                        }
                        else
                        {
                            cDest = "&cDest=" + Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "dest").Element(xmlns + "CPF").Value);
                        }
                    }
                    else
                    {
                        cDest = string.Empty;
                    }
                }
                catch
                {
                    cDest = string.Empty;
                }

                // The 3.10 content is a query string built from these parts: the key (Id minus its
                // three-character prefix), nVersao fixed at 100, tpAmb, the optional cDest, dhEmi
                // and the signature digest both passed through Converte.CHex, vNF and vICMS as
                // written, and the token id through Converte.CString with length 6. A missing ide,
                // total or Signature element throws here.
                string conteudoHash310 = "chNFe=" +
                              Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(xmlns + "infNFe").Attribute("Id").Value).Substring(3) +
                              "&nVersao=100" +
                              "&tpAmb=" + Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpAmb").Value) +
                              cDest +
                              "&dhEmi=" + Zenlenex_Framework.Util.Converte.CHex(Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "dhEmi").Value)) +
                              "&vNF=" + xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "total").Element(xmlns + "ICMSTot").Element(xmlns + "vNF").Value +
                              "&vICMS=" + xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "total").Element(xmlns + "ICMSTot").Element(xmlns + "vICMS").Value +
                              "&digVal=" + Zenlenex_Framework.Util.Converte.CHex(Zenlenex_Framework.Util.Converte.CString(xmlNFCe.Element(ds + "Signature").Element(ds + "SignedInfo").Element(ds + "Reference").Element(ds + "DigestValue").Value)) +
                              "&cIdToken=" + Zenlenex_Framework.Util.Converte.CString(xIdCodSegurancaContribuinte, 6);

                // The query string plus the security code is hashed with GerarHashSHA1 and
                // appended as cHashQRCode. A '?' is inserted only when the address does not
                // already end with one. An empty address makes Substring(-1) throw. This branch
                // never sets urlChave.
                retQRCode = xEnderecoConsultaQRCodeNFCe + (xEnderecoConsultaQRCodeNFCe.Substring(xEnderecoConsultaQRCodeNFCe.Length - 1) == "?" ? "" : "?") + conteudoHash310 + "&cHashQRCode=" + Zenlenex_Framework.Util.Criptografia.GerarHashSHA1(conteudoHash310 + xCodSegurancaContribuinte);
            }
            else if (xVersaoQrCode == 2)
            {
                string conteudoHash2;

                // The version 2 payload is pipe-separated. With tpEmis 9 it carries the key, 2,
                // tpAmb, the two-digit day of dhEmi (the 5th gives '05'), vNF, the CHex-converted
                // digest and the token id. With any other tpEmis it carries only the key, 2, tpAmb
                // and the token id.
                if (xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpEmis").Value == "9")
                {
                    conteudoHash2 =
                          xmlNFCe.Element(xmlns + "infNFe").Attribute("Id").Value.Substring(3) + "|" +
                          "2" + "|" +
                          xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpAmb").Value + "|" +
                          Zenlenex_Framework.Util.Converte.CDateElement(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "dhEmi")).Day.ToString("00") + "|" +
                          xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "total").Element(xmlns + "ICMSTot").Element(xmlns + "vNF").Value + "|" +
                          Zenlenex_Framework.Util.Converte.CHex(xmlNFCe.Element(ds + "Signature").Element(ds + "SignedInfo").Element(ds + "Reference").Element(ds + "DigestValue").Value) + "|" +
                          Zenlenex_Framework.Util.Converte.CInt(xIdCodSegurancaContribuinte).ToString();
                }
                else
                {
                    conteudoHash2 =
                          xmlNFCe.Element(xmlns + "infNFe").Attribute("Id").Value.Substring(3) + "|" +
                          "2" + "|" +
                          xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpAmb").Value + "|" +
                          Zenlenex_Framework.Util.Converte.CInt(xIdCodSegurancaContribuinte).ToString();
                }

                // The hash of the payload plus the security code is upper-cased and added after
                // one more pipe, so p reads key|2|tpAmb|…|token|HASH. urlChave is taken from the
                // DANFE query address.
                retQRCode = xEnderecoConsultaQRCodeNFCe + (xEnderecoConsultaQRCodeNFCe.Substring(xEnderecoConsultaQRCodeNFCe.Length - 1) == "?" ? "" : "?") + "p=" + conteudoHash2 + "|" + Zenlenex_Framework.Util.Criptografia.GerarHashSHA1(conteudoHash2 + xCodSegurancaContribuinte).ToUpper();
                urlChave = xEnderecoConsultaDanfe;
            }
            else
            {
                // This branch is reached for every xVersaoQrCode other than 2 when versao is not
                // 3.10, so 0, 1 and 3 all produce the version 3 payload.
                string conteudoQRCode3;

                if (xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpEmis").Value == "9")
                {
                    // This is the version 3 payload: the same fields as version 2 but tagged "3",
                    // with no token id and no hash appended.
                    conteudoQRCode3 = xmlNFCe.Element(xmlns + "infNFe").Attribute("Id").Value.Substring(3) + "|" +
                              "3" + "|" +
                              xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpAmb").Value + "|" +
                              Zenlenex_Framework.Util.Converte.CDateElement(xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "dhEmi")).Day.ToString("00") + "|" +
                              xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "total").Element(xmlns + "ICMSTot").Element(xmlns + "vNF").Value + "|" +
                              Zenlenex_Framework.Util.Converte.CHex(xmlNFCe.Element(ds + "Signature").Element(ds + "SignedInfo").Element(ds + "Reference").Element(ds + "DigestValue").Value);
                }
                else
                {
                    // Outside tpEmis 9 the payload is just the key, 3 and tpAmb.
                    conteudoQRCode3 = xmlNFCe.Element(xmlns + "infNFe").Attribute("Id").Value.Substring(3) + "|" +
                              "3" + "|" +
                              xmlNFCe.Element(xmlns + "infNFe").Element(xmlns + "ide").Element(xmlns + "tpAmb").Value;
                }

                // No hash is computed, so neither the security code nor the token id is used in
                // this branch. The '?' rule is the same as in the other branches.
                retQRCode = xEnderecoConsultaQRCodeNFCe + (xEnderecoConsultaQRCodeNFCe.Substring(xEnderecoConsultaQRCodeNFCe.Length - 1) == "?" ? "" : "?") + "p=" + conteudoQRCode3;
                urlChave = xEnderecoConsultaDanfe;
            }

            // infNFeSupl holds a qrCode child and, when an address is set, urlChave after it.
            var infNFeSupl = new XElement(xmlns + "infNFeSupl");
            infNFeSupl.Add(new XElement(xmlns + "qrCode"));

            // Only xVersaoQrCode exactly 3 writes the address as ordinary text, which XElement
            // escapes on output (& becomes &amp;). Every other value wraps it in CDATA, including
            // the 3.10 branch when the version argument is not 3.
            if (xVersaoQrCode == 3)
            {
                infNFeSupl.Element(xmlns + "qrCode").Add(retQRCode);
            }
            else
            {
                infNFeSupl.Element(xmlns + "qrCode").Add(new XCData(retQRCode));
            }

            // urlChave stays empty in the 3.10 branch, and blank DANFE addresses are skipped, so
            // the element appears only for version 2 or 3 payloads with a non-blank address.
            if (!String.IsNullOrWhiteSpace(urlChave))
            {
                infNFeSupl.Add(new XElement(xmlns + "urlChave", urlChave));
            }

            // Placing infNFeSupl directly before Signature puts it after infNFe. Without a
            // Signature element, Element returns null and this call throws, which is another
            // reason the document must already be signed.
            xmlNFCe.Element(ds + "Signature").AddBeforeSelf(infNFeSupl);

            // DisableFormatting writes the XML without added indentation, and XElement.ToString
            // emits no XML declaration. The result can therefore be embedded directly by
            // xmlLoteAutorizacao.
            return xmlNFCe.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Registra a Nota Fiscal
        /// </summary>
        /// <param name="xArquivo">Arquivo Xml</param>
        /// <param name="xIdLote">Id lote usado na requisição</param>
        /// <param name="xIndSinc">Indica se é síncrono ou não</param>
        /// <returns></returns>
        public string xmlLoteAutorizacao(string xArquivo, int xIdLote, int xIndSinc = 0)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            // Wraps a single document in enviNFe, with no declaration of its own. xArquivo is
            // appended verbatim, so it must not begin with an XML declaration.
            StringBuilder lSbLoteAutorizacao = new StringBuilder();
            lSbLoteAutorizacao.Append("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">");
            // idLote is zero-padded to twelve digits, so 1 becomes 000000000001.
            lSbLoteAutorizacao.AppendFormat("<idLote>{0}</idLote>", string.Format("{0:D12}", xIdLote));
            lSbLoteAutorizacao.AppendFormat("<indSinc>{0}</indSinc>", xIndSinc);
            lSbLoteAutorizacao.Append(xArquivo);
            lSbLoteAutorizacao.Append("</enviNFe>");
            return lSbLoteAutorizacao.ToString();
        }

        /// <summary>
        /// Registra evento de uma Nota Fiscal
        /// </summary>
        /// <param name="xArquivo">Arquivo Xml</param>
        /// <returns></returns>
        public string xmlLoteEvento(string xArquivo)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            // Wraps the signed event in envEvento with a fixed idLote of 1. xArquivo fills the {0}
            // placeholder as passed, and no declaration is added.
            return string.Format("<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\"><idLote>1</idLote>{0}</envEvento>", xArquivo);
        }

        /// <summary>
        /// Lista o Tipo de Processo
        /// </summary>
        public enum TpProcesso
        {
            /// <summary>
            /// Member values are implicit, starting at 0. The two static helpers below switch on
            /// these members. EnviaDPEC has a case in neither, so it gets no signing tag and the
            /// default validation.
            /// </summary>
            Autorizacao,
            RetAutorizacao,
            Consulta,
            Inutilizacao,
            Cancelamento,
            CCe,
            ConsultaStatus,
            ConsultaCadastro,
            Manifesto,
            EnviaDPEC
        }

        /// <summary>
        /// Tipo de Manifestação do Destinatario
        /// </summary>
        public enum tpManifestacao
        {
            /// <summary>
            /// Each value is an event code that xmlEventoManifestacao uses verbatim in the Id and
            /// in tpEvento. Each name becomes descEvento with underscores replaced by spaces, so
            /// both the numbers and the spelling are part of the generated XML.
            /// </summary>
            Confirmacao_da_Operacao = 210200,
            Ciencia_da_Operacao = 210210,
            Desconhecimento_da_Operacao = 210220,
            Operacao_nao_Realizada = 210240
        }

        /// <summary>
        /// Seleciona a Tag que será assinada, caso não ocorra a assinatura retorna vazio
        /// </summary>
        /// <param name="xTpProcesso">Tipo de Processo que será assinado</param>
        /// <returns>Das Tags Possíveis somente irá retornar a que pode ser Assinada</returns>
        internal static string Ret_TagAssinatura(TpProcesso xTpProcesso)
        {
            // Only NFe authorisation, voiding and the three events are signed. For any other process
            // an empty tag is returned, and callers take that to mean no signing.
            switch (xTpProcesso)
            {
                // Each returned name is the element written by the matching builder: infNFe by
                // xmlAutorizacao, infInut by xmlInutilizacao, and infEvento by the three event
                // builders.
                case TpProcesso.Autorizacao:
                    return "infNFe";
                case TpProcesso.Inutilizacao:
                    return "infInut";
                case TpProcesso.Cancelamento:
                case TpProcesso.CCe:
                case TpProcesso.Manifesto:
                    return "infEvento";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Retorna o tipo de validação de acordo com o processo enviado, caso algum campo da tabela não seja informado utilizar o valor abaixo para chamada no metodo
        /// ValidaXml.ValidaArqXML(ValidaXml.tpValida.Inutlizacao, Arquivos.Ret_SchemaValidacao(tpProcesso), Arquivo, out lMensagemErro)
        /// </summary>
        /// <param name="xTpProcesso">Tipo de processo selecionado</param>
        /// <returns>Erro ou caso informado retorna o tipo que irá ser analisado para geração do xml</returns>
        internal static ValidaXml.tpValida Ret_SchemaValidacao(TpProcesso xTpProcesso)
        {
            // Any process not listed, including ConsultaCadastro, falls back to batch-schema
            // validation.
            switch (xTpProcesso)
            {
                // The returned kind is passed, with the schema setting, as the first argument of
                // ValidaXml.ValidaArqXML. Both Registro_AssinaValidaXML overloads call this for
                // every process except Autorizacao, which they validate directly.
                case TpProcesso.Autorizacao:
                    return ValidaXml.tpValida.Lote;
                case TpProcesso.RetAutorizacao:
                    return ValidaXml.tpValida.Recibo;
                case TpProcesso.Consulta:
                    return ValidaXml.tpValida.Consulta;
                case TpProcesso.Inutilizacao:
                    return ValidaXml.tpValida.Inutlizacao;
                case TpProcesso.Cancelamento:
                    return ValidaXml.tpValida.EventoCancelamento;
                case TpProcesso.CCe:
                    return ValidaXml.tpValida.EventoCCe;
                case TpProcesso.ConsultaStatus:
                    return ValidaXml.tpValida.ConsultaStatus;
                case TpProcesso.Manifesto:
                    return ValidaXml.tpValida.Manifestacao;
                default:
                    return ValidaXml.tpValida.Lote;
            }
        }

        /// <summary>
        /// Signs, completes and validates one document for sending, taking any missing settings
        /// from the configuration element. It reports every failure by throwing; it returns the
        /// document ready to send, wrapped in enviNFe or envEvento where applicable.
        /// </summary>
        public static string Registro_AssinaValidaXML(TpProcesso xTpProcesso, 
            string xCertificado, 
            XElement xXmlParametrosConfiguracao, 
            string xXmlNota, 
            ref X509Certificate2 xCertSelecionado, 
            int xIndSinc = 0)
        {
            string Retorna;
            try
            {
                string lTag = Ret_TagAssinatura(xTpProcesso);
                bool lValidaArq = true;

                // A blank certificate argument switches to the certificate held in the lojaConfig
                // entry with cod 120. It also turns off every schema check in this call. With a
                // null configuration the certificate stays null.
                if (string.IsNullOrWhiteSpace(xCertificado))
                {
                    lValidaArq = false;
                    // Every lojaConfig element must carry a cod attribute; otherwise reading
                    // Attribute("cod").Value throws inside the lookup.
                    xCertificado = xXmlParametrosConfiguracao?.Element("retParametros").Descendants("lojaConfig").ToList().FirstOrDefault(x => x.Attribute("cod").Value == "120")?.Attribute("vConfig").Value;
                }

                string lRetorna = xXmlNota;
                // The signing tag chooses the path. A non-empty tag makes ZenlenexXml.AssinarXML
                // sign that element and possibly set xCertSelecionado through ref. An empty tag
                // only loads a certificate, and only when the caller did not supply one.
                if (!string.IsNullOrEmpty(lTag))
                {
                    ZenlenexXml ZenlenexXml = new ZenlenexXml();
                    lRetorna = ZenlenexXml.AssinarXML(lRetorna, xCertificado, lTag, ref xCertSelecionado);
                    // A status of 1 or an empty result from the signer aborts with the signer's
                    // message, which the general catch below then wraps again.
                    if (ZenlenexXml.RetNumero == 1 || string.IsNullOrEmpty(lRetorna))
                    {
                        throw new Exception(ZenlenexXml.RetTexto);
                    }
                }
                else if (!String.IsNullOrWhiteSpace(xCertificado) && xCertSelecionado == null)
                {
                    xCertSelecionado = new Certificado().RetornarCertificado(xCertificado);
                }

                // Whichever path ran, a missing certificate ends here with
                // CertificadoNotFoundException, which the catch rethrows unchanged.
                if (xCertSelecionado == null)
                {
                    throw new CertificadoNotFoundException();
                }

                XElement lResultadoValidacao = null;
                // A fresh instance runs the builders. This method never reads that instance's
                // RetNumero or RetTexto.
                Arquivos FuncXml = new Arquivos();

                // The schema setting comes from a schema child of the configuration. A null
                // configuration or an empty value becomes 'ND'. A configuration that has no schema
                // element throws on .Value, because ?. only guards the configuration itself.
                string lSchema = xXmlParametrosConfiguracao?.Element("schema").Value;

                lSchema = string.IsNullOrEmpty(lSchema) ? "ND" : lSchema;
                switch (xTpProcesso)
                {
                    case TpProcesso.Autorizacao:
                        // Logging is switched on at every call before anything is written. The
                        // full signed document is logged further down.
                        Log.HabilitarLog = true;
                        Log.SalvarLogDia("Processo", "Inicio de autorizacao");
                        string enderecoConsultaQRCodeNFCe = null;
                        string enderecoConsultaDanfe = null;
                        string idCodSegurancaContribuinte = null;
                        string codSegurancaContribuinte = null;
                        int versaoQrCode = 2;
                        if (xXmlParametrosConfiguracao != null)
                        {
                            // Each QR code setting is the first lojaConfig with the given cod. 516
                            // supplies the QR code address, 517 the DANFE query address, 518 the
                            // token id, 519 the security code and 548 the QR code version. The
                            // version defaults to 2 when the entry is missing or converts to null.
                            enderecoConsultaQRCodeNFCe = xXmlParametrosConfiguracao.Element("retParametros").Descendants("lojaConfig").FirstOrDefault(x => x.Attribute("cod").Value == "516")?.Attribute("vConfig").Value;
                            enderecoConsultaDanfe = xXmlParametrosConfiguracao.Element("retParametros").Descendants("lojaConfig").FirstOrDefault(x => x.Attribute("cod").Value == "517")?.Attribute("vConfig").Value;
                            idCodSegurancaContribuinte = xXmlParametrosConfiguracao.Element("retParametros").Descendants("lojaConfig").FirstOrDefault(x => x.Attribute("cod").Value == "518")?.Attribute("vConfig").Value;
                            codSegurancaContribuinte = xXmlParametrosConfiguracao.Element("retParametros").Descendants("lojaConfig").FirstOrDefault(x => x.Attribute("cod").Value == "519")?.Attribute("vConfig").Value;
                            versaoQrCode = xXmlParametrosConfiguracao.Element("retParametros").Descendants("lojaConfig").FirstOrDefault(x => x.Attribute("cod").Value == "548")?.Attribute("vConfig").Value.ToIntNullable() ?? 2;
                        }
                        // QR code completion must follow signing because it reads the signature
                        // digest. For any model other than 65 it returns the document unchanged.
                        lRetorna = FuncXml.xmlAutorizacaoFinal(lRetorna, idCodSegurancaContribuinte, codSegurancaContribuinte, enderecoConsultaQRCodeNFCe, enderecoConsultaDanfe, versaoQrCode);
                        if (lValidaArq)
                        {
                            // The completed note is checked against the NFe schema before
                            // wrapping, and the enviNFe batch is then checked against the Lote
                            // schema. Either failure throws ValidacaoSchemaException carrying the
                            // validator's result.
                            if (!ValidaXml.ValidaArqXML(ValidaXml.tpValida.NFe, lSchema, lRetorna, out lResultadoValidacao))
                            {
                                throw new ValidacaoSchemaException(lResultadoValidacao);
                            }
                        }
                        Log.SalvarLogDia("Processo", "XML assinado: " + lRetorna);
                        // The batch id passed here is always 1.
                        lRetorna = FuncXml.xmlLoteAutorizacao(lRetorna, 1, xIndSinc);
                        Log.SalvarLogDia("Processo", "XML lote autorizacao: " + lRetorna);
                        if (lValidaArq)
                        {
                            if (!ValidaXml.ValidaArqXML(ValidaXml.tpValida.Lote, lSchema, lRetorna, out lResultadoValidacao))
                            {
                                throw new ValidacaoSchemaException(lResultadoValidacao);
                            }
                        }
                        break;
                    default:
                        Log.HabilitarLog = true;
                        Log.SalvarLogDia("Processo", "Inicio diferente de autorizacao");
                        switch (xTpProcesso)
                        {
                            case TpProcesso.Cancelamento:
                                // Only cancellation, correction-letter and manifestation events are
                                // wrapped in envEvento. Other processes are validated exactly as built.
                                lRetorna = FuncXml.xmlLoteEvento(lRetorna);
                                Log.SalvarLogDia("Processo", "TpProcesso: Cancelamento");
                                Log.SalvarLogDia("Processo", "XML lote evento: " + lRetorna);
                                break;
                            case TpProcesso.CCe:
                            case TpProcesso.Manifesto:
                                lRetorna = FuncXml.xmlLoteEvento(lRetorna);
                                Log.SalvarLogDia("Processo", "TpProcesso: " + xTpProcesso);
                                Log.SalvarLogDia("Processo", "XML lote evento: " + lRetorna);
                                break;
                            default:
                                // This branch logs through SalvarLog, while every other branch
                                // uses SalvarLogDia.
                                Log.SalvarLog("Processo", "TpProcesso: Default");
                                Log.SalvarLog("Processo", "Xml assinado: " + lRetorna);
                                break;
                        }

                        // Validation uses the kind chosen by Ret_SchemaValidacao and runs after
                        // any envEvento wrapping, so the event schemas see the whole batch.
                        if (lValidaArq)
                        {
                            Log.SalvarLogDia("Processo", "Validando Schema");
                            if (!ValidaXml.ValidaArqXML(Ret_SchemaValidacao(xTpProcesso), lSchema, lRetorna, out lResultadoValidacao))
                            {
                                throw new ValidacaoSchemaException(lResultadoValidacao);
                            }
                        }
                        break;
                }

                Retorna = lRetorna;
            }
            catch (CertificadoNotFoundException)
            {
                throw;
            }
            catch (ValidacaoSchemaException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao Assinar o Arquivo XML. Detalhe:" + ex.Message);
            }
            return Retorna;
        }

        /// <summary>
        /// Runs the same pipeline with the settings passed as arguments. A blank certificate throws
        /// at once instead of falling back, xValidaSchema alone controls the schema checks, nothing
        /// is logged, and exceptions propagate with their own types because there is no try block.
        /// </summary>
        public static string Registro_AssinaValidaXML(TpProcesso xTpProcesso, string xCertificado, string xSchema, string xEnderecoConsultaQRCodeNFCe, string xEnderecoConsultaDanfe, string xIdCodSegurancaContribuinte, string xCodSegurancaContribuinte, string xXmlNota, ref X509Certificate2 xCertSelecionado, int xVersaoQrCode, int xIndSinc = 0, bool xValidaSchema = true)
        {
            string lTag = Ret_TagAssinatura(xTpProcesso);
            string lRetorna = xXmlNota;
            if (string.IsNullOrWhiteSpace(xCertificado))
            {
                throw new Exception("O Certificado não foi Informado");
            }
            ZenlenexXml ZenlenexXml;
            if (!string.IsNullOrEmpty(lTag))
            {
                ZenlenexXml = new ZenlenexXml();
                lRetorna = ZenlenexXml.AssinarXML(xXmlNota, xCertificado, lTag, ref xCertSelecionado);
                if (ZenlenexXml.RetNumero == 1 || string.IsNullOrEmpty(lRetorna))
                {
                    throw new Exception(ZenlenexXml.RetTexto);
                }
            }
            else if (!String.IsNullOrWhiteSpace(xCertificado) && xCertSelecionado == null)
            {
                xCertSelecionado = new Certificado().RetornarCertificado(xCertificado);
            }

            if (xCertSelecionado == null)
            {
                throw new CertificadoNotFoundException();
            }

            XElement lResultadoValidacao = null;
            Arquivos FuncXml = new Arquivos();

            // An empty schema setting becomes 'ND', as in the configuration overload.
            xSchema = string.IsNullOrEmpty(xSchema) ? "ND" : xSchema;
            switch (xTpProcesso)
            {
                case TpProcesso.Autorizacao:
                    // xVersaoQrCode has no default in this overload, and it decides which QR code
                    // payload xmlAutorizacaoFinal builds.
                    lRetorna = FuncXml.xmlAutorizacaoFinal(lRetorna, xIdCodSegurancaContribuinte, xCodSegurancaContribuinte, xEnderecoConsultaQRCodeNFCe, xEnderecoConsultaDanfe, xVersaoQrCode);
                    if (xValidaSchema)
                    {
                        if (!ValidaXml.ValidaArqXML(ValidaXml.tpValida.NFe, xSchema, lRetorna, out lResultadoValidacao))
                        {
                            throw new ValidacaoSchemaException(lResultadoValidacao);
                        }
                    }
                    lRetorna = FuncXml.xmlLoteAutorizacao(lRetorna, 1, xIndSinc);
                    if (xValidaSchema)
                    {
                        if (!ValidaXml.ValidaArqXML(ValidaXml.tpValida.Lote, xSchema, lRetorna, out lResultadoValidacao))
                        {
                            throw new ValidacaoSchemaException(lResultadoValidacao);
                        }
                    }
                    break;
                default:
                    // As in the configuration overload, only the three event processes get the
                    // envEvento wrapper. Inutilizacao, the queries and the rest are validated
                    // exactly as built.
                    switch (xTpProcesso)
                    {
                        case TpProcesso.Cancelamento:
                            lRetorna = FuncXml.xmlLoteEvento(lRetorna);
                            break;
                        case TpProcesso.CCe:
                        case TpProcesso.Manifesto:
                            lRetorna = FuncXml.xmlLoteEvento(lRetorna);
                            break;
                    }
                    if (xValidaSchema)
                    {
                        if (!ValidaXml.ValidaArqXML(Ret_SchemaValidacao(xTpProcesso), xSchema, lRetorna, out lResultadoValidacao))
                        {
                            throw new ValidacaoSchemaException(lResultadoValidacao);
                        }
                    }

                    break;
            }

            return lRetorna;
        }

        /// <summary>
        /// Monta o XML de Consulta Cadastro de Contribuinte
        /// </summary>
        /// <param name="xUF"></param>
        /// <param name="xDoc"></param>
        /// <returns>Xml Consulta Cadastro</returns>
        public string xmlCadastro(string xUF, string xDoc)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            // Null or empty is rejected before normalization. This check and the length check
            // below run outside the try, and both report through RetNumero without building
            // anything.
            if (string.IsNullOrEmpty(xDoc))
            {
                RetNumero = 1;
                RetTexto = "Informe um documento valido.";
                return string.Empty;
            }

            // The event builders strip only four punctuation characters; this method normalizes
            // with ToAlphaNumericString before checking the length.
            xDoc = xDoc.ToAlphaNumericString();

            string lDoc = string.Empty;
            int lDocLength = xDoc.Length;

            // 14 characters become CNPJ and 11 become CPF. Any other length fails, with the
            // normalized value appended to the message.
            switch (lDocLength)
            {
                case 14:
                    lDoc = "<CNPJ>" + xDoc + "</CNPJ>";
                    break;
                case 11:
                    lDoc = "<CPF>" + xDoc + "</CPF>";
                    break;
                default:
                    RetNumero = 1;
                    RetTexto = "Informe um documento valido." + xDoc;
                    return string.Empty;
            }
            try
            {
                // xUF is inserted as passed, without validation or escaping. ConsCad uses versao
                // 2.00 and carries no tpAmb element.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsCad xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.00\"><infCons><xServ>CONS-CAD</xServ><UF>" + xUF + "</UF>" + lDoc + "</infCons></ConsCad>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml Consulta Cadastro. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }
    }
}
