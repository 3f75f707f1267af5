/*
 * Declares five WPF attached properties: four Brush values named BackgroundHover, BackgroundDown,
 * BackgroundFocus and BackgroundChecked, plus a BorderRadius CornerRadius. Each has the static Get
 * and Set pair WPF needs to resolve attached syntax in XAML. That lets any element set, for
 * example, ZenlenexControlExtender.BackgroundHover. The class only stores these values. Any
 * visible effect comes from styles or templates that read them.
 */
using System.Windows;

namespace TelriZo.Transmissor.Code {
    public class ZenlenexControlExtender {
        /// <summary>
        /// No metadata is supplied, so an unset Brush reads as null and changes trigger no layout
        /// or render invalidation.
        /// </summary>
        public static readonly DependencyProperty BackgroundHoverProperty = DependencyProperty.RegisterAttached("BackgroundHover", typeof(System.Windows.Media.Brush), typeof(ZenlenexControlExtender));
        /// <summary>
        /// The accessor names must be Get or Set plus the registered name, or XAML cannot find the
        /// attached property.
        /// </summary>
        public static System.Windows.Media.Brush GetBackgroundHover(DependencyObject obj) {
            return (System.Windows.Media.Brush)obj.GetValue(BackgroundHoverProperty);
        }
        public static void SetBackgroundHover(DependencyObject obj, System.Windows.Media.Brush value) {
            obj.SetValue(BackgroundHoverProperty, value);
        }
        public static readonly DependencyProperty BackgroundDownProperty = DependencyProperty.RegisterAttached("BackgroundDown", typeof(System.Windows.Media.Brush), typeof(ZenlenexControlExtender));
        public static System.Windows.Media.Brush GetBackgroundDown(DependencyObject obj) {
            return (System.Windows.Media.Brush)obj.GetValue(BackgroundDownProperty);
        }
        public static void SetBackgroundDown(DependencyObject obj, System.Windows.Media.Brush value) {
            obj.SetValue(BackgroundDownProperty, value);
        }
        public static readonly DependencyProperty BackgroundFocusProperty = DependencyProperty.RegisterAttached("BackgroundFocus", typeof(System.Windows.Media.Brush), typeof(ZenlenexControlExtender));
        public static System.Windows.Media.Brush GetBackgroundFocus(DependencyObject obj) {
            return (System.Windows.Media.Brush)obj.GetValue(BackgroundFocusProperty);
        }
        public static void SetBackgroundFocus(DependencyObject obj, System.Windows.Media.Brush value) {
            obj.SetValue(BackgroundFocusProperty, value);
        }
        public static readonly DependencyProperty BackgroundCheckedProperty = DependencyProperty.RegisterAttached("BackgroundChecked", typeof(System.Windows.Media.Brush), typeof(ZenlenexControlExtender));
        public static System.Windows.Media.Brush GetBackgroundChecked(DependencyObject obj) {
            return (System.Windows.Media.Brush)obj.GetValue(BackgroundCheckedProperty);
        }
        public static void SetBackgroundChecked(DependencyObject obj, System.Windows.Media.Brush value) {
            obj.SetValue(BackgroundCheckedProperty, value);
        }
        /// <summary>
        /// CornerRadius is a struct, so without explicit metadata the default is a zero radius on
        /// all corners and the cast in the getter never meets null.
        /// </summary>
        public static readonly DependencyProperty BorderRadiusProperty = DependencyProperty.RegisterAttached("BorderRadius", typeof(CornerRadius), typeof(ZenlenexControlExtender));
        public static CornerRadius GetBorderRadius(DependencyObject obj) {
            return (CornerRadius)obj.GetValue(BorderRadiusProperty);
        }
        public static void SetBorderRadius(DependencyObject obj, CornerRadius value) {
            obj.SetValue(BorderRadiusProperty, value);
        }
    }
}
