/*
 * Resources shared by all windows: the focus visual style, a dotted rectangle around the focused control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WPFToolkit.Utilities
{
    public static class CommonSettings
    {
        private static ResourceDictionary m_CommonResourceDictionary;

        /// <summary>
        /// Built on the first read, then returned as the same dictionary every time, so every
        /// window that uses it shares one style object.
        /// </summary>
        public static ResourceDictionary CommonResourceDictionary
        {
            get
            {
                if (m_CommonResourceDictionary == null)
                {
                    FrameworkElementFactory rectangle = new FrameworkElementFactory(typeof(Rectangle));
                    rectangle.SetValue(Shape.StrokeProperty, SystemColors.ControlTextBrush);
                    rectangle.SetValue(Shape.StrokeThicknessProperty, 1.0);
                    // With a thickness of 1, the dash array 1, 2 draws one pixel of stroke
                    // followed by two pixels of gap. The rectangle uses the system text colour.
                    rectangle.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 1, 2 }));
                    Style focusVisual = new Style();
                    focusVisual.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate { VisualTree = rectangle }));
                    m_CommonResourceDictionary = new ResourceDictionary();
                    // Keyed by FocusVisualStyleKey, this style becomes the focus visual for
                    // controls that take their default focus style from this dictionary.
                    m_CommonResourceDictionary[SystemParameters.FocusVisualStyleKey] = focusVisual;
                }
                return m_CommonResourceDictionary;
            }
        }
    }
}
