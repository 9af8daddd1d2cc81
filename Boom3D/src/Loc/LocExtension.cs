using System.Windows.Markup;

namespace Loc
{
    /// <summary>
    /// XAML lookup of a text in LocStrings.resx by its key, as in <c>{l:Loc Presets}</c>.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LocStrings.Get(Key);
        }
    }
}
