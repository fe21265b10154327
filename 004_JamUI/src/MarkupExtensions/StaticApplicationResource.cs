/*
 * Markup extension that looks a key up in the current application's resources when XAML is parsed,
 * giving null for a null key or a key no resource matches.
 */
namespace Jam.UI.MarkupExtensions
{
    using System;
    using System.Windows;
    using System.Windows.Markup;
    
    [MarkupExtensionReturnType(typeof(object))]
    public class StaticApplicationResource : MarkupExtension
    {
        public StaticApplicationResource(object pResourceKey)
        {
            ResourceKey = pResourceKey;
        }

        /// <summary>
        /// Maps the positional XAML argument to this property.
        /// </summary>
        [ConstructorArgument("pResourceKey")]
        public object ResourceKey { get; set; }

        public override object ProvideValue(IServiceProvider pServiceProvider)
        {
            if (ResourceKey == null)
            {
                return null;
            }

            return Application.Current.TryFindResource(ResourceKey);
        }
    }
}
