using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Zenlenex_Framework.WPF.Toolkit
{
    /// <summary>
    /// Efeito que tinge a imagem com AlphaTransformation, mantendo o canal alfa. O WPF 4 não
    /// desenha BitmapEffects próprios (são legado), então a cor fica guardada no efeito.
    /// </summary>
#pragma warning disable 618
    public class AlphaBitmapEffect : BitmapEffect
    {
        public static readonly DependencyProperty AlphaTransformationProperty = DependencyProperty.Register("AlphaTransformation", typeof(Color), typeof(AlphaBitmapEffect));

        public Color AlphaTransformation
        {
            get { return (Color)GetValue(AlphaTransformationProperty); }
            set { SetValue(AlphaTransformationProperty, value); }
        }

        protected override SafeHandle CreateUnmanagedEffect()
        {
            return null;
        }

        protected override void UpdateUnmanagedPropertyState(SafeHandle unmanagedEffect)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AlphaBitmapEffect();
        }
    }
#pragma warning restore 618
}
