#region using
using System;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using Zenlenex_Framework.Util;

#endregion


namespace FenmeVex.v400.Esquema
{
    /// <summary>
    /// Classe para validar os arquivos XML com seus respectivos <i>schemas</i>
    /// </summary>
    public class ValidaXml
    {
        /// <summary>
        /// Retorna os erros em texto, um por linha
        /// </summary>
        /// <param name="xErros">Lista de erros separados por | (pipe)</param>
        /// <returns>Erros no formato texto</returns>
        public static string RetornaErroNFe(string xErros)
        {
            // Empty entries are removed, so "a||b|" gives two lines and an empty input gives an
            // empty string.
            string[] aErr = xErros.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            string erros = string.Empty;
            foreach (string err in aErr)
            {
                // Each error is prefixed with a newline, so the result begins with "\n" whenever
                // there is at least one error; "a|b" becomes "\na\nb".
                erros += "\n" + err;
            }

            return erros;
        }

        /// <summary>
        /// Enumerador com o tipo das coisas que a classe pode validar
        /// </summary>
        public enum tpValida
        {
            /// <summary>
            /// Pacote NFe
            /// </summary>
            NFe = 0,
            /// <summary>
            /// Lote de NFe
            /// </summary>
            Lote = 1,
            /// <summary>
            /// Retorno do Lote
            /// </summary>
            Recibo = 2,
            /// <summary>
            /// Consulta de situação da NFe
            /// </summary>
            Consulta = 3,
            /// <summary>
            /// Inutilização da NFe
            /// </summary>
            Inutlizacao = 4,
            /// <summary>
            /// Evento de Cancelamento do DFe (Todos exceto MDF-e)
            /// </summary>
            EventoCancelamento = 5,
            /// <summary>
            /// Evento de Carta de Correção
            /// </summary>
            EventoCCe = 6,
            /// <summary>
            /// Resultado do Processo emissão da NFe (Recibo + NFe)
            /// </summary>
            ProcNFe = 7,
            /// <summary>
            /// Resultado do Processo emissao do evento CCe
            /// </summary>
            ProcCce = 8,
            /// <summary>
            /// Resultado do Processo emissão de Inutilização de NFe (Recibo + Proc)
            /// </summary>
            ProcInutilizacao = 9,
            /// <summary>
            /// Distribuição das NFe por NSU
            /// </summary>
            MDFeNSU = 10,
            /// <summary>
            /// Distribuição das NFe por Chave
            /// </summary>
            MDFeChave = 11,
            /// <summary>
            /// Consulta Status de Serviço
            /// </summary>
            ConsultaStatus = 12,
            /// <summary>
            /// Evento de Manifestação do Destinatário
            /// </summary>
            Manifestacao = 13
        }


        /// <summary>
        /// xSchema names the schema package folder; the validation itself and the content of
        /// xRetErros are left to ZenlenexXml.ValidarArquivoXML.
        /// </summary>
        public static bool ValidaArqXML(tpValida xTp, string xSchema, string xArq, out XElement xRetErros)
        {
            return ZenlenexXml.ValidarArquivoXML(xArq, retSchema(xSchema, xTp), out xRetErros);
        }

        #region Embedded Resources

        /// <summary>
        /// Monta o Set de schemas para o tipo de validação informado
        /// </summary>
        public static XmlSchemaSet retSchema(string xDescSchema, tpValida xTp)
        {
            // A read, parse or add failure is rethrown as one generic message and the original
            // exception is dropped, so an invalid .xsd and a malformed name look the same to the
            // caller.
            try
            {
                // "ND" maps to the default schema package folder; any other value is used as the
                // folder name as given.
                if (xDescSchema == "ND")
                    xDescSchema = "PL009v3";

                string nomeEsquema = "FenmeVex.v400.Esquema." + xDescSchema + ".";
                XmlSchemaSet schemaSet = new XmlSchemaSet();

                // The distribution schemas are built without the signature schema; every other
                // type gets xmldsig first so the schemas added after it can reference it.
                if (xTp != tpValida.MDFeNSU && xTp != tpValida.MDFeChave)
                    AddXmlSchemaSet(nomeEsquema + "xmldsig-core-schema_v1.01.xsd", schemaSet);

                switch (xTp)
                {
                    // In each case the shared type schemas come before the schemas that use them.
                    case tpValida.NFe:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "nfe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.Lote:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "enviNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.Recibo:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "consReciNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.Inutlizacao:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "inutNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteInutNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.Consulta:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "consSitNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteConsSitNFe_v4.00.xsd", schemaSet);
                        break;
                    // The cancellation and correction events use their own basic-type schemas
                    // instead of the 4.00 ones.
                    case tpValida.EventoCancelamento:
                        AddXmlSchemaSet(nomeEsquema + "tiposBasicoCancNFe_v1.03.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "envEventoCancNFe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteEventoCancNFe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "e110111_v1.00.xsd", schemaSet);
                        break;
                    case tpValida.EventoCCe:
                        AddXmlSchemaSet(nomeEsquema + "tiposBasicoCCe_v1.03.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "envCCe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteCCe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "e110110_v1.00.xsd", schemaSet);
                        break;
                    case tpValida.ProcNFe:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "procNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.ConsultaStatus:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "consStatServ_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteConsStatServ_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.ProcInutilizacao:
                        AddXmlSchemaSet(nomeEsquema + "DFeTiposBasicos_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "procInutNFe_v4.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteInutNFe_v4.00.xsd", schemaSet);
                        break;
                    case tpValida.ProcCce:
                        AddXmlSchemaSet(nomeEsquema + "tiposBasicoCCe_v1.03.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "procCCeNFe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteCCe_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "e110110_v1.00.xsd", schemaSet);
                        break;
                    case tpValida.Manifestacao:
                        AddXmlSchemaSet(nomeEsquema + "tiposBasico_v1.03.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "envConfRecebto_v1.00.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "leiauteConfRecebto_v1.00.xsd", schemaSet);
                        break;
                    // NSU and key distribution requests share one schema pair; the document root
                    // decides which form applies.
                    case tpValida.MDFeNSU:
                    case tpValida.MDFeChave:
                        AddXmlSchemaSet(nomeEsquema + "tiposDistDFe_v1.01.xsd", schemaSet);
                        AddXmlSchemaSet(nomeEsquema + "distDFeInt_v1.01.xsd", schemaSet);
                        break;
                }

                return schemaSet;

            }
            catch
            {
                throw new Exception("Schema de Validação não Identificado");
            }
        }

        /// <summary>
        /// Busca e adiciona Schema do Resources
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="schemaSet"></param>
        public static void AddXmlSchemaSet(string schemaName, XmlSchemaSet schemaSet)
        {
            // Resource names are the default namespace plus folder path joined by dots, so each
            // name must match the embedded .xsd exactly; a mismatch gives a null stream, not an
            // exception.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaName))
            {
                // A schema that is not embedded is skipped silently; the set is then built without
                // it and the mismatch shows up later as validation errors.
                if (stream == null)
                    return;

                using (StreamReader leitor = new StreamReader(stream))
                {
                    // A null validation handler makes XmlSchema.Read throw on a schema error
                    // instead of reporting it.
                    XmlSchema schema = XmlSchema.Read(leitor, null);
                    schemaSet.Add(schema);
                }
            }
        }
        #endregion
    }
}
