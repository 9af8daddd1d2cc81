/*
 * A user control that acts as a labelled share button. A click wired from its markup runs the
 * bound Command and then raises Click. When IsAnimationOn is set, the label sits dimmed at half
 * opacity and brightens while the mouse is over the control. The image and label values are
 * dependency properties, so markup can bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Boom3D.Controls
{
    /// <summary>
    /// Interaction logic for ShareButton.xaml
    /// </summary>
    public partial class ShareButton : UserControl
    {
        public ShareButton()
        {
            InitializeComponent();
            // IsAnimationOn is read in the Loaded handler because values set on the instance in
            // markup are applied after the constructor returns, so here it would still read its
            // default false.
            Loaded += ShareButton_Loaded;
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ShareButton), new PropertyMetadata(null));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public event RoutedEventHandler Click;

        private void ShareButton_Click(object sender, RoutedEventArgs e)
        {
            // The control itself is passed as the command parameter. The command runs before Click
            // subscribers, and each is skipped when it is null.
            Command?.Execute(this);
            // Click is raised with the original sender and routed args, not with this control as
            // sender.
            Click?.Invoke(sender, e);
        }

        public static readonly DependencyProperty IsAnimationOnProperty = DependencyProperty.Register(nameof(IsAnimationOn), typeof(bool), typeof(ShareButton), new PropertyMetadata(false));
        public bool IsAnimationOn
        {
            get { return (bool)GetValue(IsAnimationOnProperty); }
            set { SetValue(IsAnimationOnProperty, value); }
        }

        /// <summary>
        /// IsAnimationOn is checked only when the control loads. Changing it afterwards neither
        /// attaches nor removes the hover handlers, so the label keeps whichever behaviour it had
        /// at load.
        /// </summary>
        private void ShareButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsAnimationOn)
            {
                LabelTB.Opacity = 0.5;
                this.MouseEnter += ShareButton_MouseEnter;
                this.MouseLeave += ShareButton_MouseLeave;
            }
        }

        private void ShareButton_MouseLeave(object sender, MouseEventArgs e)
        {
            LabelTB.Opacity = 0.5;
        }

        private void ShareButton_MouseEnter(object sender, MouseEventArgs e)
        {
            LabelTB.Opacity = 1;
        }

        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(nameof(HoverImage), typeof(ImageSource), typeof(ShareButton));

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public static readonly DependencyProperty DefaultImageProperty = DependencyProperty.Register(nameof(DefaultImage), typeof(ImageSource), typeof(ShareButton));

        public ImageSource DefaultImage
        {
            get { return (ImageSource)GetValue(DefaultImageProperty); }
            set { SetValue(DefaultImageProperty, value); }
        }

        /// <summary>
        /// The default text is the literal "Label" until the markup supplies a value.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(ShareButton), new PropertyMetadata("Label"));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }
}
