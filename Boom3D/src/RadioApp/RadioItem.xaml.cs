/*
 * User control for one radio entry that exposes the entry's content and its display layout as
 * dependency properties, so XAML can set or bind them. The constructor gives the control a fresh
 * RadioItemViewModel as its DataContext.
 */
using Foundation.Core;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for RadioItem.xaml
    /// </summary>
    public partial class RadioItem : UserControl
    {
        /// <summary>
        /// Because this is static, it refers only to the view model of the most recently
        /// constructed RadioItem. Every item still keeps its own instance as DataContext.
        /// </summary>
        internal static RadioItemViewModel RadioItemVM;

        public RadioItem()
        {
            InitializeComponent();

            RadioItemVM = new RadioItemViewModel();
            this.DataContext = RadioItemVM;
        }

        public static readonly DependencyProperty RadioItemContentProperty =
                        DependencyProperty.Register("RadioItemContent", typeof(RadioContent), typeof(RadioItem), new PropertyMetadata(null));


        public RadioContent RadioItemContent
        {
            get { return (RadioContent)GetValue(RadioItemContentProperty); }
            set { SetValue(RadioItemContentProperty, value); }
        }


        /// <summary>
        /// When no value is set, this uses RadioDisplayType.FullWidth.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty =
                        DependencyProperty.Register("DisplayType", typeof(RadioDisplayType), typeof(RadioItem), new PropertyMetadata(RadioDisplayType.FullWidth));

        public RadioDisplayType DisplayType
        {
            get { return (RadioDisplayType)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        }
    }
}
