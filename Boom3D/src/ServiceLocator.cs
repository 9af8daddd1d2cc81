/*
 * Exposes the icon set, RadioHelper and the feedback, audio and radio view models as instance
 * properties that resolve from ServiceProvider by type on every read, so nothing is cached here.
 * Whether repeated reads return the same object depends on the registration. RadioHelper is bound
 * with BindSingleton in MainModule, while FeedbackViewModel and AudioEffectViewModel are bound
 * with BindToSelf in ViewModelModule.
 */
using Boom3D.PlaylistApp;
using Boom3D.RadioApp;
using Foundation.Core;

namespace Boom3D
{
    #nullable enable
    public class ServiceLocator
    {
        static ServiceLocator() { }

        public IIconSet Icons => ServiceProvider.Get<IIconSet>();

        public FeedbackViewModel FeedbackViewModel => ServiceProvider.Get<FeedbackViewModel>();


        // Audio Tab
        public AudioEffectViewModel AudioEffectViewModel => ServiceProvider.Get<AudioEffectViewModel>();
        

        // Radio Tab
        public RadioHelper RadioHelper => ServiceProvider.Get<RadioHelper>();

        /// <summary>
        /// Each radio view model below is looked up the same way, with one Get call per property
        /// read.
        /// </summary>
        public LocalRadioViewModel LocalRadioViewModel => ServiceProvider.Get<LocalRadioViewModel>();
        public PopularRadioViewModel PopularRadioViewModel => ServiceProvider.Get<PopularRadioViewModel>();
        public ShowsOnAirRadioViewModel ShowsOnAirRadioViewModel => ServiceProvider.Get<ShowsOnAirRadioViewModel>();
        public SpecialSelectionRadioViewModel SpecialSelectionRadioViewModel => ServiceProvider.Get<SpecialSelectionRadioViewModel>();
        public SpotlightRadioViewModel SpotlightRadioViewModel => ServiceProvider.Get<SpotlightRadioViewModel>();
        public CountryRadioViewModel CountryRadioViewModel => ServiceProvider.Get<CountryRadioViewModel>();
        public MoodsRadioViewModel MoodsRadioViewModel => ServiceProvider.Get<MoodsRadioViewModel>();
        public MusicGenreRadioViewModel MusicGenreRadioViewModel => ServiceProvider.Get<MusicGenreRadioViewModel>();
        public TopicRadioViewModel TopicRadioViewModel => ServiceProvider.Get<TopicRadioViewModel>();
        public TagsRadioViewModel TagsRadioViewModel => ServiceProvider.Get<TagsRadioViewModel>();
    }
}
