using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenlenex_Framework.WPF.Toolkit
{
    /// <summary>
    /// Rótulo com imagem: o conteúdo ao lado de uma imagem (Imagem) sobre o fundo BackgroundImagem.
    /// </summary>
    public class ImageLabelPersonalizada : ContentControl
    {
        public static readonly DependencyProperty ImagemProperty = DependencyProperty.Register("Imagem", typeof(ImageSource), typeof(ImageLabelPersonalizada));
        public static readonly DependencyProperty BackgroundImagemProperty = DependencyProperty.Register("BackgroundImagem", typeof(Brush), typeof(ImageLabelPersonalizada));

        public ImageSource Imagem
        {
            get { return (ImageSource)GetValue(ImagemProperty); }
            set { SetValue(ImagemProperty, value); }
        }

        public Brush BackgroundImagem
        {
            get { return (Brush)GetValue(BackgroundImagemProperty); }
            set { SetValue(BackgroundImagemProperty, value); }
        }
    }
}
