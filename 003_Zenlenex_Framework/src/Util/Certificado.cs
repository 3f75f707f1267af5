using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Localiza e instala certificados digitais no repositório Pessoal (My) do usuário atual.
    /// </summary>
    public class Certificado
    {
        /// <summary>
        /// Procura pelo nome do assunto (ou parte dele, como o CNPJ), pela impressão digital ou
        /// pelo número de série. Devolve null quando nenhum certificado confere.
        /// </summary>
        public X509Certificate2 RetornarCertificado(string xCertificado)
        {
            if (string.IsNullOrWhiteSpace(xCertificado))
                return null;
            X509Store lStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                lStore.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return lStore.Certificates.Cast<X509Certificate2>().FirstOrDefault(c =>
                    c.Subject.IndexOf(xCertificado, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    string.Equals(c.Thumbprint, xCertificado, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(c.SerialNumber, xCertificado, StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return null;
            }
            finally
            {
                lStore.Close();
            }
        }

        public void InstalarCertificado(string xArquivo, string xSenha)
        {
            X509Certificate2 lCert = new X509Certificate2(xArquivo, xSenha, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);
            X509Store lStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            lStore.Open(OpenFlags.ReadWrite);
            lStore.Add(lCert);
            lStore.Close();
        }
    }

    public static class CertUtils
    {
        /// <summary>
        /// Data de vencimento (NotAfter) do certificado.
        /// </summary>
        public static DateTime RetornaDVencCertificado(X509Certificate2 xCertificado)
        {
            return xCertificado.NotAfter;
        }
    }
}
