/*
 * Tests the note builders of three layout generations. These are the 3.10 TXT converter, the
 * section classes that fill table rows and assemble 4.00 and 3.10 notes, and the request documents
 * of the 2.00, 3.10 and 4.00 file classes. Rejections are checked the same way throughout: an
 * empty string or null result, RetNumero 1 and a message in RetTexto; a successful TXT conversion
 * leaves RetNumero at 0. Most checks parse the output with LINQ to XML and compare values as text,
 * so the number of decimal places is part of each check.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using A200 = FenmeVex.v200.Esquema.PL006q.Arquivos;
using A310 = FenmeVex.v310.Esquema.PL008d.Arquivos;
using A400 = FenmeVex.v400.Esquema.Arquivos;
using E3 = FenmeVex.v310.Esquema.PL008d.Estrutura;
using E4 = FenmeVex.v400.Esquema.PL009v.Estrutura;

namespace FenmeVex.Tests
{
    /// <summary>
    /// TXT para NF-e 3.10, NF-e a partir das seções e os documentos de pedido.
    /// </summary>
    public class DocumentosTests
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// The TXT records become an infNFe whose Id is NFe followed by the access key. Item and
        /// total values are compared as text, so the two-decimal formatting is tested too.
        /// </summary>
        [Fact]
        public void Txt_GeraNFe310ComItensETotais()
        {
            var arq = new A310();
            var xml = XElement.Parse(arq.xmlAutorizacao(Notas.Txt()));

            Assert.Equal(0, arq.RetNumero);
            Assert.Equal("NFe" + Notas.Chave, xml.Element(Nfe + "infNFe").Attribute("Id").Value);
            var itens = xml.Descendants(Nfe + "det").ToList();
            Assert.Equal(new[] { "1", "2" }, itens.Select(d => d.Attribute("nItem").Value));
            Assert.Equal("1.52", itens[0].Descendants(Nfe + "vCOFINS").Single().Value);
            Assert.Equal("80.00", itens[1].Descendants(Nfe + "vProd").Single().Value);
            var tot = xml.Descendants(Nfe + "ICMSTot").Single();
            Assert.Equal("100.00", tot.Element(Nfe + "vNF").Value);
            Assert.Equal("18.00", tot.Element(Nfe + "vICMS").Value);
        }

        /// <summary>
        /// An unusable TXT is not converted in part: the result is empty, RetNumero is 1 and
        /// RetTexto holds the expected message. The second case uses a J record, which the
        /// converter reports as unsupported.
        /// </summary>
        [Theory]
        [InlineData("A|3.10|NFe1|\nC|EMITENTE|\n", "não é uma nota fiscal válida")]
        [InlineData("B|35|1|VENDA|0|55|1|1|\nH|1||\nJ|\n", "Grupo J' não suportada")]
        public void Txt_RecusaArquivoInvalido(string xTexto, string xMensagem)
        {
            var arq = new A310();
            Assert.Equal(string.Empty, arq.xmlAutorizacao(xTexto));
            Assert.Equal(1, arq.RetNumero);
            Assert.Contains(xMensagem, arq.RetTexto);
        }

        [Fact]
        public void Txt_ICMS10ECombustivelNaCulturaComVirgula()
        {
            // Swaps the N02 ICMS line for an N03 line with ST fields and adds an LA fuel line
            // before M, so that item gets an ICMS10 group and a comb group.
            string txt = Notas.Txt().Replace("M|1.00|\nN02|0|00|3|20.00|18.0000|3.60|", "LA|320102001|12.5||15.5|SP|\nM|1.00|\nN03|0|10|3|20.00|18.0000|3.60|4|30.0000||26.00|18.0000|1.08|");
            var cultura = Thread.CurrentThread.CurrentCulture;
            // pt-BR uses a comma as its decimal separator, yet the TXT carries 12.5 and 15.5 with
            // dots. The converter must read them without regard to culture, and the output is
            // parsed with the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                var arq = new A310();
                var xml = XElement.Parse(arq.xmlAutorizacao(txt));
                Assert.Equal(0, arq.RetNumero);
                var icms = xml.Descendants(Nfe + "ICMS10").Single();
                Assert.Equal("10", icms.Element(Nfe + "CST").Value);
                Assert.Equal("4", icms.Element(Nfe + "modBCST").Value);
                Assert.Equal("26.00", icms.Element(Nfe + "vBCST").Value);
                Assert.Equal("1.08", icms.Element(Nfe + "vICMSST").Value);
                var comb = xml.Descendants(Nfe + "comb").Single();
                Assert.Equal(12.5m, decimal.Parse(comb.Element(Nfe + "pMixGN").Value, CultureInfo.InvariantCulture));
                Assert.Equal(15.5m, decimal.Parse(comb.Element(Nfe + "qTemp").Value, CultureInfo.InvariantCulture));
            }
            finally
            {
                // Culture belongs to the thread and other tests may run on this thread, so it is
                // restored even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        [Fact]
        public void Secoes_GeramNFe400E310()
        {
            // The versao attribute of infNFe tells the 4.00 note from the 3.10 note built from the
            // same kind of sections.
            var nfe4 = XElement.Parse(Notas.NFe400());
            Assert.Equal("4.00", nfe4.Element(Nfe + "infNFe").Attribute("versao").Value);
            Assert.Equal(2, nfe4.Descendants(Nfe + "det").Count());
            Assert.Equal("11222333000181", nfe4.Descendants(Nfe + "emit").Single().Element(Nfe + "CNPJ").Value);
            Assert.Equal("3.80", nfe4.Descendants(Nfe + "vCOFINS").First().Value);

            var nfe3 = XElement.Parse(Notas.NFe310());
            Assert.Equal("3.10", nfe3.Element(Nfe + "infNFe").Attribute("versao").Value);
            Assert.Equal("100.00", nfe3.Descendants(Nfe + "vNF").Single().Value);
        }

        [Fact]
        public void Secoes_CampoObrigatorioRecusadoImpedeGerar()
        {
            // An empty xNome fails the mandatory-field check. GerarEmit returns null instead of a
            // table and names the field in RetTexto.
            var emit = new E4.Emit { Emit_CNPJ = "11222333000181", Emit_xNome = "" };
            Assert.Null(emit.GerarEmit());
            Assert.Equal(1, emit.RetNumero);
            Assert.Contains("Razão Social - Tag Emitente", emit.RetTexto);
            // Sem validação a linha é montada mesmo assim.
            Assert.NotNull(emit.GerarEmit(false));
        }

        [Fact]
        public void Secoes_v400GruposDoItemNaOrdemDoLeiaute()
        {
            // The same Guid links the traceability row to item 1 through Det_idProd, which is how
            // rastro ends up inside that item's prod.
            Guid id = Guid.NewGuid();
            var rastro = new E4.Rastro { Rastro_idProd = id.ToString(), Rastro_nLote = "L1", Rastro_qLote = 1, Rastro_dFab = new DateTime(2026, 1, 1), Rastro_dVal = new DateTime(2027, 1, 1) };
            var tabRastro = rastro.TabRastro();
            // The row is built without validation, and the table goes to NFe400 as xTabRastro.
            rastro.GerarRastro(tabRastro, false);
            var pags = new[] { new E4.Pag { Pag_idPag = Guid.NewGuid(), Pag_tPag = 1, Pag_vPag = 60, Pag_vTroco = 5 }, new E4.Pag { Pag_idPag = Guid.NewGuid(), Pag_tPag = 3, Pag_vPag = 45 } };
            // Item 1 gets fuel values, retained and destination ST values and a devolution group.
            // Item 2 gets ISSQN with a process number.
            var xml = XElement.Parse(Notas.NFe400(xItem: d =>
            {
                if (d.Det_nItem == 1)
                {
                    d.Det_idProd = id;
                    d.Det_Comb_cProdANP = "320102001"; d.Det_Comb_descANP = "GASOLINA"; d.Det_Comb_UFCons = "SP"; d.Det_Comb_qBCProd = 3; d.Det_Comb_vAliqProd = 0.1m; d.Det_Comb_vCIDE = 0.3m;
                    d.Det_CST = 419; d.Det_vBCSTRet = 10; d.Det_vICMSSTRet = 2; d.Det_vBCSTDest = 20; d.Det_vICMSSTDest = 3;
                    d.Det_ImpDevol_habilitar = true; d.Det_ImpDevol_pDevol = 100; d.Det_ImpDevol_vIPIDevol = 1;
                }
                else
                {
                    d.Det_Issqn_habilitar = true; d.Det_Issqn_nProcesso = "PROC123";
                }
            }, xPags: pags, xTabRastro: tabRastro));

            var det = xml.Descendants(Nfe + "det").ToList();
            // The layout order is checked: impostoDevol after imposto, rastro before comb inside
            // prod, and the detPag entries before vTroco.
            Assert.Equal(new[] { "prod", "imposto", "impostoDevol" }, det[0].Elements().Select(e => e.Name.LocalName));
            var prod = det[0].Element(Nfe + "prod").Elements().Select(e => e.Name.LocalName).ToList();
            Assert.True(prod.IndexOf("rastro") >= 0 && prod.IndexOf("rastro") < prod.IndexOf("comb"));
            // qBCProd is written with four decimals and vICMSSTDest with two, so 3 becomes 3.0000
            // and 3.00.
            Assert.Equal("3.0000", det[0].Descendants(Nfe + "qBCProd").Single().Value);
            Assert.Equal("3.00", det[0].Descendants(Nfe + "vICMSSTDest").Single().Value);
            Assert.Equal("PROC123", det[1].Descendants(Nfe + "nProcesso").Single().Value);
            var pag = xml.Descendants(Nfe + "pag").Single();
            Assert.Equal(new[] { "detPag", "detPag", "vTroco" }, pag.Elements().Select(e => e.Name.LocalName));
            // The 5.00 comes from the first payment's Pag_vTroco of 5; the second payment sets
            // none.
            Assert.Equal("5.00", pag.Element(Nfe + "vTroco").Value);
        }

        [Fact]
        public void Secoes_LinhasDasTabelas()
        {
            // A null contingency time must be stored as an empty string, not DBNull, or
            // Assert.Equal fails.
            var ide = new E4.Ide { Ide_dhCont = null };
            Assert.Equal(string.Empty, ide.GerarIde(false).Rows[0]["ide_dhcont"]);
            // Phone numbers keep only their digits: (011) 91234-5678 becomes 011912345678, for
            // emitter and recipient alike.
            Assert.Equal("011912345678", new E4.Emit { Emit_fone = "(011) 91234-5678" }.GerarEmit(false).Rows[0]["emit_fone"]);
            Assert.Equal("011912345678", new E4.Dest { Dest_fone = "(011) 91234-5678", Dest_habilitar = true }.GerarDest(false).Rows[0]["dest_fone"]);
            var det4 = new E4.Det { Det_modBCST = 4 };
            var tab4 = det4.TabDet();
            det4.GerarDet(tab4, false);
            Assert.Equal("4", tab4.Rows[0]["det_modbcst"]);

            // The 3.10 Det needs an item Guid. The import declaration reuses it as Di_idProd, and
            // RetornaDi receives it with an empty additions table.
            var det3 = new E3.Det { Det_idProd = Guid.NewGuid(), Det_modBCST = 4 };
            var tab3 = det3.TabDet();
            det3.GerarDet(tab3, false);
            Assert.Equal("4", tab3.Rows[0]["det_modbcst"]);
            // Dates in the total row are written as yyyy-MM-dd.
            Assert.Equal("2026-12-13", new E3.Total { Total_Issqn_dCompet = new DateTime(2026, 12, 13) }.GerarTotal().Rows[0]["total_issqn_dcompet"]);
            var di = new E3.DI { Di_idProd = det3.Det_idProd, Di_idDI = Guid.NewGuid(), Di_nDI = "2612345678", Di_dDI = DateTime.Today, Di_dDesemb = DateTime.Today };
            var tabDi = di.TabDI();
            di.GerarDI(tabDi, false);
            Assert.Contains("<nDI>2612345678</nDI>", FenmeVex.v310.Esquema.PL008d.Tabelas.RetornaDi(tabDi, new E3.Adi().TabAdi(), det3.Det_idProd));
        }

        [Fact]
        public void Pedidos_TextoLivreComCaracteresDoXml()
        {
            // The ampersand and angle brackets must be escaped in the output, and reading the
            // parsed element back must give the original text.
            const string texto = "ERRO NO NOME A & B <LTDA>";
            var a4 = new A400();
            Assert.Equal(texto, XElement.Parse(a4.xmlEventoCCe(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, texto)).Descendants(Nfe + "xCorrecao").Single().Value);
            Assert.Equal(texto, XElement.Parse(a4.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, texto, "135260000000001")).Descendants(Nfe + "xJust").Single().Value);
            var a2 = new A200();
            Assert.Equal(texto, XElement.Parse(a2.xmlEventoCce(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, texto, "")).Descendants(Nfe + "xCorrecao").Single().Value);
            Assert.Equal(texto, XElement.Parse(a2.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, texto, "135260000000001")).Descendants(Nfe + "xJust").Single().Value);
        }

        [Fact]
        public void Pedidos_v400()
        {
            var arq = new A400();
            Assert.Contains("<chNFe>" + Notas.Chave + "</chNFe>", arq.xmlConsulta(2, Notas.Chave));
            Assert.Contains("<nRec>351000000000001</nRec>", arq.xmlRetAutorizacao(2, "351000000000001"));
            var inut = XElement.Parse(arq.xmlInutilizacao(2, 35, 1, "11222333000181", 10, 20, "26", "NUMERACAO PULADA POR ERRO"));
            // The Id joins ID, 35, 26, the CNPJ, 55, then 1 padded to 001 and 10 and 20 padded to
            // nine digits each.
            Assert.StartsWith("ID35261122233300018155001000000010000000020", inut.Element(Nfe + "infInut").Attribute("Id").Value);
            // Punctuation is removed from the document number: 99.888.777/0001-66 becomes
            // 99888777000166.
            Assert.Contains("<CNPJ>99888777000166</CNPJ>", arq.xmlCadastro("SP", "99.888.777/0001-66"));
            var canc = arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            // The event Id ends with the key and the sequence 1 padded to two digits, 01.
            Assert.Contains("ID110111" + Notas.Chave + "01", canc);
            var cce = arq.xmlEventoCCe(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO DO ENDERECO DE ENTREGA");
            Assert.Contains("<xCorrecao>CORRECAO DO ENDERECO DE ENTREGA</xCorrecao>", cce);
            Assert.Contains("210200", arq.xmlEventoManifestacao(2, 91, "99888777000166", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, A400.tpManifestacao.Confirmacao_da_Operacao, ""));
            var lote = XElement.Parse(arq.xmlLoteAutorizacao(Notas.SemDeclaracao(Notas.NFe400()), 7, 1));
            // Batch number 7 is padded to twelve digits.
            Assert.Equal("000000000007", lote.Element(Nfe + "idLote").Value);
            Assert.Equal("1", lote.Element(Nfe + "indSinc").Value);
            Assert.NotNull(XElement.Parse(arq.xmlLoteEvento(Notas.SemDeclaracao(canc))).Element(Nfe + "evento"));
            // The processed note takes protNFe out of the receipt response and pairs it with
            // exactly one NFe.
            var proc = XElement.Parse(arq.xmlProcNFe(Notas.NFe400(), "<retConsReciNFe><protNFe versao=\"4.00\"><infProt><nProt>135260000000001</nProt></infProt></protNFe></retConsReciNFe>"));
            Assert.Equal("135260000000001", proc.Descendants(Nfe + "nProt").Single().Value);
            Assert.Single(proc.Elements(Nfe + "NFe"));
            Assert.Contains("<retEvento", arq.xmlProcEvento(canc, "<retEnvEvento><retEvento versao=\"1.00\"><infEvento><cStat>135</cStat></infEvento></retEvento></retEnvEvento>"));
        }

        [Fact]
        public void Pedidos_v310()
        {
            var arq = new A310();
            Assert.Contains("<cUF>35</cUF>", arq.xmlConsultaStatus(2, 35));
            Assert.Contains("<xServ>CONSULTAR</xServ>", arq.xmlConsulta(2, Notas.Chave));
            Assert.Contains("<nRec>351000000000001</nRec>", arq.xmlRetAutorizacao(2, "351000000000001"));
            Assert.Contains("<xJust>NUMERACAO PULADA POR ERRO</xJust>", arq.xmlInutilizacao(2, 35, 1, "11222333000181", 10, 20, "26", "NUMERACAO PULADA POR ERRO"));
            // A formatted CPF is accepted and reduced to its eleven digits.
            Assert.Contains("<CPF>12345678901</CPF>", arq.xmlCadastro(2, "SP", "123.456.789-01"));
            // NSU values are padded to fifteen digits, so 42 becomes 000000000000042.
            Assert.Contains("<ultNSU>000000000000042</ultNSU>", arq.xmlNFeDistribuicaoDFeStubUltNSU(35, 2, "99888777000166", 42));
            Assert.Contains("<NSU>000000000000007</NSU>", arq.xmlNFeDistribuicaoDFeStubNSU(35, 2, "99888777000166", 7));
            Assert.Contains("<consChNFe><chNFe>" + Notas.Chave, arq.xmlNFeDistribuicaoDFeStubChave(2, "99888777000166", Notas.Chave));
            var canc = arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            Assert.Contains("<envEvento", arq.xmlEnvEventoCancelamento(canc));
            // The 3.10 correction letter takes its conditions text from xRetCondUso; the 2.00 one
            // below is given a literal.
            var cce = arq.xmlEventoCce(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO DO ENDERECO", arq.xRetCondUso());
            Assert.Contains("<envEvento", arq.xmlEnvEventoCce(cce));
            Assert.Contains("210210", arq.xmlEventoManifestacao(2, 91, "99888777000166", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, A310.tpManifestacao.Ciencia_da_Operacao, ""));
            Assert.Contains("<idLote>000000000003</idLote>", arq.xmlLote(Notas.NFe310(), 3));
            Assert.Contains("<nProt>135260000000001</nProt>", arq.xmlProcNFe(Notas.NFe310(), "<protNFe versao=\"3.10\"><infProt><nProt>135260000000001</nProt></infProt></protNFe>"));
        }

        [Fact]
        public void Pedidos_v200()
        {
            var arq = new A200();
            Assert.Contains("<chNFe>" + Notas.Chave + "</chNFe>", arq.xmlConsulta(2, Notas.Chave));
            Assert.Contains("<nRec>351000000000001</nRec>", arq.xmlRetAutorizacao(2, "351000000000001"));
            var canc = arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            Assert.Contains("<envEvento", arq.xmlEnvEventoCancelamento(canc));
            var cce = arq.xmlEventoCce(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO DO ENDERECO", "CONDICAO");
            Assert.Contains("<envEvento", arq.xmlEnvEventoCce(cce));
        }

        [Fact]
        public void Pedidos_DocumentoDeTamanhoErradoRecusado()
        {
            var a4 = new A400();
            // Each document number here has the wrong length, such as the 13-digit CNPJ, and each
            // call must return an empty string and set RetNumero to 1.
            Assert.Equal(string.Empty, a4.xmlEventoCancelamento(2, 35, "1122233300018", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "JUSTIFICATIVA DO CANCELAMENTO", "1"));
            Assert.Equal(1, a4.RetNumero);
            Assert.Equal(string.Empty, a4.xmlCadastro("SP", "123"));
            Assert.Equal(1, a4.RetNumero);
            var a3 = new A310();
            Assert.Equal(string.Empty, a3.xmlNFeDistribuicaoDFeStubChave(2, "999", Notas.Chave));
            Assert.Equal(1, a3.RetNumero);
            var a2 = new A200();
            Assert.Equal(string.Empty, a2.xmlEventoCce(2, 35, "1234", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO", "COND"));
            Assert.Equal(1, a2.RetNumero);
        }
    }
}
