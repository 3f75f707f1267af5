/*
 * Converts a pipe-delimited invoice text layout into NFe XML, and builds the other request
 * documents the class offers: batch wrapping, status, situation and receipt queries, number
 * voiding, registry lookup, correction, cancellation and manifestation events, the
 * processed-invoice file and distribution queries. The text path reads records into helper objects
 * and DataTables, runs their Gerar methods, and hands the tables to the Tabelas fragment builders
 * inside the NFe envelope. The class is exposed to COM with an AutoDual interface. Most methods
 * report through the shared RetNumero (0 or 1) and RetTexto pair and return an empty string
 * instead of throwing, so callers must read both after each call on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Data;
using System.Security;

using static FenmeVex.v310.Esquema.PL008d.Estrutura;
using Zenlenex_Framework.Util;



namespace FenmeVex.v310.Esquema.PL008d
{
    /// <summary>
    /// Classe para criar os arquivos xml da NFe
    /// </summary>
    [System.Runtime.InteropServices.ProgId("FenmeVex.v310.Esquema.PL008d.Arquivos")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Arquivos
    {
        /// <summary>
        /// Retorno da Geração do Xml 0=OK 1=Erro
        /// </summary>
        public int RetNumero { get; set; }
        /// <summary>
        /// Texto de Erro
        /// </summary>
        public string RetTexto { get; set; }

        /// <summary>
        /// Cria o Xml da Nota Fiscal e Salva em String
        /// </summary>
        /// <param name="xArquivoTextoNFe">Layout da Nota Fiscal</param>
        /// <returns>Xml da Nota Fiscal</returns>
        public string xmlAutorizacao(string xArquivoTextoNFe)
        {
            // The whole conversion, from the split to the final XML, runs inside this one try. Any
            // throw ends in the catch below and turns the whole result into an empty string. That
            // includes a helper's RetNumero check, an unsupported group, or a malformed line
            // indexed beyond its length.
            try
            {
                // The status is set to success up front, and only the catch overwrites it here. On
                // a successful run, the second xmlAutorizacao overload resets RetTexto and finally
                // stores the complete XML in it, so this success message never reaches the caller.
                RetNumero = 0;
                RetTexto = "Nota gerada com sucesso.";

                // Lendo a suposta nota linha a linha, passando caractere de quebra e linha como separador
                string[] linhasNota = xArquivoTextoNFe.Split(new[] { "\r\n", "\n", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // Variavel para Verificar se S suposta Nota é realmente uma nota
                bool layoutValido = false;
                // Variáveis de Classe Multi-Chamada
                var classeIde = new Ide();
                // The header-level objects live for the whole parse and are filled field by field
                // as their records appear. These are the emitter, recipient, totals, transport,
                // billing, additional info, export and purchase objects. A later record with the
                // same code overwrites what an earlier one set, because none of these is recreated
                // inside the loop.
                var classeEmit = new Emit();
                var classeDest = new Dest();
                var classeAutXml = new AutXml();
                // The flush check in the loop treats a Det_idProd equal to Guid.Empty as "no item
                // started yet". Every H record replaces this instance with a new Det and gives it
                // a fresh Guid, so from the first H on, the check sees a started item.
                var classeDet = new Det();
                var classeTotal = new Total();
                var classeTransp = new Transp();
                var classeVol = new Vol();
                var classeCobr = new Cobr();
                // classeDup, classeVol and classePag are never replaced. Each of their records
                // overwrites some fields on the same instance and then appends it, so a field
                // missing from a shorter later record keeps the value from the previous record.
                var classeDup = new Dup();
                var classeInfAdic = new InfAdic();
                // classeNFRef, classeAutXml, classeDetExport and the other per-record objects are
                // created here only so the variables exist. The switch assigns a new instance to
                // each of them whenever a record that opens such a group arrives.
                var classeNFRef = new NFRef();
                var classeDI = new DI();
                var classeAdi = new Adi();
                var classeDetExport = new DetExport();
                var classePag = new Pag();
                var classeCard = new Card();
                var classeExporta = new Exporta();
                var classeCompra = new Compra();
                // Each Tab* call supplies the DataTable that the matching Gerar* call appends to
                // during the loop. These tables collect the repeating groups and are passed
                // unchanged to the second overload. The single-occurrence groups get their tables
                // only after the loop, from Gerar calls that return a new table.
                DataTable TabDet = classeDet.TabDet();
                DataTable TabAutXml = classeAutXml.TabAutXml();
                DataTable TabDup = classeDup.TabDup();
                DataTable TabVol = classeVol.TabVol();
                DataTable TabNFRef = classeNFRef.TabNFRef();
                DataTable TabDI = classeDI.TabDI();
                DataTable TabAdi = classeAdi.TabAdi();
                DataTable TabDetExport = classeDetExport.TabDetExport();
                DataTable TabPag = classePag.TabPag();
                DataTable TabCard = classeCard.TabCard();

                // Records are processed strictly in file order, and several cases depend on that.
                // Item-level records write into whichever Det the last H created. BA13 and BA14
                // finish the reference that a preceding BA10 started. I52 completes the export
                // group opened by I50, and I18 and I50 take the id of the item above them.
                for (int i = 0; i < linhasNota.Length; i++)
                {
                    // Dividindo a linha atual, passanso o caractere separador "|"
                    var dadosLinha = linhasNota[i].Split('|');

                    // Verificando se a linha atual inicia um novo produto ou os totais e se foi carregado algum produto anteriormente
                    if ((dadosLinha[0] == "H" && classeDet.Det_idProd != Guid.Empty) || dadosLinha[0] == "W")
                    {
                        // Salvar item anterior
                        classeDet.GerarDet(TabDet);
                        // GerarDet has just written the outgoing item into TabDet. The flush runs
                        // before the switch, so the item is saved before the H case replaces
                        // classeDet; in the reverse order the previous item would be lost. It
                        // fires on H only once an item exists, and on every bare W record, which
                        // is how the last item gets stored. An item not followed by H or W never
                        // reaches TabDet.
                        if (classeDet.RetNumero == 1)
                        {
                            // Throwing here hands the helper's RetTexto to the outer catch, which
                            // prefixes it and empties the result. Every RetNumero == 1 check after
                            // a Gerar call in this method works the same way.
                            throw new Exception(classeDet.RetTexto);
                        }
                    }

                    // The switch is on the first pipe field, and Split always yields at least one
                    // element, so this index is safe even for a line without separators. Blank
                    // lines never get here because the split removed empty entries. A code that
                    // matches no case falls through silently, so misspelled record names are
                    // ignored rather than reported. The bare W record has no case and only
                    // triggers the item flush above.
                    switch (dadosLinha[0])
                    {
                        case "A": // AREA DAS INFORMAÇÕES DE IDENTIFICAÇÃO DA NF-e
                            // The A record reads fields 1 and 2 without a Length check. An A line
                            // with fewer than three fields therefore throws
                            // IndexOutOfRangeException and fails the whole conversion.
                            classeIde.Ide_Versao = dadosLinha[1];
                            // Replace removes every occurrence of "NFe", so a key given with that
                            // prefix is stored as the bare key. The second overload writes the
                            // prefix back when it builds the Id attribute.
                            classeIde.Ide_Id = dadosLinha[2].Replace("NFe", "");
                            break;
                        case "B": // Dados de Identificação da NF-e
                            // From here on, each field is read only if the line is long enough. A
                            // B line may end early and leave the remaining Ide properties at
                            // whatever they already held.
                            if (dadosLinha.Length > 1) { classeIde.Ide_cUf = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeIde.Ide_cNf = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeIde.Ide_natOp = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeIde.Ide_indPag = Converte.CInt(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeIde.Ide_mod = Converte.CString(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeIde.Ide_serie = Converte.CInt(dadosLinha[6]); }
                            if (dadosLinha.Length > 7) { classeIde.Ide_nnf = Converte.CInt(dadosLinha[7]); }
                            if (dadosLinha.Length > 8) { classeIde.Ide_dhEmi = Converte.CDate(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeIde.Ide_dhSaiEnt = (Converte.CDate(dadosLinha[9])); }
                            if (dadosLinha.Length > 10) { classeIde.Ide_tpNF = Converte.CInt(dadosLinha[10]); }
                            if (dadosLinha.Length > 11) { classeIde.Ide_idDest = Converte.CInt(dadosLinha[11]); }
                            if (dadosLinha.Length > 12) { classeIde.Ide_cMunFG = Converte.CInt(dadosLinha[12]); }
                            if (dadosLinha.Length > 13) { classeIde.Ide_tpImp = Converte.CInt(dadosLinha[13]); }
                            if (dadosLinha.Length > 14) { classeIde.Ide_tpEmis = Converte.CInt(dadosLinha[14]); }
                            if (dadosLinha.Length > 15) { classeIde.Ide_cDV = Converte.CInt(dadosLinha[15]); }
                            if (dadosLinha.Length > 16) { classeIde.Ide_tpAmb = Converte.CInt(dadosLinha[16]); }
                            if (dadosLinha.Length > 17) { classeIde.Ide_finNfe = Converte.CInt(dadosLinha[17]); }
                            if (dadosLinha.Length > 18) { classeIde.Ide_indFinal = Converte.CInt(dadosLinha[18]); }
                            if (dadosLinha.Length > 19) { classeIde.Ide_indPres = Converte.CInt(dadosLinha[19]); }
                            // Position 20 is never read. verProc comes from field 21 and dhCont
                            // and xJust from 22 and 23, so the layout must keep a placeholder at
                            // position 20 for these to line up.
                            if (dadosLinha.Length > 21) { classeIde.Ide_verProc = Converte.CString(dadosLinha[21]); }
                            // dhCont goes through CDateNullable, while dhEmi and dhSaiEnt above
                            // use CDate.
                            if (dadosLinha.Length > 22) { classeIde.Ide_dhCont = Converte.CDateNullable(dadosLinha[22]); }
                            if (dadosLinha.Length > 23) { classeIde.Ide_xJust = Converte.CString(dadosLinha[23]); }
                            // Only a "B" line marks the input as an invoice.
                            layoutValido = true;
                            break;
                        case "BA02": // Identificação da NF-e referenciada
                            // Each BA02 creates its own NFRef, marks it as an NFe reference and
                            // appends it at once. Several referenced keys therefore produce one
                            // call to GerarNFRef each, with no shared state between them.
                            classeNFRef = new NFRef();
                            classeNFRef.Nfref_tipo = NFRef.TpDoc.NFe;
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_chave = Converte.CString(dadosLinha[1]); }
                            classeNFRef.GerarNFRef(TabNFRef);
                            if (classeNFRef.RetNumero == 1)
                            {
                                throw new Exception(classeNFRef.RetTexto);
                            }
                            break;
                        case "BA03": // Identificação NF Avulsa
                            classeNFRef = new NFRef();
                            // BA03 carries its own document number in field 3, so it is complete
                            // on a single line and is generated immediately.
                            classeNFRef.Nfref_tipo = NFRef.TpDoc.Manual;
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_cUF = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeNFRef.Nfref_AAMM = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeNFRef.Nfref_doc = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeNFRef.Nfref_mod = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeNFRef.Nfref_serie = Converte.CInt(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeNFRef.Nfref_nNF = Converte.CInt(dadosLinha[6]); }
                            classeNFRef.GerarNFRef(TabNFRef);
                            if (classeNFRef.RetNumero == 1)
                            {
                                throw new Exception(classeNFRef.RetTexto);
                            }
                            break;
                        case "BA10": // Documento Fiscal referenciado
                            // BA10 only prepares the reference and does not call GerarNFRef. The
                            // row is written when the following BA13 or BA14 supplies Nfref_doc. A
                            // BA10 with no such follower adds nothing to TabNFRef.
                            classeNFRef = new NFRef();
                            classeNFRef.Nfref_tipo = NFRef.TpDoc.Produtor;
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_cUF = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeNFRef.Nfref_AAMM = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeNFRef.Nfref_IE = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeNFRef.Nfref_mod = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeNFRef.Nfref_serie = Converte.CInt(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeNFRef.Nfref_nNF = Converte.CInt(dadosLinha[6]); }
                            break;
                        case "BA13": // CNPJ do emitente
                        case "BA14": // CNPJ do destinatário
                            // BA13 and BA14 do not create an instance. They complete whichever
                            // NFRef the previous BA record left in classeNFRef by setting its
                            // document field and then appending it. Both codes write the same
                            // property.
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_doc = Converte.CString(dadosLinha[1]); }
                            classeNFRef.GerarNFRef(TabNFRef);
                            if (classeNFRef.RetNumero == 1)
                            {
                                throw new Exception(classeNFRef.RetTexto);
                            }
                            break;
                        case "BA19": // Chave de acesso do CT-e referenciada
                            classeNFRef = new NFRef();
                            classeNFRef.Nfref_tipo = NFRef.TpDoc.CTe;
                            // The CT-e reference, like BA02, needs only the key, so it is
                            // generated on the same line.
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_chave = Converte.CString(dadosLinha[1]); }
                            classeNFRef.GerarNFRef(TabNFRef);
                            if (classeNFRef.RetNumero == 1)
                            {
                                throw new Exception(classeNFRef.RetTexto);
                            }
                            break;
                        case "BA20": // Cupom Fiscal Referenciado
                            classeNFRef = new NFRef();
                            classeNFRef.Nfref_tipo = NFRef.TpDoc.ECF;
                            // The ECF reference takes model, ECF number and COO from fields 1 to
                            // 3, and is also appended immediately.
                            if (dadosLinha.Length > 1) { classeNFRef.Nfref_mod = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeNFRef.Nfref_nECF = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeNFRef.Nfref_nCOO = Converte.CInt(dadosLinha[3]); }
                            classeNFRef.GerarNFRef(TabNFRef);
                            if (classeNFRef.RetNumero == 1)
                            {
                                throw new Exception(classeNFRef.RetTexto);
                            }
                            break;
                        case "C": // Identificação do Emitente da NF-e
                            // Emitter data is spread over C, C02/C02a and C05. These records can
                            // come in any order, because each writes separate properties of the
                            // one classeEmit, which is only turned into a table after the loop.
                            if (dadosLinha.Length > 1) { classeEmit.Emit_xNome = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeEmit.Emit_xFant = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeEmit.Emit_IE = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeEmit.Emit_IEST = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeEmit.Emit_IM = Converte.CString(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeEmit.Emit_CNAE = Converte.CString(dadosLinha[6]); }
                            if (dadosLinha.Length > 7) { classeEmit.Emit_CRT = Converte.CInt(dadosLinha[7]); }
                            break;
                        case "C02":
                        case "C02a":
                            // C02 and C02a both write Emit_CNPJ, so whichever appears last is the
                            // value used.
                            if (dadosLinha.Length > 1) { classeEmit.Emit_CNPJ = Converte.CString(dadosLinha[1]); }
                            break;
                        case "C05":
                            // The address fields follow a fixed order of street, number,
                            // complement, district, city code, city, state, postcode, country
                            // code, country and phone. City code, postcode and country code go
                            // through CInt and the rest through CString.
                            if (dadosLinha.Length > 1) { classeEmit.Emit_xLgr = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeEmit.Emit_nro = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeEmit.Emit_xCpl = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeEmit.Emit_xBairro = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeEmit.Emit_cMun = Converte.CInt(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeEmit.Emit_xMun = Converte.CString(dadosLinha[6]); }
                            if (dadosLinha.Length > 7) { classeEmit.Emit_UF = Converte.CString(dadosLinha[7]); }
                            if (dadosLinha.Length > 8) { classeEmit.Emit_CEP = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeEmit.Emit_cPais = Converte.CInt(dadosLinha[9]); }
                            if (dadosLinha.Length > 10) { classeEmit.Emit_xPais = Converte.CString(dadosLinha[10]); }
                            if (dadosLinha.Length > 11) { classeEmit.Emit_fone = Converte.CString(dadosLinha[11]); }
                            break;
                        case "E": // Identificação do Destinatário da NF-e
                            if (dadosLinha.Length > 1) { classeDest.Dest_xNome = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDest.Dest_indIEDest = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDest.Dest_IE = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDest.Dest_ISUF = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeDest.Dest_IM = Converte.CString(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeDest.Dest_email = Converte.CString(dadosLinha[6]); }
                            // Dest_habilitar is set to true only by an E record. Without an E
                            // line, classeDest keeps its initial state when GerarDest runs after
                            // the loop.
                            classeDest.Dest_habilitar = true;
                            break;
                        case "E02": // CNPJ
                            // E02, E03 and E03a each fill a different identifier property on
                            // classeDest. Each line sets only its own property.
                            if (dadosLinha.Length > 1) { classeDest.Dest_CNPJ = Converte.CString(dadosLinha[1]); }
                            break;
                        case "E03": // CPF
                            if (dadosLinha.Length > 1) { classeDest.Dest_CPF = Converte.CString(dadosLinha[1]); }
                            break;
                        case "E03a": // idEstrangeiro
                            if (dadosLinha.Length > 1) { classeDest.Dest_idEstrangeiro = Converte.CString(dadosLinha[1]); }
                            break;
                        case "E05": // Endereço
                            // The recipient address uses the same eleven-field order as the
                            // emitter's C05 record, so both can be produced by the same writer on
                            // the text side.
                            if (dadosLinha.Length > 1) { classeDest.Dest_xLgr = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDest.Dest_nro = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDest.Dest_xCpl = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDest.Dest_xBairro = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeDest.Dest_cMun = Converte.CInt(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeDest.Dest_xMun = Converte.CString(dadosLinha[6]); }
                            if (dadosLinha.Length > 7) { classeDest.Dest_UF = Converte.CString(dadosLinha[7]); }
                            if (dadosLinha.Length > 8) { classeDest.Dest_CEP = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeDest.Dest_cPais = Converte.CInt(dadosLinha[9]); }
                            if (dadosLinha.Length > 10) { classeDest.Dest_xPais = Converte.CString(dadosLinha[10]); }
                            if (dadosLinha.Length > 11) { classeDest.Dest_fone = Converte.CString(dadosLinha[11]); }
                            break;
                        case "GA02":
                        case "GA03": // Pessoas autorizadas a acessar o XML do DF-e
                            // Each GA02 or GA03 creates a new AutXml with only Aut_doc set, and
                            // appends it at once. Each line results in one GerarAutXml call.
                            classeAutXml = new AutXml();
                            if (dadosLinha.Length > 1) { classeAutXml.Aut_doc = Converte.CString(dadosLinha[1]); }
                            classeAutXml.GerarAutXml(TabAutXml);
                            if (classeAutXml.RetNumero == 1)
                            {
                                throw new Exception(classeAutXml.RetTexto);
                            }
                            break;
                        case "H": // Detalhamento de Produtos e Serviços da NF-e
                            // The new Det replaces the previous item, which the flush before the
                            // switch has already saved. The fresh Guid is the link that I18 and
                            // I50 copy into their own rows, tying those rows to this item in their
                            // separate tables.
                            classeDet = new Det();
                            classeDet.Det_idProd = Guid.NewGuid();
                            // nItem is taken from the text rather than counted here, so the layout
                            // alone decides item numbering.
                            if (dadosLinha.Length > 1) { classeDet.Det_nItem = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_infAdProd = Converte.CString(dadosLinha[2]); }
                            break;
                        case "I": // Produtos e Serviços
                            if (dadosLinha.Length > 1) { classeDet.Det_cProd = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_cEAN = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_xProd = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_NCM = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeDet.Det_EXTIPI = Converte.CString(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeDet.Det_CFOP = Converte.CInt(dadosLinha[6]); }
                            // An empty unit field becomes "UN". A line too short to reach field 7
                            // leaves Det_uCom untouched instead. The same rule applies to uTrib at
                            // field 12.
                            if (dadosLinha.Length > 7) { classeDet.Det_uCom = Converte.CString(dadosLinha[7]) == "" ? "UN" : Converte.CString(dadosLinha[7]); }
                            // Dots are turned into commas before conversion, so "2.5" reaches
                            // Converte.CDecimal as "2,5". The second argument varies by field: 4
                            // for quantities, 10 for unit prices and 2 for monetary amounts. The
                            // same pattern repeats through the rest of the parser.
                            if (dadosLinha.Length > 8) { classeDet.Det_qCom = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 9) { classeDet.Det_vUnCom = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 10); }
                            if (dadosLinha.Length > 10) { classeDet.Det_vProd = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 11) { classeDet.Det_cEANTrib = Converte.CString(dadosLinha[11]); }
                            if (dadosLinha.Length > 12) { classeDet.Det_uTrib = Converte.CString(dadosLinha[12]) == "" ? "UN" : Converte.CString(dadosLinha[12]); }
                            if (dadosLinha.Length > 13) { classeDet.Det_qTrib = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 14) { classeDet.Det_vUnTrib = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 10); }
                            // Freight, insurance, discount and other charges are read per item
                            // here. The totals record W02 carries its own values, and nothing in
                            // this method adds item values into those totals.
                            if (dadosLinha.Length > 15) { classeDet.Det_vFrete = Converte.CDecimal(dadosLinha[15].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 16) { classeDet.Det_vSeg = Converte.CDecimal(dadosLinha[16].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 17) { classeDet.Det_vDesc = Converte.CDecimal(dadosLinha[17].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 18) { classeDet.Det_vOutro = Converte.CDecimal(dadosLinha[18].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 19) { classeDet.Det_indTot = Converte.CInt(dadosLinha[19]); }
                            if (dadosLinha.Length > 20) { classeDet.Det_xPed = Converte.CString(dadosLinha[20]); }
                            if (dadosLinha.Length > 21) { classeDet.Det_nItemPed = Converte.CInt(dadosLinha[21]); }
                            if (dadosLinha.Length > 22) { classeDet.Det_nFCI = Converte.CString(dadosLinha[22]); }
                            break;
                        case "I05a": // NVE
                            // NVE and CEST arrive as separate one-field records and go straight
                            // onto the current Det.
                            if (dadosLinha.Length > 1) { classeDet.Det_NVE = Converte.CString(dadosLinha[1]); }
                            break;
                        case "I05c": // CEST
                            if (dadosLinha.Length > 1) { classeDet.Det_CEST = Converte.CString(dadosLinha[1]); }
                            break;
                        case "I18": // Detalhamento de Importação
                            classeDI = new DI();
                            // Copying Det_idProd here is why an I18 must come after the H of its
                            // item. An I18 placed before any H carries the id of the initial Det.
                            classeDI.Di_idProd = classeDet.Det_idProd;
                            classeDI.Di_idDI = Guid.NewGuid();
                            if (dadosLinha.Length > 1) { classeDI.Di_nDI = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDI.Di_dDI = Converte.CDate(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDI.Di_xLocDesemb = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDI.Di_UFDesemb = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeDI.Di_dDesemb = Converte.CDate(dadosLinha[5]); }
                            if (dadosLinha.Length > 6) { classeDI.Di_tpViaTransp = Converte.CInt(dadosLinha[6]); }
                            if (dadosLinha.Length > 7) { classeDI.Di_vAFRMM = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeDI.Di_tpIntermedio = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeDI.Di_CNPJ = Converte.CString(dadosLinha[9]); }
                            if (dadosLinha.Length > 10) { classeDI.Di_UFTerceiro = Converte.CString(dadosLinha[10]); }
                            if (dadosLinha.Length > 11) { classeDI.Di_cExportador = Converte.CString(dadosLinha[11]); }
                            // The row is generated immediately, one per I18 line. An item with
                            // several I18 lines gets several rows sharing the same Di_idProd, each
                            // with its own Di_idDI.
                            classeDI.GerarDI(TabDI);
                            if (classeDI.RetNumero == 1)
                            {
                                throw new Exception(classeDI.RetTexto);
                            }
                            break;
                        case "I50": // Detalhamento Específico para Exportação de Mercadorias
                            // The I50 row is written now only when the next line is not I52.
                            // Otherwise writing is deferred, so that the I52 fields land on the
                            // same instance before it is generated.
                            classeDetExport = new DetExport();
                            classeDetExport.Dex_idProd = classeDet.Det_idProd;
                            if (dadosLinha.Length > 1) { classeDetExport.Dex_nDraw = Converte.CString(dadosLinha[1]); }

                            // Se a próxima linha não for um registro I52, gera o registro agora
                            if (!("I52".Equals(linhasNota[i + 1].Split('|')[0])))
                            {
                                classeDetExport.GerarDetExport(TabDetExport);
                                if (classeDetExport.RetNumero == 1)
                                {
                                    throw new Exception(classeDetExport.RetTexto);
                                }
                            }
                            break;
                        case "I52": // Grupo de informações de documento de exportação
                            // I52 fills the export fields on the instance that the preceding I50
                            // created, and always generates it. Several I52 lines after one I50
                            // each append a row from that same instance, repeating its Dex_nDraw
                            // and Dex_idProd.
                            if (dadosLinha.Length > 1) { classeDetExport.Dex_nRE = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDetExport.Dex_chNFe = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDetExport.Dex_qExport = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4); }

                            // Sempre gera ao final
                            classeDetExport.GerarDetExport(TabDetExport);
                            if (classeDetExport.RetNumero == 1)
                            {
                                throw new Exception(classeDetExport.RetTexto);
                            }
                            break;
                        case "J": // Detalhamento de Veículos novos
                            // The unsupported groups throw instead of being skipped, so a single
                            // such record aborts the whole conversion with its message. The
                            // conversion stops before the layout check after the loop is ever
                            // reached. This holds for J, K, L, LA07, LB, X11, X22, X25a, X25b,
                            // X33, Z04, Z07, Z10, ZC, ZC04 and ZC10.
                            throw new Exception("Operação de 'Detalhamento de Veículos novos - Grupo J' não suportada");                            
                        case "K": // Detalhamento de Medicamentos e de matérias-primas farmacêuticas
                            throw new Exception("Operação de 'Detalhamento Específico de Medicamento e de matérias-primas farmacêuticas - Grupo K' não suportada"); 
                        case "L": // Detalhamento de Armamentos
                            throw new Exception("Operação de 'Detalhamento Específico de Armamentos - Grupo L' não suportada");
                        case "LA": // Detalhamento de combustíveis
                            // The fuel fields go onto the current Det rather than a separate
                            // table, so they are written out with the item on the next flush.
                            if (dadosLinha.Length > 1) { classeDet.Det_cProdANP = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_pMixGN = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 3) { classeDet.Det_CODIF = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_qTemp = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_UFCons = Converte.CString(dadosLinha[5]); }
                            break;
                        case "LA07": // Informações da CIDE
                            throw new Exception("Operação de 'Informações da CIDE - Grupo LA07' não suportada");
                        case "LB": // Detalhamento do Papel Imune
                            throw new Exception("Operação de 'Detalhamento Específico para Operação com Papel Imune - Grupo LB' não suportada");
                        case "M": // Tributos incidentes no Produto ou Serviço
                            // M sets only Det_vTotTrib, read with two decimal places like the
                            // other amounts.
                            if (dadosLinha.Length > 1) { classeDet.Det_vTotTrib = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "N02": // Simples
                            // Every N record writes into the same ICMS properties of the current
                            // Det, but at different positions. For example, vBC sits at field 4 in
                            // N02, N10 and N10a, but at field 5 in N04, N07, N09 and N10h. When an
                            // item has more than one N record, the later one overwrites the shared
                            // properties.
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            break;
                        case "N03": // Simples com partilha
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            // N03 repeats N02's six fields and adds the ST block at fields 7 to
                            // 12: modBCST, pMVAST, pRedBCST, vBCST, pICMSST and vICMSST.
                            if (dadosLinha.Length > 7) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[7]); }
                            if (dadosLinha.Length > 8) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 9) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 10) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 11) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 12) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 2); }
                            break;
                        case "N04": // Normal
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            // N04 inserts pRedBC at field 4, which pushes vBC, pICMS and vICMS one
                            // position to the right compared with N02. It then ends with the
                            // relief amount and its reason code.
                            if (dadosLinha.Length > 4) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 7) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeDet.Det_vICMSDeson = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 9) { classeDet.Det_motDesICMS = Converte.CInt(dadosLinha[9]); }
                            break;
                        case "N05": // Normal ST
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            // N05 has no own-operation base. Field 3 is modBCST, and the whole
                            // record describes the ST part plus the relief pair at 9 and 10.
                            if (dadosLinha.Length > 3) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 7) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 8) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 9) { classeDet.Det_vICMSDeson = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 10) { classeDet.Det_motDesICMS = Converte.CInt(dadosLinha[10]); }
                            break;
                        case "N06": // ICMS Isenção e Não Tributada
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            // N06 carries only origin, CST and the relief amount and reason.
                            if (dadosLinha.Length > 3) { classeDet.Det_vICMSDeson = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeDet.Det_motDesICMS = Converte.CInt(dadosLinha[4]); }
                            break;
                        case "N07": // ICMS Operação
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4); }
                            // N07 is the only record that sets vICMSOp, pDif and vICMSDif. Its
                            // vICMS comes last, at field 10, after the deferral values.
                            if (dadosLinha.Length > 7) { classeDet.Det_vICMSOp = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeDet.Det_pDif = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 9) { classeDet.Det_vICMSDif = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 10) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            break;
                        case "N08": // ICMS ST Retido
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            // N08 and N10g read the same four fields into the same properties:
                            // origin, CST, vBCSTRet and vICMSSTRet.
                            if (dadosLinha.Length > 3) { classeDet.Det_vBCSTRet = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vICMSSTRet = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            break;
                        case "N09": // ICMS Parti Remetente
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 7) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            // N09 continues after vICMS with the ST block at 8 to 13 and the
                            // relief pair at 14 and 15.
                            if (dadosLinha.Length > 8) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 10) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 11) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 12) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 13) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 14) { classeDet.Det_vICMSDeson = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 15) { classeDet.Det_motDesICMS = Converte.CInt(dadosLinha[15]); }
                            break;
                        case "N10": // ICMS Parti Destino
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            // N10 swaps the order used by N09: vBC is field 4 and pRedBC is field
                            // 5. The rest of the record matches N09.
                            if (dadosLinha.Length > 5) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 7) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 10) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 11) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 12) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 13) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 14) { classeDet.Det_vICMSDeson = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 15) { classeDet.Det_motDesICMS = Converte.CInt(dadosLinha[15]); }
                            break;
                        case "N10a": // ICMS Part UF Destino e UF Remetente
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 7) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[8]); }
                            if (dadosLinha.Length > 9) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 10) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 11) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 12) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 13) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 2); }
                            // N10a shares its first thirteen positions with N10, but ends with
                            // pBCOp and UFST instead of the relief pair.
                            if (dadosLinha.Length > 14) { classeDet.Det_pBCOp = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 15) { classeDet.Det_UFST = Converte.CString(dadosLinha[15]); }
                            break;
                        case "N10b": // Repasse
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_vBCSTRet = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vICMSSTRet = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            // N10b adds the destination ST base and value at fields 5 and 6 after
                            // the retained pair.
                            if (dadosLinha.Length > 5) { classeDet.Det_vBCSTDest = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vICMSSTDest = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            break;
                        case "N10c": // ICMS outros Simples Nacional
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            // N10c sets the credit rate and credit value, each read with its own
                            // precision of 4 and 2.
                            if (dadosLinha.Length > 3) { classeDet.Det_pCredSN = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vCredICMSSN = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            break;
                        case "N10d": // ICMS Geral
                            // N10d sets only origin and CST.
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            break;
                        case "N10e":  // ICMS Unificado a alíquota zero
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[3]); }
                            // N10e has the ST block at 3 to 8 followed by the credit pair at 9 and
                            // 10.
                            if (dadosLinha.Length > 4) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 7) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 8) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 9) { classeDet.Det_pCredSN = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 10) { classeDet.Det_vCredICMSSN = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            break;
                        case "N10f":  // ICMS Unificado a alíquota zero
                            // N10f is N10e without the credit fields at positions 9 and 10.
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 5) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 6) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 7) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 4); }
                            if (dadosLinha.Length > 8) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            break;
                        case "N10g": // ICMS Unificado Repasse
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_vBCSTRet = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeDet.Det_vICMSSTRet = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            break;
                        case "N10h": // ICMS Unificado Cobrado Anteriormente
                            // N10h is the longest ICMS record, with 16 fields. It places vBCSTRet
                            // at field 4, before vBC at field 5, and pRedBC comes after vBC there.
                            if (dadosLinha.Length > 1) { classeDet.Det_orig = Converte.CInt(dadosLinha[1]);}
                            if (dadosLinha.Length > 2) { classeDet.Det_CST = Converte.CInt(dadosLinha[2]);}
                            if (dadosLinha.Length > 3) { classeDet.Det_modBC = Converte.CInt(dadosLinha[3]);}
                            if (dadosLinha.Length > 4) { classeDet.Det_vBCSTRet = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 5) { classeDet.Det_vBC = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 6) { classeDet.Det_pRedBC = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 7) { classeDet.Det_pICMS = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 8) { classeDet.Det_vICMS = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 9) { classeDet.Det_modBCST = Converte.CInt(dadosLinha[9]);}
                            if (dadosLinha.Length > 10) { classeDet.Det_pMVAST = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 11) { classeDet.Det_pRedBCST = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 12) { classeDet.Det_vBCST = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 13) { classeDet.Det_pICMSST = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 14) { classeDet.Det_vICMSST = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 15) { classeDet.Det_pCredSN = Converte.CDecimal(dadosLinha[15].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 16) { classeDet.Det_vCredICMSSN = Converte.CDecimal(dadosLinha[16].Replace(".", ","), 2);}
                            break;
                        case "NA": // Partilha do ICMS entre a UF do remetente e UF do destinatário
                            // The NA record fills the eight interstate-share properties of the
                            // current item. Bases and values use two decimal places, and rates use
                            // four.
                            if (dadosLinha.Length > 1) { classeDet.Det_vBCUFDest = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_pFcpUFDest = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 3) { classeDet.Det_pIcmsUFDest = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 4) { classeDet.Det_pIcmsInter = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 5) { classeDet.Det_pIcmsInterPart = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 6) { classeDet.Det_vFcpUFDest = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 7) { classeDet.Det_vIcmsUFDest = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 8) { classeDet.Det_vIcmsUFRemet = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2);}
                            break;
                        case "O": // IPI
                            // The O record carries only the IPI header fields. The CST and the
                            // values arrive in O07, O08, O10 or O11 for the same item.
                            if (dadosLinha.Length > 1) { classeDet.Det_Ipi_clEnq = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Ipi_CNPJProd = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDet.Det_Ipi_cSelo = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeDet.Det_Ipi_qSelo = Converte.CInt(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeDet.Det_Ipi_cEnq = Converte.CString(dadosLinha[5]); }
                            break;
                        case "O07": // Outros
                            // O07 sets the CST and vIPI. The base and rate come from a following
                            // O10, or the quantity and unit value from O11, all on the same Det.
                            if (dadosLinha.Length > 1) { classeDet.Det_Ipi_CST = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Ipi_vIPI = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            break;
                        case "O08":
                            // O08 sets only the IPI CST.
                            if (dadosLinha.Length > 1) { classeDet.Det_Ipi_CST = Converte.CString(dadosLinha[1]); }
                            break;
                        case "O10": // Outros
                            if (dadosLinha.Length > 1) { classeDet.Det_Ipi_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            // pIPI uses four decimal places, and O11's quantity and unit value use
                            // four as well.
                            if (dadosLinha.Length > 2) { classeDet.Det_Ipi_pIPI = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "O11":
                            if (dadosLinha.Length > 1) { classeDet.Det_Ipi_qUnid = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Ipi_vUnid = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "P": // II
                            // The P record sets the four II values of the current item, all with
                            // two decimal places.
                            if (dadosLinha.Length > 1) { classeDet.Det_Ii_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Ii_vDespAdu = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Ii_vII = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Ii_vIOF = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            break;
                        case "Q02": // PIS
                            // Q02 reads CST, base, rate and value in one line.
                            if (dadosLinha.Length > 1) { classeDet.Det_Pis_cst = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Pis_vBC = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Pis_pPIS = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Pis_vPIS = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            break;
                        case "Q03": // PIS Qtde
                            // Q03 is the quantity-based form: the base is a quantity and the rate
                            // a per-unit value, both with four decimals.
                            if (dadosLinha.Length > 1) { classeDet.Det_Pis_cst = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Pis_qBCProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Pis_vAliqProd = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Pis_vPIS = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            break;
                        case "Q04": // PIS Nt
                        case "Q05": // PIS Outros
                            // Q04 and Q05 both set only the PIS CST. Q07 and Q10 carry values
                            // without a CST, so the CST for those lines comes from a Q05 of the
                            // same item.
                            if (dadosLinha.Length > 1) { classeDet.Det_Pis_cst = Converte.CInt(dadosLinha[1]); }
                            break;
                        case "Q07": // PIS Aliq
                            if (dadosLinha.Length > 1) { classeDet.Det_Pis_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Pis_pPIS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Pis_vPIS = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2);}
                            break;
                        case "Q10":
                            if (dadosLinha.Length > 1) { classeDet.Det_Pis_qBCProd = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Pis_vAliqProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "R": // PISST
                            // R sets only the ST PIS value. Its base and rate come from R02, or
                            // its quantity and unit rate from R04.
                            if (dadosLinha.Length > 1) { classeDet.Det_PisST_vPIS = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            break;
                        case "R02": // PISST Aliq
                            if (dadosLinha.Length > 1) { classeDet.Det_PisST_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_PisST_pPIS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "R04": // PISST Qtde
                            if (dadosLinha.Length > 1) { classeDet.Det_PisST_qBCProd = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 2) { classeDet.Det_PisST_vAliqProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "S02": // COFINS
                            // The COFINS records mirror the PIS ones: S02 is rate-based and S03 is
                            // quantity-based, each with its CST in field 1.
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_CST = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Cofins_vBC = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Cofins_pCOFINS = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Cofins_vCOFINS = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            break;
                        case "S03": // COFINS Qtde
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_CST = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDet.Det_Cofins_qBCProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Cofins_vAliqProd = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Cofins_vCOFINS = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2);}
                            break;
                        case "S04": // COFINS NT
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_CST = Converte.CInt(dadosLinha[1]); }
                            break;
                        case "S05": // COFINS OUTR
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_CST = Converte.CInt(dadosLinha[1]); }
                            // S05 sets the CST and vCOFINS. The base and rate come from S07, or
                            // the quantity pair from S09.
                            if (dadosLinha.Length > 2) { classeDet.Det_Cofins_vCOFINS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2);}
                            break;
                        case "S07": // COFINS Outr Aliq
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Cofins_pCOFINS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "S09": // COFINS Outr Qtde
                            if (dadosLinha.Length > 1) { classeDet.Det_Cofins_qBCProd = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Cofins_vAliqProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "T": // COFINSST
                            // T, T02 and T04 mirror R, R02 and R04 for COFINS ST.
                            if (dadosLinha.Length > 1) { classeDet.Det_CofinsST_vCOFINS = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            break;
                        case "T02": // COFINSST Aliq
                            if (dadosLinha.Length > 1) { classeDet.Det_CofinsST_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_CofinsST_pCOFINS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "T04": // COFINSST Qtde
                            if (dadosLinha.Length > 1) { classeDet.Det_CofinsST_qBCProd = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 2) { classeDet.Det_CofinsST_vAliqProd = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            break;
                        case "U": // ISSQN
                            // All sixteen ISSQN fields go onto the current Det. Amounts use two
                            // decimal places and the rate four. Codes such as the municipality,
                            // service list item, country and indicators go through CInt, and the
                            // service code and process number go through CString.
                            if (dadosLinha.Length > 1) { classeDet.Det_Issqn_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 2) { classeDet.Det_Issqn_vAliq = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 4);}
                            if (dadosLinha.Length > 3) { classeDet.Det_Issqn_vISSQN = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 4) { classeDet.Det_Issqn_cMunFG = Converte.CInt(dadosLinha[4]);}
                            if (dadosLinha.Length > 5) { classeDet.Det_Issqn_cListServ = Converte.CInt(dadosLinha[5]);}
                            if (dadosLinha.Length > 6) { classeDet.Det_Issqn_vDeducao = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 7) { classeDet.Det_Issqn_vOutro = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 8) { classeDet.Det_Issqn_vDescIncond = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 9) { classeDet.Det_Issqn_vDescCond = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 10) { classeDet.Det_Issqn_vISSRet = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2);}
                            if (dadosLinha.Length > 11) { classeDet.Det_Issqn_indISS = Converte.CInt(dadosLinha[11]);}
                            if (dadosLinha.Length > 12) { classeDet.Det_Issqn_cServico = Converte.CString(dadosLinha[12]);}
                            if (dadosLinha.Length > 13) { classeDet.Det_Issqn_cMun = Converte.CInt(dadosLinha[13]);}
                            if (dadosLinha.Length > 14) { classeDet.Det_Issqn_cPais = Converte.CInt(dadosLinha[14]);}
                            if (dadosLinha.Length > 15) { classeDet.Det_Issqn_nProcesso = Converte.CString(dadosLinha[15]);}
                            if (dadosLinha.Length > 16) { classeDet.Det_Issqn_indIncentivo = Converte.CInt(dadosLinha[16]);}
                            break;
                        case "UA": // Tributação do II relativo a Imposto de Importação devolvido à SRF
                            // UA and UA03 each set one returned-tax value on the current item.
                            if (dadosLinha.Length > 1) { classeDet.Det_ImpDevol_pDevol = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "UA03": // Valor do IPI devolvido
                            if (dadosLinha.Length > 1) { classeDet.Det_ImpDevol_vIPIDevol = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "W02": // ICMSTot
                            // Totals fill classeTotal, a single object that is turned into a table
                            // after the loop and is not linked to any item. The bare W line that
                            // precedes W02 in the layout is what flushed the last item.
                            if (dadosLinha.Length > 1) { classeTotal.Total_vBC = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 2) { classeTotal.Total_vICMS = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 3) { classeTotal.Total_vICMSDeson = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeTotal.Total_vBCST = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeTotal.Total_vST = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeTotal.Total_vProd = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 7) { classeTotal.Total_vFrete = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeTotal.Total_vSeg = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 9) { classeTotal.Total_vDesc = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 10) { classeTotal.Total_vII = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 11) { classeTotal.Total_vIPI = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 12) { classeTotal.Total_vPIS = Converte.CDecimal(dadosLinha[12].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 13) { classeTotal.Total_vCOFINS = Converte.CDecimal(dadosLinha[13].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 14) { classeTotal.Total_vOutro = Converte.CDecimal(dadosLinha[14].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 15) { classeTotal.Total_vNF = Converte.CDecimal(dadosLinha[15].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 16) { classeTotal.Total_vTotTrib = Converte.CDecimal(dadosLinha[16].Replace(".", ","), 2); }
                            break;
                        case "W04c": // vFCPUFDest
                            // The interstate totals come as separate one-field records, each
                            // setting one classeTotal property.
                            if (dadosLinha.Length > 1) { classeTotal.Total_vFcpUFDest = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "W04e": // vICMSUFDest
                            if (dadosLinha.Length > 1) { classeTotal.Total_vIcmsUFDest = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "W04g":
                            if (dadosLinha.Length > 1) { classeTotal.Total_vIcmsUFRemet = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            break;
                        case "W17": // ISSQNtot
                            if (dadosLinha.Length > 1) { classeTotal.Total_Issqn_vServ = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 2) { classeTotal.Total_Issqn_vBC = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 3) { classeTotal.Total_Issqn_vISS = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeTotal.Total_Issqn_vPIS = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeTotal.Total_Issqn_vCOFINS = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            // The competence date goes through CDate, while every other W17 field
                            // is an amount except cRegTrib, which goes through CInt.
                            if (dadosLinha.Length > 6) { classeTotal.Total_Issqn_dCompet = (Converte.CDate(dadosLinha[6])); }
                            if (dadosLinha.Length > 7) { classeTotal.Total_Issqn_vDeducao = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 8) { classeTotal.Total_Issqn_vOutro = Converte.CDecimal(dadosLinha[8].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 9) { classeTotal.Total_Issqn_vDescIncond = Converte.CDecimal(dadosLinha[9].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 10) { classeTotal.Total_Issqn_vDescCond = Converte.CDecimal(dadosLinha[10].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 11) { classeTotal.Total_Issqn_vISSRet = Converte.CDecimal(dadosLinha[11].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 12) { classeTotal.Total_Issqn_cRegTrib = Converte.CInt(dadosLinha[12]); }
                            break;
                        case "W23": // Retenções de Tributos
                            // The seven withholding values are all read with two decimal places
                            // into classeTotal.
                            if (dadosLinha.Length > 1) { classeTotal.Total_RetTrib_vRetPis = Converte.CDecimal(dadosLinha[1].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 2) { classeTotal.Total_RetTrib_vRetCofins = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 3) { classeTotal.Total_RetTrib_vRetCSLL = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeTotal.Total_RetTrib_vBCIRFF = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 5) { classeTotal.Total_RetTrib_vIRFF = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 6) { classeTotal.Total_RetTrib_vBCRetPrev = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 7) { classeTotal.Total_RetTrib_vRetPrev = Converte.CDecimal(dadosLinha[7].Replace(".", ","), 2); }
                            break;
                        case "X": // Informações do Transporte da NF-e
                            // X holds only the freight mode. The carrier, its identifier and the
                            // vehicle follow in separate records on the same classeTransp.
                            if (dadosLinha.Length > 1) { classeTransp.Transp_modFrete = Converte.CInt(dadosLinha[1]); }
                            break;
                        case "X03": // Transportador
                            // The carrier name and address come from X03, while the identifier
                            // comes from X04 (CNPJ) or X05 (CPF). All of them write to the single
                            // classeTransp.
                            if (dadosLinha.Length > 1) { classeTransp.Transp_xNome = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeTransp.Transp_IE = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeTransp.Transp_xEnder = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeTransp.Transp_xMun = Converte.CString(dadosLinha[4]); }
                            if (dadosLinha.Length > 5) { classeTransp.Transp_UF = Converte.CString(dadosLinha[5]); }
                            break;
                        case "X04":
                            if (dadosLinha.Length > 1) { classeTransp.Transp_CNPJ = Converte.CString(dadosLinha[1]); }
                            break;
                        case "X05":
                            if (dadosLinha.Length > 1) { classeTransp.Transp_CPF = Converte.CString(dadosLinha[1]); }
                            break;
                        case "X11": // Retenção ICMS transporte
                            throw new Exception("Operação de 'Retenção ICMS transporte - Grupo X11' não suportada");
                        case "X18":
                            // The vehicle plate, state and RNTC are stored on classeTransp itself
                            // rather than in a separate table.
                            if (dadosLinha.Length > 1) { classeTransp.Veic_placa = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeTransp.Veic_UF = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeTransp.Veic_RNTC = Converte.CString(dadosLinha[3]); }
                            break;
                        case "X22": // Reboque
                            throw new Exception("Operação de 'Reboque - Grupo X22' não suportada");
                        case "X25a": // Vagão
                            throw new Exception("Operação de 'Vagão - Grupo X25a' não suportada");
                        case "X25b": // Balsa
                            throw new Exception("Operação de 'Balsa - Grupo X25b' não suportada");
                        case "X26": // Volumes
                            // Each X26 appends a row from the shared classeVol, which is never
                            // recreated. A volume line shorter than the previous one therefore
                            // repeats its trailing fields. For example, a full six-field X26
                            // followed by one with only a quantity gives a second row carrying the
                            // first row's species, brand, number and both weights.
                            if (dadosLinha.Length > 1) { classeVol.Vol_qVol = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeVol.Vol_esp = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeVol.Vol_marca = Converte.CString(dadosLinha[3]); }
                            if (dadosLinha.Length > 4) { classeVol.Vol_nVol = Converte.CString(dadosLinha[4]); }
                            // The weights use three decimal places, unlike the two used for money.
                            if (dadosLinha.Length > 5) { classeVol.Vol_pesoL = Converte.CDecimal(dadosLinha[5].Replace(".", ","), 3); }
                            if (dadosLinha.Length > 6) { classeVol.Vol_pesoB = Converte.CDecimal(dadosLinha[6].Replace(".", ","), 3); }
                            classeVol.GerarVol(TabVol);
                            if (classeVol.RetNumero == 1)
                            {
                                throw new Exception(classeVol.RetTexto);
                            }
                            break;
                        case "X33": // Lacres
                            throw new Exception("Operação de 'Lacres - Grupo X33' não suportada");
                        case "Y02": // Fatura
                            // Y02 reads fields 1, 2 and 4. Field 3 is skipped, so vLiq must sit at
                            // position 4 in the layout.
                            if (dadosLinha.Length > 1) { classeCobr.Cobr_nFat = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeCobr.Cobr_vOrig = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            if (dadosLinha.Length > 4) { classeCobr.Cobr_vLiq = Converte.CDecimal(dadosLinha[4].Replace(".", ","), 2); }
                            break;
                        case "Y07": // Duplicata
                            // Duplicates behave like volumes: one row per Y07 from the reused
                            // classeDup, so omitted trailing fields repeat the previous values.
                            if (dadosLinha.Length > 1) { classeDup.Dup_nDup = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeDup.Dup_dVenc = Converte.CDate(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeDup.Dup_vDup = Converte.CDecimal(dadosLinha[3].Replace(".", ","), 2); }
                            classeDup.GerarDup(TabDup);
                            if (classeDup.RetNumero == 1)
                            {
                                throw new Exception(classeDup.RetTexto);
                            }
                            break;
                        case "YA":
                            // Every YA gets a new Pag_idPag before it is generated, so each
                            // payment row has its own id even though classePag itself is reused.
                            // As with X26, a short line carries over the previous tPag or vPag.
                            classePag.Pag_idPag = Guid.NewGuid();
                            if (dadosLinha.Length > 1) { classePag.Pag_tPag = Converte.CInt(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classePag.Pag_vPag = Converte.CDecimal(dadosLinha[2].Replace(".", ","), 2); }
                            classePag.GerarPag(TabPag);
                            if (classePag.RetNumero == 1)
                            {
                                throw new Exception(classePag.RetTexto);
                            }
                            break;
                        case "Z": // Informações Adicionais da NF-e
                            // Z sets the fiscal and complementary additional-information texts on
                            // classeInfAdic.
                            if (dadosLinha.Length > 1) { classeInfAdic.Infadic_infAdFisco = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeInfAdic.Infadic_infCpl = Converte.CString(dadosLinha[2]); }
                            break;
                        case "Z04": // Campo de uso livre do contribuinte
                            throw new Exception("Operação de 'Campo de uso livre do contribuinte - Grupo Z04' não suportada");
                        case "Z07": // Campo de uso livre do Fisco
                            throw new Exception("Operação de 'Campo de uso livre do Fisco - Grupo Z07' não suportada");
                        case "Z10": // Processo referenciado
                            throw new Exception("Operação de 'Processo referenciado - Grupo Z10' não suportada");
                        case "ZA": // Informações de Comércio Exterior
                            // ZA and ZB each fill one object that is tabled after the loop, so a
                            // repeated ZA or ZB simply overwrites the earlier values.
                            if (dadosLinha.Length > 1) { classeExporta.Exp_UFSaidaPais = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeExporta.Exp_xLocExporta = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeExporta.Exp_xLocDespacho = Converte.CString(dadosLinha[3]); }
                            break;
                        case "ZB": // Informações de Compras
                            if (dadosLinha.Length > 1) { classeCompra.Com_XNEmp = Converte.CString(dadosLinha[1]); }
                            if (dadosLinha.Length > 2) { classeCompra.Com_XPed = Converte.CString(dadosLinha[2]); }
                            if (dadosLinha.Length > 3) { classeCompra.Com_XCont = Converte.CString(dadosLinha[3]); }
                            break;
                        case "ZC":  // Registro de Aquisição de Cana
                            throw new Exception("Operação de 'Registro de Aquisição de Cana - Grupo ZC' não suportada");
                        case "ZC04": // Fornecimento diário de cana
                            throw new Exception("Operação de 'Fornecimento diário de cana - Grupo ZC04' não suportada");
                        case "ZC10": // Deduções – Taxas e Contribuições
                            throw new Exception("Operação de 'Deduções – Taxas e Contribuições - Grupo ZC10' não suportada");
                    }
                }

                // The check runs after the whole loop, so text with no B record is still fully
                // parsed and only fails here. An A record alone does not count.
                if (!layoutValido)
                {
                    throw new Exception("O arquivo não é uma nota fiscal válida");
                }

                // Gerar Tags
                DataTable ide = classeIde.GerarIde();
                // The single-occurrence groups are turned into tables only now, after all their
                // records have been read, in the order ide, emit, dest, totals, transport,
                // billing, additional info, export and purchase. The first helper that reports
                // RetNumero 1 stops the sequence through the catch.
                if (classeIde.RetNumero == 1)
                {
                    throw new Exception(classeIde.RetTexto);
                }

                // GerarEmit takes true as its argument; the other Gerar calls in this block take
                // none.
                DataTable emit = classeEmit.GerarEmit(true);
                if (classeEmit.RetNumero == 1)
                {
                    throw new Exception(classeEmit.RetTexto);
                }

                DataTable dest = classeDest.GerarDest();
                if (classeDest.RetNumero == 1)
                {
                    throw new Exception(classeDest.RetTexto);
                }

                // The totals table comes from whatever the W records set. Nothing here sums the
                // item values.
                DataTable ICMSTot = classeTotal.GerarTotal();
                if (classeTotal.RetNumero == 1)
                {
                    throw new Exception(classeTotal.RetTexto);
                }

                DataTable transp = classeTransp.GerarTransp();
                if (classeTransp.RetNumero == 1)
                {
                    throw new Exception(classeTransp.RetTexto);
                }

                DataTable cobr = classeCobr.GerarCob();
                if (classeCobr.RetNumero == 1)
                {
                    throw new Exception(classeCobr.RetTexto);
                }

                DataTable infAdic = classeInfAdic.GerarInfAdic();
                if (classeInfAdic.RetNumero == 1)
                {
                    throw new Exception(classeInfAdic.RetTexto);
                }

                DataTable xExporta = classeExporta.GerarExporta();
                if (classeExporta.RetNumero == 1)
                {
                    throw new Exception(classeExporta.RetTexto);
                }

                // The purchase table is the last one built. The parameter variable is then reused
                // to hold what the second overload returns. If that overload fails, it returns an
                // empty string with its own RetNumero and RetTexto set, and this method passes
                // that on without throwing.
                DataTable xCompra = classeCompra.GerarCompra();
                if (classeCompra.RetNumero == 1)
                {
                    throw new Exception(classeCompra.RetTexto);
                }

                // Gerar xml completo da NFe
                xArquivoTextoNFe = xmlAutorizacao(ide, emit, dest, TabAutXml, TabDet, ICMSTot, transp, TabVol, cobr, TabDup, infAdic, TabNFRef, TabDI, TabAdi, TabDetExport, TabPag, TabCard, xExporta, xCompra);
            }
            catch (Exception ex)
            {
                // On failure the result is an empty string rather than the input layout. The
                // detail text includes the exception message, which for helper failures is the
                // helper's own RetTexto.
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Autorização. Detalhe: " + ex.Message;
                xArquivoTextoNFe = string.Empty;
            }

            // Retorna o arquivo convertido
            return xArquivoTextoNFe;
        }

        /// <summary>
        /// Cria o Xml da NFe para Autorização
        /// </summary>
        /// <param name="xIde"> Identificação da NFe </param>
        /// <param name="xEmit"> Identificação de Emitente </param>
        /// <param name="xDest"> Identificação de Destinatário </param>
        /// <param name="xDet"> Lista de Produtos e Serviços </param>
        /// <returns>string com o XML de Autorização</returns>
        public string xmlAutorizacao(DataTable xIde, DataTable xEmit, DataTable xDest, DataTable xAutXml, DataTable xDet, DataTable xTotal, DataTable xTransp, DataTable xVol, DataTable xCobr, DataTable xDup, DataTable xInfAdic, DataTable xNFRef, DataTable xDi, DataTable xAdi, DataTable xDetExport, DataTable xPag, DataTable xCard, DataTable xExporta, DataTable xCompra)
        {
            // This overload assembles the final document from tables that are already built. The
            // text overload calls it, and being public it also accepts tables from any other
            // caller. RetNumero and RetTexto are reset first.
            RetNumero = 0;
            RetTexto = string.Empty;
            string arqXml = string.Empty;
            string Id = string.Empty;
            // The Id is built before the try, so an xIde without a first row throws out of this
            // method instead of being caught here. When the text overload is the caller, that
            // throw lands in its catch. The "NFe" prefix removed during parsing is added back
            // here, and 44 is passed to Converte.CString as the length.
            Id = "NFe" + Converte.CString(xIde.Rows[0]["ide_id"], 44);
            StringBuilder ArqXml = new StringBuilder();

            try
            {
                // The document is written as concatenated strings, not through an XML API, so the
                // declaration and namespace text must stay exact. xmlLote and the event envelopes
                // remove the first 38 characters, which is exactly the length of this declaration.
                ArqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                ArqXml.Append("<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                // versao is read from the Ide table, which got it from field 1 of the A record,
                // and is passed to CString with a length of 5.
                ArqXml.Append("<infNFe Id=\"" + Id + "\" versao=\"" + Converte.CString(xIde.Rows[0]["ide_versao"], 5) + "\">");

                // The order of these Tabelas calls is the element order inside infNFe, so
                // reordering them changes the document. Ide also receives the reference table, Det
                // receives the item table together with the tables keyed by item id, Transp
                // receives the volumes, the billing call receives the installments, and the
                // payment call receives the card table.
                arqXml = Tabelas.RetornaIde(xIde, xNFRef) + Tabelas.RetornaEmit(xEmit) + Tabelas.RetornaDest(xDest) + Tabelas.RetornaAutXml(xAutXml) + Tabelas.RetornaDet(xDet, xDi, xAdi, xDetExport) + Tabelas.RetornaTotal(xTotal) + Tabelas.RetornaTransp(xTransp, xVol) + Tabelas.RetornaCobDup(xCobr, xDup) + Tabelas.RetornaPagCard(xPag, xCard) + Tabelas.RetornaInfAdic(xInfAdic) + Tabelas.RetornaExporta(xExporta) + Tabelas.RetornaCompra(xCompra);
                ArqXml.Append(arqXml);

                ArqXml.Append("</infNFe>");
                ArqXml.Append("</NFe>");

                if (RetNumero == 1)
                {
                    return string.Empty;
                }

                // On success, RetTexto holds the full XML, which is the same string as the return
                // value, rather than a status message.
                RetTexto = ArqXml.ToString();
                RetNumero = 0;
                return ArqXml.ToString();

            }
            catch (Exception ex)
            {
                // Any exception from the Tabelas builders ends here and gives an empty string,
                // with the message kept in RetTexto.
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Autorização. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Inclui <signature /> <infNFeSupl> ao xml 
        /// O QR Code é de preenchimento obrigatório para documentos emitidos em operação presencial, nas operações de venda ao consumidor, ou
        /// seja, com indicador de presença do comprador = 1 e indicador de tipo de atendimento igual a 1 ou 3 e físcos dos estados da BA e MS para operações não presenciais internet = 2.
        /// </summary>
        /// <param name="xXml">Xml da Nota</param>
        /// <param name="xIdCodSegurancaContribuinte">Se for contribuinte, pode ser nulo</param>
        /// <param name="xCodSegurancaContribuinte">Se for contribuinte, pode ser nulo</param>
        /// <param name="xEnderecoConsultaQRCodeNFCe">Site de consulta da NFC-e</param>
        public string xmlAutorizacaoFinal(string xXml, string xIdCodSegurancaContribuinte, string xCodSegurancaContribuinte, string xEnderecoConsultaQRCodeNFCe)
        {
            // Only documents containing the exact text <mod>65</mod> get the supplementary block.
            // Others come back unchanged, without touching RetNumero or RetTexto. The test is a
            // plain substring search, so a prefix or whitespace inside that tag makes it miss.
            if (xXml.IndexOf("<mod>65</mod>") < 0)
            {
                return xXml;
            }

            // Every element lookup below needs the right namespace: NFe elements live in the
            // portalfiscal namespace and the signature in the XML-DSig one. A lookup without the
            // namespace finds nothing.
            XNamespace xsNamespace = XNamespace.Get("http://www.portalfiscal.inf.br/nfe");
            XNamespace signNamespace = XNamespace.Get("http://www.w3.org/2000/09/xmldsig#");
            // Parsing happens outside both try blocks, so malformed XML throws to the caller
            // instead of setting RetNumero. The parsed root must have infNFe and a signed
            // Signature as direct children for the lookups below to work.
            XElement xmlDocument = XElement.Parse(xXml);

            string cDestinatario = string.Empty;

            try
            {
                // The recipient part of the query string is optional. No dest element gives an
                // empty string, a dest with a CNPJ gives &cDest= plus the CNPJ, and any other dest
                // reads the CPF. A dest with neither identifier makes .Value throw, and the catch
                // turns that into an empty recipient part.
                if (xmlDocument.Element(xsNamespace + "infNFe").Descendants(xsNamespace + "dest").Any())
                {
                    if (xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "dest").Descendants(xsNamespace + "CNPJ").Any())
                    {
                        cDestinatario = "&cDest=" +
                                        Converte.CString(
                                            xmlDocument.Element(xsNamespace + "infNFe")
                                                .Element(xsNamespace + "dest")
                                                .Element(xsNamespace + "CNPJ")
                                                .Value);
                    }
                    else
                    {
                        cDestinatario = "&cDest=" +
                                        Converte.CString(
                                            xmlDocument.Element(xsNamespace + "infNFe")
                                                .Element(xsNamespace + "dest")
                                                .Element(xsNamespace + "CPF")
                                                .Value);
                    }
                }
                else
                {
                    cDestinatario = string.Empty;
                }
            }
            catch
            {
                cDestinatario = string.Empty;
            }

            try
            {
                // The hash input is the query string without the hash itself. It ends with the
                // six-character token id and then the security code, appended directly with no
                // separator. dhEmi and digVal pass through Converte.CHex before they are added,
                // and Substring(3) drops the NFe prefix from the Id attribute to leave the bare
                // key.
                string baseDoHashTokenSha1 = "chNFe=" + Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Attribute("Id").Value).Substring(3) + "&nVersao=100&tpAmb=" + Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "ide").Element(xsNamespace + "tpAmb").Value) + cDestinatario + "&dhEmi=" + Converte.CHex(Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "ide").Element(xsNamespace + "dhEmi").Value)) + "&vNF=" + xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "total").Element(xsNamespace + "ICMSTot").Element(xsNamespace + "vNF").Value + "&vICMS=" + xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "total").Element(xsNamespace + "ICMSTot").Element(xsNamespace + "vICMS").Value + "&digVal=" + Converte.CHex(Converte.CString(xmlDocument.Element(signNamespace + "Signature").Element(signNamespace + "SignedInfo").Element(signNamespace + "Reference").Element(signNamespace + "DigestValue").Value)) + "&cIdToken=" + Converte.CString(xIdCodSegurancaContribuinte, 6) + xCodSegurancaContribuinte;
                // The URL repeats every parameter of the hash input except the security code, and
                // ends with cHashQRCode, the SHA-1 of that input. The code therefore affects the
                // URL only through the hash. A "?" is inserted unless the base address already
                // ends in one. An empty address makes Substring throw into the catch.
                string xmlNFceUrl = xEnderecoConsultaQRCodeNFCe + (xEnderecoConsultaQRCodeNFCe.Substring(xEnderecoConsultaQRCodeNFCe.Length - 1) == "?" ? "" : "?") + "chNFe=" + Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Attribute("Id").Value).Substring(3) + "&nVersao=100&tpAmb=" + Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "ide").Element(xsNamespace + "tpAmb").Value) + cDestinatario + "&dhEmi=" + Converte.CHex(Converte.CString(xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "ide").Element(xsNamespace + "dhEmi").Value)) + "&vNF=" + xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "total").Element(xsNamespace + "ICMSTot").Element(xsNamespace + "vNF").Value + "&vICMS=" + xmlDocument.Element(xsNamespace + "infNFe").Element(xsNamespace + "total").Element(xsNamespace + "ICMSTot").Element(xsNamespace + "vICMS").Value + "&digVal=" + Converte.CHex(Converte.CString(xmlDocument.Element(signNamespace + "Signature").Element(signNamespace + "SignedInfo").Element(signNamespace + "Reference").Element(signNamespace + "DigestValue").Value)) + "&cIdToken=" + Converte.CString(xIdCodSegurancaContribuinte, 6) + "&cHashQRCode=" + Criptografia.GerarHashSHA1(baseDoHashTokenSha1);
                XElement infSupl = new XElement(xsNamespace + "infNFeSupl", new XElement(xsNamespace + "qrCode"));
                // The URL is added as a CDATA section, so its ampersands are written as they are
                // instead of being escaped as entities.
                infSupl.Element(xsNamespace + "qrCode").Add(new XCData(xmlNFceUrl));
                // infNFeSupl is inserted immediately before Signature, placing it between infNFe
                // and the signature at the root level. The DigestValue read above already requires
                // that Signature exists.
                xmlDocument.Element(signNamespace + "Signature").AddBeforeSelf(infSupl);
                // The declaration is added by hand because XElement.ToString never emits one.
                // DisableFormatting keeps the output free of added indentation and line breaks.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xmlDocument.ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception ex)
            {
                // On failure the original XML comes back with RetNumero 1. A caller that only
                // checks the returned string cannot tell that the block was not added.
                RetNumero = 1;
                RetTexto = ex.Message;
                return xXml;
            }
        }

        /// <summary>
        /// Wraps one authorization document in an enviNFe batch. The idLote is zero-padded to
        /// twelve digits, so 42 becomes 000000000042, and indSinc defaults to 0. Remove(0, 38)
        /// strips the declaration that the NFe builders prepend. Input shorter than 38 characters
        /// throws into the catch, and input with a different prefix is cut at the same fixed
        /// position.
        /// </summary>
        public string xmlLote(string xArquivo, int xIdLote, int xIndSinc = 0)
        {
            RetNumero = 0;
            RetTexto = string.Empty;
            try
            {
                StringBuilder ArqXml = new StringBuilder();
                ArqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                ArqXml.Append("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">");
                ArqXml.Append("<idLote>" + String.Format("{0:D12}", xIdLote) + "</idLote>");
                ArqXml.Append("<indSinc>" + xIndSinc + "</indSinc>");
                // The NFe element is inserted as text with no parsing, so any signature already in
                // it is carried over byte for byte.
                ArqXml.Append(xArquivo.Remove(0, 38));
                ArqXml.Append("</enviNFe>");

                RetNumero = 0;
                RetTexto = "Sucesso ao criar o Lote.";

                return ArqXml.ToString();

            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Gerar Lote. \n\r" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gera o Xml da NFe para verificação
        /// </summary>
        /// <param name="xId">Id da NFe</param>
        /// <returns>String do Xml de verificação da NFe</returns>
        public string xmlConsulta(int xtpAmb, string xId)
        {
            // Builds the situation query from the environment and the key. Both are inserted
            // without escaping or length checks, so the catch only guards the string
            // concatenation.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" +
                            "<tpAmb>" + xtpAmb + "</tpAmb>" +
                            "<xServ>CONSULTAR</xServ>" +
                            "<chNFe>" + xId + "</chNFe>" +
                        "</consSitNFe>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Verificação. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gera o Xml de Status de Serviço
        /// </summary>
        /// <param name="xtpAmb">1-Produção, 2-Homologação</param>
        /// <param name="xCUf">Código do Estado do Emitente</param>
        /// <returns>String do Xml de Status de Serviço</returns>
        public string xmlConsultaStatus(int xtpAmb, int xCUf)
        {
            // The status request needs only the environment and the state code, both written as
            // plain integers.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<consStatServ xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" +
                            "<tpAmb>" + xtpAmb + "</tpAmb>" +
                            "<cUF>" + xCUf + "</cUF>" +
                            "<xServ>STATUS</xServ>" +
                        "</consStatServ>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Verificação. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gera o Xml da NFe para Retorno de Autorização do Lote
        /// </summary>
        /// <param name="xtbAmb">Código do Ambiente</param>
        /// <param name="xNRec">Número de Recibo</param>
        /// <returns>String com o Xml de Retorno de Autorização</returns>
        public string xmlRetAutorizacao(int xtbAmb, string xNRec)
        {
            // xtbAmb is written into the tpAmb element, and the receipt number is inserted as
            // given.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" +
                        "<tpAmb>" + xtbAmb + "</tpAmb>" +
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
        /// Gera o Xml de Inutilização de Numeração
        /// </summary>
        /// <param name="xtpAmb">1-Produção, 2-Homologação</param>
        /// <param name="xCUF">Código do Estado do Emitente</param>
        /// <param name="xSerie">Série</param>
        /// <param name="xCNPJ">CNPJ do Emitente</param>
        /// <param name="xNInicial">Número Inicial</param>
        /// <param name="xNFinal">Número Final</param>
        /// <param name="xAno">Ano</param>
        /// <param name="xJustificativa">Texto da Justificativa</param>
        /// <param name="xMod">Modelo do Documento</param>
        /// <returns>String do Xml de Inutilização</returns>
        public string xmlInutilizacao(int xtpAmb, int xCUF, int xSerie, string xCNPJ, int xNInicial, int xNFinal, string xAno, string xJustificativa, string xMod = "55")
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                // String.Format ignores the D specifiers on the string arguments xAno and xMod, so
                // both enter the Id exactly as given. The series is padded by ToString("000"), and
                // the two numbers by D9. For example, xCUF 35, a 14-digit CNPJ, xMod "55", series
                // 1 and numbers 5 to 9 give ID35, then xAno, the CNPJ, 55, 001, 000000005 and
                // 000000009.
                string Id = "ID" + xCUF + String.Format("{0:D2}", xAno) + xCNPJ + String.Format("{0:D2}", xMod) + String.Format("{0:D3}", xSerie.ToString("000")) + String.Format("{0:D9}", xNInicial) + String.Format("{0:D9}", xNFinal);

                // Inside infInut the series is written unpadded, and only the justification is
                // escaped. A null justification throws at ToString, and the catch reports it.
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<inutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" +
                        "<infInut Id=\"" + Id + "\">" +
                        "<tpAmb>" + xtpAmb + "</tpAmb>" +
                        "<xServ>INUTILIZAR</xServ>" +
                        "<cUF>" + xCUF + "</cUF>" +
                        "<ano>" + String.Format("{0:D2}", xAno) + "</ano>" +
                        "<CNPJ>" + xCNPJ + "</CNPJ>" +
                        "<mod>" + xMod + "</mod>" +
                        "<serie>" + xSerie + "</serie>" +
                        "<nNFIni>" + xNInicial + "</nNFIni>" +
                        "<nNFFin>" + xNFinal + "</nNFFin>" +
                        "<xJust>" + SecurityElement.Escape(xJustificativa.ToString()) + "</xJust>" +
                        "</infInut>" +
                        "</inutNFe>";
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Inutilização. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gera o Xml da NFe para Consulta de Cadastro
        /// </summary>
        /// <param name="xUF">Sigla do estado</param>
        /// <param name="xDoc">Número do CNPJ ou CPF</param>
        /// <returns>String do Xml de Cadastro</returns>
        public string xmlCadastro(int xtpAmb, string xUF, string xDoc)
        {
            // A null or empty document fails here before any other work, with a generic message.
            RetNumero = 0;
            RetTexto = string.Empty;

            //Validar o Documento
            if (string.IsNullOrEmpty(xDoc))
            {
                RetNumero = 1;
                RetTexto = "Informe um documento valido.";
                return string.Empty;
            }
            else
            {
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                // The mask characters . , - / have been removed, and the remaining length alone
                // picks the tag: 11 characters give CPF and 14 give CNPJ. For example,
                // 99.999.999/9999-99 becomes 14 digits and a CNPJ tag. The content is not checked
                // to be digits.
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    default:
                        RetNumero = 1;
                        // The error text appends the stripped document, so the caller sees the
                        // value whose length was rejected.
                        RetTexto = "Informe um documento valido." + xDoc.ToString();
                        return string.Empty;
                }

                //Gerar o Xml
                try
                {
                    // This request uses version 2.00 and single-quoted attributes, unlike the
                    // other documents in the class. UF and the document are inserted unescaped.
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<ConsCad xmlns='http://www.portalfiscal.inf.br/nfe' versao='2.00'>" +
                            "<infCons>" +
                            "<xServ>CONS-CAD</xServ>" +
                            "<UF>" + xUF + "</UF>" +
                            Tag +
                            "</infCons>" +
                            "</ConsCad>";
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Gerar o Arquivo Xml Consulta Cadastro. Detalhe: " + ex.Message;
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Evento de Carta de Correção
        /// </summary>
        /// <param name="xtpAmb">1-Produção, 2-Homologação</param>
        /// <param name="xCUF">Código do Órgão</param>
        /// <param name="xDoc">CPF ou CNPJ</param>
        /// <param name="xchNFe">Chave de Acesso da NFe</param>
        /// <param name="xdhEvento">Data e hora do Evento</param>
        /// <param name="xnSeqEvento">Número da CCe</param>
        /// <param name="xCorrecao">Texto da Correção</param>
        /// <param name="xCondUso">Condição de Uso</param>
        /// <returns>Texto do Arquivo</returns>
        public string xmlEventoCce(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xCorrecao, string xCondUso)
        {
            // Unlike xmlCadastro, there is no explicit null check. A null xDoc throws at Replace
            // inside the try and is reported through the catch with the event message.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                //Validar o Documento
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CPF valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    //CNPJ valido
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return string.Empty;
                }

                //Gerar o Evento
                StringBuilder arqXml = new StringBuilder();
                arqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                arqXml.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
                // The Id is ID, then 110110, the key and the sequence padded to two digits, so
                // sequence 3 ends the Id in 03. This Id uses single quotes while the root element
                // uses double quotes. The key is not validated, so a wrong-length key gives a
                // wrong-length Id.
                arqXml.Append("<infEvento Id='ID110110" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                arqXml.Append("<cOrgao>" + xCUF + "</cOrgao>");
                arqXml.Append("<tpAmb>" + xtpAmb + "</tpAmb>");
                arqXml.Append(Tag);
                arqXml.Append("<chNFe>" + xchNFe + "</chNFe>");
                arqXml.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                arqXml.Append("<tpEvento>110110</tpEvento>");
                arqXml.Append("<nSeqEvento>" + xnSeqEvento + "</nSeqEvento>");
                arqXml.Append("<verEvento>1.00</verEvento>");
                arqXml.Append("<detEvento versao='1.00'>");
                arqXml.Append("<descEvento>Carta de Correcao</descEvento>");
                // Only the correction text is escaped. The key, the timestamp and the codes are
                // inserted as given.
                arqXml.Append("<xCorrecao>" + SecurityElement.Escape(xCorrecao) + "</xCorrecao>");
                // The condition-of-use text comes from xRetCondUso. It is fixed text and is
                // written without escaping.
                arqXml.Append("<xCondUso>" + xRetCondUso() + "</xCondUso>");
                arqXml.Append("</detEvento>");
                arqXml.Append("</infEvento>");
                arqXml.Append("</evento>");

                return arqXml.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento Carta de Correção. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Evento de Cancelamento da NFe
        /// </summary>
        /// <param name="xtpAmb">1-Produção, 2-Homologação</param>
        /// <param name="xCUF">Código do Órgão</param>
        /// <param name="xDoc">CPF ou CNPJ</param>
        /// <param name="xchNFe">Chave de Acesso da NFe</param>
        /// <param name="xdhEvento">Data e hora do Evento</param>
        /// <param name="xnSeqEvento">Número Sequencial do Evento</param>
        /// <param name="xJust">Texto da Justificativa</param>
        /// <returns>Texto do Arquivo</returns>
        public string xmlEventoCancelamento(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, string xJust, string xnProtAutorizacao)
        {
            // Uses the same document handling and Id scheme as the correction event, with 110111
            // as the code, and escapes both the protocol number and the justification.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                //Validar o Documento
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CPF valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    //CNPJ valido
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return string.Empty;
                }

                // Gerar o Evento
                StringBuilder arqXml = new StringBuilder();
                arqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                arqXml.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
                // Because the sequence number is part of the Id, sending the same key and sequence
                // twice produces identical Ids.
                arqXml.Append("<infEvento Id='ID110111" + xchNFe + xnSeqEvento.ToString("00") + "'>");
                arqXml.Append("<cOrgao>" + xCUF + "</cOrgao>");
                arqXml.Append("<tpAmb>" + xtpAmb + "</tpAmb>");
                arqXml.Append(Tag);
                arqXml.Append("<chNFe>" + xchNFe + "</chNFe>");
                arqXml.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                arqXml.Append("<tpEvento>110111</tpEvento>");
                arqXml.Append("<nSeqEvento>" + xnSeqEvento + "</nSeqEvento>");
                arqXml.Append("<verEvento>1.00</verEvento>");
                arqXml.Append("<detEvento versao='1.00'>");
                arqXml.Append("<descEvento>Cancelamento</descEvento>");
                arqXml.Append("<nProt>" + SecurityElement.Escape(xnProtAutorizacao) + "</nProt>");
                arqXml.Append("<xJust>" + SecurityElement.Escape(xJust) + "</xJust>");                
                arqXml.Append("</detEvento>");
                arqXml.Append("</infEvento>");
                arqXml.Append("</evento>");
               
                return arqXml.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Evento de Manifestacao
        /// </summary>
        /// <param name="xtpAmb">1-Produção, 2-Homologação</param>
        /// <param name="xCUF">Código do Órgão</param>
        /// <param name="xDoc">CPF ou CNPJ</param>
        /// <param name="xchNFe">Chave de Acesso da NFe</param>
        /// <param name="xdhEvento">Data e hora do Evento</param>
        /// <param name="xnSeqEvento">Número Sequencial do Evento</param>
        /// <param name="xTpManifestacao">Tipo da Manifestação, Tabela 6.5.2</param>
        /// <returns>Texto do Arquivo</returns>
        public string xmlEventoManifestacao(int xtpAmb, int xCUF, string xDoc, string xchNFe, string xdhEvento, int xnSeqEvento, tpManifestacao xTpManifestacao, string xJust)
        {
            // Uses the same document handling as the other events. The event code and description
            // come from the enum value passed in.
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                //Validar o Documento
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CPF valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    //CNPJ valido
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc;
                        return string.Empty;
                }

                // Gerar o Evento
                StringBuilder arqXml = new StringBuilder();
                arqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                arqXml.Append("<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
                // The enum's integer value serves as the event code both in the Id and in
                // tpEvento. For Ciencia_da_Operacao, the Id becomes ID210210 followed by the key
                // and the two-digit sequence.
                arqXml.Append("<infEvento Id='ID" + ((int)xTpManifestacao).ToString() + xchNFe + xnSeqEvento.ToString("00") + "'>");
                arqXml.Append("<cOrgao>" + xCUF + "</cOrgao>");
                arqXml.Append("<tpAmb>" + xtpAmb + "</tpAmb>");
                arqXml.Append(Tag);
                arqXml.Append("<chNFe>" + xchNFe + "</chNFe>");
                arqXml.Append("<dhEvento>" + xdhEvento + "</dhEvento>");
                arqXml.Append("<tpEvento>" + ((int)xTpManifestacao).ToString() + "</tpEvento>");
                arqXml.Append("<nSeqEvento>" + xnSeqEvento + "</nSeqEvento>");
                arqXml.Append("<verEvento>1.00</verEvento>");
                arqXml.Append("<detEvento versao='1.00'>");
                // descEvento is the enum member name with underscores turned into spaces, so
                // Confirmacao_da_Operacao is written as "Confirmacao da Operacao". Renaming an
                // enum member changes this text.
                arqXml.Append("<descEvento>" + xTpManifestacao.ToString().Replace("_", " ") + "</descEvento>");
                // The justification is optional: null or empty omits the xJust element entirely.
                if (!string.IsNullOrEmpty(xJust))
                {
                    arqXml.Append("<xJust>" + SecurityElement.Escape(xJust) + "</xJust>");
                }
                arqXml.Append("</detEvento>");
                arqXml.Append("</infEvento>");
                arqXml.Append("</evento>");

                return arqXml.ToString();
            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Erro ao Gerar o Arquivo Xml de Evento da Manifestacao. Detalhe: " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// The three envelope methods are identical. Each drops the first 38 characters, the
        /// declaration the event builders write, and wraps the rest in envEvento with a fixed
        /// idLote of 1. They have no try, so input shorter than 38 characters throws
        /// ArgumentOutOfRangeException to the caller, and RetNumero stays untouched.
        /// </summary>
        public string xmlEnvEventoCancelamento(string xArqXml)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" +
                            "<idLote>1</idLote>" + xArqXml.Substring(38, xArqXml.Length - 38) +
                            "</envEvento>";
        }

        /// <summary>
        /// Same as xmlEnvEventoCancelamento: the declaration is cut at character 38, and the event
        /// is wrapped with idLote 1.
        /// </summary>
        public string xmlEnvEventoCce(string xArqXml)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" +
                            "<idLote>1</idLote>" + xArqXml.Substring(38, xArqXml.Length - 38) +
                            "</envEvento>";
        }

        /// <summary>
        /// This is the general form of the two envelopes above and can wrap a manifestation event
        /// the same way.
        /// </summary>
        public string xmlEnvEvento(string xArqXml)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                            "<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">" +
                            "<idLote>1</idLote>" + xArqXml.Substring(38, xArqXml.Length - 38) +
                            "</envEvento>";
        }

        /// <summary>
        /// Joins the authorized NFe with the protocol from the service response into one nfeProc
        /// document. Whatever RetTag returns for NFe and for protNFe is placed between opening and
        /// closing tags written here, with fixed namespace and version attributes.
        /// </summary>
        public string xmlProcNFe(string xArqXml, string xArqRetXml)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            try
            {
                StringBuilder ArqXml = new StringBuilder();
                ArqXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                ArqXml.Append("<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">");
                ArqXml.Append("<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                ArqXml.Append(xArqXml.RetTag("NFe"));
                ArqXml.Append("</NFe>");

                ArqXml.Append("<protNFe versao=\"3.10\">");
                ArqXml.Append(xArqRetXml.RetTag("protNFe"));
                ArqXml.Append("</protNFe>");

                ArqXml.Append("</nfeProc>");

                // Success sets a status message in RetTexto, unlike xmlAutorizacao, which leaves
                // the XML there.
                RetNumero = 0;
                RetTexto = "Sucesso ao criar o Arquivo de Distribuição.";

                return ArqXml.ToString();

            }
            catch (Exception ex)
            {
                RetNumero = 1;
                RetTexto = "Gerar Arquivo de Distribuição. \n\r" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Applies the same document check and CPF/CNPJ choice as xmlCadastro. The last NSU goes
        /// through Alinhamento.AlinhaDireita with "0" and 15 before it is written inside distNSU.
        /// </summary>
        public string xmlNFeDistribuicaoDFeStubUltNSU(int xCUf, int xTpAmb, string xDoc, Int64 xUltNSU)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            //Validar o Documento
            if (string.IsNullOrEmpty(xDoc))
            {
                RetNumero = 1;
                RetTexto = "Informe um documento valido.";
                return string.Empty;
            }
            else
            {
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    //CPF valido
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CNPJ valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc.ToString();
                        return string.Empty;
                }

                //Gerar o Xml
                try
                {
                    // The state code goes into cUFAutor. The document tag sits between it and the
                    // NSU group, in the order the string is concatenated.
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                             "<distDFeInt xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" +
                                "<tpAmb>" + xTpAmb + "</tpAmb>" +
                                "<cUFAutor>" + xCUf + "</cUFAutor>" +
                                Tag +
                                "<distNSU>" +
                                    "<ultNSU>" + Alinhamento.AlinhaDireita(xUltNSU.ToString(), "0", 15) + "</ultNSU>" +
                                "</distNSU>" +
                             "</distDFeInt>";
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Gerar o Arquivo Xml Consulta Destinatário. Detalhe: " + ex.Message;
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Identical to the last-NSU query, except that the group is consNSU with an NSU element,
        /// requesting one specific number.
        /// </summary>
        public string xmlNFeDistribuicaoDFeStubNSU(int xCUf, int xTpAmb, string xDoc, Int64 xNSU)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            //Validar o Documento
            if (string.IsNullOrEmpty(xDoc))
            {
                RetNumero = 1;
                RetTexto = "Informe um documento valido.";
                return string.Empty;
            }
            else
            {
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    //CPF valido
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CNPJ valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc.ToString();
                        return string.Empty;
                }

                //Gerar o Xml
                try
                {
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<distDFeInt xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" +
                                    "<tpAmb>" + xTpAmb + "</tpAmb>" +
                                    "<cUFAutor>" + xCUf + "</cUFAutor>" +
                                    Tag +
                                    "<consNSU>" +
                                        "<NSU>" + Alinhamento.AlinhaDireita(xNSU.ToString(), "0", 15) + "</NSU>" +
                                    "</consNSU>" +
                                "</distDFeInt>";
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Gerar o Arquivo Xml Consulta Destinatário. Detalhe: " + ex.Message;
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Query by key. Unlike the NSU variants, it has no cUFAutor element, and the key is
        /// inserted without checks.
        /// </summary>
        public string xmlNFeDistribuicaoDFeStubChave(int xtpAmb, string xDoc, string xChave)
        {
            RetNumero = 0;
            RetTexto = string.Empty;

            //Validar o Documento
            if (string.IsNullOrEmpty(xDoc))
            {
                RetNumero = 1;
                RetTexto = "Informe um documento valido.";
                return string.Empty;
            }
            else
            {
                //Remover os caracteres da mascara
                xDoc = xDoc
                    .Replace(".", string.Empty)
                    .Replace(",", string.Empty)
                    .Replace("-", string.Empty)
                    .Replace("/", string.Empty);

                //Pegar o número de caracteres do documento
                int xLength = xDoc.Length;
                string Tag = string.Empty;

                //Se o tamanho for 11 é CPF, se for 14 é CNPJ e qualquer outro valor é inválido
                switch (xLength)
                {
                    //CPF valido
                    case 11:
                        Tag = "<CPF>" + xDoc + "</CPF>";
                        break;
                    //CNPJ valido
                    case 14:
                        Tag = "<CNPJ>" + xDoc + "</CNPJ>";
                        break;
                    default:
                        RetNumero = 1;
                        RetTexto = "Informe um documento valido." + xDoc.ToString();
                        return string.Empty;
                }

                //Gerar o Xml
                try
                {
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                        "<distDFeInt xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.01\">" +
                                    "<tpAmb>" + xtpAmb + "</tpAmb>" +
                                    Tag +
                                    "<consChNFe>" +
                                        "<chNFe>" + xChave + "</chNFe>" +
                                    "</consChNFe>" +
                                "</distDFeInt>";
                }
                catch (Exception ex)
                {
                    RetNumero = 1;
                    RetTexto = "Erro ao Gerar o Arquivo Xml Consulta Destinatário. Detalhe: " + ex.Message;
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the fixed condition-of-use text for the correction event. The StringBuilder
        /// holds a single append, so the result is that literal.
        /// </summary>
        public string xRetCondUso()
        {

            StringBuilder ArqXml = new StringBuilder();
            ArqXml.Append("A Carta de Correção é disciplinada pelo § 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.");

            return ArqXml.ToString();
        }

        /// <summary>
        /// Member values are written as event codes, and member names, with underscores replaced,
        /// as descriptions in xmlEventoManifestacao. Both the value and the name of each member
        /// therefore end up in the XML.
        /// </summary>
        public enum tpManifestacao
        {
            Confirmacao_da_Operacao = 210200,
            Ciencia_da_Operacao = 210210,
            Desconhecimento_da_Operacao = 210220,
            Operacao_nao_Realizada = 210240,
        }    
    }
}
