/*
 * Fetches the colour palette for the configured domain and store from the server and stores it in
 * cCorZenlenex for the Loaded handlers. It then applies the palette to a root control: background,
 * foreground, and a ForeGroundAutomatico brush in the root's resources. It also recolours a
 * gradient Border found by walking up past single-child parents. The colours are passed on as
 * opaque System.Drawing values to UpdateAllTreeView. Every step sits in try blocks, so a failed
 * query or an unexpected visual tree leaves the control partly coloured rather than throwing to
 * the caller.
 */
using Zenlenex_Framework.WPF.Toolkit;
using System;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using static TelriZo.Transmissor.Code.Config.Arvore;

namespace TelriZo.Transmissor.Code
{
    public partial class Configuracoes
    {
        public partial class Cor_Transmissor
        {
            /// <summary>
            /// Read by every Loaded handler in Cor_Transmissor; null until a query first returns,
            /// and reassigned whenever InicializarCores reaches the query.
            /// </summary>
            public static clCores cCorZenlenex { get; set; }

            public static void InicializarCores(Control xControlRaiz, clCores xPadrao = null)
            {
                try
                {
                    // Queried on every call, so each window that runs this reloads the palette. If
                    // the query throws, the previous palette stays; if it returns null, the next
                    // line throws and the outer catch ends the method with nothing applied.
                    cCorZenlenex = Code.ClientServer.ComServidor.Consultas.ConsultarCorZenlenex(Configuracoes.Dominio, Code.Configuracoes.IdLoja);
                    // Alpha is forced to 255, so any transparency in the server colours is
                    // dropped; only R, G and B carry into these values.
                    System.Drawing.Color xorgPrimaria = System.Drawing.Color.FromArgb(255, cCorZenlenex.Primaria.R, cCorZenlenex.Primaria.G, cCorZenlenex.Primaria.B);
                    System.Drawing.Color xorgSecundaria = System.Drawing.Color.FromArgb(255, cCorZenlenex.Secundaria.R, cCorZenlenex.Secundaria.G, cCorZenlenex.Secundaria.B);
                    System.Drawing.Color xorgTexto = System.Drawing.Color.FromArgb(255, cCorZenlenex.Texto.R, cCorZenlenex.Texto.G, cCorZenlenex.Texto.B);

                    // Same vertical gradient as Border_Loaded: top to bottom, with stops at
                    // TomPrimario and TomSecundario.
                    if (cCorZenlenex.IsLinear)
                    {
                        LinearGradientBrush xBackground = new LinearGradientBrush();
                        xBackground.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                        xBackground.StartPoint = new Point(0.5, 0);
                        xBackground.EndPoint = new Point(0.5, 1);
                        xBackground.GradientStops.Add(new GradientStop(cCorZenlenex.Primaria, cCorZenlenex.TomPrimario));
                        xBackground.GradientStops.Add(new GradientStop(cCorZenlenex.Secundaria, cCorZenlenex.TomSecundario));
                        xControlRaiz.Background = xBackground;
                    }
                    else
                    {
                        xControlRaiz.Background = new SolidColorBrush(cCorZenlenex.Primaria);
                    }

                    DependencyObject xContainer;
                    try
                    {
                        // The walk looks only at the root's parent and grandparent. When the
                        // parent has one child, the container is the parent, or the grandparent if
                        // that also has one child. With the grandparent as container, its single
                        // child is the parent, so the recolour applies only if that parent is a
                        // Border. With the parent as container, its first child is the root
                        // itself, so the Border cast throws and the catch below takes over.
                        Object xPar1 = VisualTreeHelper.GetParent(xControlRaiz);
                        if (VisualTreeHelper.GetChildrenCount((DependencyObject)xPar1) == 1)
                        {
                            Object xPar2 = VisualTreeHelper.GetParent((DependencyObject)xPar1);
                            xContainer = (DependencyObject)xPar1;
                            // Foreground is set before the Border lookup, so it survives a failed
                            // cast further on.
                            xControlRaiz.Foreground = new SolidColorBrush(Color.FromRgb(xorgTexto.R, xorgTexto.G, xorgTexto.B));

                            if (VisualTreeHelper.GetChildrenCount((DependencyObject)xPar2) == 1)
                            {
                                xContainer = (DependencyObject)xPar2;
                            }

                            if (VisualTreeHelper.GetChildrenCount((DependencyObject)xContainer) > 0)
                            {
                                Border xBorde = (Border)VisualTreeHelper.GetChild(xContainer, 0);


                                if (xBorde != null)
                                {
                                    LinearGradientBrush xBackground = (LinearGradientBrush)xBorde.Background;
                                    if (xBackground != null)
                                    {
                                        // This branch keys on IsLinear, whereas
                                        // ButtonPersonalizado_Loaded keys on IsLinearAcao: a
                                        // gradient palette puts the Acao colours on the Border,
                                        // and a solid palette puts the main ones.
                                        if (!cCorZenlenex.IsLinear)
                                        {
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
                        }
                        else
                        {
                            xContainer = (DependencyObject)xPar1;
                            xControlRaiz.Foreground = new SolidColorBrush(Color.FromRgb(xorgTexto.R, xorgTexto.G, xorgTexto.B));
                        }

                        // Reached only when the walk finished without an exception; the catch
                        // below repeats the foreground and resource steps for the other case.
                        Fill_Resources(xControlRaiz, xorgTexto);
                    }
                    catch
                    {
                        // Any failure in the walk, such as a missing parent or a non-Border first
                        // child, still gives the root the text colour as its foreground and in its
                        // resources.
                        xControlRaiz.Foreground = new SolidColorBrush(Color.FromRgb(xorgTexto.R, xorgTexto.G, xorgTexto.B));
                        Fill_Resources(xControlRaiz, xorgTexto);
                    }

                    // Runs after either path of the walk; an exception from it falls to the outer
                    // catch.
                    UpdateAllTreeView(xControlRaiz, xorgPrimaria, xorgSecundaria, xorgTexto);
                }
                catch
                {
                }

            }

            /// <summary>
            /// Stores the text colour as a brush under the key ForeGroundAutomatico in the root's
            /// Resources, replacing any earlier entry, so resource lookups from elements under the
            /// root find it.
            /// </summary>
            private static void Fill_Resources(Control xControlRaiz, System.Drawing.Color xorgTexto)
            {
                try
                {
                    xControlRaiz.Resources["ForeGroundAutomatico"] = (new SolidColorBrush(Color.FromRgb(xorgTexto.R, xorgTexto.G, xorgTexto.B)));
                }
                catch
                { }
            }
        }
    }
}
