// Stand-in for WpfAnimatedGif.ImageBehavior of the WpfAnimatedGif library, which no registry
// serves: it shows the image's first frame and does not animate.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    /// <summary>
    /// Attached source for an Image. The image shows the source's first frame; the controller
    /// only exists while a source is set.
    /// </summary>
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty = DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior),
            new PropertyMetadata(null, OnAnimatedSourceChanged));

        internal static readonly DependencyProperty AnimationControllerProperty = DependencyProperty.RegisterAttached("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));

        public static ImageSource GetAnimatedSource(Image image)
        {
            return (ImageSource)image.GetValue(AnimatedSourceProperty);
        }

        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.SetValue(AnimatedSourceProperty, value);
        }

        public static ImageAnimationController GetAnimationController(Image image)
        {
            return (ImageAnimationController)image.GetValue(AnimationControllerProperty);
        }

        private static void OnAnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)d;
            GetAnimationController(image)?.Dispose();
            image.Source = (ImageSource)e.NewValue;
            image.SetValue(AnimationControllerProperty, e.NewValue == null ? null : new ImageAnimationController(image));
        }
    }

    /// <summary>
    /// Controller of the image's animation. With the first frame only, Play has nothing to run;
    /// Dispose detaches the controller from its image.
    /// </summary>
    public class ImageAnimationController : IDisposable
    {
        private Image _image;

        internal ImageAnimationController(Image image)
        {
            _image = image;
        }

        public void Play()
        {
        }

        public void Dispose()
        {
            _image?.ClearValue(ImageBehavior.AnimationControllerProperty);
            _image = null;
        }
    }
}
