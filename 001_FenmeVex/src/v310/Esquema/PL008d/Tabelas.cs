/*
 * Builds fragments of invoice XML as plain strings from DataTable and DataRow fields, using
 * StringBuilder and literal tags rather than an XML API. Each public static method covers one
 * section. It returns either the fragment or an empty string when its table is null, has no rows,
 * or its gating fields are empty or zero, so callers can concatenate results without checking
 * them. RetornaDet drives the per-item work: it writes product data, pulls matching import and
 * export rows, then routes each row through the tax builders. RetornaIde embeds RetornaNFeRef. No
 * state is shared between calls.
 */
using System;
using System.Data;
using System.Text;
using Zenlenex_Framework.Util;

namespace FenmeVex.v310.Esquema.PL008d
{
    /// <summary>
    /// Holds only static members and no fields. Each call builds into its own local StringBuilder
    /// and reads only the rows it is given.
    /// </summary>
    public class Tabelas
    {
        /// <summary>
        /// Chooses the ICMS element from the code text and returns the inner fragment, without the
        /// surrounding ICMS tags that RetornaDet adds. Matching uses string.Equals, which is exact
        /// and ordinal, so "0" or " 00" do not match "00". Two-digit codes map to the ICMS00–ICMS90
        /// builders. 109 and 909 go to ICMSPart and 419 to ICMSST. 101, 102, 103, 201, 202, 203,
        /// 300, 400, 500 and 900 go to the ICMSSN builders. xCST must not be null because Equals is
        /// called on it.
        /// </summary>
        public static string RetornaDetIcms(string xCST, DataRow dr)
        {
            if (xCST.Equals("00")) 
            {
                return Tabelas.RetornaDetIcms00(dr);
            }
            
            if (xCST.Equals("10"))
            {
                return Tabelas.RetornaDetIcms10(dr);
            }

            if (xCST.Equals("20"))
            {
                return Tabelas.RetornaDetIcms20(dr);
            }

            if (xCST.Equals("30"))
            {
                return Tabelas.RetornaDetIcms30(dr);
            }

            // The single | is a non-short-circuit OR, so all three comparisons run; the result
            // equals ||. Example: "41" fails the first test, matches the second, and builds an
            // ICMS40 element whose CST tag holds the row's det_cst, not xCST.
            if (xCST.Equals("40") | xCST.Equals("41") | xCST.Equals("50"))
            {
                return Tabelas.RetornaDetIcms40(dr);
            }

            if (xCST.Equals("51"))
            {
                return Tabelas.RetornaDetIcms51(dr);
            }


            if (xCST.Equals("60"))
            {
                return Tabelas.RetornaDetIcms60(dr);
            }

            if (xCST.Equals("70"))
            {
                return Tabelas.RetornaDetIcms70(dr);
            }


            if (xCST.Equals("90"))
            {
                return Tabelas.RetornaDetIcms90(dr);
            }


            // 109 and 909 both produce ICMSPart. As in every builder here, the CST written inside
            // is read from det_cst with length argument 2, not taken from xCST.
            if (xCST.Equals("109") | xCST.Equals("909"))
            {
                return Tabelas.RetornaDetIcmsPart(dr);
            }


            // Only the exact text 419 selects the ICMSST element, which carries retained and
            // destination-state substitution values.
            if (xCST.Equals("419"))
            {
                return Tabelas.RetornaDetIcmsST(dr);
            }

            if (xCST.Equals("101"))
            {
                return Tabelas.RetornaDetIcmsSn101(dr);
            }

            // CSOSN codes 102, 103, 300 and 400 share the ICMSSN102 layout, which holds nothing
            // but origin and code.
            if (xCST.Equals("102") | xCST.Equals("103") | xCST.Equals("300") | xCST.Equals("400"))
            {
                return Tabelas.RetornaDetIcmsSn102(dr);
            }

            if (xCST.Equals("201"))
            {
                return Tabelas.RetornaDetIcmsSn201(dr);
            }


            // 202 and 203 share one layout; unlike 201, it has no credit pair.
            if (xCST.Equals("202") | xCST.Equals("203"))
            {
                return Tabelas.RetornaDetIcmsSn202(dr);
            }


            if (xCST.Equals("500"))
            {
                return Tabelas.RetornaDetIcmsSn500(dr);
            }


            if (xCST.Equals("900"))
            {
                return Tabelas.RetornaDetIcmsSn900(dr);
            }

            // Fallback for every other code. Example: "999", an empty string or "45" all reach
            // this point and produce an ICMS90 element. Its inner groups appear only when their
            // amounts are positive, so a row without ICMS amounts yields just orig and CST.
            return Tabelas.RetornaDetIcms90(dr);
        }

        /// <summary>
        /// Writes all six ICMS00 fields unconditionally, so zero or empty columns still produce
        /// tags. The CST here is rebuilt from det_cst through Converte.CInt and the "00" format, so
        /// a stored 0 is written as 00 and 5 as 05. The other ICMS builders pass det_cst through
        /// Converte.CString unchanged.
        /// </summary>
        public static string RetornaDetIcms00(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS00>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString((Converte.CInt(dr["det_cst"]).ToString("00")), 2) + "</CST>");
            xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            xRetorno.Append("</ICMS00>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Writes own-tax fields, then the substitution group. Only pMVAST and pRedBCST are
        /// optional, and each appears only when its value converts to more than zero. modBCST,
        /// vBCST, pICMSST and vICMSST are always written, even when zero. Tag order is fixed by the
        /// Append order.
        /// </summary>
        public static string RetornaDetIcms10(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS10>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            // The test reads det_pMVAST and the next line writes det_pmvast; both appear as
            // written here.
            if (Converte.CDecimal(dr["det_pMVAST"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
            if (Converte.CDecimal(dr["det_pRedBCST"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            xRetorno.Append("</ICMS10>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Always writes the reduced-base fields pRedBC, vBC, pICMS and vICMS. The desoneration
        /// pair is written together only when det_vicmsdeson is above zero. So a row with a reason
        /// code in det_motdesicms but a zero amount gets neither tag.
        /// </summary>
        public static string RetornaDetIcms20(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS20>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
            xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            // Example: vICMSDeson 12.50 writes both vICMSDeson and motDesICMS; vICMSDeson 0 writes
            // neither, whatever det_motdesicms holds.
            if (Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                xRetorno.Append("<vICMSDeson>" + Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                xRetorno.Append("<motDesICMS>" + Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }
            xRetorno.Append("</ICMS20>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Has no own-tax base, only the substitution group, with pMVAST and pRedBCST optional and
        /// the base, rate and amount always written. The desoneration pair follows when
        /// det_vicmsdeson is positive.
        /// </summary>
        public static string RetornaDetIcms30(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS30>");
            // Origin here goes through Converte.CInt and plain ToString; the other builders write
            // det_orig through Converte.CString with length argument 1.
            xRetorno.Append("<orig>" + Converte.CInt(dr["det_orig"]).ToString() + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
            if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            if (Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                xRetorno.Append("<vICMSDeson>" + Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                xRetorno.Append("<motDesICMS>" + Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }
            xRetorno.Append("</ICMS30>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Serves codes 40, 41 and 50. It carries origin and CST, plus the desoneration pair only
        /// when det_vicmsdeson exceeds zero. With a zero amount the element holds exactly two
        /// children.
        /// </summary>
        public static string RetornaDetIcms40(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS40>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            if (Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                xRetorno.Append("<vICMSDeson>" + Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                xRetorno.Append("<motDesICMS>" + Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }
            xRetorno.Append("</ICMS40>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Every tag after CST is optional. modBC needs non-empty text; each numeric tag needs a
        /// value above zero. A row whose numeric columns are all zero and whose modBC text is empty
        /// therefore yields only orig and CST. Tags follow a fixed order, with vICMSOp, pDif and
        /// vICMSDif between pICMS and vICMS.
        /// </summary>
        public static string RetornaDetIcms51(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS51>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            // The emptiness test reads det_modBC; the value written comes from det_modbc.
            if (!string.IsNullOrEmpty(Converte.CString(dr["det_modBC"], 1)))
                xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            if (Converte.CDecimal(dr["det_predbc"], 2) > 0)
                xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");

            if (Converte.CDecimal(dr["det_vbc"], 2) > 0)
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            if (Converte.CDecimal(dr["det_picms"], 2) > 0)
                xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");

            if (Converte.CDecimal(dr["det_vicmsop"], 2) > 0)
                xRetorno.Append("<vICMSOp>" + Converte.CString(dr["det_vicmsop"], 30) + "</vICMSOp>");

            // pDif is the only test in this builder passing 4 as the second Converte.CDecimal
            // argument; its siblings pass 2.
            if (Converte.CDecimal(dr["det_pdif"], 4) > 0)
                xRetorno.Append("<pDif>" + Converte.CString(dr["det_pdif"], 30) + "</pDif>");
            
            if (Converte.CDecimal(dr["det_vicmsdif"], 2) > 0)
                xRetorno.Append("<vICMSDif>" + Converte.CString(dr["det_vicmsdif"], 30) + "</vICMSDif>");

            if (Converte.CDecimal(dr["det_vicms"], 2) > 0)
                xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            
            xRetorno.Append("</ICMS51>");
            return xRetorno.ToString();
        }


        /// <summary>
        /// The retained-substitution pair is gated only on det_vicmsstret. When that value is zero,
        /// neither vBCSTRet nor vICMSSTRet is written, even if det_vbcstret is positive. Example:
        /// base 100, retained 0 gives an ICMS60 element with just orig and CST.
        /// </summary>
        public static string RetornaDetIcms60(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS60>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            if (Converte.CDecimal(dr["det_vicmsstret"], 2) > 0)
            {
                xRetorno.Append("<vBCSTRet>" + Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
                xRetorno.Append("<vICMSSTRet>" + Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");
            }
            xRetorno.Append("</ICMS60>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Combines the reduced-base own-tax fields of ICMS20 with the substitution group of
        /// ICMS10. Only pMVAST, pRedBCST and the desoneration pair are optional, each gated on its
        /// own value being positive.
        /// </summary>
        public static string RetornaDetIcms70(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS70>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
            xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
            xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
            if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            
            if (Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                xRetorno.Append("<vICMSDeson>" + Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                xRetorno.Append("<motDesICMS>" + Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }
            xRetorno.Append("</ICMS70>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Builds three independent optional groups after orig and CST. The own-tax group needs
        /// det_vicms above zero, and inside it pRedBC needs its own positive value. The
        /// substitution group needs det_vicmsst above zero. The desoneration pair needs
        /// det_vicmsdeson above zero.
        /// </summary>
        public static string RetornaDetIcms90(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMS90>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            // Only vICMS opens this group. Example: vBC 100, pICMS 18, vICMS 0 leaves out modBC,
            // vBC and pICMS as well, because none of them is tested on its own.
            if (Converte.CDecimal(dr["det_vicms"], 2) > 0)
            {
                xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
                if (Converte.CDecimal(dr["det_predbc"], 2) > 0)
                    xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
                xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
                xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            }
            // Likewise only vICMSST opens the substitution group. A positive vBCST with a zero
            // vICMSST writes nothing from it.
            if (Converte.CDecimal(dr["det_vicmsst"], 2) > 0)
            {
                xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
                if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                    xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
                if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                    xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
                xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
                xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
                xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            }
            if (Converte.CDecimal(dr["det_vicmsdeson"], 2) > 0)
            {
                xRetorno.Append("<vICMSDeson>" + Converte.CString(dr["det_vicmsdeson"], 30) + "</vICMSDeson>");
                xRetorno.Append("<motDesICMS>" + Converte.CString(dr["det_motdesicms"], 30) + "</motDesICMS>");
            }

            xRetorno.Append("</ICMS90>");
            return xRetorno.ToString();
        }


        /// <summary>
        /// Serves codes 109 and 909. Own-tax and substitution fields are written unconditionally,
        /// except pRedBC, pMVAST and pRedBCST, which need positive values. pBCOp and UFST close the
        /// element, with UFST read using length argument 2.
        /// </summary>
        public static string RetornaDetIcmsPart(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSPart>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");

            xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
            if (Converte.CDecimal(dr["det_predbc"], 2) > 0)
                xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");

            xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
            xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
            if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            xRetorno.Append("<pBCOp>" + Converte.CString(dr["det_pbcop"], 30) + "</pBCOp>");
            xRetorno.Append("<UFST>" + Converte.CString(dr["det_ufst"], 2) + "</UFST>");

            xRetorno.Append("</ICMSPart>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Serves code 419 and writes the four retained and destination-state values with no
        /// conditions, so zero columns still yield four tags.
        /// </summary>
        public static string RetornaDetIcmsST(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSST>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CST>" + Converte.CString(dr["det_cst"], 2) + "</CST>");
            xRetorno.Append("<vBCSTRet>" + Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
            xRetorno.Append("<vICMSSTRet>" + Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");
            xRetorno.Append("<vBCSTDest>" + Converte.CString(dr["det_vbcstdest"], 30) + "</vBCSTDest>");
            xRetorno.Append("<vICMSSTDest>" + Converte.CString(dr["det_vicmsstdest"], 30) + "</vICMSSTDest>");
            
            xRetorno.Append("</ICMSST>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// The ICMSSN builders write the code in a CSOSN tag read from det_cst with length argument
        /// 3, instead of a CST tag with 2. For 101 the credit percentage and credit value are
        /// always written.
        /// </summary>
        public static string RetornaDetIcmsSn101(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN101>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            xRetorno.Append("<pCredSN>" + Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
            xRetorno.Append("<vCredICMSSN>" + Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");
            xRetorno.Append("</ICMSSN101>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Serves 102, 103, 300 and 400 with only origin and CSOSN, so no amount columns are read.
        /// </summary>
        public static string RetornaDetIcmsSn102(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN102>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            xRetorno.Append("</ICMSSN102>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Writes the substitution group, with only pMVAST and pRedBCST optional, and then the
        /// credit pair, which is always present.
        /// </summary>
        public static string RetornaDetIcmsSn201(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN201>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
            if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
            if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            xRetorno.Append("<pCredSN>" + Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
            xRetorno.Append("<vCredICMSSN>" + Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");
            xRetorno.Append("</ICMSSN201>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Same substitution group as ICMSSN201 but without the credit pair. Serves 202 and 203.
        /// </summary>
        public static string RetornaDetIcmsSn202(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN202>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");

            if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");

            if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");

            xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
            xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
            xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");

            xRetorno.Append("</ICMSSN202>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Writes the two retained-substitution values unconditionally, unlike ICMS60, which gates
        /// them on a positive amount.
        /// </summary>
        public static string RetornaDetIcmsSn500(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN500>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            xRetorno.Append("<vBCSTRet>" + Converte.CString(dr["det_vbcstret"], 30) + "</vBCSTRet>");
            xRetorno.Append("<vICMSSTRet>" + Converte.CString(dr["det_vicmsstret"], 30) + "</vICMSSTRet>");
            xRetorno.Append("</ICMSSN500>");

            return xRetorno.ToString();
        }

        /// <summary>
        /// Has three optional groups with looser gates than ICMS90. The own-tax group appears when
        /// any of vICMS, pICMS or vBC is positive. The substitution group appears when any of
        /// vICMSST, pICMSST or vBCST is. The credit pair appears when vCredICMSSN is.
        /// </summary>
        public static string RetornaDetIcmsSn900(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("<ICMSSN900>");
            xRetorno.Append("<orig>" + Converte.CString(dr["det_orig"], 1) + "</orig>");
            xRetorno.Append("<CSOSN>" + Converte.CString(dr["det_cst"], 3) + "</CSOSN>");
            // Example: vBC 200, pICMS 0, vICMS 0 still opens the group, because vBC alone is
            // positive. It writes modBC, vBC, pICMS and vICMS, the last two as zero.
            if (Converte.CDecimal(dr["det_vicms"], 2) > 0 || Converte.CDecimal(dr["det_picms"], 2) > 0 || Converte.CDecimal(dr["det_vbc"], 2) > 0)
            {
                xRetorno.Append("<modBC>" + Converte.CString(dr["det_modbc"], 1) + "</modBC>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_vbc"], 30) + "</vBC>");
                if (Converte.CDecimal(dr["det_predbc"], 2) > 0)
                    xRetorno.Append("<pRedBC>" + Converte.CString(dr["det_predbc"], 30) + "</pRedBC>");
                xRetorno.Append("<pICMS>" + Converte.CString(dr["det_picms"], 30) + "</pICMS>");
                xRetorno.Append("<vICMS>" + Converte.CString(dr["det_vicms"], 30) + "</vICMS>");
            }
            // The || operators stop at the first positive value; any one of the three amounts is
            // enough to write the whole substitution group.
            if (Converte.CDecimal(dr["det_vicmsst"], 2) > 0 || Converte.CDecimal(dr["det_picmsst"], 2) > 0 || Converte.CDecimal(dr["det_vbcst"], 2) > 0)
            {
                xRetorno.Append("<modBCST>" + Converte.CString(dr["det_modbcst"], 1) + "</modBCST>");
                if (Converte.CDecimal(dr["det_pmvast"], 2) > 0)
                    xRetorno.Append("<pMVAST>" + Converte.CString(dr["det_pmvast"], 30) + "</pMVAST>");
               
                if (Converte.CDecimal(dr["det_predbcst"], 2) > 0)
                    xRetorno.Append("<pRedBCST>" + Converte.CString(dr["det_predbcst"], 30) + "</pRedBCST>");
                
                xRetorno.Append("<vBCST>" + Converte.CString(dr["det_vbcst"], 30) + "</vBCST>");
                xRetorno.Append("<pICMSST>" + Converte.CString(dr["det_picmsst"], 30) + "</pICMSST>");
                xRetorno.Append("<vICMSST>" + Converte.CString(dr["det_vicmsst"], 30) + "</vICMSST>");
            }
            // Only the credit value is tested. A positive percentage with a zero credit value
            // writes neither tag.
            if (Converte.CDecimal(dr["det_vcredicmssn"], 2) > 0)
            {
                xRetorno.Append("<pCredSN>" + Converte.CString(dr["det_pcredsn"], 30) + "</pCredSN>");
                xRetorno.Append("<vCredICMSSN>" + Converte.CString(dr["det_vcredicmssn"], 30) + "</vCredICMSSN>");
            }

            xRetorno.Append("</ICMSSN900>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Returns an empty string, so no IPI element at all, when the code is null, empty or
        /// outside the fourteen listed codes. Otherwise it builds IPI with optional header fields
        /// and a mandatory cEnq. It then adds IPITrib for 00, 49, 50 and 99 or IPINT for the other
        /// listed codes (01–05 and 51–55). Routing uses xCST, but the CST written inside comes from
        /// det_ipi_cst.
        /// </summary>
        public static string RetornaDetIpi(string xCST, DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            //Se CST for vazio, não incluir imposto
            if (string.IsNullOrEmpty(xCST))
            {
                return string.Empty;
            }
            //Se CST for diferente dos abaixo, não incluir IPI
            if (!(xCST == "00" | xCST == "49" | xCST == "50" | xCST == "99" | xCST == "01" | xCST == "02" | xCST == "03" | xCST == "04" | xCST == "05" | xCST == "51" | xCST == "52" | xCST == "53" | xCST == "54" | xCST == "55"))
            {
                return string.Empty;
            }

            xRetorno.Append("<IPI>");
            // clEnq, CNPJProd, cSelo and qSelo are written only when their text is non-empty, each
            // read with its own length argument.
            if (!string.IsNullOrEmpty(Converte.CString(dr["det_ipi_clenq"], 5)))
                xRetorno.Append("<clEnq>" + Converte.CString(dr["det_ipi_clenq"], 5) + "</clEnq>");

            if (!string.IsNullOrEmpty(Converte.CString(dr["det_ipi_cnpjprod"], 14)))
                xRetorno.Append("<CNPJProd>" + Converte.CString(dr["det_ipi_cnpjprod"], 14) + "</CNPJProd>");

            if (!string.IsNullOrEmpty(Converte.CString(dr["det_ipi_cselo"], 60)))
                xRetorno.Append("<cSelo>" + Converte.CString(dr["det_ipi_cselo"], 60) + "</cSelo>");
            if (!string.IsNullOrEmpty(Converte.CString(dr["det_ipi_qselo"], 12)))
                xRetorno.Append("<qSelo>" + Converte.CString(dr["det_ipi_qselo"], 12) + "</qSelo>");
            // cEnq is the one header field never omitted: when det_ipi_cenq is empty, the literal
            // 999 is written in its place.
            if (!string.IsNullOrEmpty(Converte.CString(dr["det_ipi_cenq"], 3)))
                xRetorno.Append("<cEnq>" + Converte.CString(dr["det_ipi_cenq"], 3) + "</cEnq>");
            else
                xRetorno.Append("<cEnq>999</cEnq>");

            // The same four codes as the start of the allow-list above. Every other code that
            // passed the filter falls to IPINT, which holds only the CST.
            if (xCST == "00" | xCST == "49" | xCST == "50" | xCST == "99")
            {
                xRetorno.Append("<IPITrib>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_ipi_cst"], 2) + "</CST>");
                // Chooses between unit-based and rate-based tax. Before decimal conversion, each
                // '.' in the quantity text is replaced by ','; the other numeric tests in this
                // class pass the raw field. A positive quantity writes qUnid and vUnid. Otherwise
                // vBC and pIPI are written, even when both are zero. vIPI follows in both cases.
                if (Converte.CDecimal(Converte.CString(dr["det_ipi_qunid"], 30).Replace(".", ","), 2) > 0)
                {
                    xRetorno.Append("<qUnid>" + Converte.CString(dr["det_ipi_qunid"], 30) + "</qUnid>");
                    xRetorno.Append("<vUnid>" + Converte.CString(dr["det_ipi_vunid"], 30) + "</vUnid>");
                }
                else
                {
                    xRetorno.Append("<vBC>" + Converte.CString(dr["det_ipi_vbc"], 30) + "</vBC>");
                    xRetorno.Append("<pIPI>" + Converte.CString(dr["det_ipi_pipi"], 30) + "</pIPI>");
                }
                xRetorno.Append("<vIPI>" + Converte.CString(dr["det_ipi_vipi"], 30) + "</vIPI>");
                xRetorno.Append("</IPITrib>");
            }
            else
            {
                xRetorno.Append("<IPINT>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_ipi_cst"], 2) + "</CST>");
                xRetorno.Append("</IPINT>");
            }
            xRetorno.Append("</IPI>");
            return xRetorno.ToString();
        }

        /// <summary>
        /// Writes the four import-tax values only when det_ii_habilitar converts to true and
        /// returns an empty string otherwise. Once enabled, all four tags are written, including
        /// zeros. RetornaDet does not call this for rows whose ISSQN flag is set.
        /// </summary>
        public static string RetornaDetII(DataRow dr)
        {
            //Imposto de Importação
            StringBuilder xRetorno = new StringBuilder();
            if (Converte.CBool(dr["det_ii_habilitar"]))
            {
                xRetorno.Append("<II>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_ii_vbc"], 30) + "</vBC>");
                xRetorno.Append("<vDespAdu>" + Converte.CString(dr["det_ii_vDespAdu"], 30) + "</vDespAdu>");
                xRetorno.Append("<vII>" + Converte.CString(dr["det_ii_vii"], 30) + "</vII>");
                xRetorno.Append("<vIOF>" + Converte.CString(dr["det_ii_viof"], 30) + "</vIOF>");
                xRetorno.Append("</II>");
            }
            return xRetorno.ToString();
        }

        /// <summary>
        /// Picks one of four PIS shapes from xCST and may then add a PISST element as a sibling
        /// after the closing PIS tag. A null or empty code returns at once, which also suppresses
        /// PISST. Branch order decides the shape: 01 and 02 give PISAliq, 03 gives PISQtde, any
        /// code whose integer value is 49 or more gives PISOutr, and the rest give PISNT.
        /// </summary>
        public static string RetornaPis(string xCST, DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            //Se CST for vazio, não incluir imposto
            if (string.IsNullOrEmpty(xCST))
            {
                return string.Empty;
            }

            xRetorno.Append("<PIS>");

            //AQ
            if (xCST.Equals("01") || xCST.Equals("02"))
            {
                xRetorno.Append("<PISAliq>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_pis_vbc"], 30) + "</vBC>");
                xRetorno.Append("<pPIS>" + Converte.CString(dr["det_pis_ppis"], 30) + "</pPIS>");
                xRetorno.Append("<vPIS>" + Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                xRetorno.Append("</PISAliq>");
            }
            //QTDE
            else if (xCST.Equals("03"))
            {
                xRetorno.Append("<PISQtde>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_pis_qbcprod"], 30) + "</qBCProd>");
                xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_pis_valiqprod"], 30) + "</vAliqProd>");
                xRetorno.Append("<vPIS>" + Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                xRetorno.Append("</PISQtde>");
            }
            //OUTR
            else if (Converte.CInt(xCST) >= 49)
            {
                xRetorno.Append("<PISOutr>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                // Picks quantity-based fields when det_pis_qbcprod is positive and rate-based
                // fields otherwise. vPIS is written in both cases, so exactly three value tags
                // follow the CST.
                if (Converte.CDecimal(dr["det_pis_qbcprod"], 2) > 0)
                {
                    xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_pis_qbcprod"], 30) + "</qBCProd>");
                    xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_pis_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    xRetorno.Append("<vBC>" + Converte.CString(dr["det_pis_vbc"], 30) + "</vBC>");
                    xRetorno.Append("<pPIS>" + Converte.CString(dr["det_pis_ppis"], 30) + "</pPIS>");
                }
                xRetorno.Append("<vPIS>" + Converte.CString(dr["det_pis_vpis"], 30) + "</vPIS>");
                xRetorno.Append("</PISOutr>");
            }
            //NT
            else
            {
                // Reached by codes below 49 other than 01, 02 and 03, such as 04 to 09. It carries
                // only the CST.
                xRetorno.Append("<PISNT>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_pis_cst"], 2) + "</CST>");
                xRetorno.Append("</PISNT>");
            }
            xRetorno.Append("</PIS>");

            // PISST depends on its own value column, not on xCST. It appears only when
            // det_pisst_vpis is positive and uses the same quantity-or-rate choice as PISOutr,
            // applied to the pisst columns.
            if (Converte.CDecimal(dr["det_pisst_vpis"], 2) > 0)
            {
                xRetorno.Append("<PISST>");
                if (Converte.CDecimal(dr["det_pisst_qbcprod"], 2) > 0)
                {
                    xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_pisst_qbcprod"], 30) + "</qBCProd>");
                    xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_pisst_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    xRetorno.Append("<vBC>" + Converte.CString(dr["det_pisst_vbc"], 30) + "</vBC>");
                    xRetorno.Append("<pPIS>" + Converte.CString(dr["det_pisst_ppis"], 30) + "</pPIS>");
                }
                xRetorno.Append("<vPIS>" + Converte.CString(dr["det_pisst_vpis"], 30) + "</vPIS>");
                xRetorno.Append("</PISST>");
            }

            return xRetorno.ToString();
        }

        /// <summary>
        /// Mirrors RetornaPis on the cofins columns. An empty code returns an empty string. 01 and
        /// 02 give COFINSAliq, 03 gives COFINSQtde, integer values of 49 or more give COFINSOutr,
        /// and the rest give COFINSNT. COFINSST follows the closing COFINS tag when
        /// det_cofinsst_vcofins is positive. Example: "98" converts to 98, reaches COFINSOutr, and
        /// then uses quantity fields only if det_cofins_qbcprod is above zero.
        /// </summary>
        public static string RetornaCofins(string xCST, DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            // Returning here skips both COFINS and COFINSST, even when det_cofinsst_vcofins is
            // positive.
            if (string.IsNullOrEmpty(xCST))
            {
                return string.Empty;
            }
           
            xRetorno.Append("<COFINS>");
            if (xCST.Equals("01") || xCST.Equals("02"))
            {
                xRetorno.Append("<COFINSAliq>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_cofins_vbc"], 30) + "</vBC>");
                xRetorno.Append("<pCOFINS>" + Converte.CString(dr["det_cofins_pcofins"], 30) + "</pCOFINS>");
                xRetorno.Append("<vCOFINS>" + Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                xRetorno.Append("</COFINSAliq>");
            }
            else if (xCST.Equals("03"))
            {
                xRetorno.Append("<COFINSQtde>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_cofins_qbcprod"], 30) + "</qBCProd>");
                xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_cofins_valiqprod"], 30) + "</vAliqProd>");
                xRetorno.Append("<vCOFINS>" + Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                xRetorno.Append("</COFINSQtde>");
            }
            else if (Converte.CInt(xCST) >= 49)
            {
                xRetorno.Append("<COFINSOutr>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                if (Converte.CDecimal(dr["det_cofins_qbcprod"], 2) > 0)
                {
                    xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_cofins_qbcprod"], 30) + "</qBCProd>");
                    xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_cofins_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    xRetorno.Append("<vBC>" + Converte.CString(dr["det_cofins_vbc"], 30) + "</vBC>");
                    xRetorno.Append("<pCOFINS>" + Converte.CString(dr["det_cofins_pcofins"], 30) + "</pCOFINS>");
                }
                xRetorno.Append("<vCOFINS>" + Converte.CString(dr["det_cofins_vcofins"], 30) + "</vCOFINS>");
                xRetorno.Append("</COFINSOutr>");
            }
            else
            {
                xRetorno.Append("<COFINSNT>");
                xRetorno.Append("<CST>" + Converte.CString(dr["det_cofins_cst"], 2) + "</CST>");
                xRetorno.Append("</COFINSNT>");
            }
            xRetorno.Append("</COFINS>");

            // As with PISST, only the substitution value decides whether COFINSST exists; xCST
            // plays no part.
            if (Converte.CDecimal(dr["det_cofinsst_vcofins"], 2) > 0)
            {
                xRetorno.Append("<COFINSST>");
                if (Converte.CDecimal(dr["det_cofinsst_qbcprod"], 2) > 0)
                {
                    xRetorno.Append("<qBCProd>" + Converte.CString(dr["det_cofinsst_qbcprod"], 30) + "</qBCProd>");
                    xRetorno.Append("<vAliqProd>" + Converte.CString(dr["det_cofinsst_valiqprod"], 30) + "</vAliqProd>");
                }
                else
                {
                    xRetorno.Append("<vBC>" + Converte.CString(dr["det_cofinsst_vbc"], 30) + "</vBC>");
                    xRetorno.Append("<pCOFINS>" + Converte.CString(dr["det_cofinsst_pcofins"], 30) + "</pCOFINS>");
                }
                xRetorno.Append("<vCOFINS>" + Converte.CString(dr["det_cofinsst_vcofins"], 30) + "</vCOFINS>");
                xRetorno.Append("</COFINSST>");
            }
            return xRetorno.ToString();
        }

        /// <summary>
        /// Writes ISSQN only when det_issqn_habilitar converts to true. RetornaDet uses the same
        /// flag to put this element in place of ICMS and to drop IPI and II. vBC, vAliq, vISSQN,
        /// cMunFG, cListServ, indISS and indIncentivo are always written once enabled. The
        /// deduction, other, discount and retained amounts need positive values; cServico and
        /// nProcesso need non-empty text; cMun and cPais need positive integers.
        /// </summary>
        public static string RetornaISSQN(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            if (Converte.CBool(dr["det_issqn_habilitar"]))
            {
                xRetorno.Append("<ISSQN>");
                xRetorno.Append("<vBC>" + Converte.CString(dr["det_issqn_vbc"], 30) + "</vBC>");
                xRetorno.Append("<vAliq>" + Converte.CString(dr["det_issqn_valiq"], 30) + "</vAliq>");
                xRetorno.Append("<vISSQN>" + Converte.CString(dr["det_issqn_vissqn"], 30) + "</vISSQN>");
                xRetorno.Append("<cMunFG>" + Converte.CString(dr["det_issqn_cmunfg"], 30) + "</cMunFG>");
                xRetorno.Append("<cListServ>" + Converte.CString(dr["det_issqn_clistserv"], 30) + "</cListServ>");
                                
                if (Converte.CDecimal(dr["det_issqn_vdeducao"], 2) > 0)
                    xRetorno.Append("<vDeducao>" + Converte.CString(dr["det_issqn_vdeducao"], 30) + "</vDeducao>");
                if (Converte.CDecimal(dr["det_issqn_voutro"], 2) > 0)
                    xRetorno.Append("<vOutro>" + Converte.CString(dr["det_issqn_voutro"], 30) + "</vOutro>");
                if (Converte.CDecimal(dr["det_issqn_vdescincond"], 2) > 0)
                    xRetorno.Append("<vDescIncond>" + Converte.CString(dr["det_issqn_vdescincond"], 30) + "</vDescIncond>");
                if (Converte.CDecimal(dr["det_issqn_vdesccond"], 2) > 0)
                    xRetorno.Append("<vDescCond>" + Converte.CString(dr["det_issqn_vdesccond"], 30) + "</vDescCond>");
                if (Converte.CDecimal(dr["det_issqn_vissret"], 2) > 0)
                    xRetorno.Append("<vISSRet>" + Converte.CString(dr["det_issqn_vissret"], 30) + "</vISSRet>");

                // indISS sits between the optional amounts and the optional codes. Its position is
                // fixed by this Append order.
                xRetorno.Append("<indISS>" + Converte.CString(dr["det_issqn_indiss"], 30) + "</indISS>");

                if (Converte.CString(dr["det_issqn_cservico"], 20).Length > 0)
                    xRetorno.Append("<cServico>" + Converte.CString(dr["det_issqn_cservico"], 30) + "</cServico>");
                if (Converte.CInt(dr["det_issqn_cmun"]) > 0)
                    xRetorno.Append("<cMun>" + Converte.CString(dr["det_issqn_cmun"], 30) + "</cMun>");
                if (Converte.CInt(dr["det_issqn_cpais"]) > 0)
                    xRetorno.Append("<cPais>" + Converte.CString(dr["det_issqn_cpais"], 30) + "</cPais>");
                if (Converte.CString(dr["det_issqn_nprocesso"], 20).Length > 0)
                    xRetorno.Append("<nProcesso>" + Converte.CString(dr["det_issqn_nprocesso"], 30) + "</nProcesso>");

                xRetorno.Append("<indIncentivo>" + Converte.CString(dr["det_issqn_indincentivo"], 30) + "</indIncentivo>");

                xRetorno.Append("</ISSQN>");
            }
            return xRetorno.ToString();
        }

        /// <summary>
        /// Gated on det_impdevol_habilitar. When the flag is true, it writes pDevol and an inner
        /// IPI element holding vIPIDevol, both unconditionally. This inner IPI is separate from the
        /// one built by RetornaDetIpi.
        /// </summary>
        public static string RetornaImpostoDevol(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            if (Converte.CBool(dr["det_impdevol_habilitar"]))
            {
                xRetorno.Append("<impostoDevol>");
                xRetorno.Append("<pDevol>" + Converte.CString(dr["det_impdevol_pdevol"], 30) + "</pDevol>");
                xRetorno.Append("<IPI>");
                xRetorno.Append("<vIPIDevol>" + Converte.CString(dr["det_impdevol_vipidevol"], 30) + "</vIPIDevol>");
                xRetorno.Append("</IPI>");
                xRetorno.Append("</impostoDevol>");
            }
            return xRetorno.ToString();
        }

        /// <summary>
        /// Collects every DI row whose di_idprod equals xId_Prod. Inside each one it nests every
        /// adi row whose adi_iddi equals that DI's di_iddi. A null or empty xTabDI returns an empty
        /// string. xTabAdi is enumerated without a null check, so it must be a table whenever a DI
        /// row matches. Example: item A with DIs D1 and D2, and three adi rows for D1, yields two
        /// DI elements, the first with three adi children and the second with none.
        /// </summary>
        public static string RetornaDi(DataTable xTabDI, DataTable xTabAdi, Guid xId_Prod)
        {
            string xRetorno = string.Empty; ;
            if (xTabDI == null)
            {
                return xRetorno;
            }
            if (xTabDI.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xDIRetorno = new StringBuilder();
            Guid xIdDI = Guid.Empty;

            // Both tables are scanned in full for each item, so the work grows with the number of
            // DI rows times the number of adi rows.
            foreach (DataRow dr in xTabDI.Rows)
            {
                if (xId_Prod == Converte.CGuidEmpty(dr["di_idprod"]))
                {
                    xDIRetorno.Append("<DI>");

                    xDIRetorno.Append("<nDI>" + Converte.CString(dr["di_ndi"], 12) + "</nDI>");
                    xDIRetorno.Append("<dDI>" + Converte.CString(dr["di_ddi"], 30) + "</dDI>");
                    xDIRetorno.Append("<xLocDesemb>" + Converte.CString(dr["di_xlocdesemb"], 60) + "</xLocDesemb>");
                    xDIRetorno.Append("<UFDesemb>" + Converte.CString(dr["di_ufdesemb"], 2) + "</UFDesemb>");
                    xDIRetorno.Append("<dDesemb>" + Converte.CString(dr["di_ddesemb"], 30) + "</dDesemb>");
                    xDIRetorno.Append("<tpViaTransp>" + Converte.CString(dr["di_tpviatransp"], 30) + "</tpViaTransp>");
                    // vAFRMM, tpIntermedio, CNPJ and UFTerceiro are tested on non-empty text, not
                    // on a positive value. The adi loop below tests vDescDI and nDraw on value
                    // instead.
                    if (Converte.CString(dr["di_vafrmm"], 30).Length > 0)
                        xDIRetorno.Append("<vAFRMM>" + Converte.CString(dr["di_vafrmm"], 30) + "</vAFRMM>");
                    if (Converte.CString(dr["di_tpintermedio"], 30).Length > 0)
                        xDIRetorno.Append("<tpIntermedio>" + Converte.CString(dr["di_tpintermedio"], 30) + "</tpIntermedio>");
                    if (Converte.CString(dr["di_cnpj"], 30).Length > 0)
                        xDIRetorno.Append("<CNPJ>" + Converte.CString(dr["di_cnpj"], 30) + "</CNPJ>");
                    if (Converte.CString(dr["di_ufterceiro"], 30).Length > 0)
                        xDIRetorno.Append("<UFTerceiro>" + Converte.CString(dr["di_ufterceiro"], 30) + "</UFTerceiro>");
                    xDIRetorno.Append("<cExportador>" + Converte.CString(dr["di_cexportador"], 60) + "</cExportador>");
                    // The DI id is captured per matching row, so the inner loop attaches only this
                    // DI's additions.
                    xIdDI = Converte.CGuidEmpty(dr["di_iddi"]);

                    foreach (DataRow drAdi in xTabAdi.Rows)
                    {
                        if (xIdDI == Converte.CGuidEmpty(drAdi["adi_iddi"]))
                        {
                            xDIRetorno.Append("<adi>");
                            xDIRetorno.Append("<nAdicao>" + Converte.CString(drAdi["adi_nadicao"], 3) + "</nAdicao>");
                            xDIRetorno.Append("<nSeqAdic>" + Converte.CString(drAdi["adi_nseqadic"], 30) + "</nSeqAdic>");
                            xDIRetorno.Append("<cFabricante>" + Converte.CString(drAdi["adi_cfabricante"], 60) + "</cFabricante>");
                            // vDescDI and nDraw are omitted when their converted value is zero or
                            // less. nAdicao, nSeqAdic and cFabricante are always present.
                            if (Converte.CDecimal(drAdi["adi_vdescdi"], 2) > 0)
                                xDIRetorno.Append("<vDescDI>" + Converte.CString(drAdi["adi_vdescdi"], 30) + "</vDescDI>");
                            if (Converte.CDecimal(drAdi["adi_ndraw"], 2) > 0)
                                xDIRetorno.Append("<nDraw>" + Converte.CString(drAdi["adi_ndraw"], 30) + "</nDraw>");
                            xDIRetorno.Append("</adi>");
                        }
                    }
                    xDIRetorno.Append("</DI>");
                }
            }

            return xDIRetorno.ToString();
        }

        /// <summary>
        /// Writes one detExport for each row whose dex_idprod equals the item id. nDraw is optional
        /// on non-empty text; nRE, chNFe and qExport are always written. A null or empty table
        /// returns an empty string, so items without export data get no children.
        /// </summary>
        public static string RetornaDetExport(DataTable xTabDetExport, Guid xId_Prod)
        {
            string xRetorno = string.Empty;
            if (xTabDetExport == null)
            {
                return xRetorno;
            }
            if (xTabDetExport.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xDetExportRetorno = new StringBuilder();

            foreach (DataRow dr in xTabDetExport.Rows)
            {
                if (xId_Prod == Converte.CGuidEmpty(dr["dex_idprod"]))
                {
                    xDetExportRetorno.Append("<detExport>");

                    if (Converte.CString(dr["dex_ndraw"], 30).Length > 0)
                        xDetExportRetorno.Append("<nDraw>" + Converte.CString(dr["dex_ndraw"], 11) + "</nDraw>");

                    xDetExportRetorno.Append("<nRE>" + Converte.CString(dr["dex_nre"], 12) + "</nRE>");
                    xDetExportRetorno.Append("<chNFe>" + Converte.CString(dr["dex_chnfe"], 44) + "</chNFe>");
                    xDetExportRetorno.Append("<qExport>" + Converte.CString(dr["dex_qexport"], 15) + "</qExport>");

                    xDetExportRetorno.Append("</detExport>");
                }
            }

            return xDetExportRetorno.ToString();
        }

        /// <summary>
        /// Writes the destination-state sharing group only when vBCUFDest is positive and at least
        /// one of vFCPUFDest or vICMSUFDest is positive. Any exception inside, such as a column
        /// missing from the row's table, is caught and turned into an empty string, so the item
        /// just lacks the group.
        /// </summary>
        public static string RetornaDetIcmsUFDest(DataRow dr)
        {
            StringBuilder xRetorno = new StringBuilder();
            xRetorno.Append("");
            try
            {
                if (Converte.CDecimal(dr["det_vbcufdest"], 2) > (Converte.CDecimal(0, 2)))
                {
                    // Example: base 1000 with FCP 0 and destination ICMS 0 writes nothing. Base
                    // 1000 with FCP 20 writes all eight tags, the zero destination ICMS among
                    // them.
                    if (Converte.CDecimal(dr["det_vfcpufdest"], 2) > (Converte.CDecimal(0, 2)) || Converte.CDecimal(dr["det_vicmsufdest"], 2) > (Converte.CDecimal(0, 2)))
                    {
                        xRetorno.Append("<ICMSUFDest>");

                        xRetorno.Append("<vBCUFDest>" + Converte.CString(dr["det_vbcufdest"], 30) + "</vBCUFDest>");
                        xRetorno.Append("<pFCPUFDest>" + Converte.CString(dr["det_pfcpufdest"], 30) + "</pFCPUFDest>");
                        xRetorno.Append("<pICMSUFDest>" + Converte.CString(dr["det_picmsufdest"], 30) + "</pICMSUFDest>");
                        xRetorno.Append("<pICMSInter>" + Converte.CString(dr["det_picmsinter"], 30) + "</pICMSInter>");
                        xRetorno.Append("<pICMSInterPart>" + Converte.CString(dr["det_picmsinterpart"], 30) + "</pICMSInterPart>");
                        xRetorno.Append("<vFCPUFDest>" + Converte.CString(dr["det_vfcpufdest"], 30) + "</vFCPUFDest>");
                        xRetorno.Append("<vICMSUFDest>" + Converte.CString(dr["det_vicmsufdest"], 30) + "</vICMSUFDest>");
                        xRetorno.Append("<vICMSUFRemet>" + Converte.CString(dr["det_vicmsufremet"], 30) + "</vICMSUFRemet> ");
                        
                        xRetorno.Append("</ICMSUFDest>");
                    }
                }
                // Trim removes whitespace only at the two ends of the whole fragment.
                return xRetorno.ToString().Trim();
            }
            catch 
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Emits one ide element per row. Most fields are copied with the DataRow value's ToString
        /// and no conversion, so a DBNull column becomes an empty tag. procEmi is fixed at 0.
        /// dhCont and xJust appear together only when ide_xjust is non-empty. Each ide also
        /// receives the full output of RetornaNFeRef, so with several ide rows every reference
        /// would repeat in each.
        /// </summary>
        public static string RetornaIde(DataTable xTabIde, DataTable xTabNFRef)
        {
            string xRetorno = string.Empty;
            if (xTabIde == null)
            {
                return xRetorno;
            }
            if (xTabIde.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xIdeRetorno = new StringBuilder();

            foreach (DataRow dr in xTabIde.Rows)
            {
                //Incluir Ide
                xIdeRetorno.Append("<ide>");
                xIdeRetorno.Append("<cUF>" + dr["ide_cuf"].ToString() + "</cUF>");
                // The D8 specifier pads integer values to eight digits, so 4521 becomes 00004521.
                // A string value is written unchanged because the format string does not apply to
                // it.
                xIdeRetorno.Append("<cNF>" + string.Format("{0:D8}", dr["ide_cnf"]) + "</cNF>");
                xIdeRetorno.Append("<natOp>" + dr["ide_natop"].ToString() + "</natOp>");
                xIdeRetorno.Append("<indPag>" + dr["ide_indpag"].ToString() + "</indPag>");
                xIdeRetorno.Append("<mod>" + dr["ide_mod"].ToString() + "</mod>");
                xIdeRetorno.Append("<serie>" + dr["ide_serie"].ToString() + "</serie>");
                xIdeRetorno.Append("<nNF>" + dr["ide_nnf"].ToString() + "</nNF>");
                xIdeRetorno.Append("<dhEmi>" + dr["ide_dhemi"].ToString() + "</dhEmi>");

                // dhSaiEnt is the only optional field before the contingency pair; it is tested
                // with length argument 20.
                if (!string.IsNullOrEmpty(Converte.CString(dr["ide_dhsaient"], 20)))
                    xIdeRetorno.Append("<dhSaiEnt>" + dr["ide_dhsaient"].ToString() + "</dhSaiEnt>");

                xIdeRetorno.Append("<tpNF>" + dr["ide_tpnf"].ToString() + "</tpNF>");
                xIdeRetorno.Append("<idDest>" + dr["ide_iddest"].ToString() + "</idDest>");
                xIdeRetorno.Append("<cMunFG>" + dr["ide_cmunfg"].ToString() + "</cMunFG>");
                xIdeRetorno.Append("<tpImp>" + dr["ide_tpimp"].ToString() + "</tpImp>");
                xIdeRetorno.Append("<tpEmis>" + dr["ide_tpemis"].ToString() + "</tpEmis>");
                xIdeRetorno.Append("<cDV>" + dr["ide_cdv"].ToString() + "</cDV>");
                xIdeRetorno.Append("<tpAmb>" + dr["ide_tpamb"].ToString() + "</tpAmb>");
                xIdeRetorno.Append("<finNFe>" + dr["ide_finnfe"].ToString() + "</finNFe>");
                xIdeRetorno.Append("<indFinal>" + dr["ide_indfinal"].ToString() + "</indFinal>");
                xIdeRetorno.Append("<indPres>" + dr["ide_indpres"].ToString() + "</indPres>");
                //Sempre emissão pelo aplicativo do contribuinte
                xIdeRetorno.Append("<procEmi>0</procEmi>");
                xIdeRetorno.Append("<verProc>" + dr["ide_verproc"].ToString() + "</verProc>");

                // Only the justification text is tested, so a non-empty ide_xjust writes dhCont
                // even when ide_dhcont is empty.
                if (!string.IsNullOrEmpty(Converte.CString(dr["ide_xjust"], 256)))
                {
                    xIdeRetorno.Append("<dhCont>" + dr["ide_dhcont"].ToString() + "</dhCont>");
                    xIdeRetorno.Append("<xJust>" + dr["ide_xjust"].ToString() + "</xJust>");
                }

                //Referencia de NF
                xIdeRetorno.Append(RetornaNFeRef(xTabNFRef));

                xIdeRetorno.Append("</ide>");
            }

            return xIdeRetorno.ToString();
        }


        /// <summary>
        /// Turns each reference row into at most one NFref element, taking the first kind that
        /// applies in this order: refNFe key, refCTe key, refECF when nfref_ecf_necf is positive,
        /// refNF, then refNFP. A row that matches none is skipped. Every written value goes through
        /// ZenlenexXml.LimpaString. A null or empty table returns an empty string, which RetornaIde
        /// appends as nothing.
        /// </summary>
        public static string RetornaNFeRef(DataTable xTabNFRef)
        {
            string xRetorno = string.Empty;
            if (xTabNFRef == null)
            {
                return xRetorno;
            }
            if (xTabNFRef.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xNFeRefRetorno = new StringBuilder();

            foreach (DataRow dr in xTabNFRef.Rows)
            {
                //REFERENCIA NFE
                if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nfe_refnfe"], 44)))
                {
                    xNFeRefRetorno.Append("<NFref>");
                    xNFeRefRetorno.Append("<refNFe>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfe_refnfe"], 44)) + "</refNFe>");
                    xNFeRefRetorno.Append("</NFref>");
                }
                //REFERENCIA NFE , NF , ECF E CTE
                else if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_cte_refcte"], 44)))
                {
                    xNFeRefRetorno.Append("<NFref>");
                    xNFeRefRetorno.Append("<refCTe>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_cte_refcte"], 44)) + "</refCTe>");
                    xNFeRefRetorno.Append("</NFref>");
                }
                //REFERENCIA NFE , NF , ECF E CTE
                else if (Converte.CInt(dr["nfref_ecf_necf"]) > 0)
                {
                    xNFeRefRetorno.Append("<NFref>");
                    xNFeRefRetorno.Append("<refECF>");
                    xNFeRefRetorno.Append("<mod>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_ecf_mod"], 2)) + "</mod>");
                    xNFeRefRetorno.Append("<nECF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_ecf_necf"], 3)) + "</nECF>");
                    xNFeRefRetorno.Append("<nCOO>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_ecf_ncoo"], 6)) + "</nCOO>");
                    xNFeRefRetorno.Append("</refECF>");
                    xNFeRefRetorno.Append("</NFref>");
                }
                //REFERENCIA NFE , NF , ECF E CTE
                else if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_nnf"], 44)))
                {
                    // All six refNF fields must be non-empty. Because this sits in an else-if
                    // chain, a row with nfref_nf_nnf set but any other refNF field empty writes
                    // nothing and is never tried as refNFP.
                    if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_cuf"], 2)) &&
                    !string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_aamm"], 4)) &&
                    !string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_cnpj"], 14)) &&
                    !string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_mod"], 2)) &&
                    !string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_serie"], 3)) &&
                    !string.IsNullOrEmpty(Converte.CString(dr["nfref_nf_nnf"], 9)))
                    {
                        xNFeRefRetorno.Append("<NFref>");
                        xNFeRefRetorno.Append("<refNF>");
                        xNFeRefRetorno.Append("<cUF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nf_cuf"], 2)) + "</cUF>");
                        xNFeRefRetorno.Append("<AAMM>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nf_aamm"], 4)) + "</AAMM>");
                        xNFeRefRetorno.Append("<CNPJ>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nf_cnpj"], 14)) + "</CNPJ>");
                        // mod goes through Converte.CInt and the "00" format, so 1 becomes 01.
                        // serie goes through Converte.CInt before Converte.CString, so it is
                        // written from the integer, not the stored text.
                        xNFeRefRetorno.Append("<mod>" + ZenlenexXml.LimpaString(Converte.CString(Converte.CInt(dr["nfref_nf_mod"]).ToString("00"), 2)) + "</mod>");
                        xNFeRefRetorno.Append("<serie>" + ZenlenexXml.LimpaString(Converte.CString(Converte.CInt(dr["nfref_nf_serie"]), 3)) + "</serie>");
                        xNFeRefRetorno.Append("<nNF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nf_nnf"], 9)) + "</nNF>");
                        xNFeRefRetorno.Append("</refNF>");
                        xNFeRefRetorno.Append("</NFref>");

                    }
                }
                else if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_nnf"], 44)) && !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_cuf"], 2)) && !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_aamm"], 4)))
                {
                    // Entry requires nnf, cuf and aamm; this level then requires CNPJ or CPF, and
                    // the next requires IE, mod, serie and nnf. Failing any check drops the row
                    // silently.
                    if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_cnpj"], 14)) || !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_cpf"], 11)))
                    {
                        if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_ie"], 14)) && !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_mod"], 2)) && !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_serie"], 3)) && !string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_nnf"], 9)))
                        {
                            xNFeRefRetorno.Append("<NFref>");
                            xNFeRefRetorno.Append("<refNFP>");
                            xNFeRefRetorno.Append("<cUF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_cuf"], 2)) + "</cUF>");
                            xNFeRefRetorno.Append("<AAMM>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_aamm"], 4)) + "</AAMM>");
                            // CNPJ wins when both identifiers are present; CPF is written only
                            // when the CNPJ text is empty.
                            if (!string.IsNullOrEmpty(Converte.CString(dr["nfref_nfp_cnpj"], 14)))
                                xNFeRefRetorno.Append("<CNPJ>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_cnpj"], 14)) + "</CNPJ>");
                            else
                                xNFeRefRetorno.Append("<CPF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_cpf"], 11)) + "</CPF>");
                            xNFeRefRetorno.Append("<IE>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_ie"], 14)) + "</IE>");
                            xNFeRefRetorno.Append("<mod>" + ZenlenexXml.LimpaString(Converte.CString(Converte.CInt(dr["nfref_nfp_mod"]).ToString("00"), 2)) + "</mod>");
                            xNFeRefRetorno.Append("<serie>" + ZenlenexXml.LimpaString(Converte.CString(Converte.CInt(dr["nfref_nfp_serie"]), 3)) + "</serie>");
                            xNFeRefRetorno.Append("<nNF>" + ZenlenexXml.LimpaString(Converte.CString(dr["nfref_nfp_nnf"], 9)) + "</nNF>");
                            xNFeRefRetorno.Append("</refNFP>");
                            xNFeRefRetorno.Append("</NFref>");
                        }
                    }
                }
            }

            return xNFeRefRetorno.ToString();

        }

        /// <summary>
        /// One emit element per row, with most values copied through ToString and no conversion, so
        /// DBNull becomes an empty tag. Only xCpl, fone, IEST and the IM pair are optional.
        /// </summary>
        public static string RetornaEmit(DataTable xTabEmit)
        {
            string xRetorno = string.Empty;
            if (xTabEmit == null)
            {
                return xRetorno;
            }
            if (xTabEmit.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xEmitRetorno = new StringBuilder();

            foreach (DataRow dr in xTabEmit.Rows)
            {
                //Incluir Emit
                xEmitRetorno.Append("<emit>");
                xEmitRetorno.Append("<CNPJ>" + dr["emit_cnpj"].ToString() + "</CNPJ>");
                xEmitRetorno.Append("<xNome>" + dr["emit_xnome"].ToString() + "</xNome>");
                xEmitRetorno.Append("<xFant>" + dr["emit_xfant"].ToString() + "</xFant>");
                xEmitRetorno.Append("<enderEmit>");
                xEmitRetorno.Append("<xLgr>" + dr["emit_xlgr"].ToString() + "</xLgr>");
                xEmitRetorno.Append("<nro>" + dr["emit_nro"].ToString() + "</nro>");
                if (!string.IsNullOrEmpty(Converte.CString(dr["emit_xcpl"], 60)))
                    xEmitRetorno.Append("<xCpl>" + dr["emit_xcpl"].ToString() + "</xCpl>");
                xEmitRetorno.Append("<xBairro>" + dr["emit_xbairro"].ToString() + "</xBairro>");
                xEmitRetorno.Append("<cMun>" + dr["emit_cmun"].ToString() + "</cMun>");
                xEmitRetorno.Append("<xMun>" + dr["emit_xmun"].ToString() + "</xMun>");
                xEmitRetorno.Append("<UF>" + dr["emit_uf"].ToString() + "</UF>");
                xEmitRetorno.Append("<CEP>" + dr["emit_cep"].ToString() + "</CEP>");
                xEmitRetorno.Append("<cPais>" + dr["emit_cpais"].ToString() + "</cPais>");
                xEmitRetorno.Append("<xPais>" + dr["emit_xpais"].ToString() + "</xPais>");

                if (!string.IsNullOrEmpty(Converte.CString(dr["emit_fone"], 60)))
                    xEmitRetorno.Append("<fone>" + dr["emit_fone"].ToString() + "</fone>");

                xEmitRetorno.Append("</enderEmit>");
                xEmitRetorno.Append("<IE>" + dr["emit_ie"].ToString() + "</IE>");

                if (!string.IsNullOrEmpty(Converte.CString(dr["emit_iest"], 15)))
                    xEmitRetorno.Append("<IEST>" + dr["emit_iest"].ToString() + "</IEST>");

                // IM and CNAE are written together when IM is non-empty, so CNAE never appears
                // without IM, whatever emit_cnae holds.
                if (!string.IsNullOrEmpty(Converte.CString(dr["emit_im"], 15)))
                {
                    xEmitRetorno.Append("<IM>" + dr["emit_im"].ToString() + "</IM>");
                    xEmitRetorno.Append("<CNAE>" + dr["emit_cnae"].ToString() + "</CNAE>");
                }

                xEmitRetorno.Append("<CRT>" + dr["emit_crt"].ToString() + "</CRT>");
                xEmitRetorno.Append("</emit>");
            }
            return xEmitRetorno.ToString();
        }

        /// <summary>
        /// One dest element per row. Identity is chosen in the order CNPJ, CPF, idEstrangeiro, so
        /// exactly one of the three is written, and idEstrangeiro appears even when empty. The
        /// whole enderDest block depends on dest_xlgr alone. Optional IE, ISUF and email follow
        /// indIEDest.
        /// </summary>
        public static string RetornaDest(DataTable xTabDest)
        {
            string xRetorno = string.Empty;
            if (xTabDest == null)
            {
                return xRetorno;
            }
            if (xTabDest.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xDestRetorno = new StringBuilder();

            foreach (DataRow dr in xTabDest.Rows)
            {
                //Incluir Dest
                xDestRetorno.Append("<dest>");

                //Incluir CNPJ ou CPF, caso não tenha, o IDEstrangeiro
                if (!string.IsNullOrEmpty(Converte.CString(dr["dest_cnpj"], 14)))
                    xDestRetorno.Append("<CNPJ>" + Converte.CString(dr["dest_cnpj"], 14) + "</CNPJ>");
                else if (!string.IsNullOrEmpty(Converte.CString(dr["dest_cpf"], 11)))
                    xDestRetorno.Append("<CPF>" + Converte.CString(dr["dest_cpf"], 11) + "</CPF>");
                else
                    xDestRetorno.Append("<idEstrangeiro>" + Converte.CString(dr["dest_idestrangeiro"], 20) + "</idEstrangeiro>");

                // xNome uses IsNullOrWhiteSpace, so a name made only of spaces is omitted; the
                // other tests here use IsNullOrEmpty.
                if (!string.IsNullOrWhiteSpace(Converte.CString(dr["dest_xnome"], 60)))
                    xDestRetorno.Append("<xNome>" + Converte.CString(dr["dest_xnome"], 60) + "</xNome>");

                // Once dest_xlgr is present, every address tag except xCpl and fone is written,
                // even if empty.
                if (!string.IsNullOrEmpty(Converte.CString(dr["dest_xlgr"], 60)))
                {
                    xDestRetorno.Append("<enderDest>");
                    xDestRetorno.Append("<xLgr>" + Converte.CString(dr["dest_xlgr"], 60) + "</xLgr>");
                    xDestRetorno.Append("<nro>" + Converte.CString(dr["dest_nro"], 60) + "</nro>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["dest_xcpl"], 60)))
                        xDestRetorno.Append("<xCpl>" + Converte.CString(dr["dest_xcpl"], 60) + "</xCpl>");
                    xDestRetorno.Append("<xBairro>" + Converte.CString(dr["dest_xbairro"], 60) + "</xBairro>");
                    xDestRetorno.Append("<cMun>" + Converte.CString(dr["dest_cmun"], 10) + "</cMun>");
                    xDestRetorno.Append("<xMun>" + Converte.CString(dr["dest_xmun"], 60) + "</xMun>");
                    xDestRetorno.Append("<UF>" + Converte.CString(dr["dest_uf"], 2) + "</UF>");
                    xDestRetorno.Append("<CEP>" + Converte.CString(dr["dest_cep"], 9) + "</CEP>");
                    // The "0000" format pads the country code to four digits, so 105 becomes 0105.
                    xDestRetorno.Append("<cPais>" + Converte.CInt(dr["dest_cpais"]).ToString("0000") + "</cPais>");
                    xDestRetorno.Append("<xPais>" + Converte.CString(dr["dest_xpais"], 60) + "</xPais>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["dest_fone"], 14)))
                        xDestRetorno.Append("<fone>" + Converte.CString(dr["dest_fone"], 14) + "</fone>");
                    xDestRetorno.Append("</enderDest>");
                }

                // indIEDest is always present. When the value's integer form is zero or less, the
                // literal 9 is written instead of the stored value.
                if (Converte.CInt(dr["dest_indiedest"]) > 0)
                    xDestRetorno.Append("<indIEDest>" + dr["dest_indiedest"].ToString() + "</indIEDest>");
                else
                    xDestRetorno.Append("<indIEDest>9</indIEDest>");

                if (!string.IsNullOrEmpty(Converte.CString(dr["dest_ie"], 14)))
                    xDestRetorno.Append("<IE>" + Converte.CString(dr["dest_ie"], 14) + "</IE>");
                // ISUF is tested as a positive integer but written as text with length argument 9.
                if (Converte.CInt(dr["dest_isuf"]) > 0)
                    xDestRetorno.Append("<ISUF>" + Converte.CString(dr["dest_isuf"], 9) + "</ISUF>");
                if (!string.IsNullOrEmpty(Converte.CString(dr["dest_email"], 60)))
                    xDestRetorno.Append("<email>" + Converte.CString(dr["dest_email"], 60) + "</email>");

                xDestRetorno.Append("</dest>");

            }
            return xDestRetorno.ToString();
        }


        /// <summary>
        /// One autXML per row. CNPJ is chosen only when the converted aut_cnpj text has exactly 14
        /// characters; any other length falls back to CPF from aut_cpf, which is written even if
        /// empty.
        /// </summary>
        public static string RetornaAutXml(DataTable xTabAutXml)
        {
            string xRetorno = string.Empty;
            if (xTabAutXml == null)
            {
                return xRetorno;
            }
            if (xTabAutXml.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xAutXmlRetorno = new StringBuilder();

            foreach (DataRow dr in xTabAutXml.Rows)
            {
                xAutXmlRetorno.Append("<autXML>");
                //Incluir CNPJ ou CPF
                if (Converte.CString(dr["aut_cnpj"], 14).Length == 14)
                    xAutXmlRetorno.Append("<CNPJ>" + Converte.CString(dr["aut_cnpj"], 14) + "</CNPJ>");
                else
                    xAutXmlRetorno.Append("<CPF>" + Converte.CString(dr["aut_cpf"], 11) + "</CPF>");

                xAutXmlRetorno.Append("</autXML>");

            }
            return xAutXmlRetorno.ToString();
        }

        /// <summary>
        /// One det element per item row, numbered by det_nitem as an attribute. Inside it come
        /// prod, with DI, export, order and fuel data, then imposto, then an optional infAdProd.
        /// The Append order is the element order in the output, so a new field must be inserted at
        /// the matching position. A null or empty xTabDet returns an empty string.
        /// </summary>
        public static string RetornaDet(DataTable xTabDet, DataTable xTabDI, DataTable xTabAdi, DataTable xTabDetExport)
        {
            string xRetorno = string.Empty;
            if (xTabDet == null)
            {
                return xRetorno;
            }
            if (xTabDet.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xDetRetorno = new StringBuilder();

            foreach (DataRow dr in xTabDet.Rows)
            {
                // det_nitem goes straight into the attribute through ToString, with no conversion
                // or padding.
                xDetRetorno.Append("<det nItem=\"" + dr["det_nitem"].ToString() + "\">");

                //Produto
                xDetRetorno.Append("<prod>");
                xDetRetorno.Append("<cProd>" + Converte.CString(dr["det_cprod"], 60) + "</cProd>");
                xDetRetorno.Append("<cEAN>" + Converte.CString(dr["det_cean"], 14) + "</cEAN>");
                xDetRetorno.Append("<xProd>" + Converte.CString(dr["det_xprod"], 120) + "</xProd>");
                xDetRetorno.Append("<NCM>" + Converte.CString(dr["det_ncm"], 8) + "</NCM>");

                // CEST, NVE and EXTIPI are optional on non-empty text, each read with its own
                // length argument.
                if (Converte.CString(dr["det_cest"], 7).Length > 0)
                    xDetRetorno.Append("<CEST>" + Converte.CString(dr["det_cest"], 7) + "</CEST>");
                if (Converte.CString(dr["det_nve"], 6).Length > 0)
                    xDetRetorno.Append("<NVE>" + Converte.CString(dr["det_nve"], 6) + "</NVE>");
                if (Converte.CString(dr["det_extipi"], 6).Length > 0)
                    xDetRetorno.Append("<EXTIPI>" + Converte.CString(dr["det_extipi"], 6) + "</EXTIPI>");


                xDetRetorno.Append("<CFOP>" + Converte.CString(dr["det_cfop"], 4) + "</CFOP>");
                xDetRetorno.Append("<uCom>" + Converte.CString(dr["det_ucom"], 6) + "</uCom>");
                xDetRetorno.Append("<qCom>" + Converte.CString(dr["det_qcom"], 30) + "</qCom>");
                xDetRetorno.Append("<vUnCom>" + Converte.CString(dr["det_vuncom"], 40) + "</vUnCom>");
                xDetRetorno.Append("<vProd>" + Converte.CString(dr["det_vprod"], 30) + "</vProd>");
                xDetRetorno.Append("<cEANTrib>" + Converte.CString(dr["det_ceantrib"], 14) + "</cEANTrib>");
                xDetRetorno.Append("<uTrib>" + Converte.CString(dr["det_utrib"], 6) + "</uTrib>");
                xDetRetorno.Append("<qTrib>" + Converte.CString(dr["det_qtrib"], 30) + "</qTrib>");
                xDetRetorno.Append("<vUnTrib>" + Converte.CString(dr["det_vuntrib"], 40) + "</vUnTrib>");

                // vFrete, vSeg, vDesc and vOutro are omitted unless positive, so a zero freight
                // leaves no tag, while indTot below is always written.
                if (Converte.CDecimal(dr["det_vfrete"], 2) > 0)
                    xDetRetorno.Append("<vFrete>" + Converte.CString(dr["det_vfrete"], 30) + "</vFrete>");
                
                if (Converte.CDecimal(dr["det_vseg"], 2) > 0)
                    xDetRetorno.Append("<vSeg>" + Converte.CString(dr["det_vseg"], 30) + "</vSeg>");
                
                if (Converte.CDecimal(dr["det_vdesc"], 2) > 0)
                    xDetRetorno.Append("<vDesc>" + Converte.CString(dr["det_vdesc"], 30) + "</vDesc>");

                if (Converte.CDecimal(dr["det_voutro"], 2) > 0)
                    xDetRetorno.Append("<vOutro>" + Converte.CString(dr["det_voutro"], 30) + "</vOutro>");

                xDetRetorno.Append("<indTot>" + Converte.CString(dr["det_indtot"], 30) + "</indTot>");

                //DI's
                xDetRetorno.Append(RetornaDi(xTabDI, xTabAdi, Converte.CGuidEmpty(dr["det_idprod"])));

                xDetRetorno.Append(RetornaDetExport(xTabDetExport, Converte.CGuidEmpty(dr["det_idprod"])));

                //XPED
                if (Converte.CString(dr["det_xped"], 15).Length > 0)
                    xDetRetorno.Append("<xPed>" + Converte.CString(dr["det_xped"], 15) + "</xPed>");

                //NITEMPED
                if (Converte.CInt(dr["det_nitemped"]) > 0)
                    xDetRetorno.Append("<nItemPed>" + Converte.CString(dr["det_nitemped"], 30) + "</nItemPed>");

                if (Converte.CString(dr["det_nfci"], 36).Length > 0)
                    xDetRetorno.Append("<nFCI>" + Converte.CString(dr["det_nfci"], 36) + "</nFCI>");

                //COMB
                if (Converte.CString(dr["det_cprodanp"], 9).Length == 9)
                {
                    xDetRetorno.Append("<comb>");
                    xDetRetorno.Append("<cProdANP>" + Converte.CString(dr["det_cprodanp"], 9) + "</cProdANP>");

                    if (Converte.CDecimal(dr["det_pmixgn"], 4) > 0)
                        xDetRetorno.Append("<pMixGN>" + Converte.CDecimal(dr["det_pmixgn"], 4).ToString().Replace(",", ".") + "</pMixGN>");

                    if (!string.IsNullOrEmpty(Converte.CString(dr["det_codif"])))
                        xDetRetorno.Append("<CODIF>" + Converte.CString(dr["det_codif"], 9) + "</CODIF>");

                    // qTemp is tested with second argument 2 and formatted with 4, with the same
                    // comma-to-dot replacement as pMixGN.
                    if (Converte.CDecimal(dr["det_qtemp"], 2) > 0)
                        xDetRetorno.Append("<qTemp>" + Converte.CDecimal(dr["det_qtemp"], 4).ToString().Replace(",", ".") + "</qTemp>");

                    xDetRetorno.Append("<UFCons>" + Converte.CString(dr["det_ufcons"], 2) + "</UFCons>");
                    xDetRetorno.Append("</comb>");
                }
                xDetRetorno.Append("</prod>");

                //Imposto
                xDetRetorno.Append("<imposto>");

                // vTotTrib, when positive, is the first child of imposto, ahead of the ICMS or
                // ISSQN group.
                if (Converte.CDecimal(dr["det_vtottrib"], 2) > 0)
                {
                    xDetRetorno.Append("<vTotTrib>");
                    xDetRetorno.Append(Converte.CString(dr["det_vtottrib"], 30));
                    xDetRetorno.Append("</vTotTrib>");
                }

                // det_issqn_habilitar chooses the tax branch. When false, the fragment from
                // RetornaDetIcms is wrapped in ICMS tags, and IPI and II follow. When true, ISSQN
                // is written instead and IPI and II are skipped. The ICMS code is read with length
                // argument 3 so three-digit CSOSN codes reach the dispatcher whole.
                if (!Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    xDetRetorno.Append("<ICMS>");
                    xDetRetorno.Append(RetornaDetIcms(Converte.CString(dr["det_cst"], 3), dr));
                    xDetRetorno.Append("</ICMS>");
                }
                else
                {
                    xDetRetorno.Append(RetornaISSQN(dr));
                }

                if (!Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    xDetRetorno.Append(RetornaDetIpi(Converte.CString(dr["det_ipi_cst"], 2), dr));
                }

                if (!Converte.CBool(dr["det_issqn_habilitar"]))
                {
                    xDetRetorno.Append(RetornaDetII(dr));
                }

                // PIS, COFINS, impostoDevol and ICMSUFDest are appended for every item regardless
                // of the ISSQN flag; each returns an empty string when it has nothing to write.
                xDetRetorno.Append(RetornaPis(Converte.CString(dr["det_pis_cst"], 2), dr));
                xDetRetorno.Append(RetornaCofins(Converte.CString(dr["det_cofins_cst"], 2), dr));
                xDetRetorno.Append(RetornaImpostoDevol(dr));
                
                //Incluir saida de partilha ICMS Destino
                xDetRetorno.Append(RetornaDetIcmsUFDest(dr));

                xDetRetorno.Append("</imposto>");

                // infAdProd comes after imposto and only when non-empty, read with length argument
                // 500.
                if (!string.IsNullOrEmpty(Converte.CString(dr["det_infadprod"], 500)))
                    xDetRetorno.Append("<infAdProd>" + Converte.CString(dr["det_infadprod"], 500) + "</infAdProd>");
                xDetRetorno.Append("</det>");
            }

            return xDetRetorno.ToString();
        }

        /// <summary>
        /// One total element per row. ICMSTot writes all its amounts unconditionally, with vTotTrib
        /// only when positive. ISSQNtot and retTrib follow, each only when its fields have content.
        /// A null or empty table returns an empty string.
        /// </summary>
        public static string RetornaTotal(DataTable xTab_Total)
        {
            string xRetorno = string.Empty;
            if (xTab_Total == null)
            {
                return xRetorno;
            }
            if (xTab_Total.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xTotalRetorno = new StringBuilder();

            foreach (DataRow dr in xTab_Total.Rows)
            {

                //Total
                xTotalRetorno.Append("<total>");
                xTotalRetorno.Append("<ICMSTot>");

                xTotalRetorno.Append("<vBC>" + Converte.CString(dr["total_vbc"], 30) + "</vBC>");
                xTotalRetorno.Append("<vICMS>" + Converte.CString(dr["total_vicms"], 30) + "</vICMS>");
                xTotalRetorno.Append("<vICMSDeson>" + Converte.CString(dr["total_vicmsdeson"], 30) + "</vICMSDeson>");

                xTotalRetorno.Append("<vFCPUFDest>"  + Converte.CString(dr["total_vfcpufdest"], 30)  + "</vFCPUFDest>");
                xTotalRetorno.Append("<vICMSUFDest>" + Converte.CString(dr["total_vicmsufdest"], 30) + "</vICMSUFDest>");
                xTotalRetorno.Append("<vICMSUFRemet>" + Converte.CString(dr["total_vicmsufremet"], 30) + "</vICMSUFRemet>");

                xTotalRetorno.Append("<vBCST>" + Converte.CString(dr["total_vbcst"], 30) + "</vBCST>");
                xTotalRetorno.Append("<vST>" + Converte.CString(dr["total_vst"], 30) + "</vST>");

                xTotalRetorno.Append("<vProd>" + Converte.CString(dr["total_vprod"], 30) + "</vProd>");
                xTotalRetorno.Append("<vFrete>" + Converte.CString(dr["total_vfrete"], 30) + "</vFrete>");
                xTotalRetorno.Append("<vSeg>" + Converte.CString(dr["total_vseg"], 30) + "</vSeg>");
                xTotalRetorno.Append("<vDesc>" + Converte.CString(dr["total_vdesc"], 30) + "</vDesc>");
                xTotalRetorno.Append("<vII>" + Converte.CString(dr["total_vii"], 30) + "</vII>");
                xTotalRetorno.Append("<vIPI>" + Converte.CString(dr["total_vipi"], 30) + "</vIPI>");
                xTotalRetorno.Append("<vPIS>" + Converte.CString(dr["total_vpis"], 30) + "</vPIS>");
                xTotalRetorno.Append("<vCOFINS>" + Converte.CString(dr["total_vcofins"], 30) + "</vCOFINS>");
                xTotalRetorno.Append("<vOutro>" + Converte.CString(dr["total_voutro"], 30) + "</vOutro>");
                xTotalRetorno.Append("<vNF>" + Converte.CString(dr["total_vnf"], 30) + "</vNF>");

                if (Converte.CDecimal(dr["total_vtottrib"], 2) > (Converte.CDecimal(0, 2)))
                {
                    xTotalRetorno.Append("<vTotTrib>");
                    xTotalRetorno.Append(Converte.CString(dr["total_vtottrib"], 30));
                    xTotalRetorno.Append("</vTotTrib>");
                }

                xTotalRetorno.Append("</ICMSTot>");

                //ISSQN
                if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vserv"], 30)))
                {
                    xTotalRetorno.Append("<ISSQNtot>");
                    xTotalRetorno.Append("<vServ>" + Converte.CString(dr["total_issqn_vserv"], 30) + "</vServ>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vbc"], 30)))
                        xTotalRetorno.Append("<vBC>" + Converte.CString(dr["total_issqn_vbc"], 30) + "</vBC>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_viss"], 30)))
                        xTotalRetorno.Append("<vISS>" + Converte.CString(dr["total_issqn_viss"], 30) + "</vISS>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vpis"], 30)))
                        xTotalRetorno.Append("<vPIS>" + Converte.CString(dr["total_issqn_vpis"], 30) + "</vPIS>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vcofins"], 30)))
                        xTotalRetorno.Append("<vCOFINS>" + Converte.CString(dr["total_issqn_vcofins"], 30) + "</vCOFINS>");
                    xTotalRetorno.Append("<dCompet>" + Converte.CString(dr["total_issqn_dcompet"], 30) + "</dCompet>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vdeducao"], 30)))
                        xTotalRetorno.Append("<vDeducao>" + Converte.CString(dr["total_issqn_vdeducao"], 30) + "</vDeducao>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_voutro"], 30)))
                        xTotalRetorno.Append("<vOutro>" + Converte.CString(dr["total_issqn_voutro"], 30) + "</vOutro>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vdescincond"], 30)))
                        xTotalRetorno.Append("<vDescIncond>" + Converte.CString(dr["total_issqn_vdescincond"], 30) + "</vDescIncond>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vcdesccond"], 30)))
                        xTotalRetorno.Append("<vDescCond>" + Converte.CString(dr["total_issqn_vcdesccond"], 30) + "</vDescCond>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_vissret"], 30)))
                        xTotalRetorno.Append("<vISSRet>" + Converte.CString(dr["total_issqn_vissret"], 30) + "</vISSRet>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_issqn_cregtrib"], 30)))
                        xTotalRetorno.Append("<cRegTrib>" + Converte.CString(dr["total_issqn_cregtrib"], 30) + "</cRegTrib>");
                    
                    xTotalRetorno.Append("</ISSQNtot>");
                }

                // The single | operators evaluate all seven tests. The group opens if any field is
                // non-empty, and only the non-empty ones are written inside.
                if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretpis"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretcofins"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretcsll"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vbcirrf"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_virrf"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vbcretprev"], 30)) | !string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretprev"], 30)))
                {
                    xTotalRetorno.Append("<retTrib>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretpis"], 30)))
                        xTotalRetorno.Append("<vRetPIS>" + Converte.CString(dr["total_rettrib_vretpis"], 30) + "</vRetPIS>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretcofins"], 30)))
                        xTotalRetorno.Append("<vRetCOFINS>" + Converte.CString(dr["total_rettrib_vretcofins"], 30) + "</vRetCOFINS>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretcsll"], 30)))
                        xTotalRetorno.Append("<vRetCSLL>" + Converte.CString(dr["total_rettrib_vretcsll"], 30) + "</vRetCSLL>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vbcirrf"], 30)))
                        xTotalRetorno.Append("<vBCIRRF>" + Converte.CString(dr["total_rettrib_vbcirrf"], 30) + "</vBCIRRF>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_virrf"], 30)))
                        xTotalRetorno.Append("<vIRRF>" + Converte.CString(dr["total_rettrib_virrf"], 30) + "</vIRRF>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vbcretprev"], 30)))
                        xTotalRetorno.Append("<vBCRetPrev>" + Converte.CString(dr["total_rettrib_vbcretprev"], 30) + "</vBCRetPrev>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["total_rettrib_vretprev"], 30)))
                        xTotalRetorno.Append("<vRetPrev>" + Converte.CString(dr["total_rettrib_vretprev"], 30) + "</vRetPrev>");
                    xTotalRetorno.Append("</retTrib>");
                }
                xTotalRetorno.Append("</total>");
            }

            return xTotalRetorno.ToString();
        }

        /// <summary>
        /// One transp per row. modFrete is always written, and when its integer value is 9 the
        /// transporta and veicTransp blocks are skipped entirely. Volumes are appended in either
        /// case. Every row of xTab_Vol goes into each transp without matching on any id, and
        /// xTab_Vol is enumerated without a null check.
        /// </summary>
        public static string RetornaTransp(DataTable xTab_Transp, DataTable xTab_Vol)
        {
            string xRetorno = string.Empty;
            if (xTab_Transp == null)
            {
                return xRetorno;
            }
            if (xTab_Transp.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xTranspRetorno = new StringBuilder();

            foreach (DataRow dr in xTab_Transp.Rows)
            {

                xTranspRetorno.Append("<transp>");
                xTranspRetorno.Append("<modFrete>" + Converte.CString(dr["transp_modfrete"], 1) + "</modFrete>");

                if (Converte.CInt(dr["transp_modfrete"]) != 9)
                {
                    xTranspRetorno.Append("<transporta>");
                    // xTemDoc records whether a CNPJ or CPF was written, so IE below is added only
                    // alongside one of them.
                    bool xTemDoc = false;
                    //Campos Opcionais. Incluir caso seja necessário
                    if (!string.IsNullOrEmpty(Converte.CString(dr["transp_cnpj"], 15)))
                    {
                        xTranspRetorno.Append("<CNPJ>" + Converte.CString(dr["transp_cnpj"], 15) + "</CNPJ>");
                        xTemDoc = true;
                    }
                    else if (!string.IsNullOrEmpty(Converte.CString(dr["transp_cpf"], 11)))
                    {
                        xTranspRetorno.Append("<CPF>" + Converte.CString(dr["transp_cpf"], 11) + "</CPF>");
                        xTemDoc = true;
                    }

                    if (!string.IsNullOrEmpty(Converte.CString(dr["transp_xnome"], 60)))
                        xTranspRetorno.Append("<xNome>" + Converte.CString(dr["transp_xnome"], 60) + "</xNome>");

                    if (xTemDoc && !string.IsNullOrEmpty(Converte.CString(dr["transp_ie"], 15)))
                        xTranspRetorno.Append("<IE>" + Converte.CString(dr["transp_ie"], 15) + "</IE>");

                    if (!string.IsNullOrEmpty(Converte.CString(dr["transp_xender"], 60)))
                        xTranspRetorno.Append("<xEnder>" + Converte.CString(dr["transp_xender"], 60) + "</xEnder>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["transp_xmun"], 60)))
                        xTranspRetorno.Append("<xMun>" + Converte.CString(dr["transp_xmun"], 60) + "</xMun>");
                    if (!string.IsNullOrEmpty(Converte.CString(dr["transp_uf"], 2)))
                        xTranspRetorno.Append("<UF>" + Converte.CString(dr["transp_uf"], 2) + "</UF>");

                    xTranspRetorno.Append("</transporta>");

                    // veicTransp needs a non-empty plate. The plate is tested with length argument
                    // 30 and written with 8, and RNTC is optional inside.
                    if (!string.IsNullOrEmpty(Converte.CString(dr["veic_placa"], 30)))
                    {
                        xTranspRetorno.Append("<veicTransp>");
                        xTranspRetorno.Append("<placa>" + Converte.CString(dr["veic_placa"], 8) + "</placa>");
                        xTranspRetorno.Append("<UF>" + Converte.CString(dr["veic_uf"], 2) + "</UF>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr["veic_rntc"], 20)))
                            xTranspRetorno.Append("<RNTC>" + Converte.CString(dr["veic_rntc"], 20) + "</RNTC>");
                        xTranspRetorno.Append("</veicTransp>");
                    }
                }

                //Volumes
                foreach (DataRow dr2 in xTab_Vol.Rows)
                {
                    // A vol element is written only if at least one of its six fields is
                    // non-empty, and it then holds just the non-empty ones. The | operators
                    // evaluate all six tests.
                    if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_qvol"], 15))
                    | !string.IsNullOrEmpty(Converte.CString(dr2["vol_esp"], 60))
                    | !string.IsNullOrEmpty(Converte.CString(dr2["vol_marca"], 60))
                    | !string.IsNullOrEmpty(Converte.CString(dr2["vol_nvol"], 60))
                    | !string.IsNullOrEmpty(Converte.CString(dr2["vol_pesol"], 30))
                    | !string.IsNullOrEmpty(Converte.CString(dr2["vol_pesob"], 30)))
                    {
                        xTranspRetorno.Append("<vol>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_qvol"], 15)))
                            xTranspRetorno.Append("<qVol>" + Converte.CString(dr2["vol_qvol"], 15) + "</qVol>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_esp"], 60)))
                            xTranspRetorno.Append("<esp>" + Converte.CString(dr2["vol_esp"], 60) + "</esp>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_marca"], 60)))
                            xTranspRetorno.Append("<marca>" + Converte.CString(dr2["vol_marca"], 60) + "</marca>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_nvol"], 60)))
                            xTranspRetorno.Append("<nVol>" + Converte.CString(dr2["vol_nvol"], 60) + "</nVol>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_pesol"], 30)))
                            xTranspRetorno.Append("<pesoL>" + Converte.CString(dr2["vol_pesol"], 30) + "</pesoL>");
                        if (!string.IsNullOrEmpty(Converte.CString(dr2["vol_pesob"], 30)))
                            xTranspRetorno.Append("<pesoB>" + Converte.CString(dr2["vol_pesob"], 30) + "</pesoB>");
                        xTranspRetorno.Append("</vol>");
                    }
                }

                xTranspRetorno.Append("</transp>");
            }

            return xTranspRetorno.ToString();
        }

        /// <summary>
        /// One cobr per row of xTab_Cobr, each with a fat block; fat includes vDesc only when it is
        /// positive. A null xTab_Dup gives cobr without dup children. Otherwise every dup row is
        /// written under each cobr, with no key linking them.
        /// </summary>
        public static string RetornaCobDup(DataTable xTab_Cobr, DataTable xTab_Dup)
        {
            string xRetorno = string.Empty;
            if (xTab_Cobr == null)
            {
                return xRetorno;
            }
            if (xTab_Cobr.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xCobrRetorno = new StringBuilder();


            foreach (DataRow drCobr in xTab_Cobr.Rows)
            {
                //Informações de Cobrança
                xCobrRetorno.Append("<cobr>");
                xCobrRetorno.Append("<fat>");
                xCobrRetorno.Append("<nFat>" + Converte.CString(drCobr["cobr_nfat"], 60) + "</nFat>");
                xCobrRetorno.Append("<vOrig>" + Converte.CString(drCobr["cobr_vorig"], 30) + "</vOrig>");
                if (Converte.CDecimal(drCobr["cobr_vdesc"], 2) > 0)
                    xCobrRetorno.Append("<vDesc>" + Converte.CString(drCobr["cobr_vdesc"], 30) + "</vDesc>");
                xCobrRetorno.Append("<vLiq>" + Converte.CString(drCobr["cobr_vliq"], 30) + "</vLiq>");
                xCobrRetorno.Append("</fat>");
                //Duplicatas
                if (xTab_Dup != null)
                {
                    // Each dup writes nDup, dVenc and vDup unconditionally, in table order.
                    foreach (DataRow drDup in xTab_Dup.Rows)
                    {
                        xCobrRetorno.Append("<dup>");
                        xCobrRetorno.Append("<nDup>" + Converte.CString(drDup["dup_ndup"], 60) + "</nDup>");
                        xCobrRetorno.Append("<dVenc>" + Converte.CString(drDup["dup_dvenc"], 30) + "</dVenc>");
                        xCobrRetorno.Append("<vDup>" + Converte.CString(drDup["dup_vdup"], 30) + "</vDup>");
                        xCobrRetorno.Append("</dup>");
                    }
                }
                xCobrRetorno.Append("</cobr>");
            }

            return xCobrRetorno.ToString();
        }

        /// <summary>
        /// One pag per row, with tPag formatted to two digits, so 3 becomes 03. card children come
        /// from xTabCard rows whose card_idpag equals the row's pag_idpag. xTabCard is enumerated
        /// without a null check, so it must be a table. A pag with no matching card rows has no
        /// card child.
        /// </summary>
        public static string RetornaPagCard(DataTable xTabPag, DataTable xTabCard)
        {
            string xRetorno = string.Empty;

            if (xTabPag == null)
            {
                return xRetorno;
            }

            if (xTabPag.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xPagCardRetorno = new StringBuilder();

            foreach (DataRow drPag in xTabPag.Rows)
            {
                xPagCardRetorno.Append("<pag>");
                xPagCardRetorno.Append("<tPag>" + (Converte.CInt(drPag["pag_tpag"])).ToString("00") + "</tPag>");
                xPagCardRetorno.Append("<vPag>" + Converte.CString(drPag["pag_vpag"], 60) + "</vPag>");
                
                Guid idPag = Converte.CGuidEmpty(drPag["pag_idpag"]);
                // xTabCard is scanned in full for each payment, so each card appears under every
                // pag whose id matches.
                foreach (DataRow drCard in xTabCard.Rows)
                {
                    if (idPag == Converte.CGuidEmpty(drCard["card_idpag"]))
                    {

                        xPagCardRetorno.Append("<card>");
                        xPagCardRetorno.Append("<CNPJ>" + Converte.CString(drCard["card_cnpj"], 14) + "</CNPJ>");
                        xPagCardRetorno.Append("<tBand>" + Converte.CString(drCard["card_tband"], 30) + "</tBand>");
                        xPagCardRetorno.Append("<cAut>" + Converte.CString(drCard["card_caut"], 20) + "</cAut>");
                        
                        xPagCardRetorno.Append("</card>");
                    }
                }

                xPagCardRetorno.Append("</pag>");
            }

            return xPagCardRetorno.ToString();
        }

        /// <summary>
        /// For each row, writes infAdic only when infAdFisco or infCpl is non-empty, and then only
        /// the non-empty ones. The | operator evaluates both tests.
        /// </summary>
        public static string RetornaInfAdic(DataTable xTab_InfAdic)
        {
            string xRetorno = string.Empty; ;
            if (xTab_InfAdic == null)
            {
                return xRetorno;
            }
            if (xTab_InfAdic.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xInfAdicRetorno = new StringBuilder();
            foreach (DataRow drInfAdic in xTab_InfAdic.Rows)
            {
                if (!string.IsNullOrEmpty(Converte.CString(drInfAdic["infadic_infadfisco"], 2000)) | !string.IsNullOrEmpty(Converte.CString(drInfAdic["infadic_infcpl"], 5000)))
                {
                    xInfAdicRetorno.Append("<infAdic>");
                    if (!string.IsNullOrEmpty(Converte.CString(drInfAdic["infadic_infadfisco"], 2000)))
                        xInfAdicRetorno.Append("<infAdFisco>" + Converte.CString(drInfAdic["infadic_infadfisco"], 2000) + "</infAdFisco>");
                    if (!string.IsNullOrEmpty(Converte.CString(drInfAdic["infadic_infcpl"], 5000)))
                        xInfAdicRetorno.Append("<infCpl>" + Converte.CString(drInfAdic["infadic_infcpl"], 5000) + "</infCpl>");

                    xInfAdicRetorno.Append("</infAdic>");
                }
            }

            return xInfAdicRetorno.ToString();
        }

        /// <summary>
        /// xLocExporta is required, so rows without it are skipped. UFSaidaPais is written
        /// unconditionally once the row qualifies, and xLocDespacho only when it is non-empty.
        /// </summary>
        public static string RetornaExporta(DataTable xTabExporta)
        {
            string xRetorno = string.Empty; ;
            if (xTabExporta == null)
            {
                return xRetorno;
            }
            if (xTabExporta.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xExportaRetorno = new StringBuilder();
            foreach (DataRow drExp in xTabExporta.Rows)
            {
                if (!string.IsNullOrEmpty(Converte.CString(drExp["exp_xlocexporta"], 60)))
                {
                    xExportaRetorno.Append("<exporta>");
                    xExportaRetorno.Append("<UFSaidaPais>" + Converte.CString(drExp["exp_ufsaidapais"], 2) + "</UFSaidaPais>");
                    xExportaRetorno.Append("<xLocExporta>" + Converte.CString(drExp["exp_xlocexporta"], 60) + "</xLocExporta>");
                    if (!string.IsNullOrEmpty(Converte.CString(drExp["exp_xlocdespacho"], 60)))
                        xExportaRetorno.Append("<xLocDespacho>" + Converte.CString(drExp["exp_xlocdespacho"], 60) + "</xLocDespacho>");

                    xExportaRetorno.Append("</exporta>");
                }
            }

            return xExportaRetorno.ToString();

        }

        /// <summary>
        /// Writes compra when any of xNEmp, xPed or xCont is non-empty, and then includes each one
        /// that is. The entry test reads com_xnemp with length argument 60, while the inner test
        /// and the written value use 22.
        /// </summary>
        public static string RetornaCompra(DataTable xTabCompra)
        {
            string xRetorno = string.Empty;
            if (xTabCompra == null)
            {
                return xRetorno;
            }
            if (xTabCompra.Rows.Count <= 0)
            {
                return xRetorno;
            }

            StringBuilder xCompraRetorno = new StringBuilder();
            foreach (DataRow drCompra in xTabCompra.Rows)
            {
                if (!string.IsNullOrEmpty(Converte.CString(drCompra["com_xnemp"], 60)) || !string.IsNullOrEmpty(Converte.CString(drCompra["com_xped"], 60)) || !string.IsNullOrEmpty(Converte.CString(drCompra["com_xcont"], 60)))
                {
                    xCompraRetorno.Append("<compra>");
                    if (!string.IsNullOrEmpty(Converte.CString(drCompra["com_xnemp"], 22)))
                    {
                        xCompraRetorno.Append("<xNEmp>" + Converte.CString(drCompra["com_xnemp"], 22) + "</xNEmp>");
                    }
                    if (!string.IsNullOrEmpty(Converte.CString(drCompra["com_xped"], 60)))
                        xCompraRetorno.Append("<xPed>" + Converte.CString(drCompra["com_xped"], 60) + "</xPed>");

                    if (!string.IsNullOrEmpty(Converte.CString(drCompra["com_xcont"], 60)))
                        xCompraRetorno.Append("<xCont>" + Converte.CString(drCompra["com_xcont"], 60) + "</xCont>");

                    xCompraRetorno.Append("</compra>");
                }
            }

            return xCompraRetorno.ToString();
        }
    }

}
