// Stand-in for the platform's server, continued: the saved themes (the seed's Themes: name, colours,
// gradient colours, style sheet, brush mappings) that the theme handlers, the splash screen and the host pages read.
using System;
using System.Linq;
using System.Xml.Linq;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static XElement FindTheme(string name)
        {
            return Seed.Element("Themes").Elements("Theme").FirstOrDefault(t => string.Equals((string)t.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        internal static ThemeNameAndId[] ThemeNames()
        {
            return Seed.Element("Themes").Elements("Theme").Select(t => new ThemeNameAndId { Id = (string)t.Attribute("id"), Name = (string)t.Attribute("name"), LastModifiedOn = (DateTime)t.Attribute("modified") }).ToArray();
        }

        internal static ThemeData ThemeData(string name)
        {
            var theme = FindTheme(name);
            if (theme == null) throw Fault(30040, "No theme is named " + name);
            return new ThemeData
            {
                Timestamp = (DateTime)theme.Attribute("modified"),
                Colors = theme.Elements("Color").Select(c => new ThemeColor { Name = (string)c.Attribute("name"), Color = (string)c.Attribute("value") }).ToArray(),
                Gradients = new ThemeGradient[0], Fonts = new ThemeFont[0], Images = new ThemeImage[0], Defaults = new ThemeDefault[0],
                Brushes = theme.Elements("Brush").Select(b => new ThemeBrush { Category = (string)b.Attribute("category"), Control = (string)b.Attribute("control"), Property = (string)b.Attribute("property"), Color = (string)b.Attribute("color") }).ToArray()
            };
        }

        /// <summary>The theme's gradient colours and style sheet, or null for an unknown theme.</summary>
        internal static ThemeCss ThemeCss(string name)
        {
            var theme = FindTheme(name);
            return theme == null ? null : new ThemeCss { StartColor = (string)theme.Attribute("StartColor"), StopColor = (string)theme.Attribute("StopColor"), Css = (string)theme.Attribute("css") };
        }

        /// <summary>The splash screen: the theme's name on its gradient.</summary>
        internal static string SplashScreen(string name)
        {
            var css = ThemeCss(name);
            if (css == null) return null;
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            return new XElement(xaml + "Grid",
                new XElement(xaml + "Grid.Background", new XElement(xaml + "LinearGradientBrush",
                    new XElement(xaml + "GradientStop", new XAttribute("Color", css.StartColor), new XAttribute("Offset", 0)),
                    new XElement(xaml + "GradientStop", new XAttribute("Color", css.StopColor), new XAttribute("Offset", 1)))),
                new XElement(xaml + "TextBlock", new XAttribute("Text", (string)FindTheme(name).Attribute("name")))).ToString();
        }

        internal static string ThemeTimestamp(string name)
        {
            var theme = FindTheme(name);
            if (theme == null) throw Fault(30040, "No theme is named " + name);
            return ((DateTime)theme.Attribute("modified")).Ticks.ToString();
        }

        internal static BasicSetupInfo BasicSetupInfo()
        {
            var info = new BasicSetupInfo();
            Fill(info, Seed.Element("BasicSetupInfo"));
            return info;
        }
    }
}
