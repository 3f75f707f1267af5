/*
 * Static Loaded handlers that colour WPF elements from the shared palette cCorZenlenex.
 * InicializarCores fills that palette from the server, so it must run before any of these handlers
 * fire. The handlers that read the palette outside a try block throw if it is still null. Borders
 * and custom labels get either a solid Primaria brush or a vertical two-stop gradient, and images
 * get an AlphaBitmapEffect built from a palette colour. ButtonPersonalizado_Loaded and
 * BotaoAcaoImage_Loaded climb past single-child ancestors to find the Border that forms a button
 * face, then either recolour its gradient or pick the image colour by whether that Border exists,
 * swallowing any failure.
 */
using Zenlenex_Framework.WPF.Toolkit;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelriZo.Transmissor.Code
{
    public partial class Configuracoes
    {
        public partial class Cor_Transmissor
        {
            /// <summary>
            /// In gradient mode the label's BackgroundImagem is left as it was; only solid mode
            /// overwrites it with Primaria. The cast requires the sender to be an
            /// ImageLabelPersonalizada.
            /// </summary>
            public static void ImageLabelPersonalizada_Loaded(Object sender, EventArgs e)
            {
                if (!cCorZenlenex.IsLinear)
                {
                    ((ImageLabelPersonalizada)sender).BackgroundImagem = new SolidColorBrush(cCorZenlenex.Primaria);
                }
            }

            /// <summary>
            /// Builds the same brush that InicializarCores puts on the root control, so a Border
            /// coloured here matches the window behind it.
            /// </summary>
            public static void Border_Loaded(Object sender, EventArgs e)
            {
                if (!cCorZenlenex.IsLinear)
                {
                    ((Border)sender).Background = new SolidColorBrush(cCorZenlenex.Primaria);
                }
                else
                {
                    // StartPoint (0.5, 0) to EndPoint (0.5, 1) in bounding-box units runs the
                    // gradient straight down the middle, from top edge to bottom edge, whatever
                    // the Border's size.
                    LinearGradientBrush xBackground = new LinearGradientBrush();
                    xBackground.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                    xBackground.StartPoint = new Point(0.5, 0);
                    xBackground.EndPoint = new Point(0.5, 1);
                    // TomPrimario and TomSecundario are stop offsets within 0–1. For example, 0
                    // and 1 blend Primaria into Secundaria over the full height, while 0.3 and 0.7
                    // leave solid bands above 30% and below 70%.
                    xBackground.GradientStops.Add(new GradientStop(cCorZenlenex.Primaria, cCorZenlenex.TomPrimario));
                    xBackground.GradientStops.Add(new GradientStop(cCorZenlenex.Secundaria, cCorZenlenex.TomSecundario));
                    ((Border)sender).Background = xBackground;
                }
            }

            /// <summary>
            /// Recolours the gradient of the Border that is the first child of the ancestor reached
            /// by the walk below. It uses the main palette, or the Acao palette when IsLinearAcao
            /// is set.
            /// </summary>
            public static void ButtonPersonalizado_Loaded(Object sender, EventArgs e)
            {
                try
                {
                    // Starting at the sender's parent, the walk climbs one level at a time while
                    // the current ancestor has exactly one child, at most two extra levels.
                    // Example: sender → P1 (1 child) → P2 (2 children) stops at P2, so P2's first
                    // child must be the Border.
                    Object xParent = VisualTreeHelper.GetParent((DependencyObject)sender);
                    int xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    if (xCount == 1)
                    {
                        xParent = VisualTreeHelper.GetParent((DependencyObject)xParent);
                        xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    }

                    if (xCount == 1)
                    {
                        xParent = VisualTreeHelper.GetParent((DependencyObject)xParent);
                        xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    }

                    // Hard cast: if the first child is not a Border, or its Background is not a
                    // LinearGradientBrush, the cast throws and the empty catch leaves the button
                    // unchanged.
                    Border xImg = (Border)VisualTreeHelper.GetChild((DependencyObject)xParent, 0);
                    if (xImg != null)
                    {
                        LinearGradientBrush xBackground = (LinearGradientBrush)xImg.Background;
                        if (xBackground != null)
                        {
                            if (!cCorZenlenex.IsLinearAcao)
                            {
                                // Index assignment replaces existing stops, so the brush must
                                // already hold at least two; with fewer, the indexer throws and
                                // the catch swallows it.
                                xBackground.GradientStops[0] = new GradientStop(cCorZenlenex.Primaria, cCorZenlenex.TomPrimario);
                                xBackground.GradientStops[0].Color = cCorZenlenex.Primaria;
                                xBackground.GradientStops[0].Offset = cCorZenlenex.TomPrimario;

                                xBackground.GradientStops[1] = new GradientStop(cCorZenlenex.Secundaria, cCorZenlenex.TomSecundario);
                                xBackground.GradientStops[1].Color = cCorZenlenex.Secundaria;
                                xBackground.GradientStops[1].Offset = cCorZenlenex.TomSecundario;
                            }
                            else
                            {
                                xBackground.GradientStops[0] = new GradientStop(cCorZenlenex.PrimariaAcao, cCorZenlenex.TomPrimarioAcao);
                                xBackground.GradientStops[0].Color = cCorZenlenex.PrimariaAcao;
                                xBackground.GradientStops[0].Offset = cCorZenlenex.TomPrimarioAcao;

                                xBackground.GradientStops[1] = new GradientStop(cCorZenlenex.SecundariaAcao, cCorZenlenex.TomSecundarioAcao);
                                xBackground.GradientStops[1].Color = cCorZenlenex.SecundariaAcao;
                                xBackground.GradientStops[1].Offset = cCorZenlenex.TomSecundarioAcao;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            /// <summary>
            /// Needs cCorZenlenex to be set, and uses Primaria regardless of the gradient flags.
            /// </summary>
            public static void ImagePrimaria_Loaded(Object sender, EventArgs e)
            {
                AlphaBitmapEffect xAlphaBitmapEffect = new AlphaBitmapEffect();
                xAlphaBitmapEffect.AlphaTransformation = cCorZenlenex.Primaria;
                ((Image)sender).BitmapEffect = xAlphaBitmapEffect;
            }
            /// <summary>
            /// Same as ImagePrimaria_Loaded, but takes PrimariaAcao.
            /// </summary>
            public static void ImageAcao_Loaded(Object sender, EventArgs e)
            {
                AlphaBitmapEffect xAlphaBitmapEffect = new AlphaBitmapEffect();
                xAlphaBitmapEffect.AlphaTransformation = cCorZenlenex.PrimariaAcao;
                ((Image)sender).BitmapEffect = xAlphaBitmapEffect;
            }

            /// <summary>
            /// The only handler here that does not read the palette: the colour is fixed at
            /// Colors.Blue.
            /// </summary>
            public static void ImageEspecifica_Loaded(Object sender, EventArgs e)
            {
                AlphaBitmapEffect xAlphaBitmapEffect = new AlphaBitmapEffect();
                xAlphaBitmapEffect.AlphaTransformation = Colors.Blue;
                ((Image)sender).BitmapEffect = xAlphaBitmapEffect;
            }

            /// <summary>
            /// Uses the same parent walk as ButtonPersonalizado_Loaded. If a Border is found, the
            /// image sits on a coloured face and takes TextoAcao; otherwise it takes PrimariaAcao.
            /// If the first child is not a Border, the image takes PrimariaAcao as well.
            /// </summary>
            public static void BotaoAcaoImage_Loaded(Object sender, EventArgs e)
            {
                try
                {
                    Object xParent = VisualTreeHelper.GetParent((DependencyObject)sender);
                    int xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    if (xCount == 1)
                    {
                        xParent = VisualTreeHelper.GetParent((DependencyObject)xParent);
                        xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    }

                    if (xCount == 1)
                    {
                        xParent = VisualTreeHelper.GetParent((DependencyObject)xParent);
                        xCount = VisualTreeHelper.GetChildrenCount((DependencyObject)xParent);
                    }

                    // Unlike ButtonPersonalizado_Loaded this uses as, so a non-Border first child
                    // reaches the else branch instead of the catch.
                    Border xImg = VisualTreeHelper.GetChild((DependencyObject)xParent, 0) as Border;

                    if (xImg != null)
                    {
                        AlphaBitmapEffect xAlphaBitmapEffect = new AlphaBitmapEffect();
                        xAlphaBitmapEffect.AlphaTransformation = cCorZenlenex.TextoAcao;
                        ((Image)sender).BitmapEffect = xAlphaBitmapEffect;
                    }
                    else
                    {
                        AlphaBitmapEffect xAlphaBitmapEffect = new AlphaBitmapEffect();
                        xAlphaBitmapEffect.AlphaTransformation = cCorZenlenex.PrimariaAcao;
                        ((Image)sender).BitmapEffect = xAlphaBitmapEffect;
                    }
                }
                catch
                {
                }
            }



        }
    }
}
