/*
 * Builds the sample notes that the tests sign, validate and send. Txt reads the 3.10 sample text.
 * NFe400 and NFe310 fill the 4.00 and 3.10 Estrutura sections and hand their tables to each
 * version's Arquivos.xmlAutorizacao. SemDeclaracao reshapes any XML. Each section's Gerar call
 * runs before its result is used. A RetNumero of 1 on an item, on a checked section or on Arquivos
 * becomes an Exception carrying RetTexto, so a test fails at the step that went wrong and not on a
 * later assertion.
 */
using System;
using System.Data;
using System.IO;
using E4 = FenmeVex.v400.Esquema.PL009v.Estrutura;
using E3 = FenmeVex.v310.Esquema.PL008d.Estrutura;

namespace FenmeVex.Tests
{
    /// <summary>
    /// Monta as notas de teste pelos caminhos do próprio FenmeVex: o TXT do exemplo (3.10) e as
    /// seções da Estrutura (4.00 e 3.10).
    /// </summary>
    public static class Notas
    {
        /// <summary>
        /// Both builders put this key in Ide_Id, and ServicosTests replaces every occurrence of
        /// this text in the Txt output with a new key. That replacement only has an effect when
        /// nota.txt contains the same text.
        /// </summary>
        public const string Chave = "35261211222333000181550010000001231123456780";

        /// <summary>
        /// Reads nota.txt from the test output folder (the AppDomain base directory) on every call.
        /// File.ReadAllText throws if the file is not there.
        /// </summary>
        public static string Txt()
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nota.txt"));
        }

        /// <summary>
        /// xItem ajusta cada item antes do GerarDet; xPags e xTabRastro trocam os pagamentos e os
        /// rastros padrão.
        /// </summary>
        public static string NFe400(string xMod = "55", string xNatOp = "VENDA DE MERCADORIA", Action<E4.Det> xItem = null, E4.Pag[] xPags = null, DataTable xTabRastro = null)
        {
            // Ide_dhEmi takes DateTime.Now, so the output varies between calls. Model "65"
            // switches the print type to 4, and any other model keeps 1.
            var ide = new E4.Ide { Ide_Id = Chave, Ide_Versao = "4.00", Ide_cUf = 35, Ide_cNf = 12345678, Ide_natOp = xNatOp, Ide_mod = xMod, Ide_serie = 1, Ide_nnf = 123, Ide_dhEmi = DateTime.Now, Ide_tpNF = 1, Ide_idDest = 1, Ide_cMunFG = 3550308, Ide_tpImp = xMod == "65" ? 4 : 1, Ide_tpEmis = 1, Ide_cDV = 0, Ide_tpAmb = 2, Ide_finNfe = 1, Ide_indFinal = 1, Ide_indPres = 1, Ide_verProc = "Testes 1.0" };
            var emit = new E4.Emit { Emit_CNPJ = "11.222.333/0001-81", Emit_xNome = "EMPRESA EMITENTE LTDA", Emit_xFant = "EMITENTE", Emit_xLgr = "RUA DAS FLORES", Emit_nro = "100", Emit_xBairro = "CENTRO", Emit_cMun = 3550308, Emit_xMun = "SAO PAULO", Emit_UF = "SP", Emit_CEP = 1001000, Emit_cPais = 1058, Emit_xPais = "BRASIL", Emit_IE = "111111111111", Emit_CRT = 3 };
            var dest = new E4.Dest { Dest_CNPJ = "99888777000166", Dest_xNome = "CLIENTE DESTINATARIO SA", Dest_xLgr = "AVENIDA BRASIL", Dest_nro = "200", Dest_xBairro = "JARDIM", Dest_cMun = 3550308, Dest_xMun = "SAO PAULO", Dest_UF = "SP", Dest_CEP = 1002000, Dest_cPais = 1058, Dest_xPais = "BRASIL", Dest_indIEDest = 9, Dest_habilitar = true };
            var det = new E4.Det();
            // A blank Det only supplies the item table. The loop then replaces det with real
            // items, and each GerarDet writes into this same tabDet.
            DataTable tabDet = det.TabDet();
            for (int i = 1; i <= 2; i++)
            {
                // Each of the two items is worth 50. vBC 50 at 18% gives vICMS 9, PIS at 1.65%
                // gives 0.825 (written as 0.83), and COFINS at 7.6% gives 3.8.
                det = new E4.Det { Det_idProd = Guid.NewGuid(), Det_nItem = i, Det_cProd = "P00" + i, Det_cEAN = "SEM GTIN", Det_cEANTrib = "SEM GTIN", Det_xProd = "PRODUTO " + i, Det_NCM = "61091000", Det_CFOP = 5102, Det_uCom = "UN", Det_uTrib = "UN", Det_qCom = 1, Det_qTrib = 1, Det_vUnCom = 50, Det_vUnTrib = 50, Det_vProd = 50, Det_indTot = 1, Det_orig = 0, Det_CST = 0, Det_modBC = 3, Det_vBC = 50, Det_pICMS = 18, Det_vICMS = 9, Det_Pis_cst = 1, Det_Pis_vBC = 50, Det_Pis_pPIS = 1.65m, Det_Pis_vPIS = 0.83m, Det_Cofins_CST = 1, Det_Cofins_vBC = 50, Det_Cofins_pCOFINS = 7.6m, Det_Cofins_vCOFINS = 3.8m };
                // The caller's hook runs after the defaults are set and before GerarDet, so
                // whatever it changes is what goes into the table. A null hook leaves the items as
                // they are.
                xItem?.Invoke(det);
                det.GerarDet(tabDet);
                // RetNumero 1 marks a failed GerarDet, and the exception stops the build at the
                // offending item with its message.
                if (det.RetNumero == 1) throw new Exception(det.RetTexto);
            }
            // The totals are the two items added up: vBC 50+50=100, vICMS 9+9=18, vPIS
            // 0.83+0.83=1.66 and vCOFINS 3.8+3.8=7.6, with vNF equal to vProd at 100. A hook that
            // changes item values does not update these.
            var total = new E4.Total { Total_vBC = 100, Total_vICMS = 18, Total_vProd = 100, Total_vPIS = 1.66m, Total_vCOFINS = 7.6m, Total_vNF = 100 };
            DataTable tabPag = new E4.Pag().TabPag();
            // Without xPags, a single payment of type 1 for the full 100 is used. A caller's array
            // replaces it entirely, and an empty array leaves tabPag with no payments.
            foreach (var pag in xPags ?? new[] { new E4.Pag { Pag_idPag = Guid.NewGuid(), Pag_tPag = 1, Pag_vPag = 100 } })
                pag.GerarPag(tabPag);
            var arq = new FenmeVex.v400.Esquema.Arquivos();
            // The arguments must follow the xmlAutorizacao parameter order. Sections the note does
            // not use still go in as the tables or results of their own Tab and Gerar methods.
            // Transp goes through Gera with null, so its RetNumero is not checked.
            string xml = arq.xmlAutorizacao(Gera(ide.GerarIde(), ide), Gera(emit.GerarEmit(), emit), Gera(dest.GerarDest(), dest), new E4.AutXml().TabAutXml(), tabDet,
                Gera(total.GerarTotal(), total), Gera(new E4.Transp { Transp_modFrete = 9 }.GerarTransp(), null), new E4.Vol().TabVol(), new E4.Cobr().TabCob(), new E4.Dup().TabDup(),
                new E4.InfAdic { Infadic_infCpl = "NOTA DE TESTE" }.GerarInfAdic(), new E4.NFRef().TabNFRef(), new E4.DI().TabDI(), new E4.Adi().TabAdi(), new E4.DetExport().TabDetExport(),
                tabPag, new E4.Card().TabCard(), new E4.Exporta().GerarExporta(), new E4.Compra().GerarCompra(), xTabRastro ?? new E4.Rastro().TabRastro());
            // Arquivos reports failure the same way as the sections, through RetNumero 1 and
            // RetTexto.
            if (arq.RetNumero == 1) throw new Exception(arq.RetTexto);
            return xml;
        }

        public static string NFe310()
        {
            // Unlike the 4.00 Ide, this one also sets Ide_indPag and Ide_dhSaiEnt, the latter from
            // the current time.
            var ide = new E3.Ide { Ide_Id = Chave, Ide_Versao = "3.10", Ide_cUf = 35, Ide_cNf = 12345678, Ide_natOp = "VENDA", Ide_indPag = 0, Ide_mod = "55", Ide_serie = 1, Ide_nnf = 123, Ide_dhEmi = DateTime.Now, Ide_dhSaiEnt = DateTime.Now, Ide_tpNF = 1, Ide_idDest = 1, Ide_cMunFG = 3550308, Ide_tpImp = 1, Ide_tpEmis = 1, Ide_cDV = 0, Ide_tpAmb = 2, Ide_finNfe = 1, Ide_indFinal = 1, Ide_indPres = 1, Ide_verProc = "Testes 1.0" };
            var emit = new E3.Emit { Emit_CNPJ = "11222333000181", Emit_xNome = "EMPRESA EMITENTE LTDA", Emit_xFant = "EMITENTE", Emit_xLgr = "RUA DAS FLORES", Emit_nro = "100", Emit_xBairro = "CENTRO", Emit_cMun = 3550308, Emit_xMun = "SAO PAULO", Emit_UF = "SP", Emit_CEP = 1001000, Emit_cPais = 1058, Emit_xPais = "BRASIL", Emit_IE = "111111111111", Emit_CRT = 3 };
            var dest = new E3.Dest { Dest_CNPJ = "99888777000166", Dest_xNome = "CLIENTE DESTINATARIO SA", Dest_xLgr = "AVENIDA BRASIL", Dest_nro = "200", Dest_xBairro = "JARDIM", Dest_cMun = 3550308, Dest_xMun = "SAO PAULO", Dest_UF = "SP", Dest_CEP = 1002000, Dest_cPais = 1058, Dest_xPais = "BRASIL", Dest_indIEDest = 9, Dest_habilitar = true };
            // The 3.10 note has a single item of 100, and the totals below repeat its values: ICMS
            // at 18% of 100 is 18, PIS is 1.65 and COFINS is 7.6.
            var det = new E3.Det { Det_idProd = Guid.NewGuid(), Det_nItem = 1, Det_cProd = "P001", Det_xProd = "PRODUTO 1", Det_NCM = "61091000", Det_CFOP = 5102, Det_uCom = "UN", Det_uTrib = "UN", Det_qCom = 1, Det_qTrib = 1, Det_vUnCom = 100, Det_vUnTrib = 100, Det_vProd = 100, Det_indTot = 1, Det_orig = 0, Det_CST = 0, Det_modBC = 3, Det_vBC = 100, Det_pICMS = 18, Det_vICMS = 18, Det_Pis_cst = 1, Det_Pis_vBC = 100, Det_Pis_pPIS = 1.65m, Det_Pis_vPIS = 1.65m, Det_Cofins_CST = 1, Det_Cofins_vBC = 100, Det_Cofins_pCOFINS = 7.6m, Det_Cofins_vCOFINS = 7.6m };
            DataTable tabDet = det.TabDet();
            det.GerarDet(tabDet);
            if (det.RetNumero == 1) throw new Exception(det.RetTexto);
            var total = new E3.Total { Total_vBC = 100, Total_vICMS = 18, Total_vProd = 100, Total_vPIS = 1.65m, Total_vCOFINS = 7.6m, Total_vNF = 100 };
            // Cobr carries a single invoice of 100 through GerarCob, whereas the 4.00 builder
            // sends an empty Cobr table.
            var cobr = new E3.Cobr { Cobr_nFat = "001", Cobr_vOrig = 100, Cobr_vLiq = 100 };
            var arq = new FenmeVex.v310.Esquema.PL008d.Arquivos();
            // Section outputs go straight into xmlAutorizacao without Gera, so only det and arq
            // have their RetNumero checked here.
            string xml = arq.xmlAutorizacao(ide.GerarIde(), emit.GerarEmit(true), dest.GerarDest(), new E3.AutXml().TabAutXml(), tabDet, total.GerarTotal(), new E3.Transp { Transp_modFrete = 9 }.GerarTransp(),
                new E3.Vol().TabVol(), cobr.GerarCob(), new E3.Dup().TabDup(), new E3.InfAdic { Infadic_infCpl = "NOTA DE TESTE" }.GerarInfAdic(), new E3.NFRef().TabNFRef(), new E3.DI().TabDI(), new E3.Adi().TabAdi(),
                new E3.DetExport().TabDetExport(), new E3.Pag().TabPag(), new E3.Card().TabCard(), new E3.Exporta().GerarExporta(), new E3.Compra().GerarCompra());
            if (arq.RetNumero == 1) throw new Exception(arq.RetTexto);
            return xml;
        }

        /// <summary>
        /// O XML como o Transmissor o entrega à assinatura: sem a declaração.
        /// </summary>
        public static string SemDeclaracao(string xXml)
        {
            // XElement.Parse drops the XML declaration, and DisableFormatting writes the element
            // back without added indentation. Malformed input throws an XmlException.
            return System.Xml.Linq.XElement.Parse(xXml).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Arguments are evaluated left to right, so in a call like Gera(ide.GerarIde(), ide) the
        /// Gerar call has already run when RetNumero is read here. A null section skips the check,
        /// and the table is returned unchanged.
        /// </summary>
        private static DataTable Gera(DataTable xTabela, E4 xSecao)
        {
            if (xSecao != null && xSecao.RetNumero == 1) throw new Exception(xSecao.RetTexto);
            return xTabela;
        }
    }
}
