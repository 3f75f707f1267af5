using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelriZo.Transmissor.Code.Config
{
    /// <summary>
    /// Aplica o tema às árvores (TreeView) dentro de um controle.
    /// </summary>
    public static class Arvore
    {
        /// <summary>
        /// Percorre a árvore visual de xControlRaiz e dá a cada TreeView o fundo da cor primária,
        /// a borda da secundária e o texto da cor de texto.
        /// </summary>
        public static void UpdateAllTreeView(DependencyObject xControlRaiz, System.Drawing.Color xPrimaria, System.Drawing.Color xSecundaria, System.Drawing.Color xTexto)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(xControlRaiz); i++)
            {
                DependencyObject xFilho = VisualTreeHelper.GetChild(xControlRaiz, i);
                TreeView xArvore = xFilho as TreeView;
                if (xArvore != null)
                {
                    xArvore.Background = new SolidColorBrush(Color.FromRgb(xPrimaria.R, xPrimaria.G, xPrimaria.B));
                    xArvore.BorderBrush = new SolidColorBrush(Color.FromRgb(xSecundaria.R, xSecundaria.G, xSecundaria.B));
                    xArvore.Foreground = new SolidColorBrush(Color.FromRgb(xTexto.R, xTexto.G, xTexto.B));
                }
                UpdateAllTreeView(xFilho, xPrimaria, xSecundaria, xTexto);
            }
        }
    }
}
