/*
 * Builds the tag groups of an NF-e style invoice XML document as plain strings. Each public static
 * method reads values from ADO.NET DataRows or DataTables and appends tags to a StringBuilder.
 * RetornaDet assembles each item. It writes prod and pulls in RetornaDi, RetornaDetExport and
 * RetornaRastro, matched on the item's id. It then fills imposto through RetornaDetIcms (which
 * picks one ICMS group builder by code), RetornaISSQN, RetornaDetIpi, RetornaDetII, RetornaPis,
 * RetornaCofins and RetornaDetIcmsUFDest; RetornaIde likewise embeds RetornaNFeRef. No state is
 * shared, so the methods can be called in any order, but inside each method the order of appends
 * is the order of tags in the output. Table methods return an empty string for a null or empty
 * table. Optional tags are dropped when their value converts to zero or to empty text, and only
 * free text passes through EscapaXml.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace FenmeVex.v400.Esquema.PL009v
{
    /// <summary>
    /// Every member is static and works only on its arguments, so no instance is ever needed; the
    /// public builders return strings rather than writing to a stream, and a group with nothing to
    /// write comes back as an empty string.
    /// </summary>
    public class Tabelas
    {
        /// <summary>
        /// Chooses one ICMS group builder by exact, case-sensitive string match on xCST and returns
        /// that builder's fragment without the enclosing ICMS element, which RetornaDet adds around
        /// it. Two-character codes select the CST groups and three-character codes select ICMSPart,
        /// ICMSST and the ICMSSN groups. A null xCST throws NullReferenceException at the first
        /// Equals call. xIndFinal is forwarded only to the ICMS60 builder and is ignored for every
        /// other code.
        /// </summary>
        public static string RetornaDetIcms(string xCST, int xIndFinal, DataRow dr)
        {
            if (xCST.Equals("00"))
            {
                return RetornaDetIcms00(dr);
            }
            else if (xCST.Equals("10"))
            {
                return RetornaDetIcms10(dr);
            }
            else if (xCST.Equals("20"))
            {
                return RetornaDetIcms20(dr);
            }
            else if (xCST.Equals("30"))
            {
                return RetornaDetIcms30(dr);
            }
            else if (xCST.Equals("40") | xCST.Equals("41") | xCST.Equals("50"))
            {
                // CST 40, 41 and 50 share one ICMS40 group; the CST element inside is read back
                // from det_cst, so a "41" row yields an ICMS40 element containing CST 41 rather
                // than 40.
                return RetornaDetIcms40(dr);
            }
            else if (xCST.Equals("51"))
            {
                return RetornaDetIcms51(dr);
            }
            else if (xCST.Equals("60"))
            {
                // Only this branch passes the indicator on; it decides whether the four STRet tags
                // of ICMS60 are forced or optional.
                return RetornaDetIcms60(xIndFinal, dr);
            }
            else if (xCST.Equals("70"))
            {
                return RetornaDetIcms70(dr);
            }
            else if (xCST.Equals("90"))
            {
                return RetornaDetIcms90(dr);
            }
            //PART
            else if (xCST.Equals("109") | xCST.Equals("909"))
            {
                // Codes 109 and 909 both produce the same ICMSPart layout.
                return RetornaDetIcmsPart(dr);
            }
            //ICMSST
            else if (xCST.Equals("419"))
            {
                // Code 419 produces ICMSST, whose CST element is a fixed literal, so 419 itself
                // never appears in the output.
                return RetornaDetIcmsST(dr);
            }
            //SN101
            else if (xCST.Equals("101"))
            {
                return RetornaDetIcmsSn101(dr);
            }
            //SN102,103,300,400
            else if (xCST.Equals("102") | xCST.Equals("103") | xCST.Equals("300") | xCST.Equals("400"))
            {
                // The four codes share the minimal ICMSSN102 group; its CSOSN element echoes
                // det_cst, so each row keeps its own code inside.
                return RetornaDetIcmsSn102(dr);
            }
            //SN201
            else if (xCST.Equals("201"))
            {
                return RetornaDetIcmsSn201(dr);
            }
            //SN202,203
            else if (xCST.Equals("202") | xCST.Equals("203"))
            {
                // Codes 202 and 203 share ICMSSN202.
                return RetornaDetIcmsSn202(dr);
            }
            //SN500
            else if (xCST.Equals("500"))
            {
                return RetornaDetIcmsSn500(dr);
            }
            //SN900
            else if (xCST.Equals("900"))
            {
                return RetornaDetIcmsSn900(dr);
            }
            else
            {
                // Every unrecognised code gets the ICMS90 layout, whose own-ICMS and ST blocks are
                // both conditional. This includes an empty string and a differently padded value
                // such as "0" instead of "00".
                return RetornaDetIcms90(dr);
            }
        }

        #region [ RetornaDetIcms ]

        #region [ Tributado Integralmente ]
        /// <summary>
        /// Writes ICMS00. Origin, code, base mode, base, rate and value are always written, while
        /// the two FCP tags appear only when positive.
        /// </summary>
        public static string RetornaDetIcms00(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS00>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            // Here the code goes through CInt and ToString("00") before CString, so a stored 0 or
            // "0" becomes "00". The other CST builders pass det_cst to CString directly.
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(Zenlenex_Framework.Util.Converte.CInt(dr["det_cst"]).ToString("00"), 2) + "</CST>");
            sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            // Optional tags follow one pattern throughout the file: the column is converted with
            // CDecimal and the tag is written only when the result is greater than zero, so zero
            // and negatives drop it. The text inside the tag comes from CString on the same
            // column, not from the tested decimal, so the stored text is what appears.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }
            sb.Append("</ICMS00>");
            return sb.ToString();
        }
        #endregion

        #region [ Tributado Com ICMS Cobrado por ST ]
        /// <summary>
        /// Writes ICMS10 in this order: the own ICMS fields, the optional FCP trio, the ST block
        /// with mandatory mode, base, rate and value, then the optional FCP ST trio.
        /// </summary>
        public static string RetornaDetIcms10(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS10>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");

            //FCP
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcp"], 2) > 0) { sb.Append("<vBCFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcp"], 30) + "</vBCFCP>"); }
            // As with vBCFCP above, each FCP tag is gated on its own column. Example: det_vbcfcp
            // 0, det_pfcp 2 and det_vfcp 20 write pFCP and vFCP but no vBCFCP.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }

            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            // The test reads det_pMVAST and det_pRedBCST while the tag text reads det_pmvast and
            // det_predbcst. A DataRow lookup by name falls back to a case-insensitive match, so
            // both spellings reach the same column unless the table defines both.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pMVAST"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pRedBCST"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            // Unlike the margin and reduction percentages above, the ST base, rate and value are
            // written even when zero.
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            sb.Append("</ICMS10>");
            return sb.ToString();
        }
        #endregion

        #region [ Tributado Com Redução Base de Cálculo ]
        /// <summary>
        /// Writes ICMS20. pRedBC is mandatory here, while ICMS51 and ICMS90 treat it as optional;
        /// the FCP trio and the vICMSDeson/motDesICMS pair are optional.
        /// </summary>
        public static string RetornaDetIcms20(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS20>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
            sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");

            //FCP
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcp"], 2) > 0) { sb.Append("<vBCFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcp"], 30) + "</vBCFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }

            // The pair is gated only on vICMSDeson: a positive value with an empty det_motdesicms
            // still writes a motDesICMS element with whatever CString returns.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<motDesICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }

            sb.Append("</ICMS20>");
            return sb.ToString();
        }
        #endregion

        #region [ Isenta ou Não tributada com Cobrança do ICMS ST]
        /// <summary>
        /// Writes ICMS30, which has no own-operation ICMS fields: only origin, code, the ST block,
        /// the FCP ST trio and the optional vICMSDeson/motDesICMS pair.
        /// </summary>
        public static string RetornaDetIcms30(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS30>");
            // Origin goes through CInt and a plain ToString() with no padding, so a stored "0" is
            // written as "0". Every other builder passes det_orig to CString directly.
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CInt(dr["det_orig"]).ToString() + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");

            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<motDesICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }

            sb.Append("</ICMS30>");
            return sb.ToString();
        }
        #endregion

        #region [ Isenta/Não Tributada/Suspensão ]
        /// <summary>
        /// Writes ICMS40 for CST 40, 41 and 50. Origin and code are always written, and vICMSDeson
        /// with motDesICMS only when det_vicmsdeson is positive.
        /// </summary>
        public static string RetornaDetIcms40(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS40>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<motDesICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }
            sb.Append("</ICMS40>");
            return sb.ToString();
        }
        #endregion

        #region [ Tributado com Desoneração ]
        /// <summary>
        /// Writes ICMS51, where every field after origin and code is optional. A row whose values
        /// are all zero yields an ICMS51 element holding only orig and CST.
        /// </summary>
        public static string RetornaDetIcms51(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS51>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");

            // modBC is the only field here tested for empty text rather than a positive decimal,
            // so a stored "0" still writes modBC 0. det_modBC in the test and det_modbc in the tag
            // resolve to one column through the case-insensitive lookup.
            if (!string.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_modBC"], 1))) { sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbc"], 2) > 0) { sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbc"], 2) > 0) { sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picms"], 2) > 0) { sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsop"], 2) > 0) { sb.Append("<vICMSOp>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsop"], 30) + "</vICMSOp>"); }
            // This test passes 4 as the second CDecimal argument, whereas every other test in the
            // method passes 2; the emitted text still comes from CString.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pdif"], 4) > 0) { sb.Append("<pDif>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pdif"], 30) + "</pDif>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdif"], 2) > 0) { sb.Append("<vICMSDif>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdif"], 30) + "</vICMSDif>"); }

            // vICMS follows pDif and vICMSDif here, so the order of appends in this group differs
            // from the ICMS00 order.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicms"], 2) > 0) { sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>"); }

            //FCP
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcp"], 2) > 0) { sb.Append("<vBCFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcp"], 30) + "</vBCFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }

            sb.Append("</ICMS51>");
            return sb.ToString();
        }
        #endregion

        #region [ Cobrado ST ]
        /// <summary>
        /// Writes ICMS60. indFinal decides whether the four STRet tags are forced or optional; the
        /// FCPSTRet trio and the four Efet tags are optional in both cases.
        /// </summary>
        public static string RetornaDetIcms60(int indFinal, DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS60>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            // indFinal 0 writes vBCSTRet, pST, vICMSSubstituto and vICMSSTRet unconditionally,
            // zeros included. Any other value, 1 or negative alike, writes each only when
            // positive. Example: indFinal 1, det_vbcstret 0 and det_vicmsstret 12.50 give
            // vICMSSTRet alone.
            if (indFinal == 0)
            {
                sb.Append("<vBCSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
                sb.Append("<pST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pst"], 30) + "</pST>");
                sb.Append("<vICMSSubstituto>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmssubstituto"], 30) + "</vICMSSubstituto>");
                sb.Append("<vICMSSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");
            }
            else
            {
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcstret"], 2) > 0) { sb.Append("<vBCSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pst"], 2) > 0) { sb.Append("<pST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pst"], 30) + "</pST>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmssubstituto"], 2) > 0) { sb.Append("<vICMSSubstituto>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmssubstituto"], 30) + "</vICMSSubstituto>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsstret"], 2) > 0) { sb.Append("<vICMSSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>"); }
            }

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpstret"], 2) > 0) { sb.Append("<vBCFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpstret"], 30) + "</vBCFCPSTRet>"); }
            // Like vBCFCPSTRet above, each FCPSTRet tag is gated on its own positive value, so any
            // subset of the three can appear.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpstret"], 2) > 0) { sb.Append("<pFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpstret"], 30) + "</pFCPSTRet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpstret"], 2) > 0) { sb.Append("<vFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpstret"], 30) + "</vFCPSTRet>"); }

            // The four Efet tags are gated one by one, so any subset can appear; det_vBCEfet is
            // looked up by a mixed-case name that resolves case-insensitively.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcefet"], 2) > 0) { sb.Append("<pRedBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcefet"], 30) + "</pRedBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vBCEfet"], 2) > 0) { sb.Append("<vBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vBCEfet"], 30) + "</vBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picmsefet"], 2) > 0) { sb.Append("<pICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsefet"], 30) + "</pICMSEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsefet"], 2) > 0) { sb.Append("<vICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsefet"], 30) + "</vICMSEfet>"); }

            sb.Append("</ICMS60>");
            return sb.ToString();
        }
        #endregion

        #region [ Tributado Com Redução Base de Cálculo ICMS e ICMS ST ]
        /// <summary>
        /// Writes ICMS70. pRedBC is mandatory in the own ICMS block and the ST block has mandatory
        /// base, rate and value; FCP, FCP ST and the vICMSDeson/motDesICMS pair are optional.
        /// </summary>
        public static string RetornaDetIcms70(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS70>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
            sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");

            //FCP
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcp"], 2) > 0) { sb.Append("<vBCFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcp"], 30) + "</vBCFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }

            //ST
            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<motDesICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }

            sb.Append("</ICMS70>");
            return sb.ToString();
        }
        #endregion

        #region [ Outros ]
        /// <summary>
        /// Writes ICMS90, which is also the fallback for unrecognised codes. The own ICMS block and
        /// the ST block are each all-or-nothing, and each is keyed on its value column, not on its
        /// base.
        /// </summary>
        public static string RetornaDetIcms90(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMS90>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");
            // Gated on det_vicms alone: with vICMS 0 and vBC 1000, none of modBC, vBC, pRedBC or
            // pICMS is written. When the value is positive, mode, base, rate and value are
            // mandatory and pRedBC is optional.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicms"], 2) > 0)
            {
                sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbc"], 2) > 0) { sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>"); }
                sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
                sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            }

            //FCP
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcp"], 2) > 0) { sb.Append("<vBCFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcp"], 30) + "</vBCFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcp"], 2) > 0) { sb.Append("<pFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcp"], 30) + "</pFCP>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcp"], 2) > 0) { sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcp"], 30) + "</vFCP>"); }

            // The ST block follows the same all-or-nothing rule, keyed on det_vicmsst. The FCP ST
            // trio below is checked separately and can appear without the ST block.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsst"], 2) > 0)
            {
                sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
                sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
                sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
                sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            }

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<motDesICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }

            sb.Append("</ICMS90>");
            return sb.ToString();
        }
        #endregion

        #region [ PARTILHA DO ICMS ]
        /// <summary>
        /// Writes ICMSPart for codes 109 and 909. The own ICMS and ST blocks are mandatory except
        /// for pRedBC, pMVAST and pRedBCST, and no FCP tags are written in this group.
        /// </summary>
        public static string RetornaDetIcmsPart(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSPart>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 2) + "</CST>");

            sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbc"], 2) > 0) { sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>"); }

            sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");

            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            // pBCOp and UFST are always written and close the group.
            sb.Append("<pBCOp>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pbcop"], 30) + "</pBCOp>");
            sb.Append("<UFST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ufst"], 2) + "</UFST>");

            sb.Append("</ICMSPart>");
            return sb.ToString();
        }
        #endregion

        #region [ ICMS ST ]
        /// <summary>
        /// Writes ICMSST for code 419 in this order: origin, a fixed CST, the four STRet tags, the
        /// optional FCPSTRet trio, the two mandatory destination tags, and the optional Efet tags.
        /// </summary>
        public static string RetornaDetIcmsST(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSST>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            // The CST element is the literal 60 rather than det_cst, so every ICMSST group carries
            // 60 whatever code selected it.
            sb.Append("<CST>60</CST>");

            sb.Append("<vBCSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
            sb.Append("<pST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pst"], 30) + "</pST>");
            sb.Append("<vICMSSubstituto>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmssubstituto"], 30) + "</vICMSSubstituto>");
            sb.Append("<vICMSSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpstret"], 2) > 0) { sb.Append("<vBCFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpstret"], 30) + "</vBCFCPSTRet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpstret"], 2) > 0) { sb.Append("<pFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpstret"], 30) + "</pFCPSTRet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpstret"], 2) > 0) { sb.Append("<vFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpstret"], 30) + "</vFCPSTRet>"); }

            // vBCSTDest and vICMSSTDest are mandatory here and are written even when zero.
            sb.Append("<vBCSTDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcstdest"], 30) + "</vBCSTDest>");
            sb.Append("<vICMSSTDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsstdest"], 30) + "</vICMSSTDest>");

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcefet"], 2) > 0) { sb.Append("<pRedBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcefet"], 30) + "</pRedBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vBCEfet"], 2) > 0) { sb.Append("<vBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vBCEfet"], 30) + "</vBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picmsefet"], 2) > 0) { sb.Append("<pICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsefet"], 30) + "</pICMSEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsefet"], 2) > 0) { sb.Append("<vICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsefet"], 30) + "</vICMSEfet>"); }

            sb.Append("</ICMSST>");
            return sb.ToString();
        }
        #endregion

        #region [ ICMSSN ]

        #region [ SN101 ]
        /// <summary>
        /// Writes ICMSSN101, which uses a CSOSN element instead of CST; pCredSN and vCredICMSSN are
        /// both mandatory.
        /// </summary>
        public static string RetornaDetIcmsSn101(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN101>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            // Every ICMSSN builder reads det_cst with 3 as the CString argument, whereas the CST
            // builders pass 2.
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            sb.Append("<pCredSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
            sb.Append("<vCredICMSSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");
            sb.Append("</ICMSSN101>");
            return sb.ToString();
        }
        #endregion

        #region [ SN102, SN103, SN300, SN400 ]
        /// <summary>
        /// Writes the minimal ICMSSN102 group shared by codes 102, 103, 300 and 400: just origin
        /// and CSOSN, with the code taken from det_cst.
        /// </summary>
        public static string RetornaDetIcmsSn102(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN102>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            sb.Append("</ICMSSN102>");
            return sb.ToString();
        }
        #endregion

        #region [ SN201 ]
        /// <summary>
        /// Writes ICMSSN201: the ST block with mandatory base, rate and value, the optional FCP ST
        /// trio, then the credit pair.
        /// </summary>
        public static string RetornaDetIcmsSn201(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN201>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");

            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            // The credit pair closes ICMSSN201 and is written even when zero. ICMSSN900 instead
            // writes it only when vCredICMSSN is positive.
            sb.Append("<pCredSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
            sb.Append("<vCredICMSSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");

            sb.Append("</ICMSSN201>");
            return sb.ToString();
        }
        #endregion

        #region [ SN202, SN203 ]
        /// <summary>
        /// Writes ICMSSN202 for codes 202 and 203, with the same ST and FCP ST content as ICMSSN201
        /// minus the credit pair.
        /// </summary>
        public static string RetornaDetIcmsSn202(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN202>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
            sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            sb.Append("</ICMSSN202>");
            return sb.ToString();
        }
        #endregion

        #region [ SN500 ]
        /// <summary>
        /// Writes ICMSSN500. The four STRet tags are always written, as ICMS60 does when indFinal
        /// is 0, followed by the optional FCPSTRet and Efet tags.
        /// </summary>
        public static string RetornaDetIcmsSn500(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN500>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");

            sb.Append("<vBCSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
            sb.Append("<pST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pst"], 30) + "</pST>");
            sb.Append("<vICMSSubstituto>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmssubstituto"], 30) + "</vICMSSubstituto>");
            sb.Append("<vICMSSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");

            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpstret"], 2) > 0) { sb.Append("<vBCFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpstret"], 30) + "</vBCFCPSTRet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpstret"], 2) > 0) { sb.Append("<pFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpstret"], 30) + "</pFCPSTRet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpstret"], 2) > 0) { sb.Append("<vFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpstret"], 30) + "</vFCPSTRet>"); }

            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcefet"], 2) > 0) { sb.Append("<pRedBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcefet"], 30) + "</pRedBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vBCEfet"], 2) > 0) { sb.Append("<vBCEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vBCEfet"], 30) + "</vBCEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picmsefet"], 2) > 0) { sb.Append("<pICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsefet"], 30) + "</pICMSEfet>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsefet"], 2) > 0) { sb.Append("<vICMSEfet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsefet"], 30) + "</vICMSEfet>"); }

            sb.Append("</ICMSSN500>");
            return sb.ToString();
        }
        #endregion

        #region [ SN900 ]
        /// <summary>
        /// Writes ICMSSN900, where every block after origin and CSOSN is optional and opens when
        /// any one of its key values is positive.
        /// </summary>
        public static string RetornaDetIcmsSn900(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ICMSSN900>");
            sb.Append("<orig>" + Zenlenex_Framework.Util.Converte.CString(dr["det_orig"], 1) + "</orig>");
            sb.Append("<CSOSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3) + "</CSOSN>");

            // The own ICMS block opens if vICMS, pICMS or vBC is positive, and the
            // non-short-circuit | runs all three conversions. Example: vICMS 0, pICMS 18 and vBC 0
            // open the block, writing vBC and vICMS with their zero text.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicms"], 2) > 0 |
                Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picms"], 2) > 0 |
                Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbc"], 2) > 0)
            {
                sb.Append("<modBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbc"], 1) + "</modBC>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbc"], 30) + "</vBC>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbc"], 2) > 0) { sb.Append("<pRedBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbc"], 30) + "</pRedBC>"); }
                sb.Append("<pICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picms"], 30) + "</pICMS>");
                sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            }

            // The ST block opens on any positive vICMSST, pICMSST or vBCST. Once open, it writes
            // modBCST, base, rate and value, with pMVAST and pRedBCST still optional.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsst"], 2) > 0 |
                Zenlenex_Framework.Util.Converte.CDecimal(dr["det_picmsst"], 2) > 0 |
               Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcst"], 2) > 0)
            {
                sb.Append("<modBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pmvast"], 2) > 0) { sb.Append("<pMVAST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_predbcst"], 2) > 0) { sb.Append("<pRedBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>"); }
                sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
                sb.Append("<pICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
                sb.Append("<vICMSST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            }
            //FCP ST
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpst"], 2) > 0) { sb.Append("<vBCFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpst"], 30) + "</vBCFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pfcpst"], 2) > 0) { sb.Append("<pFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpst"], 30) + "</pFCPST>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpst"], 2) > 0) { sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpst"], 30) + "</vFCPST>"); }

            // The credit pair is gated on vCredICMSSN alone, so a positive pCredSN with a zero
            // credit value writes neither tag.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vcredicmssn"], 2) > 0)
            {
                sb.Append("<pCredSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
                sb.Append("<vCredICMSSN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");
            }

            sb.Append("</ICMSSN900>");
            return sb.ToString();
        }
        #endregion
        #endregion
        /// <summary>
        /// Writes an ICMSUFDest group whose opening and closing tags are always present. Both base
        /// tags and vFCPUFDest are optional; the four percentages, vICMSUFDest and vICMSUFRemet are
        /// always written. A row with every value zero still yields the group with those elements.
        /// RetornaDetIcmsUFDest builds the same group only when the base and one value are
        /// positive.
        /// </summary>
        public static string RetornaDetIcmsUfDest(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            
            //Grupo TAG - ICMSUFDest - Informações do ICMS Interestadual
            //Valor da BC do ICMS na UF de destino
            sb.Append("<ICMSUFDest>");
            // Each of the two bases is gated on its own positive value, so either can appear
            // without the other.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcufdest"], 2) > 0)
            { sb.Append("<vBCUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcufdest"], 30) + "</vBCUFDest>"); }
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcfcpufdest"], 2) > 0)
            { sb.Append("<vBCFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcfcpufdest"], 30) + "</vBCFCPUFDest>"); }
            //Percentual do ICMS relativo ao Fundo de Combate à Pobreza (FCP) na UF de destino
            sb.Append("<pFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpufdest"], 30) + "</pFCPUFDest>");
            //Alíquota interna da UF de destino
            sb.Append("<pICMSUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsufdest"], 30) + "</pICMSUFDest>");
            //Alíquota interestadual das UF envolvidas
            sb.Append("<pICMSInter>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsinter"], 30) + "</pICMSInter>");
            //Percentual de ICMS Interestadual para a UF de destino
            sb.Append("<pICMSInterPart>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsinterpart"], 30) + "</pICMSInterPart>");
            //Valor do ICMS relativo ao Fundo de Combate à Pobreza (FCP) na UF de destino
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpufdest"], 2) > 0)
            { sb.Append("<vFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpufdest"], 30) + "</vFCPUFDest>"); }
            //Valor do ICMS Interestadual para a UF de destino
            sb.Append("<vICMSUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsufdest"], 30) + "</vICMSUFDest>");
            //Valor do ICMS Interestadual para a UF do Emitente
            sb.Append("<vICMSUFRemet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsufremet"], 30) + "</vICMSUFRemet>");
            sb.Append("</ICMSUFDest>");

            return sb.ToString();
        }

        #endregion

        #region [ RetornaDetIpi ]
        /// <summary>
        /// Builds the IPI group from xCST and the row. A null or empty code, or any code outside
        /// the fourteen listed, returns an empty string, so the item carries no IPI group at all.
        /// Otherwise CNPJProd, cSelo and qSelo are optional, cEnq always appears, and the code
        /// chooses between IPITrib and IPINT.
        /// </summary>
        public static string RetornaDetIpi(string xCST, DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            // Null is caught here before the chain of Equals calls below, which would otherwise
            // throw NullReferenceException.
            if (String.IsNullOrEmpty(xCST)) { return string.Empty; }
            //00-Entrada com recuperação de crédito
            //49-Outras entradas
            //50-Saida tributada
            //99-Outras saídas
            //01-Entrada tributada com alíquota zero
            //02-Entrada isenta
            //03-Entrada não-tributada
            //04-Entrada imune
            //05-Entrada com suspensão
            //51-Saída tributada com alíquota zero
            //52-Saida isenta
            //53-Saida não-tributada
            //54-Saída Imune
            //55-Saída com suspensão
            if (!(xCST.Equals("00") | xCST.Equals("49") | xCST.Equals("50") | xCST.Equals("99") | xCST.Equals("01") | xCST.Equals("02") | xCST.Equals("03") |
                  xCST.Equals("04") | xCST.Equals("05") | xCST.Equals("51") | xCST.Equals("52") | xCST.Equals("53") | xCST.Equals("54") | xCST.Equals("55")))
            { return string.Empty; }
            // From here on, the IPI element is always opened and closed, because the code has
            // already passed the whitelist.
            sb.Append("<IPI>");
            if (!string.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cnpjprod"], 14)))
            { sb.Append("<CNPJProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cnpjprod"], 14) + "</CNPJProd>"); }
            if (!string.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cselo"], 60)))
            { sb.Append("<cSelo>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cselo"], 60) + "</cSelo>"); }
            if (!string.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_qselo"], 12)))
            { sb.Append("<qSelo>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_qselo"], 12) + "</qSelo>"); }
            // cEnq is always written: the row's value when CString gives non-empty text, otherwise
            // the literal 999.
            if (!string.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cenq"], 3)))
            { sb.Append("<cEnq>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cenq"], 3) + "</cEnq>"); }
            else
            { sb.Append("<cEnq>999</cEnq>"); }
            // Codes 00, 49, 50 and 99 take the IPITrib branch; the other ten whitelisted codes
            // take IPINT.
            if (xCST.Equals("00") | xCST.Equals("49") | xCST.Equals("50") | xCST.Equals("99"))
            {
                sb.Append("<IPITrib>");
                // The CST element is read from det_ipi_cst, not from xCST. RetornaDet passes that
                // same column as xCST, so on that path the two agree.
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cst"], 2) + "</CST>");
                // The quantity text has dots turned into commas before CDecimal, so "2.5000"
                // becomes "2,5000". A positive result selects the per-unit form (qUnid, vUnid);
                // otherwise the ad valorem form (vBC, pIPI) is written. Exactly one form appears,
                // followed by vIPI in both cases.
                if (Zenlenex_Framework.Util.Converte.CDecimal(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_qunid"], 30).Replace(".", ","), 2) > 0)
                {
                    sb.Append("<qUnid>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_qunid"], 30) + "</qUnid>");
                    sb.Append("<vUnid>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_vunid"], 30) + "</vUnid>");
                }
                else
                {
                    sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_vbc"], 30) + "</vBC>");
                    sb.Append("<pIPI>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_pipi"], 30) + "</pIPI>");
                }
                sb.Append("<vIPI>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_vipi"], 30) + "</vIPI>");
                sb.Append("</IPITrib>");
            }
            else
            {
                sb.Append("<IPINT>");
                // IPINT pads the code through CInt and "00", so a stored 3 becomes "03".
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CInt(dr["det_ipi_cst"]).ToString("00") + "</CST>");
                sb.Append("</IPINT>");
            }
            sb.Append("</IPI>");
            return sb.ToString();
        }
        #endregion

        #region [ II ]
        /// <summary>
        /// Writes the II group only when det_ii_habilitar converts to true, and then all four of
        /// its values are mandatory; otherwise it returns an empty string. RetornaDet skips this
        /// call entirely for ISSQN items.
        /// </summary>
        public static string RetornaDetII(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            if (Zenlenex_Framework.Util.Converte.CBool(dr["det_ii_habilitar"]))
            {
                sb.Append("<II>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ii_vbc"], 30) + "</vBC>");
                sb.Append("<vDespAdu>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ii_vDespAdu"], 30) + "</vDespAdu>");
                sb.Append("<vII>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ii_vii"], 30) + "</vII>");
                sb.Append("<vIOF>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ii_viof"], 30) + "</vIOF>");
                sb.Append("</II>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ Pis ]
        /// <summary>
        /// Builds PIS and, when det_pisst_vpis is positive, a PISST sibling after it. Exact matches
        /// on "01"/"02" and "03" pick PISAliq and PISQtde. Other codes go by CInt(xCST): 49 or more
        /// gives PISOutr, lower gives PISNT. Example: "1" does not equal "01", CInt gives 1, so it
        /// lands in PISNT. A null or empty code returns an empty string and skips PISST too.
        /// </summary>
        public static string RetornaPis(string xCST, DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            if (String.IsNullOrEmpty(xCST)) { return string.Empty; }

            //PIS
            sb.Append("<PIS>");
            // For PISAliq, base, rate and value are all mandatory, and the CST element is read
            // from det_pis_cst rather than from xCST.
            if (xCST.Equals("01") || xCST.Equals("02"))
            {  // 01 ou 02
                sb.Append("<PISAliq>");
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_vbc"], 30) + "</vBC>");
                sb.Append("<pPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_ppis"], 30) + "</pPIS>");
                sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                sb.Append("</PISAliq>");
            }
            else if (xCST.Equals("03"))
            {
                //03
                sb.Append("<PISQtde>");
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_qbcprod"], 30) + "</qBCProd>");
                sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_valiqprod"], 30) + "</vAliqProd>");
                sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                sb.Append("</PISQtde>");
            }
            else if (Zenlenex_Framework.Util.Converte.CInt(xCST) >= 49)
            {
                //49 OU MAIS
                sb.Append("<PISOutr>");
                // The numeric test runs only after the string matches fail, so "49" to "99" land
                // in PISOutr while "04" to "09" fall through to PISNT.
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_cst"], 2) + "</CST>");

                // PISOutr writes either quantity and unit rate, when det_pis_qbcprod is positive,
                // or base and percentage, never both; vPIS follows in either case.
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pis_qbcprod"], 2) > 0)
                {
                    sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_qbcprod"], 30) + "</qBCProd>");
                    sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_vbc"], 30) + "</vBC>");
                    sb.Append("<pPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_ppis"], 30) + "</pPIS>");
                }
                sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                sb.Append("</PISOutr>");
            }
            else
            {
                //04, 05, 06, 07, 08, 09
                sb.Append("<PISNT>");
                // PISNT pads the code through CInt and "00", so a stored 4 becomes "04".
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CInt(dr["det_pis_cst"]).ToString("00") + "</CST>");
                sb.Append("</PISNT>");
            }
            sb.Append("</PIS>");
            // PISST is appended after the PIS element closes, as a sibling rather than a child.
            // Inside it, the same quantity-or-base choice as PISOutr applies, using the pisst
            // columns.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pisst_vpis"], 2) > 0)
            {
                //PISST
                sb.Append("<PISST>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_pisst_qbcprod"], 2) > 0)
                {
                    sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pisst_qbcprod"], 30) + "</qBCProd>");
                    sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pisst_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pisst_vbc"], 30) + "</vBC>");
                    sb.Append("<pPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pisst_ppis"], 30) + "</pPIS>");
                }
                sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pisst_vpis"], 30) + "</vPIS>");
                sb.Append("</PISST>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ Cofins ]
        /// <summary>
        /// Builds COFINS and an optional COFINSST using the same code rules as RetornaPis: 01/02 is
        /// rate based, 03 is quantity based, CInt 49 or more gives COFINSOutr, and anything else
        /// gives COFINSNT. A null or empty code returns an empty string.
        /// </summary>
        public static string RetornaCofins(string xCST, DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            if (String.IsNullOrEmpty(xCST)) { return string.Empty; }

            //COFINS
            sb.Append("<COFINS>");
            if (xCST.Equals("01") || xCST.Equals("02"))
            {
                //01 ou 02
                sb.Append("<COFINSAliq>");
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_vbc"], 30) + "</vBC>");
                sb.Append("<pCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_pcofins"], 30) + "</pCOFINS>");
                sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                sb.Append("</COFINSAliq>");
            }
            else if (xCST.Equals("03"))
            {
                //03
                sb.Append("<COFINSQtde>");
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_qbcprod"], 30) + "</qBCProd>");
                sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_valiqprod"], 30) + "</vAliqProd>");
                sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                sb.Append("</COFINSQtde>");
            }
            else if (Zenlenex_Framework.Util.Converte.CInt(xCST) >= 49)
            {
                //49 OU MAIS
                sb.Append("<COFINSOutr>");
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                // COFINSOutr uses quantity and unit rate when det_cofins_qbcprod is positive,
                // otherwise base and percentage; vCOFINS follows in both cases.
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_cofins_qbcprod"], 2) > 0)
                {
                    sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_qbcprod"], 30) + "</qBCProd>");
                    sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_vbc"], 30) + "</vBC>");
                    sb.Append("<pCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_pcofins"], 30) + "</pCOFINS>");
                }
                sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                sb.Append("</COFINSOutr>");
            }
            else
            {
                //04, 05, 06, 07, 08, 09
                sb.Append("<COFINSNT>");
                // COFINSNT passes det_cofins_cst to CString directly, whereas PISNT pads through
                // CInt and "00", so the two groups format the same stored code by different paths.
                sb.Append("<CST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                sb.Append("</COFINSNT>");
            }
            sb.Append("</COFINS>");
            // COFINSST follows the COFINS element only when det_cofinsst_vcofins is positive, and
            // uses the same quantity-or-base choice as COFINSOutr.
            if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_cofinsst_vcofins"], 2) > 0)
            {
                //COFINSST
                sb.Append("<COFINSST>");
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_cofinsst_qbcprod"], 2) > 0)
                {
                    sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofinsst_qbcprod"], 30) + "</qBCProd>");
                    sb.Append("<vAliqProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofinsst_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofinsst_vbc"], 30) + "</vBC>");
                    sb.Append("<pCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofinsst_pcofins"], 30) + "</pCOFINS>");
                }
                sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cofinsst_vcofins"], 30) + "</vCOFINS>");
                sb.Append("</COFINSST>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ ISSQN ]
        /// <summary>
        /// Writes ISSQN when det_issqn_habilitar converts to true, otherwise returns an empty
        /// string. vBC, vAliq, vISSQN, cMunFG, cListServ, indISS and indIncentivo are mandatory;
        /// the remaining tags are optional under differing tests.
        /// </summary>
        public static string RetornaISSQN(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();

            //ISSQN
            if (Zenlenex_Framework.Util.Converte.CBool(dr["det_issqn_habilitar"]))
            {
                sb.Append("<ISSQN>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vbc"], 30) + "</vBC>");
                sb.Append("<vAliq>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_valiq"], 30) + "</vAliq>");
                sb.Append("<vISSQN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vissqn"], 30) + "</vISSQN>");
                sb.Append("<cMunFG>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_cmunfg"], 30) + "</cMunFG>");
                sb.Append("<cListServ>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_clistserv"], 30) + "</cListServ>");
                // Money fields are gated on a positive decimal, the service code and process
                // number on non-empty text, and cMun and cPais on a positive CInt.
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_issqn_vdeducao"], 2) > 0)
                { sb.Append("<vDeducao>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vdeducao"], 30) + "</vDeducao>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_issqn_voutro"], 2) > 0)
                { sb.Append("<vOutro>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_voutro"], 30) + "</vOutro>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_issqn_vdescincond"], 2) > 0)
                { sb.Append("<vDescIncond>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vdescincond"], 30) + "</vDescIncond>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_issqn_vdesccond"], 2) > 0)
                { sb.Append("<vDescCond>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vdesccond"], 30) + "</vDescCond>"); }
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_issqn_vissret"], 2) > 0)
                { sb.Append("<vISSRet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_vissret"], 30) + "</vISSRet>"); }
                sb.Append("<indISS>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_indiss"], 30) + "</indISS>");
                // The text is measured with 20 and written with 30 as the CString argument; only
                // an empty result suppresses the tag.
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_cservico"], 20).Length > 0)
                { sb.Append("<cServico>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_cservico"], 30) + "</cServico>"); }
                // A municipality or country code that CInt turns into 0 or less drops its tag.
                if (Zenlenex_Framework.Util.Converte.CInt(dr["det_issqn_cmun"]) > 0)
                { sb.Append("<cMun>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_cmun"], 30) + "</cMun>"); }
                if (Zenlenex_Framework.Util.Converte.CInt(dr["det_issqn_cpais"]) > 0)
                { sb.Append("<cPais>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_cpais"], 30) + "</cPais>"); }
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_nprocesso"], 20).Length > 0)
                { sb.Append("<nProcesso>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_nprocesso"], 30) + "</nProcesso>"); }

                sb.Append("<indIncentivo>" + Zenlenex_Framework.Util.Converte.CString(dr["det_issqn_indincentivo"], 30) + "</indIncentivo>");

                sb.Append("</ISSQN>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaImpostoDevol ]
        /// <summary>
        /// Writes impostoDevol when det_impdevol_habilitar converts to true. pDevol and an inner
        /// IPI element holding vIPIDevol are then both unconditional. RetornaDet appends this after
        /// the imposto element closes, so it is a sibling of imposto inside det.
        /// </summary>
        public static string RetornaImpostoDevol(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();

            //IMPOSTO DEVOLVIDO
            if (Zenlenex_Framework.Util.Converte.CBool(dr["det_impdevol_habilitar"]))
            {
                sb.Append("<impostoDevol>");
                sb.Append("<pDevol>" + Zenlenex_Framework.Util.Converte.CString(dr["det_impdevol_pdevol"], 30) + "</pDevol>");
                sb.Append("<IPI>");
                sb.Append("<vIPIDevol>" + Zenlenex_Framework.Util.Converte.CString(dr["det_impdevol_vipidevol"], 30) + "</vIPIDevol>");
                sb.Append("</IPI>");
                sb.Append("</impostoDevol>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaDi ]
        /// <summary>
        /// Builds every DI group for one product. It scans all DI rows and keeps those whose
        /// di_idprod equals xId_Prod. For each it writes the declaration fields and then every
        /// addition row whose adi_iddi equals that DI's id. A null or empty DI table returns an
        /// empty string. xTabAdi is not checked, so it must be non-null whenever a DI row matches,
        /// or the inner loop throws NullReferenceException.
        /// </summary>
        public static string RetornaDi(DataTable xTabDI, DataTable xTabAdi, Guid xId_Prod)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabDI == null) { return sTmp; }
            if (xTabDI.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();
            // Holds the current DI's id for matching additions; it is overwritten for each
            // matching DI row.
            Guid Id_DI = Guid.Empty;

            // RetornaDet calls this once per item, so the whole DI table, and for each matching DI
            // the whole addition table, is rescanned on every call.
            foreach (DataRow dr in xTabDI.Rows)
            {
                //SE FOR O PRODUTO, PROSSEGUE
                if (xId_Prod == Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["di_idprod"]))
                {
                    sb.Append("<DI>");
                    sb.Append("<nDI>" + Zenlenex_Framework.Util.Converte.CString(dr["di_ndi"], 12) + "</nDI>");
                    sb.Append("<dDI>" + Zenlenex_Framework.Util.Converte.CString(dr["di_ddi"], 30) + "</dDI>");
                    // The location text is escaped with EscapaXml; the number, dates, UF and
                    // transport fields around it are inserted without escaping.
                    sb.Append("<xLocDesemb>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["di_xlocdesemb"], 60)) + "</xLocDesemb>");
                    sb.Append("<UFDesemb>" + Zenlenex_Framework.Util.Converte.CString(dr["di_ufdesemb"], 2) + "</UFDesemb>");
                    sb.Append("<dDesemb>" + Zenlenex_Framework.Util.Converte.CString(dr["di_ddesemb"], 30) + "</dDesemb>");
                    sb.Append("<tpViaTransp>" + Zenlenex_Framework.Util.Converte.CString(dr["di_tpviatransp"], 30) + "</tpViaTransp>");

                    // The optional DI fields are tested for non-empty CString text, so a stored
                    // "0" still writes its tag.
                    if (Zenlenex_Framework.Util.Converte.CString(dr["di_vafrmm"], 30).Length > 0)
                    {
                        sb.Append("<vAFRMM>" + Zenlenex_Framework.Util.Converte.CString(dr["di_vafrmm"], 30) + "</vAFRMM>");
                    }

                    if (Zenlenex_Framework.Util.Converte.CString(dr["di_tpintermedio"], 30).Length > 0)
                    {
                        sb.Append("<tpIntermedio>" + Zenlenex_Framework.Util.Converte.CString(dr["di_tpintermedio"], 30) + "</tpIntermedio>");
                    }

                    if (Zenlenex_Framework.Util.Converte.CString(dr["di_cnpj"], 30).Length > 0)
                    {
                        sb.Append("<CNPJ>" + Zenlenex_Framework.Util.Converte.CString(dr["di_cnpj"], 30) + "</CNPJ>");
                    }

                    if (Zenlenex_Framework.Util.Converte.CString(dr["di_ufterceiro"], 30).Length > 0)
                    {
                        sb.Append("<UFTerceiro>" + Zenlenex_Framework.Util.Converte.CString(dr["di_ufterceiro"], 30) + "</UFTerceiro>");
                    }

                    //CEXPORTADOR, OBRIGATÓRIO
                    sb.Append("<cExportador>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["di_cexportador"], 60)) + "</cExportador>");

                    //INSERE AS ADICOES
                    Id_DI = Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["di_iddi"]);
                    // Additions appear in the addition table's row order, and an addition whose DI
                    // id matches no written DI is never emitted.
                    foreach (DataRow dr1 in xTabAdi.Rows)
                    {
                        if (Id_DI == Zenlenex_Framework.Util.Converte.CGuidEmpty(dr1["adi_iddi"]))
                        {
                            sb.Append("<adi>");
                            sb.Append("<nAdicao>" + Zenlenex_Framework.Util.Converte.CString(dr1["adi_nadicao"], 3) + "</nAdicao>");
                            sb.Append("<nSeqAdic>" + Zenlenex_Framework.Util.Converte.CString(dr1["adi_nseqadic"], 30) + "</nSeqAdic>");
                            sb.Append("<cFabricante>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr1["adi_cfabricante"], 60)) + "</cFabricante>");
                            // vDescDI and nDraw appear only when their decimal conversion is
                            // positive; nAdicao, nSeqAdic and cFabricante are always written.
                            if (Zenlenex_Framework.Util.Converte.CDecimal(dr1["adi_vdescdi"], 2) > 0)
                            { sb.Append("<vDescDI>" + Zenlenex_Framework.Util.Converte.CString(dr1["adi_vdescdi"], 30) + "</vDescDI>"); }
                            if (Zenlenex_Framework.Util.Converte.CDecimal(dr1["adi_ndraw"], 2) > 0)
                            { sb.Append("<nDraw>" + Zenlenex_Framework.Util.Converte.CString(dr1["adi_ndraw"], 30) + "</nDraw>"); }
                            sb.Append("</adi>");
                        }
                    }
                    //FECHANDO O GRUPO
                    sb.Append("</DI>");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaDetExport ]
        /// <summary>
        /// Writes one detExport per row whose dex_idprod matches the product. nDraw is optional and
        /// tested by text length; nRE, chNFe and qExport are always written, even when their text
        /// is empty.
        /// </summary>
        public static string RetornaDetExport(DataTable xTabDetExport, Guid xId_Prod)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabDetExport == null) { return sTmp; }
            if (xTabDetExport.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabDetExport.Rows)
            {
                //SE FOR O PRODUTO, PROSSEGUE
                if (xId_Prod == Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["dex_idprod"]))
                {
                    sb.Append("<detExport>");
                    if (Zenlenex_Framework.Util.Converte.CString(dr["dex_ndraw"], 30).Length > 0)
                    { sb.Append("<nDraw>" + Zenlenex_Framework.Util.Converte.CString(dr["dex_ndraw"], 11) + "</nDraw>"); }

                    sb.Append("<nRE>" + Zenlenex_Framework.Util.Converte.CString(dr["dex_nre"], 12) + "</nRE>");
                    // The key is read with 44 as the CString argument, the same argument
                    // RetornaNFeRef uses for refNFe and refCTe.
                    sb.Append("<chNFe>" + Zenlenex_Framework.Util.Converte.CString(dr["dex_chnfe"], 44) + "</chNFe>");
                    sb.Append("<qExport>" + Zenlenex_Framework.Util.Converte.CString(dr["dex_qexport"], 15) + "</qExport>");
                    sb.Append("</detExport>");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaDetIcmsUFDest ]
        /// <summary>
        /// Writes ICMSUFDest only when det_vbcufdest is positive and at least one of det_vfcpufdest
        /// and det_vicmsufdest is positive; otherwise it returns an empty string. Once written,
        /// every percentage and value is included. The body sits in try/catch, so any exception,
        /// such as an unknown column name on the DataRow indexer, yields an empty string instead of
        /// propagating.
        /// </summary>
        public static string RetornaDetIcmsUFDest(DataRow dr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("");
            try
            {
                // Example: base 1000 with both values 0 writes nothing, while base 1000 with an
                // FCP value of 20 writes the full group, including a zero vICMSUFDest.
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcufdest"], 2) > Zenlenex_Framework.Util.Converte.CDecimal(0, 2))
                {
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfcpufdest"], 2) > Zenlenex_Framework.Util.Converte.CDecimal(0, 2) || Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vicmsufdest"], 2) > Zenlenex_Framework.Util.Converte.CDecimal(0, 2))
                    {
                        sb.Append("<ICMSUFDest>");

                        if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vbcufdest"], 2) > 0)
                        { sb.Append("<vBCUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vbcufdest"], 30) + "</vBCUFDest>"); }

                        sb.Append("<pFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_pfcpufdest"], 30) + "</pFCPUFDest>");
                        sb.Append("<pICMSUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsufdest"], 30) + "</pICMSUFDest>");
                        sb.Append("<pICMSInter>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsinter"], 30) + "</pICMSInter>");
                        sb.Append("<pICMSInterPart>" + Zenlenex_Framework.Util.Converte.CString(dr["det_picmsinterpart"], 30) + "</pICMSInterPart>");
                        // vFCPUFDest is mandatory in this builder, while RetornaDetIcmsUfDest
                        // writes it only when positive.
                        sb.Append("<vFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfcpufdest"], 30) + "</vFCPUFDest>");
                        sb.Append("<vICMSUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsufdest"], 30) + "</vICMSUFDest>");
                        sb.Append("<vICMSUFRemet>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vicmsufremet"], 30) + "</vICMSUFRemet> ");
                        sb.Append("</ICMSUFDest>"); 
                    }
                }
                

                // Trim strips leading and trailing whitespace from the finished fragment before it
                // is returned.
                return sb.ToString().Trim();
            }
            catch
            {
                // Because the exception is swallowed, the item is emitted without this group and
                // the caller gets no error signal.
                return string.Empty;
            }
        }
        #endregion

        #region [ RetornaIde ]
        /// <summary>
        /// Writes one ide element per row of xTabIde: identification fields in output order, then
        /// the full NFref list from xTabNFRef before the element closes. Most values are inserted
        /// with ?.ToString() without escaping; only natOp and xJust pass through EscapaXml.
        /// </summary>
        public static string RetornaIde(DataTable xTabIde, DataTable xTabNFRef)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabIde == null) { return sTmp; }
            if (xTabIde.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabIde.Rows)
            {
                sb.Append("<ide>");
                // The DataRow indexer returns DBNull.Value rather than null for an empty column,
                // and DBNull converts to an empty string, so a missing value gives an empty
                // element.
                sb.Append("<cUF>" + dr["ide_cuf"]?.ToString() + "</cUF>");
                // The D8 format pads an integer to eight digits, so 1234 becomes "00001234". A
                // string value ignores the format and is written unchanged.
                sb.Append("<cNF>" + string.Format("{0:D8}", dr["ide_cnf"]) + "</cNF>");
                sb.Append("<natOp>" + EscapaXml(dr["ide_natop"]?.ToString()) + "</natOp>");
                sb.Append("<mod>" + dr["ide_mod"]?.ToString() + "</mod>");
                sb.Append("<serie>" + dr["ide_serie"]?.ToString() + "</serie>");
                sb.Append("<nNF>" + dr["ide_nnf"]?.ToString() + "</nNF>");
                sb.Append("<dhEmi>" + dr["ide_dhemi"]?.ToString() + "</dhEmi>");
                //DATA DE SAIDA - OPCIONAL - Informar a data no formato AAAA-MM-DDTHH:MM:SSTZD
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["ide_dhsaient"], 20)))
                { sb.Append("<dhSaiEnt>" + dr["ide_dhsaient"]?.ToString() + "</dhSaiEnt>"); }
                sb.Append("<tpNF>" + dr["ide_tpnf"]?.ToString() + "</tpNF>");
                sb.Append("<idDest>" + dr["ide_iddest"]?.ToString() + "</idDest>");
                sb.Append("<cMunFG>" + dr["ide_cmunfg"]?.ToString() + "</cMunFG>");
                sb.Append("<tpImp>" + dr["ide_tpimp"]?.ToString() + "</tpImp>");
                sb.Append("<tpEmis>" + dr["ide_tpemis"]?.ToString() + "</tpEmis>");
                sb.Append("<cDV>" + dr["ide_cdv"]?.ToString() + "</cDV>");
                sb.Append("<tpAmb>" + dr["ide_tpamb"]?.ToString() + "</tpAmb>");
                sb.Append("<finNFe>" + dr["ide_finnfe"]?.ToString() + "</finNFe>");
                sb.Append("<indFinal>" + dr["ide_indfinal"]?.ToString() + "</indFinal>");
                sb.Append("<indPres>" + dr["ide_indpres"]?.ToString() + "</indPres>");
                // procEmi is always written as 0; no column feeds it.
                sb.Append("<procEmi>0</procEmi>");
                sb.Append("<verProc>" + dr["ide_verproc"]?.ToString() + "</verProc>");
                //SOMENTE SERÁ PREENCHIDA NO MODO DE CONTINGENCIA: DATA DE CONTINGENCIA / JUSTIFICATIVA DE CONTINGENCIA
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["ide_xjust"], 256)))
                {
                    // dhCont and xJust are written together only when the justification text is
                    // non-empty. dhCont is not tested on its own, so an empty date alongside a
                    // justification gives an empty dhCont.
                    sb.Append("<dhCont>" + dr["ide_dhcont"]?.ToString() + "</dhCont>");
                    sb.Append("<xJust>" + EscapaXml(dr["ide_xjust"]?.ToString()) + "</xJust>");
                }

                //NFREF
                sb.Append(Tabelas.RetornaNFeRef(xTabNFRef));

                // References are not keyed to an ide row, so every ide element gets the entire
                // NFref list; with two ide rows the list would appear twice.
                sb.Append("</ide>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaNFeRef ]
        /// <summary>
        /// Writes one NFref per reference row, taking the first kind that applies in this order:
        /// refNFe, refCTe, refECF, refNF, refNFP. The kind is chosen on one field. If a later
        /// branch then finds a required field empty, that row yields nothing and the remaining
        /// kinds are not tried. A null or empty table returns an empty string.
        /// </summary>
        public static string RetornaNFeRef(DataTable xTabNFRef)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabNFRef == null) { return sTmp; }
            if (xTabNFRef.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabNFRef.Rows)
            {
                //COM NFe REFERENCIADA
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfe_refnfe"], 44)))
                {
                    // A non-empty refNFe key wins over every other column in the row; the key is
                    // passed through LimpaString before insertion.
                    sb.Append("<NFref>");
                    sb.Append("<refNFe>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfe_refnfe"], 44)) + "</refNFe>");
                    sb.Append("</NFref>");
                }
                //COM CTe REFERENCIADA
                else if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_cte_refcte"], 44)))
                {
                    sb.Append("<NFref>");
                    sb.Append("<refCTe>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_cte_refcte"], 44)) + "</refCTe>");
                    sb.Append("</NFref>");
                }
                //COM ECF REFERENCIADA
                else if (Zenlenex_Framework.Util.Converte.CInt(dr["nfref_ecf_necf"]) > 0)
                {
                    // refECF is chosen when the ECF number converts to a positive integer; mod,
                    // nECF and nCOO are then written without further checks.
                    sb.Append("<NFref>");
                    sb.Append("<refECF>");
                    sb.Append("<mod>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_ecf_mod"], 2)) + "</mod>");
                    sb.Append("<nECF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_ecf_necf"], 3)) + "</nECF>");
                    sb.Append("<nCOO>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_ecf_ncoo"], 6)) + "</nCOO>");
                    sb.Append("</refECF>");
                    sb.Append("</NFref>");
                }
                //COM nota fiscall modelo 1/1A etc..
                else if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_nnf"], 44)))
                {
                    // All six refNF fields must be non-empty. Example: a row with a number but no
                    // CNPJ takes this branch, fails this test and produces no NFref, and the
                    // refNFP branch below is never reached for it.
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_cuf"], 2)) && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_aamm"], 4))
                        && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_cnpj"], 14)) && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_mod"], 2))
                        && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_serie"], 3)) && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_nnf"], 9)))
                    {
                        sb.Append("<NFref>");
                        sb.Append("<refNF>");
                        sb.Append("<cUF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_cuf"], 2)) + "</cUF>");
                        sb.Append("<AAMM>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_aamm"], 4)) + "</AAMM>");
                        sb.Append("<CNPJ>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_cnpj"], 14)) + "</CNPJ>");
                        // mod is padded through CInt and "00", so 1 becomes "01", while serie goes
                        // through CInt with no padding, so "001" becomes "1".
                        sb.Append("<mod>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(Zenlenex_Framework.Util.Converte.CInt(dr["nfref_nf_mod"]).ToString("00"), 2)) + "</mod>");
                        sb.Append("<serie>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(Zenlenex_Framework.Util.Converte.CInt(dr["nfref_nf_serie"]), 3)) + "</serie>");
                        sb.Append("<nNF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nf_nnf"], 9)) + "</nNF>");
                        sb.Append("</refNF>");
                        sb.Append("</NFref>");
                    }
                }
                //COM nota fiscall modelo 4 - NFP
                else if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_nnf"], 44)) 
                    && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cuf"], 2))
                    && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_aamm"], 4)))
                {
                    // refNFP needs a CNPJ or a CPF, then IE, model, series and number; the outer
                    // test has already required number, UF and year-month.
                    if(!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cnpj"], 14)) || !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cpf"], 11)))
                    {
                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_ie"], 14)) && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_mod"], 2))
                        && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_serie"], 3)) && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_nnf"], 9)))
                        {
                            sb.Append("<NFref>");
                            sb.Append("<refNFP>");
                            sb.Append("<cUF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cuf"], 2)) + "</cUF>");
                            sb.Append("<AAMM>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_aamm"], 4)) + "</AAMM>");
                            // When both are present the CNPJ is written and the CPF dropped.
                            if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cnpj"], 14)))
                            { sb.Append("<CNPJ>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cnpj"], 14)) + "</CNPJ>"); }
                            else
                            { sb.Append("<CPF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_cpf"], 11)) + "</CPF>"); }
                            sb.Append("<IE>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_ie"], 14)) + "</IE>");
                            sb.Append("<mod>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(Zenlenex_Framework.Util.Converte.CInt(dr["nfref_nfp_mod"]).ToString("00"), 2)) + "</mod>");
                            sb.Append("<serie>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(Zenlenex_Framework.Util.Converte.CInt(dr["nfref_nfp_serie"]), 3)) + "</serie>");
                            sb.Append("<nNF>" + Zenlenex_Framework.Util.ZenlenexXml.LimpaString(Zenlenex_Framework.Util.Converte.CString(dr["nfref_nfp_nnf"], 9)) + "</nNF>");
                            sb.Append("</refNFP>");
                            sb.Append("</NFref>");
                        }
                    }
                }
            }

            return sb.ToString();
        }
        #endregion

        #region [ RetornaEmit ]
        /// <summary>
        /// Writes one emit per row: CNPJ and names, the enderEmit address with optional xCpl and
        /// fone, IE, optional IEST, the optional IM/CNAE pair, and CRT. Names and address text are
        /// escaped, while CNPJ, codes, IE and phone are inserted through ?.ToString() as they
        /// stand.
        /// </summary>
        public static string RetornaEmit(DataTable xTabEmit)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabEmit == null) { return sTmp; }
            if (xTabEmit.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabEmit.Rows)
            {
                sb.Append("<emit>");
                // The issuer is always identified by CNPJ; this builder has no CPF alternative.
                sb.Append("<CNPJ>" + dr["emit_cnpj"]?.ToString() + "</CNPJ>");
                sb.Append("<xNome>" + EscapaXml(dr["emit_xnome"]?.ToString()) + "</xNome>");
                sb.Append("<xFant>" + EscapaXml(dr["emit_xfant"]?.ToString()) + "</xFant>");
                sb.Append("<enderEmit>");
                sb.Append("<xLgr>" + EscapaXml(dr["emit_xlgr"]?.ToString()) + "</xLgr>");
                sb.Append("<nro>" + EscapaXml(dr["emit_nro"]?.ToString()) + "</nro>");
                //COMPLEMENTO, OPCIONAL
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["emit_xcpl"], 60)))
                { sb.Append("<xCpl>" + EscapaXml(dr["emit_xcpl"]?.ToString()) + "</xCpl>"); }

                sb.Append("<xBairro>" + EscapaXml(dr["emit_xbairro"]?.ToString()) + "</xBairro>");
                sb.Append("<cMun>" + dr["emit_cmun"]?.ToString() + "</cMun>");
                sb.Append("<xMun>" + EscapaXml(dr["emit_xmun"]?.ToString()) + "</xMun>");
                sb.Append("<UF>" + dr["emit_uf"]?.ToString() + "</UF>");
                sb.Append("<CEP>" + dr["emit_cep"]?.ToString() + "</CEP>");
                sb.Append("<cPais>" + dr["emit_cpais"]?.ToString() + "</cPais>");
                sb.Append("<xPais>" + EscapaXml(dr["emit_xpais"]?.ToString()) + "</xPais>");
                //FONE PODE SER NULO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["emit_fone"], 60)))
                { sb.Append("<fone>" + dr["emit_fone"]?.ToString() + "</fone>"); }

                sb.Append("</enderEmit>");
                sb.Append("<IE>" + dr["emit_ie"]?.ToString() + "</IE>");
                //RETIDO POR SUBSTITUIÇÃO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["emit_iest"], 15)))
                { sb.Append("<IEST>" + dr["emit_iest"]?.ToString() + "</IEST>"); }
                //INSCRICAO MUNICIPAL
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["emit_im"], 15)))
                {
                    // CNAE is written whenever IM is present, with no check of its own, and never
                    // without IM.
                    sb.Append("<IM>" + dr["emit_im"]?.ToString() + "</IM>");
                    //CODIGO DE ATIVIDADE
                    sb.Append("<CNAE>" + dr["emit_cnae"]?.ToString() + "</CNAE>");
                }

                // CRT closes emit and is written unconditionally.
                sb.Append("<CRT>" + dr["emit_crt"]?.ToString() + "</CRT>");
                sb.Append("</emit>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaDest ]
        /// <summary>
        /// Writes one dest per row. Identification picks CNPJ, else CPF, else idEstrangeiro. The
        /// enderDest block appears only when the street has text. indIEDest is always written,
        /// falling back to 9. IE, ISUF and email are optional.
        /// </summary>
        public static string RetornaDest(DataTable xTabDest)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabDest == null) { return sTmp; }
            if (xTabDest.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabDest.Rows)
            {
                sb.Append("<dest>");
                //CNPJ OU CPF OU ESTRANGEIRO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_cnpj"], 14)))
                {
                    sb.Append("<CNPJ>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_cnpj"], 14) + "</CNPJ>");
                }
                else if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_cpf"], 11)))
                {
                    sb.Append("<CPF>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_cpf"], 11) + "</CPF>");
                }
                else
                {
                    // When neither CNPJ nor CPF has text, idEstrangeiro is written even if its own
                    // value is empty, so a row with no identifier yields an empty idEstrangeiro
                    // element.
                    sb.Append("<idEstrangeiro>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_idestrangeiro"], 20)) + "</idEstrangeiro>");
                }
                //NOME, OPCIONAL
                if (!String.IsNullOrWhiteSpace(Zenlenex_Framework.Util.Converte.CString(dr["dest_xnome"], 60)))
                {
                    // The name test uses IsNullOrWhiteSpace, so a name made only of spaces is
                    // dropped, whereas the other optional fields use IsNullOrEmpty.
                    sb.Append("<xNome>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xnome"], 60)) + "</xNome>");
                }

                //ENDERECO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_xlgr"], 60)))
                {
                    // Once the block opens, nro, xBairro, cMun, xMun, UF, CEP, cPais and xPais are
                    // all written unconditionally.
                    sb.Append("<enderDest>");
                    sb.Append("<xLgr>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xlgr"], 60)) + "</xLgr>");
                    sb.Append("<nro>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_nro"], 60)) + "</nro>");
                    //COMPLEMENTO, OPCIONAL
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_xcpl"], 60)))
                    { sb.Append("<xCpl>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xcpl"], 60)) + "</xCpl>"); }
                    sb.Append("<xBairro>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xbairro"], 60)) + "</xBairro>");
                    sb.Append("<cMun>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_cmun"], 10) + "</cMun>");
                    sb.Append("<xMun>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xmun"], 60)) + "</xMun>");
                    sb.Append("<UF>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_uf"], 2) + "</UF>");
                    sb.Append("<CEP>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_cep"], 9) + "</CEP>");
                    // The country code is padded to four digits through CInt: 1058 stays "1058"
                    // and 58 becomes "0058".
                    sb.Append("<cPais>" + Zenlenex_Framework.Util.Converte.CInt(dr["dest_cpais"]).ToString("0000") + "</cPais>");
                    sb.Append("<xPais>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_xpais"], 60)) + "</xPais>");
                    //FONE PODE SER NULO, OPCIONAL
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_fone"], 14)))
                    { sb.Append("<fone>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_fone"], 14) + "</fone>"); }
                    sb.Append("</enderDest>");
                }

                // A positive indicator is written from the row's own text; zero, or anything CInt
                // yields as zero or less, becomes the literal 9.
                if (Zenlenex_Framework.Util.Converte.CInt(dr["dest_indiedest"]) > 0)
                { sb.Append("<indIEDest>" + dr["dest_indiedest"]?.ToString() + "</indIEDest>"); }
                else
                { sb.Append("<indIEDest>9</indIEDest>"); }                

                // IE is written whenever it has text, independently of the indIEDest value above.
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_ie"], 14)))
                { sb.Append("<IE>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_ie"], 14) + "</IE>"); }

                //suframa, exportação ou importação
                if (Zenlenex_Framework.Util.Converte.CInt(dr["dest_isuf"]) > 0)
                { sb.Append("<ISUF>" + Zenlenex_Framework.Util.Converte.CString(dr["dest_isuf"], 9) + "</ISUF>"); }
                //email, opcional
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["dest_email"], 60)))
                {
                    sb.Append("<email>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["dest_email"], 60)) + "</email>");
                }
                sb.Append("</dest>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaAutXml ]
        /// <summary>
        /// Retorna tabela de autorizados para download de xml
        /// </summary>
        /// <param name="xTabAutXml">tabela contendo autCNPJ e autCPF</param>
        /// <returns>texto contendo tags autXML</returns>
        public static string RetornaAutXml(DataTable xTabAutXml)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabAutXml == null) { return sTmp; }
            if (xTabAutXml.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabAutXml.Rows)
            {
                sb.Append("<autXML>");
                // A CNPJ is used only when its CString text is exactly 14 characters; otherwise
                // the CPF column is written even if it is empty. Example: a 13-character CNPJ
                // falls through to CPF, and a row with neither gives an empty CPF element.
                if (Zenlenex_Framework.Util.Converte.CString(dr["aut_cnpj"], 14).Length == 14)
                { sb.Append("<CNPJ>" + Zenlenex_Framework.Util.Converte.CString(dr["aut_cnpj"], 14) + "</CNPJ>"); }
                else
                { sb.Append("<CPF>" + Zenlenex_Framework.Util.Converte.CString(dr["aut_cpf"], 11) + "</CPF>"); }
                sb.Append("</autXML>");
            }

            return sb.ToString();
        }
        #endregion

        #region [ RetornaDet ]
        /// <summary>
        /// Writes one det per item row. prod holds the product fields, the DI, detExport and rastro
        /// fragments found by the item's id, and the fuel group. imposto holds vTotTrib, then ICMS
        /// or ISSQN, IPI, II, PIS, COFINS and ICMSUFDest, followed by impostoDevol and infAdProd.
        /// The ISSQN flag is read three times and decides ICMS versus ISSQN and whether IPI and II
        /// are attempted.
        /// </summary>
        public static string RetornaDet(DataTable xTabDet, DataTable xTabDI, DataTable xTabAdi, DataTable xTabDetExport, DataTable xTabRastro, int xIndFinal)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabDet == null) { return sTmp; }
            if (xTabDet.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabDet.Rows)
            {
                // nItem goes into the attribute value through ?.ToString() inside literal double
                // quotes, without escaping.
                sb.Append("<det nItem=\"" + dr["det_nitem"]?.ToString() + "\">");
                sb.Append("<prod>");
                //CODIGO 
                sb.Append("<cProd>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["det_cprod"], 60)) + "</cProd>");
                // cEAN, like cEANTrib below, is always written, even when its text is empty.
                sb.Append("<cEAN>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cean"], 14) + "</cEAN>");
                // The product code, description and other free text pass through EscapaXml, while
                // NCM, CFOP, units and numeric fields do not.
                sb.Append("<xProd>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["det_xprod"], 120)) + "</xProd>");
                sb.Append("<NCM>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ncm"], 8) + "</NCM>");

                //NVE, OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_nve"], 6).Length > 0)
                { sb.Append("<NVE>" + Zenlenex_Framework.Util.Converte.CString(dr["det_nve"], 6) + "</NVE>"); }

                //CEST, OPCIONAL
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_cest"], 7)))
                { sb.Append("<CEST>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cest"], 7) + "</CEST>"); }

                //INDESCALA
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_indescala"])))
                { sb.Append("<indEscala>" + Zenlenex_Framework.Util.Converte.CString(dr["det_indescala"], 1).ToUpper() + "</indEscala>"); }

                // CNPJFab requires indEscala to equal "N" after ToUpper, so "n" also qualifies,
                // and a non-empty manufacturer CNPJ. "S" or an empty scale writes no CNPJFab.
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_indescala"]).ToUpper().Equals("N")
                    && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_cnpjfab"])))
                { sb.Append("<CNPJFab>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cnpjfab"]) + "</CNPJFab>"); }

                //CBENEF
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_cbenef"])))
                { sb.Append("<cBenef>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cbenef"], 10) + "</cBenef>"); }

                //EXTIPI, OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_extipi"], 6).Length > 0)
                { sb.Append("<EXTIPI>" + Zenlenex_Framework.Util.Converte.CString(dr["det_extipi"], 6) + "</EXTIPI>"); }

                // CFOP, both units, both quantities, both unit values and vProd are mandatory and
                // written unconditionally; freight, insurance, discount and other charges follow
                // only when positive.
                sb.Append("<CFOP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_cfop"], 4) + "</CFOP>");
                sb.Append("<uCom>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ucom"], 6) + "</uCom>");
                sb.Append("<qCom>" + Zenlenex_Framework.Util.Converte.CString(dr["det_qcom"], 30) + "</qCom>");
                // Unit values use 40 as the CString argument, where the other monetary fields use
                // 30.
                sb.Append("<vUnCom>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vuncom"], 40) + "</vUnCom>");
                sb.Append("<vProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vprod"], 30) + "</vProd>");
                sb.Append("<cEANTrib>" + Zenlenex_Framework.Util.Converte.CString(dr["det_ceantrib"], 14) + "</cEANTrib>");
                sb.Append("<uTrib>" + Zenlenex_Framework.Util.Converte.CString(dr["det_utrib"], 6) + "</uTrib>");
                sb.Append("<qTrib>" + Zenlenex_Framework.Util.Converte.CString(dr["det_qtrib"], 30) + "</qTrib>");
                sb.Append("<vUnTrib>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vuntrib"], 40) + "</vUnTrib>");
                //FRETE - OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vfrete"], 2) > 0)
                { sb.Append("<vFrete>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vfrete"], 30) + "</vFrete>"); }

                //SEGURO - OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vseg"], 2) > 0)
                { sb.Append("<vSeg>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vseg"], 30) + "</vSeg>"); }

                //DESCONTO -OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vdesc"], 2) > 0)
                { sb.Append("<vDesc>" + Zenlenex_Framework.Util.Converte.CString(dr["det_vdesc"], 30) + "</vDesc>"); }
                    
                //OUTRO - OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_voutro"], 2) > 0)
                { sb.Append("<vOutro>" + Zenlenex_Framework.Util.Converte.CString(dr["det_voutro"], 30) + "</vOutro>"); }

                //se soma o produto
                sb.Append("<indTot>" + Zenlenex_Framework.Util.Converte.CString(dr["det_indtot"], 30) + "</indTot>");
                //se tem DI
                sb.Append(RetornaDi(xTabDI, xTabAdi, Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["det_idprod"])));

                //se tem det export
                sb.Append(RetornaDetExport(xTabDetExport, Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["det_idprod"])));

                //Número do pedido de compra - OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_xped"], 15).Length > 0)
                { sb.Append("<xPed>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["det_xped"], 15)) + "</xPed>"); }

                //Item do pedido de compra - OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CInt(dr["det_nitemped"]) > 0)
                { sb.Append("<nItemPed>" + Zenlenex_Framework.Util.Converte.CString(dr["det_nitemped"], 30) + "</nItemPed>"); }

                //NFCI, OPCIONAL
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_nfci"], 36).Length > 0)
                { sb.Append("<nFCI>" + Zenlenex_Framework.Util.Converte.CString(dr["det_nfci"], 36) + "</nFCI>"); }

                //se rastro
                sb.Append(RetornaRastro(xTabRastro, Zenlenex_Framework.Util.Converte.CString(dr["det_idprod"])));

                //SE COMBUSTIVEL
                if (Zenlenex_Framework.Util.Converte.CString(dr["det_comb_cprodanp"], 9).Length == 9)
                {
                    // The fuel group opens only when the cProdANP text is exactly nine characters
                    // long; any shorter code, or an empty one, skips the whole group.
                    sb.Append("<comb>");
                    sb.Append("<cProdANP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_cprodanp"], 9) + "</cProdANP>");
                    sb.Append("<descANP>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["det_comb_descanp"], 95)) + "</descANP>");

                    //se glp
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_pglp"], 2) > 0)
                    { sb.Append("<pGLP>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_pglp"]) + "</pGLP>"); }

                    //se gnn
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_pgnn"], 2) > 0)
                    { sb.Append("<pGNn>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_pgnn"]) + "</pGNn>"); }

                    //se gni
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_pgni"], 2) > 0)
                    { sb.Append("<pGNi>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_pgni"]) + "</pGNi>"); }

                    //se vpart
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_vpart"], 2) > 0)
                    { sb.Append("<vPart>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_vpart"]) + "</vPart>"); }

                    // CODIF is tested with the one-argument CString and written with 9 as the
                    // argument.
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_comb_codif"])))
                    { sb.Append("<CODIF>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_codif"], 9) + "</CODIF>"); }

                    // qTemp text comes from the converted decimal's ToString in the current
                    // culture with any comma replaced by a dot, so a comma-culture "21,5" is
                    // written as "21.5".
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_qtemp"], 2) > 0)
                    { sb.Append("<qTemp>" + Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_qtemp"], 4).ToString().Replace(",", ".") + "</qTemp>"); }

                    // UFCons is mandatory inside comb and is written even when empty.
                    sb.Append("<UFCons>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_ufcons"], 2) + "</UFCons>");

                    //tags cide
                    if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_comb_vcide"], 2) > 0)
                    {
                        // CIDE opens only when its value is positive; its quantity and rate are
                        // then written unconditionally.
                        sb.Append("<CIDE>");
                        sb.Append("<qBCProd>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_qbcprod"]) + "</qBCProd>");
                        sb.Append("<vAliqProd >" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_valiqprod"]) + "</vAliqProd >");
                        sb.Append("<vCIDE>" + Zenlenex_Framework.Util.Converte.CString(dr["det_comb_vcide"]) + "</vCIDE>");
                        sb.Append("</CIDE>");
                    }

                    sb.Append("</comb>");
                }

                // By this point prod holds, in order, the product fields, indTot, the DI groups,
                // detExport, xPed, nItemPed, nFCI, rastro and comb.
                sb.Append("</prod>");
                sb.Append("<imposto>");

                //se tem imposto aproximado
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["det_vtottrib"], 2) > 0)
                {
                    // vTotTrib is the first child of imposto and appears only when its decimal
                    // value is positive.
                    sb.Append("<vTotTrib>");
                    sb.Append(Zenlenex_Framework.Util.Converte.CString(dr["det_vtottrib"], 30));
                    sb.Append("</vTotTrib>");
                }

                //se nao tem issqn
                if (!Zenlenex_Framework.Util.Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    // RetornaDetIcms returns only the inner group, so the ICMS wrapper is added
                    // here. The code is read with 3 as the CString argument, the same argument the
                    // ICMSSN builders use for CSOSN.
                    sb.Append("<ICMS>");
                    sb.Append(Tabelas.RetornaDetIcms(Zenlenex_Framework.Util.Converte.CString(dr["det_cst"], 3), xIndFinal, dr));
                    sb.Append("</ICMS>");
                }
                else
                {
                    // RetornaISSQN tests the same flag again, so on this path it always returns an
                    // ISSQN group, and the item carries no ICMS element.
                    sb.Append(Tabelas.RetornaISSQN(dr));
                }

                //se nao tem issqn
                if (!Zenlenex_Framework.Util.Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    // IPI is attempted only for non-ISSQN items, and can still come back empty
                    // when det_ipi_cst fails the whitelist.
                    sb.Append(Tabelas.RetornaDetIpi(Zenlenex_Framework.Util.Converte.CString(dr["det_ipi_cst"], 2), dr));
                }

                //se nao tem issqn
                if (!Zenlenex_Framework.Util.Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    // II is likewise tried only for non-ISSQN items and still depends on its own
                    // enable flag.
                    sb.Append(Tabelas.RetornaDetII(dr));
                }
                        
                // PIS and COFINS are attempted for every item, ISSQN or not; each returns an empty
                // string when its code text is empty.
                sb.Append(Tabelas.RetornaPis(Zenlenex_Framework.Util.Converte.CString(dr["det_pis_cst"], 2), dr));
                sb.Append(Tabelas.RetornaCofins(Zenlenex_Framework.Util.Converte.CString(dr["det_cofins_cst"], 2), dr));
                // ICMSUFDest closes the imposto contents and is written only when the destination
                // base and one of its values are positive. Any exception inside that builder is
                // absorbed and simply leaves the group out.
                sb.Append(Tabelas.RetornaDetIcmsUFDest(dr));

                sb.Append("</imposto>");
                // impostoDevol is appended after the imposto element closes, making it a sibling
                // of imposto rather than a child.
                sb.Append(Tabelas.RetornaImpostoDevol(dr));

                //INFORMAÇÕES ADICIONAIS, OPCIONAIS
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["det_infadprod"], 500)))
                { sb.Append("<infAdProd>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["det_infadprod"], 500)) + "</infAdProd>"); }

                sb.Append("</det>");

            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaRastro ]
        /// <summary>
        /// Writes one rastro per row whose rastro_idprod text equals xId. String.Equals is ordinal
        /// and case-sensitive, so both sides must share the same textual form of the id; RetornaDet
        /// passes CString of det_idprod. A null xId throws at Equals once the table has rows. nLote
        /// is escaped, and qLote, dFab, dVal and cAgreg are always written.
        /// </summary>
        public static string RetornaRastro(DataTable xTabRastro, string xId)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabRastro == null) { return sTmp; }
            if (xTabRastro.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTabRastro.Rows)
            {
                if (xId.Equals(Zenlenex_Framework.Util.Converte.CString(dr["rastro_idprod"])))
                {
                    sb.Append("<rastro>");
                    sb.Append("<nLote>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["rastro_nlote"])) + "</nLote>");
                    sb.Append("<qLote>" + Zenlenex_Framework.Util.Converte.CString(dr["rastro_qlote"], 30) + "</qLote>");
                    sb.Append("<dFab>" + Zenlenex_Framework.Util.Converte.CString(dr["rastro_dfab"], 60) + "</dFab>");
                    sb.Append("<dVal>" + Zenlenex_Framework.Util.Converte.CString(dr["rastro_dval"], 60) + "</dVal>");
                    sb.Append("<cAgreg>" + Zenlenex_Framework.Util.Converte.CString(dr["rastro_cagreg"], 30) + "</cAgreg>");
                    sb.Append("</rastro>");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaTotal ]
        /// <summary>
        /// Writes one total per row. ICMSTot lists every total unconditionally except vTotTrib,
        /// which needs a positive value. ISSQNtot and retTrib are gated on text presence, not on
        /// value, so zeros stored as text still open them. Values are copied from the row; nothing
        /// is summed here.
        /// </summary>
        public static string RetornaTotal(DataTable xTab_Total)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTab_Total == null) { return sTmp; }
            if (xTab_Total.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTab_Total.Rows)
            {
                sb.Append("<total>");

                // Every ICMSTot field from vBC to vNF is written even when zero, in the fixed
                // order of the appends below.
                sb.Append("<ICMSTot>");
                sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vbc"], 30) + "</vBC>");
                sb.Append("<vICMS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vicms"], 30) + "</vICMS>");
                sb.Append("<vICMSDeson>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vicmsdeson"], 30) + "</vICMSDeson>");
                sb.Append("<vFCPUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vfcpufdest"], 30) + "</vFCPUFDest>");
                sb.Append("<vICMSUFDest>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vicmsufdest"], 30) + "</vICMSUFDest>");
                sb.Append("<vICMSUFRemet>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vicmsufremet"], 30) + "</vICMSUFRemet>");
                sb.Append("<vFCP>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vfcp"], 30) + "</vFCP>");
                sb.Append("<vBCST>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vbcst"], 30) + "</vBCST>");
                sb.Append("<vST>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vst"], 30) + "</vST>");
                sb.Append("<vFCPST>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vfcpst"], 30) + "</vFCPST>");
                sb.Append("<vFCPSTRet>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vfcpstret"], 30) + "</vFCPSTRet>");
                sb.Append("<vProd>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vprod"], 30) + "</vProd>");
                sb.Append("<vFrete>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vfrete"], 30) + "</vFrete>");
                sb.Append("<vSeg>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vseg"], 30) + "</vSeg>");
                sb.Append("<vDesc>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vdesc"], 30) + "</vDesc>");
                sb.Append("<vII>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vii"], 30) + "</vII>");
                sb.Append("<vIPI>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vipi"], 30) + "</vIPI>");
                sb.Append("<vIPIDevol>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vipidevol"], 30) + "</vIPIDevol>");
                sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vpis"], 30) + "</vPIS>");
                sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vcofins"], 30) + "</vCOFINS>");
                sb.Append("<vOutro>" + Zenlenex_Framework.Util.Converte.CString(dr["total_voutro"], 30) + "</vOutro>");
                sb.Append("<vNF>" + Zenlenex_Framework.Util.Converte.CString(dr["total_vnf"], 30) + "</vNF>");
                //se tem imposto aproximado
                if(Zenlenex_Framework.Util.Converte.CDecimal(dr["total_vtottrib"], 2) > Zenlenex_Framework.Util.Converte.CDecimal(0, 2))
                {
                    // Reached only when total_vtottrib converts to a decimal greater than
                    // CDecimal(0, 2).
                    sb.Append("<vTotTrib>");
                    sb.Append(Zenlenex_Framework.Util.Converte.CString(dr["total_vtottrib"], 30));
                    sb.Append("</vTotTrib>");
                }
                sb.Append("</ICMSTot>");

                //ISSQN
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vserv"], 30)))
                {
                    // ISSQNtot opens when vServ has any text, so "0.00" still opens it. Inside,
                    // vServ and dCompet are always written and the other fields only when their
                    // text is non-empty.
                    sb.Append("<ISSQNtot>");
                    sb.Append("<vServ>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vserv"], 30) + "</vServ>");
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vbc"], 30)))
                    { sb.Append("<vBC>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vbc"], 30) + "</vBC>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_viss"], 30)) )
                    { sb.Append("<vISS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_viss"], 30) + "</vISS>"); }
                    
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vpis"], 30)))
                    { sb.Append("<vPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vpis"], 30) + "</vPIS>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vcofins"], 30)))
                    { sb.Append("<vCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vcofins"], 30) + "</vCOFINS>"); }
                    
                    // dCompet is unconditional once the group is open, even when its text is
                    // empty.
                    sb.Append("<dCompet>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_dcompet"], 30) + "</dCompet>");

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vdeducao"], 30)))
                    { sb.Append("<vDeducao>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vdeducao"], 30) + "</vDeducao>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_voutro"], 30)))
                    { sb.Append("<vOutro>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_voutro"], 30) + "</vOutro>"); }
                    
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vdescincond"], 30)))
                    { sb.Append("<vDescIncond>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vdescincond"], 30) + "</vDescIncond>"); }
                    
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vcdesccond"], 30)))
                    { sb.Append("<vDescCond>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vcdesccond"], 30) + "</vDescCond>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vissret"], 30)))
                    { sb.Append("<vISSRet>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_vissret"], 30) + "</vISSRet>"); }
                    
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_cregtrib"], 30)))
                    { sb.Append("<cRegTrib>" + Zenlenex_Framework.Util.Converte.CString(dr["total_issqn_cregtrib"], 30) + "</cRegTrib>"); }

                    sb.Append("</ISSQNtot>");
                }

                //RET. TRIBUTOS
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretpis"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcofins"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcsll"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcirrf"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_virrf"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcretprev"], 30)) | !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretprev"], 30)))
                {
                    // retTrib opens when any of its seven columns has text, then writes each of
                    // the seven that has text, in a fixed order.
                    sb.Append("<retTrib>");
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretpis"], 30)))
                    { sb.Append("<vRetPIS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretpis"], 30) + "</vRetPIS>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcofins"], 30)))
                    { sb.Append("<vRetCOFINS>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcofins"], 30) + "</vRetCOFINS>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcsll"], 30)))
                    { sb.Append("<vRetCSLL>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretcsll"], 30) + "</vRetCSLL>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcirrf"], 30)))
                    { sb.Append("<vBCIRRF>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcirrf"], 30) + "</vBCIRRF>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_virrf"], 30)))
                    { sb.Append("<vIRRF>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_virrf"], 30) + "</vIRRF>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcretprev"], 30)))
                    { sb.Append("<vBCRetPrev>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vbcretprev"], 30) + "</vBCRetPrev>"); }

                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretprev"], 30)))
                    { sb.Append("<vRetPrev>" + Zenlenex_Framework.Util.Converte.CString(dr["total_rettrib_vretprev"], 30) + "</vRetPrev>"); }
                    sb.Append("</retTrib>");
                }

                sb.Append("</total>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaTransp - VOLUMES ]
        /// <summary>
        /// Writes one transp per row: modFrete, then the carrier and vehicle blocks unless modFrete
        /// is 9, then every volume row from xTab_Vol that has content. Volumes are not keyed to a
        /// transport row, so each transp gets all of them.
        /// </summary>
        public static string RetornaTransp(DataTable xTab_Transp, DataTable xTab_Vol)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTab_Transp == null) { return sTmp; }
            if (xTab_Transp.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in xTab_Transp.Rows)
            {

                sb.Append("<transp>");
                // modFrete is always written. The test below converts the same column with CInt,
                // so a stored "9" skips transporta and veicTransp but still writes the volumes.
                sb.Append("<modFrete>" + Zenlenex_Framework.Util.Converte.CString(dr["transp_modfrete"], 1) + "</modFrete>");
                //modfrete 9 sem transporte
                if (Zenlenex_Framework.Util.Converte.CInt(dr["transp_modfrete"]) != 9)
                {
                    // transporta opens for every modFrete other than 9, even when none of its
                    // fields has text, which yields an empty transporta element.
                    sb.Append("<transporta>");

                    // Records whether a CNPJ or CPF was written, because IE below is written only
                    // alongside one of them.
                    bool bTemDoc = false;
                    //CNPJ OU CPF
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_cnpj"], 15)))
                    {
                        // CNPJ takes precedence; CPF is used only when CNPJ has no text.
                        sb.Append("<CNPJ>" + Zenlenex_Framework.Util.Converte.CString(dr["transp_cnpj"], 15) + "</CNPJ>");
                        bTemDoc = true;
                    }
                    else if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_cpf"], 11)))
                    {
                        sb.Append("<CPF>" + Zenlenex_Framework.Util.Converte.CString(dr["transp_cpf"], 11) + "</CPF>");
                        bTemDoc = true;
                    }

                    //NOME
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_xnome"], 60)))
                    {
                        sb.Append("<xNome>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["transp_xnome"], 60)) + "</xNome>");
                    }

                    //INSCRICAO ESTADUAL
                    if (bTemDoc && !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_ie"], 15)))
                    {
                        sb.Append("<IE>" + Zenlenex_Framework.Util.Converte.CString(dr["transp_ie"], 15) + "</IE>");
                    }

                    //ENDERECO 
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_xender"], 60)))
                    {
                        sb.Append("<xEnder>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["transp_xender"], 60)) + "</xEnder>");
                    }

                    //MUNICIPIO 
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_xmun"], 60)))
                    {
                        sb.Append("<xMun>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["transp_xmun"], 60)) + "</xMun>");
                    }

                    //UF
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["transp_uf"], 2)))
                    {
                        sb.Append("<UF>" + Zenlenex_Framework.Util.Converte.CString(dr["transp_uf"], 2) + "</UF>");
                    }
                    sb.Append("</transporta>");

                    //VEICULO 
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["veic_placa"], 30)))
                    {
                        // veicTransp opens when the plate has text; plate and UF are then
                        // mandatory and RNTC is optional.
                        sb.Append("<veicTransp>");

                        sb.Append("<placa>" + Zenlenex_Framework.Util.Converte.CString(dr["veic_placa"], 8) + "</placa>");
                        sb.Append("<UF>" + Zenlenex_Framework.Util.Converte.CString(dr["veic_uf"], 2) + "</UF>");
                        //RNTC
                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["veic_rntc"], 20)))
                        { sb.Append("<RNTC>" + Zenlenex_Framework.Util.Converte.CString(dr["veic_rntc"], 20) + "</RNTC>"); }
                        sb.Append("</veicTransp>");
                    }
                }

                //VOLUMES
                foreach (DataRow dr1 in xTab_Vol.Rows)
                {
                    // xTab_Vol is not checked for null, so it must be a table, possibly empty,
                    // whenever xTab_Transp has rows. A volume row is emitted when any one of its
                    // six fields has text, and inside it only fields with text are written.
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_qvol"], 15)) |
                        !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_esp"], 60)) |
                        !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_marca"], 60)) |
                        !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_nvol"], 60)) |
                        !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesol"], 30)) |
                        !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesob"], 30)))
                    {
                        sb.Append("<vol>");
                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_qvol"], 15)))
                        {
                            sb.Append("<qVol>" + Zenlenex_Framework.Util.Converte.CString(dr1["vol_qvol"], 15) + "</qVol>");
                        }

                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_esp"], 60)))
                        {
                            // esp, marca and nVol are escaped, while qVol and both weights are
                            // inserted without escaping.
                            sb.Append("<esp>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr1["vol_esp"], 60)) + "</esp>");
                        }

                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_marca"], 60)))
                        {
                            sb.Append("<marca>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr1["vol_marca"], 60)) + "</marca>");
                        }

                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_nvol"], 60)))
                        {
                            sb.Append("<nVol>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr1["vol_nvol"], 60)) + "</nVol>");
                        }

                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesol"], 30)))
                        {
                            sb.Append("<pesoL>" + Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesol"], 30) + "</pesoL>");
                        }

                        if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesob"], 30)))
                        {
                            sb.Append("<pesoB>" + Zenlenex_Framework.Util.Converte.CString(dr1["vol_pesob"], 30) + "</pesoB>");
                        }
                        sb.Append("</vol>");
                    }
                }

                sb.Append("</transp>");
            }

            return sb.ToString();
        }
        #endregion

        #region [ RETORNA COBR E DUP ]
        /// <summary>
        /// Writes one cobr per billing row: a fat element with nFat, vOrig, optional vDesc and
        /// vLiq, then a dup for every row of xTab_Dup. A null or empty billing table returns an
        /// empty string even when duplicate rows exist.
        /// </summary>
        public static string RetornaCobDup(DataTable xTab_Cobr, DataTable xTab_Dup)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTab_Cobr == null) { return sTmp; }
            if (xTab_Cobr.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            //PERCORRENDO A TABELA DE COBRANCA
            foreach (DataRow dr in xTab_Cobr.Rows)
            {
                // Each billing row opens its own cobr element; with several billing rows the
                // output holds several cobr elements.
                sb.Append("<cobr>");
                sb.Append("<fat>");
                sb.Append("<nFat>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["cobr_nfat"], 60)) + "</nFat>");
                sb.Append("<vOrig>" + Zenlenex_Framework.Util.Converte.CString(dr["cobr_vorig"], 30) + "</vOrig>");
                // vDesc is written only when positive, while vOrig and vLiq are always written.
                if (Zenlenex_Framework.Util.Converte.CDecimal(dr["cobr_vdesc"], 2) > 0)
                { sb.Append("<vDesc>" + Zenlenex_Framework.Util.Converte.CString(dr["cobr_vdesc"], 30) + "</vDesc>"); }
                sb.Append("<vLiq>" + Zenlenex_Framework.Util.Converte.CString(dr["cobr_vliq"], 30) + "</vLiq>");
                sb.Append("</fat>");

                //COMPLEMENTAR INSERINDO AS TAGS DUP
                if (xTab_Dup != null)
                {
                    // Duplicates are not keyed to a billing row, so with two billing rows every
                    // dup is repeated in both. A null xTab_Dup gives a cobr holding fat only.
                    foreach (DataRow dr1 in xTab_Dup.Rows)
                    {
                        sb.Append("<dup>");
                        sb.Append("<nDup>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr1["dup_ndup"], 60)) + "</nDup>");
                        sb.Append("<dVenc>" + Zenlenex_Framework.Util.Converte.CString(dr1["dup_dvenc"], 30) + "</dVenc>");
                        sb.Append("<vDup>" + Zenlenex_Framework.Util.Converte.CString(dr1["dup_vdup"], 30) + "</vDup>");
                        sb.Append("</dup>");
                    }
                }
                sb.Append("</cobr>");
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaPagCard ]
        /// <summary>
        /// All payment rows go in one pag, a detPag each. Card rows are attached by pag_idpag, and
        /// the rows' vTroco sum is written after the detPag only when positive.
        /// </summary>
        public static string RetornaPagCard(DataTable xTabPag, DataTable xTabCard)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabPag == null) { return sTmp; }
            if (xTabPag.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            // The change is held as a decimal so every row's pag_vtroco can be added before
            // formatting. Example: rows of 0 and 5.5 sum to 5.5, and ToString("0.00") with commas
            // replaced by dots writes "5.50". A zero or negative sum writes no vTroco.
            decimal lTroco = 0;
            sb.Append("<pag>");
            //PERCORRENDO A TABELA PRINCIPAL
            foreach (DataRow dr in xTabPag.Rows)
            {
                sb.Append("<detPag>");
                // tPag is written as CString text, while the 99 test below converts the same
                // column with CInt.
                sb.Append("<tPag>" + Zenlenex_Framework.Util.Converte.CString(dr["pag_tpag"]) + "</tPag>");

                //OUTROS
                if (Zenlenex_Framework.Util.Converte.CInt(dr["pag_tpag"]) == 99)
                {
                    // The free-text xPag is written only for payment type 99, and it is escaped.
                    sb.Append("<xPag>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["pag_xpag"], 60)) + "</xPag>");
                }

                sb.Append("<vPag>" + Zenlenex_Framework.Util.Converte.CString(dr["pag_vpag"], 60) + "</vPag>");

                System.Guid g1 = Zenlenex_Framework.Util.Converte.CGuidEmpty(dr["pag_idpag"]);

                //COMPLEMENTAR INSERINDO AS TAGS card
                if (xTabCard != null)
                {
                    foreach (DataRow dr1 in xTabCard.Rows)
                    {
                        // Each payment scans the whole card table. A card row is written under
                        // every payment whose id equals its own, and a card row matching none is
                        // dropped.
                        if (g1 == Zenlenex_Framework.Util.Converte.CGuidEmpty(dr1["card_idpag"]))
                        {
                            sb.Append("<card>");
                            // Once a card matches, all four of its fields are written
                            // unconditionally, even when their text is empty.
                            sb.Append("<tpIntegra>" + Zenlenex_Framework.Util.Converte.CString(dr1["card_tpintegra"]) + "</tpIntegra>");
                            sb.Append("<CNPJ>" + Zenlenex_Framework.Util.Converte.CString(dr1["card_cnpj"], 14) + "</CNPJ>");
                            sb.Append("<tBand>" + Zenlenex_Framework.Util.Converte.CString(dr1["card_tband"], 30) + "</tBand>");
                            sb.Append("<cAut>" + Zenlenex_Framework.Util.Converte.CString(dr1["card_caut"], 20) + "</cAut>");
                            sb.Append("</card>");
                        }
                    }
                }

                sb.Append("</detPag>");
                lTroco += Zenlenex_Framework.Util.Converte.CDecimal(dr["pag_vtroco"], 2);
            }
            //TROCO, SE NÃO FOR 0
            if (lTroco > 0)
            { sb.Append("<vTroco>" + lTroco.ToString("0.00").Replace(",", ".") + "</vTroco>"); }
            sb.Append("</pag>");
            return sb.ToString();
        }
        #endregion

        #region [ RetornaInfAdic ]
        /// <summary>
        /// Writes one infAdic per row that has either text. Each text is escaped and written only
        /// when present, with infAdFisco before infCpl; rows with both texts empty contribute
        /// nothing.
        /// </summary>
        public static string RetornaInfAdic(DataTable xTab_InfAdic)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTab_InfAdic == null) { return sTmp; }
            if (xTab_InfAdic.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            //PERCORRENDO A TABELA PRINCIPAL
            foreach (DataRow dr in xTab_InfAdic.Rows)
            {
                //SE TEM ALGUM CONTEUDO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infadfisco"], 2000)) |
                   !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infcpl"], 5000)))
                {
                    sb.Append("<infAdic>");
                    //FISCO
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infadfisco"], 2000)))
                    { sb.Append("<infAdFisco>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infadfisco"], 2000)) + "</infAdFisco>"); }

                    //CONTRIBUINTE
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infcpl"], 5000)))
                    { sb.Append("<infCpl>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["infadic_infcpl"], 5000)) + "</infCpl>"); }

                    sb.Append("</infAdic>");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaExporta ]
        /// <summary>
        /// Writes one exporta per row that has a departure location. UFSaidaPais is then mandatory
        /// and xLocDespacho optional, and rows without a location are skipped entirely.
        /// </summary>
        public static string RetornaExporta(DataTable xTabExporta)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabExporta == null) { return sTmp; }
            if (xTabExporta.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            //PERCORRENDO A TABELA PRINCIPAL
            foreach (DataRow dr in xTabExporta.Rows)
            {
                //SE TEM LOCAL DE EXPORTACAO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["exp_xlocexporta"], 60)))
                {
                    sb.Append("<exporta>");
                    sb.Append("<UFSaidaPais>" + Zenlenex_Framework.Util.Converte.CString(dr["exp_ufsaidapais"], 2) + "</UFSaidaPais>");
                    sb.Append("<xLocExporta>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["exp_xlocexporta"], 60)) + "</xLocExporta>");
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["exp_xlocdespacho"], 60)))
                    { sb.Append("<xLocDespacho>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["exp_xlocdespacho"], 60)) + "</xLocDespacho>"); }
                    sb.Append("</exporta>");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region [ RetornaCompra ]
        /// <summary>
        /// Writes one compra per row that has text in any of com_xnemp, com_xped or com_xcont. Each
        /// of the three tags is then written only when its own text is present, and each is
        /// escaped.
        /// </summary>
        public static string RetornaCompra(DataTable xTabCompra)
        {
            string sTmp = string.Empty;
            //SE NULO OU SEM REGISTROS, SAI
            if (xTabCompra == null) { return sTmp; }
            if (xTabCompra.Rows.Count <= 0) { return sTmp; }

            //iniciando variavel
            StringBuilder sb = new StringBuilder();

            //PERCORRENDO A TABELA PRINCIPAL
            foreach (DataRow dr in xTabCompra.Rows)
            {
                //SE TEM ALGUM CONTEUDO
                if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xnemp"], 60)) ||
                    !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xped"], 60)) ||
                    !String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xcont"], 60)))
                {
                    sb.Append("<compra>");
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xnemp"], 22)))
                    { sb.Append("<xNEmp>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["com_xnemp"], 22)) + "</xNEmp>"); }
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xped"], 60)))
                    { sb.Append("<xPed>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["com_xped"], 60)) + "</xPed>"); }
                    if (!String.IsNullOrEmpty(Zenlenex_Framework.Util.Converte.CString(dr["com_xcont"], 60)))
                    { sb.Append("<xCont>" + EscapaXml(Zenlenex_Framework.Util.Converte.CString(dr["com_xcont"], 60)) + "</xCont>"); }
                    sb.Append("</compra>");
                }
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Escapes text for element content with SecurityElement.Escape, which replaces &lt;, &gt;,
        /// &amp;, double quote and apostrophe with entities, so "A &amp; B" becomes "A &amp;amp;
        /// B". A null input returns null, and string concatenation renders that as empty text,
        /// giving an empty element.
        /// </summary>
        private static string EscapaXml(string valor)
        {
            return valor == null ? null : System.Security.SecurityElement.Escape(valor);
        }
    }
}
