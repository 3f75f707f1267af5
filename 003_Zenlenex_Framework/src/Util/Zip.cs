/*
 * Compresses and decompresses byte arrays in GZip format entirely in memory, and each method
 * undoes the other.
 */
using System.IO;
using System.IO.Compression;

namespace Zenlenex_Framework.Util
{
    /// <summary>
    /// Compactação GZip dos conteúdos trocados com os web services.
    /// </summary>
    public static class Zip
    {
        public static byte[] ComprimirArquivo(byte[] xConteudo)
        {
            using (MemoryStream lSaida = new MemoryStream())
            {
                // Disposing the GZipStream writes the last block and the GZip trailer and also
                // closes lSaida; ToArray still works on a closed MemoryStream, so the read must
                // come after this line.
                using (GZipStream lGzip = new GZipStream(lSaida, CompressionMode.Compress))
                    lGzip.Write(xConteudo, 0, xConteudo.Length);
                return lSaida.ToArray();
            }
        }

        public static byte[] DescomprimirArquivo(byte[] xConteudo)
        {
            using (GZipStream lGzip = new GZipStream(new MemoryStream(xConteudo), CompressionMode.Decompress))
            using (MemoryStream lSaida = new MemoryStream())
            {
                lGzip.CopyTo(lSaida);
                return lSaida.ToArray();
            }
        }
    }
}
