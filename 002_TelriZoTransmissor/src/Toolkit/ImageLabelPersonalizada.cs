/*
 * Adds one dependency property to ContentControl so that a template or style can bind the brush
 * behind the image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenlenex_Framework.WPF.Toolkit
{
    /// <summary>
    /// Rótulo com imagem; BackgroundImagem é o fundo da imagem.
    /// </summary>
    public class ImageLabelPersonalizada : ContentControl
    {
        /// <summary>
        /// It is registered without metadata, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty BackgroundImagemProperty = DependencyProperty.Register("BackgroundImagem", typeof(Brush), typeof(ImageLabelPersonalizada));

        public Brush BackgroundImagem
        {
            get { return (Brush)GetValue(BackgroundImagemProperty); }
            set { SetValue(BackgroundImagemProperty, value); }
        }
    }
}
