/*
 * Templated control showing an image in a border with hover highlighting. While the pointer is
 * over it the border takes HoverColor, and on leaving it goes back to the control's Background.
 * With no HoverColor set, the border is never touched. The image source and its Stretch mode are
 * exposed as dependency properties for the template to bind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Boom3D.Controls
{
    [TemplatePart(Name = ImagePartName, Type = typeof(Image))]
    [TemplatePart(Name = BorderPartName, Type = typeof(Border))]
    public class ImageButton : Control
    {
        const string ImagePartName = "PART_IMAGE";
        const string BorderPartName = "PART_BORDER";

        public static readonly DependencyProperty ImageUriProperty = DependencyProperty.Register(nameof(ImageUri), typeof(ImageSource), typeof(ImageButton));
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register(nameof(ImageStretch), typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.Uniform));
        public static readonly DependencyProperty HoverColorProperty = DependencyProperty.Register(nameof(HoverColor), typeof(Brush), typeof(ImageButton));

        private Image MainImage;
        private Border PartBorder;

        static ImageButton()
        {
            // Points the default style key at ImageButton so the theme style keyed to this type
            // supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            MainImage = this.GetTemplateChild(ImagePartName) as Image;
            PartBorder = this.GetTemplateChild(BorderPartName) as Border;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (HoverColor != null)
            {
                // A PART_BORDER is required in the template whenever HoverColor is set, because
                // PartBorder is used here without a null check.
                PartBorder.Background = HoverColor;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (HoverColor != null)
            {
                // Restores the control's Background, not whatever the border showed before the
                // pointer entered.
                PartBorder.Background = Background;
            }
        }

        public ImageSource ImageUri
        {
            get { return (ImageSource)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        public Stretch ImageStretch
        {
            get => (Stretch)GetValue(ImageStretchProperty);
            set => SetValue(ImageStretchProperty, value);
        }

        public Brush HoverColor
        {
            get
            {
                return (Brush)GetValue(HoverColorProperty);
            }
            set
            {
                SetValue(HoverColorProperty, value);
            }
        }
    }
}
