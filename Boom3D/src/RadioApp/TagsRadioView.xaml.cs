/*
 * Code-behind that, when constructed, publishes itself as Instance and fills the shared tags view
 * model from the JSON in Tags.TagsContainer. Before each tag is added, dots in its searchName are
 * rewritten to slashes.
 */
using Boom3D.RadioApp;
using System;
using Newtonsoft.Json;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for TagsRadioView.xaml
    /// </summary>
    public partial class TagsRadioView
    {
        public static TagsRadioView Instance;
        public TagsRadioView()
        {
            InitializeComponent();
            Instance = this;
            Init();
        }

        private void Init()
        {
            dynamic jsonString = JsonConvert.DeserializeObject(Tags.TagsContainer);

            // Each tag added is the dynamic JSON object itself, after its searchName is edited in
            // place, for example "a.b" becomes "a/b".
            foreach (var tag in jsonString.tags)
            {
                string Title = tag.searchName;
                tag.searchName = Title.Replace(".", "/"); ;
                TagsRadioViewModel.Instance.tagsCollection.Add(tag);
            }
        }
    }
}
