using System.Linq;
using System.Xml.Linq;
using Xunit;
using A200 = FenmeVex.v200.Esquema.PL006q.Arquivos;
using A310 = FenmeVex.v310.Esquema.PL008d.Arquivos;
using A400 = FenmeVex.v400.Esquema.Arquivos;
using E4 = FenmeVex.v400.Esquema.PL009v.Estrutura;

namespace FenmeVex.Tests
{
    /// <summary>
    /// Jobs 1 a 3: TXT para NF-e 3.10, NF-e a partir das seções e os documentos de pedido.
    /// </summary>
    public class DocumentosTests
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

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
        public void Secoes_GeramNFe400E310()
        {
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
            var emit = new E4.Emit { Emit_CNPJ = "11222333000181", Emit_xNome = "" };
            Assert.Null(emit.GerarEmit());
            Assert.Equal(1, emit.RetNumero);
            Assert.Contains("Razão Social - Tag Emitente", emit.RetTexto);
            // Sem validação a linha é montada mesmo assim.
            Assert.NotNull(emit.GerarEmit(false));
        }

        [Fact]
        public void Pedidos_v400()
        {
            var arq = new A400();
            Assert.Contains("<chNFe>" + Notas.Chave + "</chNFe>", arq.xmlConsulta(2, Notas.Chave));
            Assert.Contains("<nRec>351000000000001</nRec>", arq.xmlRetAutorizacao(2, "351000000000001"));
            var inut = XElement.Parse(arq.xmlInutilizacao(2, 35, 1, "11222333000181", 10, 20, "26", "NUMERACAO PULADA POR ERRO"));
            Assert.StartsWith("ID35261122233300018155001000000010000000020", inut.Element(Nfe + "infInut").Attribute("Id").Value);
            Assert.Contains("<CNPJ>99888777000166</CNPJ>", arq.xmlCadastro("SP", "99.888.777/0001-66"));
            var canc = arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            Assert.Contains("ID110111" + Notas.Chave + "01", canc);
            var cce = arq.xmlEventoCCe(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CORRECAO DO ENDERECO DE ENTREGA");
            Assert.Contains("<xCorrecao>CORRECAO DO ENDERECO DE ENTREGA</xCorrecao>", cce);
            Assert.Contains("210200", arq.xmlEventoManifestacao(2, 91, "99888777000166", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, A400.tpManifestacao.Confirmacao_da_Operacao, ""));
            var lote = XElement.Parse(arq.xmlLoteAutorizacao(Notas.SemDeclaracao(Notas.NFe400()), 7, 1));
            Assert.Equal("000000000007", lote.Element(Nfe + "idLote").Value);
            Assert.Equal("1", lote.Element(Nfe + "indSinc").Value);
            Assert.NotNull(XElement.Parse(arq.xmlLoteEvento(Notas.SemDeclaracao(canc))).Element(Nfe + "evento"));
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
            Assert.Contains("<CPF>12345678901</CPF>", arq.xmlCadastro(2, "SP", "123.456.789-01"));
            Assert.Contains("<ultNSU>000000000000042</ultNSU>", arq.xmlNFeDistribuicaoDFeStubUltNSU(35, 2, "99888777000166", 42));
            Assert.Contains("<NSU>000000000000007</NSU>", arq.xmlNFeDistribuicaoDFeStubNSU(35, 2, "99888777000166", 7));
            Assert.Contains("<consChNFe><chNFe>" + Notas.Chave, arq.xmlNFeDistribuicaoDFeStubChave(2, "99888777000166", Notas.Chave));
            var canc = arq.xmlEventoCancelamento(2, 35, "11222333000181", Notas.Chave, "2026-12-13T10:00:00-03:00", 1, "CANCELAMENTO POR ERRO DE DIGITACAO", "135260000000001");
            Assert.Contains("<envEvento", arq.xmlEnvEventoCancelamento(canc));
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
