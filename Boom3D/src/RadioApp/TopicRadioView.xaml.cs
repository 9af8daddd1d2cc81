/*
 * Code-behind that registers itself as Instance. Each time the control loads, it fetches topics
 * into the shared view model, but only if the topic collection is still empty.
 * IsRadioProgressVisible stays true while the fetch runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for TopicRadioView.xaml
    /// </summary>
    public partial class TopicRadioView
    {
        public static TopicRadioView Instance;
        public TopicRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void InitAsync()
        {
            // The check is on TopicCollection, so once it holds items, later loads skip the fetch
            // entirely.
            if (TopicRadioViewModel.Instance.TopicCollection.Count <= 0)
            {
                // TopicRadios is emptied before the fetch, even though the gate checks a different
                // collection.
                TopicRadioViewModel.Instance.TopicRadios.Clear();
                TopicRadioViewModel.Instance.IsRadioProgressVisible = true;
                await TopicRadioViewModel.Instance.PopulateContainer(1);
                TopicRadioViewModel.Instance.IsRadioProgressVisible = false;
            }
        }

        private void TopicRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // InitAsync is async void, so this handler returns before the fetch finishes.
            InitAsync();
        }
    }

}
