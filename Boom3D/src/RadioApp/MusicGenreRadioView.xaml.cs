using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for MusicGenreRadioView.xaml
    /// </summary>
    public partial class MusicGenreRadioView : Page
    {
        /// <summary>
        /// Holds the last page constructed; a second page would replace the first here.
        /// </summary>
        public static MusicGenreRadioView Instance = null;

        public MusicGenreRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Captures the saved genre index, clears both genre collections, shows progress and awaits
        /// PopulateContainer with the Popular category. It then restores the captured index,
        /// raising -1 to 0. For example, a saved 4 is put back as 4, and a saved -1 ends as 0.
        /// </summary>
        private async void Init ()
        {
            int temp =  Foundation.Core.Settings.Default.Playlist.MusicGenreSelectedIndex;

            MusicGenreRadioViewModel.Instance.GenreCollection.Clear();
            MusicGenreRadioViewModel.Instance.GenreRadios.Clear();
            MusicGenreRadioViewModel.Instance.IsRadioProgressVisible = true;
            await MusicGenreRadioViewModel.Instance.PopulateContainer(RadioCategory.Popular);
            Foundation.Core.Settings.Default.Playlist.MusicGenreSelectedIndex = temp;

            if (Foundation.Core.Settings.Default.Playlist.MusicGenreSelectedIndex == -1)
            {
                Foundation.Core.Settings.Default.Playlist.MusicGenreSelectedIndex = 0;
            }
        }

        private void MusicGenreRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}
