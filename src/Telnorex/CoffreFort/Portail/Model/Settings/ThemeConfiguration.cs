/*
 * Colour settings bound from the Theme configuration section as plain strings; a key missing from
 * the section leaves its property null.
 */
namespace Telnorex.CoffreFort.Portail.Model.Settings
{
    public class ThemeConfiguration
    {
        public string PrimaryColor { get; set; }
        public string PrimaryLighten { get; set; }
        public string SecondaryColor { get; set; }
        public string SecondaryLighten { get; set; }
        public string TertiaryColor { get; set; }
        public string TextPrimaryColor { get; set; }
        public string PrimaryContrastText { get; set; }
        public string TextSecondaryColor { get; set; }
        public string SecondaryContrastText { get; set; }
        public string DividerColor { get; set; }
        public string BackgroundGrey { get; set; }
    }
}
