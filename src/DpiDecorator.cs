/*
 * Undoes system DPI scaling for its child: once loaded, it sets its layout transform to the
 * inverse of the window's device transform, so content is laid out in device pixels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CFEthNetworkUiWpf
{
    public class DpiDecorator : Decorator
    {
        public DpiDecorator()
        {
            this.Loaded += (s, e) =>
            {
                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // At 150% scaling M11 is 1.5, so content shrinks to about 0.667 of its size.
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    dpiTransform.Freeze();
                }
                this.LayoutTransform = dpiTransform;
            };
        }
    }
}
