/*
 * Builds XAML theme output for the web client by merging the fragment files listed in a themes.xml
 * under the web root with theme data from a theme service. GetTheme reads fragments in order into
 * per-category lists of key/element pairs, where a later entry with the same key replaces the
 * earlier element in place. It then lets service data override those entries, generates derived
 * brushes, font resources and TextBlock styles, and emits the lists in a fixed category order
 * behind a timestamp entry. GetThemeDefinition runs a similar merge but groups the entries under
 * one child element per category. The static namespaces, attribute names and font type table are
 * set once at type initialization and only read afterward.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;
using RenriZa.Code;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.Utilities.Data;
using System.Windows.Markup;

namespace RenriZa
{
    /// <summary>
    /// Throughout, Pair.First holds the key attribute and Pair.Second the element. Lookups compare
    /// only the key attribute's Value, so an unqualified Key and an x:Key with the same text count
    /// as the same entry.
    /// </summary>
    internal static class ThemeUtils
    {
        /// <summary>
        /// Folder name that PatchResourcePath places between the application path and the theme
        /// path when it builds resource URLs.
        /// </summary>
        public const String THEME_BASE_DIRECTORY = "SLUI";
        /// <summary>
        /// Attribute names read from themes.xml and alias files, and written unqualified on Font
        /// and Brush elements. Only the keys built by GetAttributeForKey use the x: namespace.
        /// </summary>
        private const String NAME_ATTRIBUTE = "Name";
        private const String KEY_ATTRIBUTE = "Key";
        private const String VALUE_ATTRIBUTE = "Value";
        private const String TYPE_ATTRIBUTE = "Type";
        private const String PATH_ATTRIBUTE = "Path";
        private const String IS_DEFAULT_ATTRIBUTE = "IsDefault";
        private const String DEPENDS_ON_ATTRIBUTE = "DependsOn";
        private const String USE_IN_DEFINITION_ATTRIBUTE = "UseInDefinition";
        private const String GENERATE_TEXT_BLOCK_ATTRIBUTE = "GenerateTextBlock";

        /// <summary>
        /// Theme-specific namespace. It is declared on definition output under the themes prefix,
        /// and fragment root attributes with this value are not copied.
        /// </summary>
        private static XNamespace DecisionsNamespace = XNamespace.Get("http://decisions.com/themes");
        /// <summary>
        /// RootNamespace is the WPF presentation namespace used for ResourceDictionary, brushes,
        /// Style and Setter. KeyNamespace is the XAML language namespace that holds x:Key.
        /// CoreNamespace maps System so that sys:String and sys:Double elements can hold plain
        /// values.
        /// </summary>
        private static XNamespace RootNamespace = XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        private static XNamespace KeyNamespace = XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml");
        private static XNamespace CoreNamespace = XNamespace.Get("clr-namespace:System;assembly=mscorlib");
        /// <summary>
        /// A fragment root attribute whose value equals one of these namespaces is not copied onto
        /// the output root. Any other root attribute, such as an extra xmlns prefix declaration, is
        /// copied.
        /// </summary>
        private static XNamespace[] IgnorableNamespaces =
    {
        XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
        XNamespace.Get("http://decisions.com/themes"),
        XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance")
    };
        /// <summary>
        /// ThemesNamespaceAttribute goes on the definition root. CoreNamespaceAttribute's name and
        /// value are written onto the dictionary when fonts exist, so generated sys: elements
        /// serialize with the sys prefix.
        /// </summary>
        private static XAttribute ThemesNamespaceAttribute = new XAttribute(XNamespace.Xmlns + "themes", DecisionsNamespace);
        private static XAttribute CoreNamespaceAttribute = new XAttribute(XNamespace.Xmlns + "sys", CoreNamespace);

        /// <summary>
        /// Lists the font attributes that GenerateFontElements turns into separate typed resources
        /// and that GenerateSettersForElement references through StaticResource. Each value is the
        /// local name of the sys element type, so FontSize becomes sys:Double and the rest become
        /// sys:String. Other attributes on a font element get no resource.
        /// </summary>
        private static SyncDictionary<String, String> KnownBaseFontAttributesTypes = new SyncDictionary<string, string>();
        private static Log logger = new Log(typeof(ThemeUtils));
        /// <summary>
        /// Fills the font attribute table once, before any member runs. The table is only read
        /// afterward.
        /// </summary>
        static ThemeUtils()
        {
            KnownBaseFontAttributesTypes.Add("FontFamily", "String");
            KnownBaseFontAttributesTypes.Add("FontSize", "Double");
            KnownBaseFontAttributesTypes.Add("FontWeight", "String");
            KnownBaseFontAttributesTypes.Add("FontStretch", "String");
            KnownBaseFontAttributesTypes.Add("FontStyle", "String");
        }

        /// <summary>
        /// Returns a new empty ResourceDictionary on every get, so each GetTheme call builds into
        /// its own root.
        /// </summary>
        private static XElement ResourceDictionaryElement
        {
            get
            {
                return new XElement(RootNamespace + "ResourceDictionary");
            }
        }
        /// <summary>
        /// During a request this is the parent folder of the file that the request URL maps to.
        /// Without an HttpContext it is the process working directory. themes.xml, fragment and
        /// alias paths in GetTheme and GetThemeDefinition are resolved against it.
        /// </summary>
        private static String WebPhysicalPath
        {
            get
            {
                if (HttpContext.Current != null)
                    return new DirectoryInfo(HttpContext.Current.Server.MapPath(HttpContext.Current.Request.Url.LocalPath)).Parent.FullName;
                else
                    return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Lists the themes that the service returns for the current user as Theme elements with
        /// Name, ModifiedDate and Id attributes. The theme whose name equals the user's or group's
        /// default is put first with AddFirst, and the others keep service order.
        /// </summary>
        public static XElement GetAvailableThemes()
        {
            XElement returnElement = new XElement("Themes");
            var themeNameIdList = new List<ThemeNameAndId>();

            var userContext = UserContextHolder.GetCurrentUserContext();
            var service = new ThemeServiceClient();
            var portalSettingsService = new DecisionsFramework.ServiceLayer.Services.Portal.PortalSettingsServiceClient();
            var currentDefault = portalSettingsService.GetDefaultThemeFromUserOrGroup(userContext);

            themeNameIdList.AddRange(service.GetThemeNameAndIds(userContext));

            foreach (var themeNameAndId in themeNameIdList)
            {
                XElement themeElement = new XElement("Theme");
                themeElement.SetAttributeValue(NAME_ATTRIBUTE, themeNameAndId.Name);
                themeElement.SetAttributeValue("ModifiedDate", themeNameAndId.LastModifiedOn);
                themeElement.SetAttributeValue("Id", themeNameAndId.Id);

                // Matches by name; when no default is set, currentDefault is null and no entry is
                // moved to the front.
                var isCurrentDefault = currentDefault != null && currentDefault == themeNameAndId.Name;

                if (!returnElement.Elements().Contains(themeElement))
                {
                    if (isCurrentDefault)
                        returnElement.AddFirst(themeElement);
                    else
                        returnElement.Add(themeElement);
                }

            }
            return returnElement;
        }

        /// <summary>
        /// Reads themes.xml from the web directory and returns the first theme marked IsDefault, or
        /// null when none is marked. A missing or malformed file surfaces as the exception from
        /// XElement.Load.
        /// </summary>
        public static Theme GetDefaultThemeFragments()
        {
            var path = Path.Combine(ThemeUtils.WebPhysicalPath, "themes.xml");

            var themes = ThemeUtils.GetThemes(path);

            return themes.FirstOrDefault(t => t.IsDefault);
        }

        /// <summary>
        /// Builds the full ResourceDictionary for themeName. A name found in themes.xml uses that
        /// file theme, with the default theme's fragments prepended when it is not the default. Any
        /// other name uses the default theme's files plus data loaded from the theme service under
        /// that name. The fixed emit order at the end decides where each category lands in the
        /// dictionary.
        /// </summary>
        public static XElement GetTheme(String themeName)
        {
            List<Pair> colors = new List<Pair>(1);
            List<Pair> gradients = new List<Pair>(1);
            List<Pair> brushes = new List<Pair>(1);
            List<Pair> fonts = new List<Pair>(1);
            List<Pair> baseFonts = new List<Pair>(1);
            List<Pair> resources = new List<Pair>(1);
            List<Pair> defaults = new List<Pair>(1);
            List<Pair> desktopDefaults = new List<Pair>(1);
            List<Pair> mobileDefaults = new List<Pair>(1);
            List<Pair> slateDefaults = new List<Pair>(1);
            List<Pair> fontResources = new List<Pair>(1);

            var userContext = UserContextHolder.GetCurrentUserContext();
            var service = new ThemeServiceClient();
            ThemeData dbTheme = null;
            var path = Path.Combine(ThemeUtils.WebPhysicalPath, "themes.xml");

            var themes = ThemeUtils.GetThemes(path);
            var theme = themes.FirstOrDefault(t => t.Name == themeName);
            if (theme != null)
            {
                // Later entries win when keys collide, so placing the default fragments first lets
                // every key the custom theme defines replace the default value, while keys it
                // omits keep the default. The Fragments list belongs to the Theme that GetThemes
                // just created for this call.
                if (!theme.IsDefault)
                {
                    // When using a custom theme insert the default theme at the beginning so in case the custom theme doesn't include all required resources we're not missing anything.
                    theme.Fragments.InsertRange(0, themes.FirstOrDefault(t => t.IsDefault).Fragments);
                }
            }
            else
            {
                // The name is treated as a service-stored theme layered over the default files. A
                // failed lookup is swallowed and leaves dbTheme null, so the caller gets the plain
                // default theme.
                theme = themes.FirstOrDefault(t => t.IsDefault);
                try
                {
                    dbTheme = service.GetThemeDataByName(userContext, themeName);
                }
                catch(Exception)
                {
                    dbTheme = null;
                }
            }
            
                     

            XElement element = ResourceDictionaryElement;

            ThemeDeviceProfile desktopDefaultProfile = null;
            // Points at desktopDefaults, so the desktop profile values go into the same list that
            // DesktopDefaults fragments fill, which is emitted last. The propagation step below
            // reads back from this list.
            List<Pair> deviceProfileElementList = desktopDefaults;

            // Tracks the newest change among the stored theme and every fragment file, and is sent
            // as the Timestamp resource. It stays null until a source supplies a value, so
            // GetValueOrDefault makes the first comparison against DateTime.MinValue.
            DateTime? latestFileTimestamp = null;

            if (dbTheme != null)
            {
                latestFileTimestamp = dbTheme.Timestamp;
                desktopDefaultProfile = dbTheme.DesktopDefaults;
            }

            // When themes.xml has no default theme and the name is not a file theme, theme is null
            // here and only stored data is used.
            if (theme != null)
            {

                foreach (var fragment in theme.Fragments)
                {
                    String filePath = String.Format("{0}/{1}", WebPhysicalPath, fragment.Path);

                    // First get the most recent file modification datetime
                    var currFileModification = File.GetLastWriteTimeUtc(filePath);
                    // Example: a stored timestamp of 10:00 and a fragment written at 11:00 raise
                    // the value to 11:00, while an older fragment leaves it unchanged. File times
                    // are read as UTC and compared as they are with the stored value.
                    if (currFileModification > latestFileTimestamp.GetValueOrDefault())
                    {
                        latestFileTimestamp = File.GetLastWriteTimeUtc(filePath);
                    }

                    // A fragment file that is listed but missing makes XElement.Load throw, which
                    // fails the whole call.
                    XElement source = XElement.Load(filePath);

                    // Each fragment type matches at most one of these checks. Types without a
                    // list, such as Aliases, are skipped here and handled after the brushes are
                    // built.
                    List<Pair> elementList = null;
                    if (fragment.Type == FragmentType.Colors)
                        elementList = colors;
                    if (fragment.Type == FragmentType.Gradients)
                        elementList = gradients;
                    if (fragment.Type == FragmentType.Brushes)
                        elementList = brushes;
                    if (fragment.Type == FragmentType.Fonts)
                        elementList = fonts;
                    if (fragment.Type == FragmentType.BaseFonts)
                        elementList = baseFonts;
                    if (fragment.Type == FragmentType.Resources)
                        elementList = resources;
                    if (fragment.Type == FragmentType.Defaults)
                        elementList = defaults;
                    if (fragment.Type == FragmentType.DesktopDefaults)
                        elementList = desktopDefaults;
                    if (fragment.Type == FragmentType.MobileDefaults)
                        elementList = mobileDefaults;
                    if (fragment.Type == FragmentType.SlateDefaults)
                        elementList = slateDefaults;

                    if (elementList == null)
                    {
                        continue;
                    }

                    // Copy additional attributes from file root (namespace declarations, etc..) to the target resource.
                    foreach (var attribute in source.Attributes().Where(a => !IgnorableNamespaces.Contains(a.Value)))
                    {
                        // Copies root attributes onto the shared dictionary root. A later fragment
                        // with the same attribute name overwrites the earlier value.
                        element.SetAttributeValue(attribute.Name, attribute.Value);
                    }
                    foreach (var sourceElement in GetKeyedElements(source))
                    {
                        // For the same key in the same category, the new element replaces the old
                        // one but keeps the first position. Order therefore follows first
                        // appearance, while the value follows the last fragment.
                        var existingElement = elementList.FirstOrDefault((item) => { return ((XAttribute)item.First).Value.Equals(((XAttribute)sourceElement.First).Value); });

                        // sys:String entries can carry a file: resource path. PatchResourcePath
                        // rewrites such a value into an absolute URL in place before the merge and
                        // leaves any other text unchanged.
                        var stringElementName = XName.Get("String", CoreNamespace.NamespaceName);
                        if (((XElement)sourceElement.Second).Name.Equals(stringElementName))
                        {
                            PatchResourcePath(theme, fragment.Path, (XElement)sourceElement.Second);
                        }

                        if (existingElement == null)
                            elementList.Add(sourceElement);
                        else
                            existingElement.Second = sourceElement.Second;


                    }
                }
            }

            // Service data is applied after all files, so it overrides file values with the same
            // key. Colors, images and defaults are appended when new. Gradients are stored in the
            // brushes list, not the gradients list. Fonts only replace keys that a file already
            // defined.
            if (dbTheme != null)
            {
                foreach (ThemeColor themeColor in dbTheme.Colors)
                {
                    var colorPair = colors.Where(pair => ((XAttribute)pair.First).Value == themeColor.Name).FirstOrDefault();
                    if (colorPair == null)
                    {
                        colorPair = new Pair()
                        {
                            First = GetAttributeForKey(themeColor.Name),
                            Second = GetElementForThemeColor(themeColor)
                        };

                        colors.Add(colorPair);
                    }
                    else
                    {
                        colorPair.Second = GetElementForThemeColor(themeColor);
                    }
                }

                // Goes into brushes because GetElementForThemeGradient returns a brush element,
                // either LinearGradientBrush or SolidColorBrush.
                foreach (ThemeGradient themeGradient in dbTheme.Gradients)
                {
                    var colorPair = brushes.Where(pair => ((XAttribute)pair.First).Value == themeGradient.Name).FirstOrDefault();
                    if (colorPair == null)
                    {
                        colorPair = new Pair()
                        {
                            First = GetAttributeForKey(themeGradient.Name),
                            Second = GetElementForThemeGradient(themeGradient)
                        };

                        brushes.Add(colorPair);
                    }
                    else
                    {
                        colorPair.Second = GetElementForThemeGradient(themeGradient);
                    }
                }

                // A stored font whose name matches no font key read from a file is ignored.
                foreach (ThemeFont themeFont in dbTheme.Fonts)
                {
                    var fontPair = fonts.Where(pair => ((XAttribute)pair.First).Value == themeFont.Name).FirstOrDefault();
                    if (fontPair != null)
                    {
                        fontPair.Second = GetElementForThemeFont(themeFont);
                    }
                }

                // Images and Defaults fall back to an empty array when the stored theme has none.
                foreach (ThemeImage themeImage in dbTheme.Images ?? new ThemeImage[] { })
                {
                    var resourcePair = resources.Where(pair => ((XAttribute)pair.First).Value == themeImage.Name).FirstOrDefault();
                    if (resourcePair == null)
                    {
                        resourcePair = new Pair()
                        {
                            First = GetAttributeForKey(themeImage.Name),
                            Second = GetElementForThemeImage(themeImage)
                        };

                        resources.Add(resourcePair);
                    }
                    else
                    {
                        resourcePair.Second = GetElementForThemeImage(themeImage);
                    }
                }

                foreach (ThemeDefault themeDefault in dbTheme.Defaults ?? new ThemeDefault[] { })
                {
                    var defaultPair = defaults.Where(pair => ((XAttribute)pair.First).Value == themeDefault.Name).FirstOrDefault();
                    if (defaultPair == null)
                    {
                        defaultPair = new Pair()
                        {
                            First = GetAttributeForKey(themeDefault.Name),
                            Second = GetElementForThemeDefault(themeDefault)
                        };

                        defaults.Add(defaultPair);
                    }
                    else
                    {
                        defaultPair.Second = GetElementForThemeDefault(themeDefault);
                    }
                }


                // Profile values are merged into the desktop defaults list. Passing the dictionary
                // root's attributes drops any property whose serialized XAML declares a namespace
                // that is not on the root. A failure is logged, entries merged before it are kept,
                // and the theme is still returned.
                if (desktopDefaultProfile != null)
                {
                    try
                    {
                        ElementsForDeviceProfile(desktopDefaultProfile, deviceProfileElementList, element.Attributes());
                    }
                    catch (Exception e)
                    {
                        logger.LogException(null, e);
                    }
                }

                // Propagate values set in the desktop device profile to the matching defaults
                foreach (var profilePair in defaults)
                {
                    // Each default takes the text of the profile entry with the same key. When
                    // none matches, the key is retried with dots removed; for example, Form.Margin
                    // tries FormMargin, which is how GetThemeDefinition names profile entries.
                    // Only the element text is copied, so the default keeps its sys:Double
                    // element.
                    var pairName = ((XAttribute)profilePair.First).Value;
                    var defined = deviceProfileElementList.FirstOrDefault(item => ((XAttribute)item.First).Value == pairName);
                    if (defined == null)
                    {
                        pairName = pairName.Replace(".", string.Empty);
                        defined = deviceProfileElementList.FirstOrDefault(item => ((XAttribute)item.First).Value == pairName);
                    }
                    if (defined != null)
                    {
                        ((XElement)profilePair.Second).SetValue(((XElement)defined.Second).Value);
                    }
                }
            }
            
       
            // We're done with the known element categories, next up find the stray brushes and convert solid colors
            foreach (var colorPair in colors)
            {
                // Generate brushes from Colors
                var brushElement = ThemeUtils.GetSolidColorBrush((XElement)colorPair.Second);
                // A color whose key has no dash yields null and adds no brush. Otherwise, for
                // example, C-Accent yields a SolidColorBrush keyed S-Accent whose Color is
                // {StaticResource C-Accent}, appended after the file and stored brushes.
                if (brushElement != null)
                {
                    var newPair = new Pair()
                    {
                        First = brushElement.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                        Second = brushElement
                    };

                    brushes.Add(newPair);
                }
            }

            // Generate font resources and styles for Fonts
            if (fonts.Count > 0)
            {
                // The generated font resources are sys:String and sys:Double elements, so the sys
                // prefix is written on the root whenever at least one font exists.
                if (!element.Attributes().Contains(CoreNamespaceAttribute))
                    element.SetAttributeValue(CoreNamespaceAttribute.Name, CoreNamespaceAttribute.Value);
            }



            // Each font is split into one typed resource per known font attribute, keyed "<font
            // key>.<attribute>". If it asks for a TextBlock, it also gets a Style whose setters
            // reference those resources. Example: Key="Title" FontSize="16" gives sys:Double
            // Title.FontSize with text 16. A repeated resource key replaces the earlier element.
            foreach (Pair baseFontPair in fonts)
            {
                XElement baseFontElement = ((XElement)baseFontPair.Second);
                XElement[] fontValues = GenerateFontElements(baseFontElement);
                XElement fontStyle = GetFontStyle(baseFontElement);
                foreach (XElement resource in fontValues)
                {
                    var key = resource.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
                    var newPair = fontResources.Where(pair => ((XAttribute)pair.First).Value == key).FirstOrDefault();
                    if (newPair == null)
                    {
                        newPair = new Pair()
                        {
                            First = resource.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                            Second = resource
                        };
                        fontResources.Add(newPair);
                    }
                    else
                    {
                        newPair.Second = resource;
                    }

                }

                // A new style is inserted at the front of baseFonts, ahead of entries read from
                // BaseFonts fragments. A style whose key already exists there replaces that entry
                // in place.
                if (fontStyle != null)
                {
                    var key = fontStyle.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
                    var newPair = baseFonts.Where(pair => ((XAttribute)pair.First).Value == key).FirstOrDefault();
                    if (newPair == null)
                    {
                        newPair = new Pair()
                        {
                            First = fontStyle.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                            Second = fontStyle
                        };
                        baseFonts.Insert(0, newPair);
                    }
                    else
                    {
                        newPair.Second = fontStyle;
                    }
                }
            }

            if (theme != null)
            {
                // Parse aliases and add brushes for them
                foreach (var fragment in theme.Fragments.Where(f => f.Type == FragmentType.Aliases))
                {
                    // An alias file maps a new key to an existing color or brush key, and the
                    // alias gets a copy of that brush under the new key. This runs after the
                    // color-derived brushes exist, so a C- target can resolve to its S- brush. A
                    // target that matches no brush adds nothing.
                    foreach (var pair in ThemeUtils.GetAliases(fragment))
                    {
                        var key = pair.Value;
                        // Only the leading "C" becomes "S". For example, "C-Accent" becomes
                        // "S-Accent", which matches a brush made by GetSolidColorBrush from that
                        // color.
                        if (key.StartsWith("C")) key = "S" + key.Substring(1);
                        var brushDefinition = brushes.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(key));
                        if (brushDefinition != null)
                        {
                            var brushAttribute = ThemeUtils.GetAttributeForKey(pair.Key);
                            // The brush element is cloned, so renaming its x:Key leaves the source
                            // brush in the list under its own key.
                            var brushElement = new XElement((XElement)brushDefinition.Second);
                            brushElement.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value = pair.Key;

                            //Add regardless even if unused
                            brushes.Add(new Pair()
                            {
                                First = brushAttribute,
                                Second = brushElement
                            });
                        }
                    }
                }
            }
            // Stored brush mappings add a brush keyed Category.Control.Property. Each mapping
            // points at a color key, mapped from C to S as for aliases, or at a gradient key;
            // Color wins when both are set. A mapping whose target is not found is skipped, and an
            // existing mapping key is replaced instead of appended.
            if (dbTheme != null)
            {
                foreach (ThemeBrush themeBrush in dbTheme.Brushes)
                {
                    var mappingKeyString = String.Format("{0}.{1}.{2}", themeBrush.Category, themeBrush.Control, themeBrush.Property);

                    Pair brushDefinition = null;
                    if (themeBrush.Color != null)
                    {
                        var key = themeBrush.Color;
                        if (key.StartsWith("C"))
                            key = "S" + key.Substring(1);

                        brushDefinition = brushes.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(key));
                    }
                    else if (themeBrush.Gradient != null)
                    {
                        var key = themeBrush.Gradient;
                        brushDefinition = brushes.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(key));
                    }

                    if (brushDefinition != null)
                    {
                        // The pair key here is an unqualified Key attribute, while the cloned
                        // element carries the key as x:Key. Lookups compare only the value, so
                        // later searches still find it.
                        var brushAttribute = new XAttribute(KEY_ATTRIBUTE, mappingKeyString);
                        var brushElement = new XElement((XElement)brushDefinition.Second);
                        brushElement.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value = mappingKeyString;

                        var pair = brushes.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(mappingKeyString));
                        if (pair != null)
                            pair.Second = brushElement;
                        else
                            brushes.Add(new Pair()
                            {
                                First = brushAttribute,
                                Second = brushElement
                            });
                    }
                }
            }


            // Output order is defaults, colors, gradients, brushes, font resources, styles and
            // base fonts, resources, then desktop defaults. Colors come before brushes and font
            // resources before styles, so each generated StaticResource points at a key defined
            // earlier in the dictionary. The Timestamp entry is then placed ahead of everything.
            foreach (var defaultElement in defaults)
            {
                element.Add(defaultElement.Second);
            }

            foreach (var color in colors)
            {
                element.Add(color.Second);
            }

            foreach (var gradient in gradients)
            {
                element.Add(gradient.Second);
            }

            foreach (var brush in brushes)
            {
                element.Add(brush.Second);
            }

            foreach (var resource in fontResources)
            {
                element.Add(resource.Second);
            }


            foreach (var font in baseFonts)
            {
                element.Add(font.Second);
            }

            foreach (var resource in resources)
            {
                element.Add(resource.Second);
            }

            foreach (var desktopSetting in desktopDefaults)
            {
                element.Add(desktopSetting.Second);
            }

            //Add theme timestamp as first child of root element (first to be processed)
            element.AddFirst(GenerateThemeTimestamp(latestFileTimestamp));

            return element;
        }

        /// <summary>
        /// Returns the stored theme timestamp from the service as a string, without reading any
        /// files.
        /// </summary>
        public static string GetThemeTimestamp(string themeName)
        {
            ThemeServiceClient service = new ThemeServiceClient();
            return service.GetThemeTimestamp(themeName);
        }

        /// <summary>
        /// Returns an XElement describing theme (required to create a new theme)
        /// 
        /// Element contains namespaces to each ResourceDictionary file included in the theme and lists each one
        /// as child elements.
        /// 
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static XElement GetThemeDefinition(String themeName)
        {
            // Compared with GetTheme, this reads only fragments marked UseInDefinition and leaves
            // file: values as written. It generates no brushes, font resources or styles. Each
            // non-empty category becomes its own child of the root instead of a flat dictionary.
            List<Pair> colorElements = new List<Pair>();
            List<Pair> gradientElements = new List<Pair>();
            List<Pair> brushElements = new List<Pair>();
            List<Pair> fontElements = new List<Pair>();
            List<Pair> aliasElements = new List<Pair>();
            List<Pair> resourceElements = new List<Pair>();
            List<Pair> defaultElements = new List<Pair>();
            List<Pair> desktopDefaultElements = new List<Pair>();
            List<Pair> mobileDefaultElements = new List<Pair>();
            List<Pair> slateDefaultElements = new List<Pair>();

            var userContext = UserContextHolder.GetCurrentUserContext();
            var service = new ThemeServiceClient();
            
            var path = Path.Combine(ThemeUtils.WebPhysicalPath, "themes.xml");

            var themes = ThemeUtils.GetThemes(path);
            var theme = themes.FirstOrDefault(t => t.Name == themeName);
            ThemeData dbTheme = null;

            if (theme != null)
            {
                if (!theme.IsDefault)
                {
                    // When using a custom theme insert the default theme at the beginning so in case the custom theme doesn't include all required resources we're not missing anything.
                    theme.Fragments.InsertRange(0, themes.FirstOrDefault(t => t.IsDefault).Fragments);
                }
            }
            else
            {
                theme = themes.FirstOrDefault(t => t.IsDefault);
                // Unlike GetTheme, an exception from the service lookup is not caught here and
                // reaches the caller.
                dbTheme = service.GetThemeDataByName(userContext, themeName);
            }
            
          


            // The root is a Theme element in the presentation namespace with the themes prefix
            // declared. Root attributes from fragments are copied onto it as they are read.
            XElement root = new XElement(RootNamespace + "Theme");
            root.Add(ThemesNamespaceAttribute);

            if (theme != null)
            {

                // The prepended default fragments pass through the same filter, so a default
                // fragment without UseInDefinition="true" contributes nothing.
                foreach (var fragment in theme.Fragments.Where(f => f.UseInThemeDefinition))
                {
                    List<Pair> elementList = null;
                    // Fragment types not listed here, including BaseFonts, go to the default case
                    // and never appear in the definition. Aliases are kept as keyed entries here,
                    // unlike in GetTheme.
                    switch (fragment.Type)
                    {
                        case FragmentType.Colors:
                            elementList = colorElements;
                            break;
                        case FragmentType.Gradients:
                            elementList = gradientElements;
                            break;
                        case FragmentType.Brushes:
                            elementList = brushElements;
                            break;
                        case FragmentType.Fonts:
                            elementList = fontElements;
                            break;
                        case FragmentType.Aliases:
                            elementList = aliasElements;
                            break;
                        case FragmentType.Resources:
                            elementList = resourceElements;
                            break;
                        case FragmentType.Defaults:
                            elementList = defaultElements;
                            break;
                        case FragmentType.DesktopDefaults:
                            elementList = desktopDefaultElements;
                            break;
                        case FragmentType.MobileDefaults:
                            elementList = mobileDefaultElements;
                            break;
                        case FragmentType.SlateDefaults:
                            elementList = slateDefaultElements;
                            break;
                        default:
                            continue;

                    }

                    if (elementList == null)
                    {
                        continue;
                    }

                    var filePath = String.Format("{0}/{1}", WebPhysicalPath, fragment.Path);
                    XElement source = XElement.Load(filePath);

                    // Copy additional attributes from file root (namespace declarations, etc..) to the target resource.
                    foreach (var attribute in source.Attributes().Where(a => !IgnorableNamespaces.Contains(a.Value)))
                    {
                        root.SetAttributeValue(attribute.Name, attribute.Value);
                    }

                    // Uses the same replace-in-place rule as GetTheme: first position, last value.
                    foreach (var sourceElement in GetKeyedElements(source))
                    {
                        var existingElement = elementList.FirstOrDefault((item) => { return ((XAttribute)item.First).Value.Equals(((XAttribute)sourceElement.First).Value); });
                        if (existingElement == null)
                            elementList.Add(sourceElement);
                        else
                            existingElement.Second = sourceElement.Second;
                    }

                }
            }

            if (dbTheme != null)
            {
                // Here every collection on the stored theme falls back to an empty array when
                // null.
                foreach (ThemeColor themeColor in dbTheme.Colors ?? new ThemeColor[] { })
                {
                    var colorPair = colorElements.Where(pair => ((XAttribute)pair.First).Value == themeColor.Name).FirstOrDefault();
                    if (colorPair == null)
                    {
                        colorPair = new Pair()
                        {
                            First = GetAttributeForKey(themeColor.Name),
                            Second = GetElementForThemeColor(themeColor)
                        };

                        colorElements.Add(colorPair);
                    }
                    else
                    {
                        colorPair.Second = GetElementForThemeColor(themeColor);
                    }
                }



                foreach (ThemeGradient themeGradient in dbTheme.Gradients ?? new ThemeGradient[] { })
                {
                    var colorPair = brushElements.Where(pair => ((XAttribute)pair.First).Value == themeGradient.Name).FirstOrDefault();
                    if (colorPair == null)
                    {
                        colorPair = new Pair()
                        {
                            First = GetAttributeForKey(themeGradient.Name),
                            Second = GetElementForThemeGradient(themeGradient)
                        };

                        brushElements.Add(colorPair);
                    }
                    else
                    {
                        colorPair.Second = GetElementForThemeGradient(themeGradient);
                    }
                }

                foreach (ThemeFont themeFont in dbTheme.Fonts ?? new ThemeFont[] { })
                {
                    var fontPair = fontElements.Where(pair => ((XAttribute)pair.First).Value == themeFont.Name).FirstOrDefault();
                    if (fontPair != null)
                    {
                        fontPair.Second = GetElementForThemeFont(themeFont);
                    }


                    // BaseFont are not supported through the XAML editor, so we do not need to put that here 
                    // they are generated when we pull the theme through this service.
                }

                // A stored brush mapping replaces only an alias entry with the same
                // Category.Control.Property key, using a Brush element from
                // GetElementForThemeBrush. A mapping that matches no alias is dropped.
                foreach (ThemeBrush themeBrush in dbTheme.Brushes ?? new ThemeBrush[] { })
                {
                    var mappingKeyString = String.Format("{0}.{1}.{2}", themeBrush.Category, themeBrush.Control, themeBrush.Property);

                    var pair = aliasElements.FirstOrDefault(p => ((XAttribute)p.First).Value == mappingKeyString);
                    if (pair != null)
                        pair.Second = GetElementForThemeBrush(themeBrush);
                }

                foreach (ThemeImage themeImage in dbTheme.Images ?? new ThemeImage[] { })
                {
                    var resourcePair = resourceElements.Where(pair => ((XAttribute)pair.First).Value == themeImage.Name).FirstOrDefault();
                    if (resourcePair == null)
                    {
                        resourcePair = new Pair()
                        {
                            First = GetAttributeForKey(themeImage.Name),
                            Second = GetElementForThemeImage(themeImage)
                        };

                        resourceElements.Add(resourcePair);
                    }
                    else
                    {
                        resourcePair.Second = GetElementForThemeImage(themeImage);
                    }
                }


                foreach (ThemeDefault themeDefault in dbTheme.Defaults ?? new ThemeDefault[] { })
                {
                    var defaultPair = defaultElements.Where(pair => ((XAttribute)pair.First).Value == themeDefault.Name).FirstOrDefault();
                    if (defaultPair == null)
                    {
                        defaultPair = new Pair()
                        {
                            First = GetAttributeForKey(themeDefault.Name),
                            Second = GetElementForThemeDefault(themeDefault)
                        };

                        defaultElements.Add(defaultPair);
                    }
                    else
                    {
                        defaultPair.Second = GetElementForThemeDefault(themeDefault);
                    }

                    // Each stored default is also seeded into the three device profile lists under
                    // its key with dots removed, so Form.Margin becomes FormMargin. This happens
                    // only where a list lacks that key, so a value from a profile fragment is
                    // kept. The profile merge below can still overwrite these entries.
                    string profileElementName = themeDefault.Name.Replace(".", string.Empty);
                    var desktopDefault = desktopDefaultElements.Where(pair => ((XAttribute)pair.First).Value == profileElementName).FirstOrDefault();
                    if (desktopDefault == null)
                    {
                        desktopDefault = new Pair()
                        {
                            First = GetAttributeForKey(profileElementName),
                            Second = GetElementForThemeDefault(themeDefault)
                        };

                        desktopDefaultElements.Add(desktopDefault);
                    }
                       

                    var mobileDefault = mobileDefaultElements.Where(pair => ((XAttribute)pair.First).Value == profileElementName).FirstOrDefault();
                    if (mobileDefault == null)
                    {
                        mobileDefault = new Pair()
                        {
                            First = GetAttributeForKey(profileElementName),
                            Second = GetElementForThemeDefault(themeDefault)
                        };


                        mobileDefaultElements.Add(mobileDefault);
                    }
                      

                    var slateDefault = slateDefaultElements.Where(pair => ((XAttribute)pair.First).Value == profileElementName).FirstOrDefault();
                    if (slateDefault == null)
                    {
                        slateDefault = new Pair()
                        {
                            First = GetAttributeForKey(profileElementName),
                            Second = GetElementForThemeDefault(themeDefault)
                        };

                        slateDefaultElements.Add(slateDefault);
                    }
                }

                
                // Profiles are merged without the known-attribute filter, so every property that
                // serializes and passes the Has and Use...Default checks is included. A null
                // profile adds nothing.
                ElementsForDeviceProfile(dbTheme.DesktopDefaults, desktopDefaultElements);
                ElementsForDeviceProfile(dbTheme.MobileDefaults, mobileDefaultElements);
                ElementsForDeviceProfile(dbTheme.SlateDefaults, slateDefaultElements);
            }

            // Each child is named after its category, for example Colors, and holds that list's
            // elements in merge order. Empty lists produce no child.
            if (colorElements.Count > 0)
            {
                XElement colorElement = new XElement(RootNamespace + FragmentType.Colors.ToString());
                foreach (var element in colorElements)
                {
                    colorElement.Add(element.Second);
                }
                root.Add(colorElement);
            }



            if (gradientElements.Count > 0)
            {
                XElement gradientElement = new XElement(RootNamespace + FragmentType.Gradients.ToString());
                foreach (var element in gradientElements)
                {
                    gradientElement.Add(element.Second);
                }
                root.Add(gradientElement);
            }



            if (brushElements.Count > 0)
            {
                XElement brushElement = new XElement(RootNamespace + FragmentType.Brushes.ToString());
                foreach (var element in brushElements)
                {
                    brushElement.Add(element.Second);
                }
                root.Add(brushElement);
            }



            if (fontElements.Count > 0)
            {
                XElement fontElement = new XElement(RootNamespace + FragmentType.Fonts.ToString());
                foreach (var element in fontElements)
                {
                    fontElement.Add(element.Second);
                }
                root.Add(fontElement);
            }

            if (aliasElements.Count > 0)
            {
                XElement aliasElement = new XElement(RootNamespace + FragmentType.Aliases.ToString());
                foreach (var element in aliasElements)
                {
                    aliasElement.Add(element.Second);
                }
                root.Add(aliasElement);
            }

            if (resourceElements.Count > 0)
            {
                XElement resourceElement = new XElement(RootNamespace + FragmentType.Resources.ToString());
                foreach (var element in resourceElements)
                {
                    resourceElement.Add(element.Second);
                }
                root.Add(resourceElement);
            }

            if (defaultElements.Count > 0)
            {
                XElement defaultsElement = new XElement(RootNamespace + "Defaults");
                foreach (var element in defaultElements)
                {
                    defaultsElement.Add(element.Second);
                }
                root.Add(defaultsElement);
            }

            if (desktopDefaultElements.Count > 0)
            {
                XElement overridesElement = new XElement(RootNamespace + "DesktopDefaults");
                foreach (var element in desktopDefaultElements)
                {
                    overridesElement.Add(element.Second);
                }
                root.Add(overridesElement);
            }

            if (mobileDefaultElements.Count > 0)
            {
                XElement overridesElement = new XElement(RootNamespace + "MobileDefaults");
                foreach (var element in mobileDefaultElements)
                {
                    overridesElement.Add(element.Second);
                }
                root.Add(overridesElement);
            }

            if (slateDefaultElements.Count > 0)
            {
                XElement overridesElement = new XElement(RootNamespace + "SlateDefaults");
                foreach (var element in slateDefaultElements)
                {
                    overridesElement.Add(element.Second);
                }
                root.Add(overridesElement);
            }

            return root;
        }

        /// <summary>
        /// Looks up a gradient-fragment resource in the default theme under an explicit theme
        /// folder instead of the web directory. It returns the element text, with a file: value
        /// turned into a URL, or null when no default theme or key matches. Only UseInDefinition
        /// fragments are searched, and the first match wins; PatchResourcePath still reads the
        /// current HttpContext for the host.
        /// </summary>
        public static String GetThemeResourceUrl(String themePath, String resourceKey)
        {

            var path = Path.Combine(themePath, "themes.xml");

            var themes = ThemeUtils.GetThemes(path);

            var theme = themes.FirstOrDefault(t => t.IsDefault);
            if (theme != null)
            {

                foreach (var fragment in theme.Fragments.Where(f => f.UseInThemeDefinition && f.Type == FragmentType.Gradients))
                {
                    var filePath = String.Format("{0}/{1}", themePath, fragment.Path);
                    XElement source = XElement.Load(filePath);
                    foreach (var sourceElement in GetKeyedElements(source))
                    {
                        if (((XAttribute)sourceElement.First).Value.Equals(resourceKey))
                        {
                            ThemeUtils.PatchResourcePath(theme, fragment.Path, (XElement)sourceElement.Second, themePath);
                            return ((XElement)sourceElement.Second).Value;

                        }
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Each child of the themes.xml root is one theme, and Name and Path are null when absent.
        /// IsDefault goes through XmlConvert, so "true" or "1" marks the default and unparseable
        /// text throws. Every call reparses the file and returns new lists, which is why GetTheme
        /// can insert into Fragments without affecting later calls.
        /// </summary>
        private static List<Theme> GetThemes(String themeFilePath)
        {
            List<Theme> themes = new List<Theme>(1);
            var themesElement = XElement.Load(themeFilePath);
            foreach (XElement themeElement in themesElement.Elements())
            {
                themes.Add(new Theme()
                {
                    Name = themeElement.Attribute(NAME_ATTRIBUTE) != null ? themeElement.Attribute(NAME_ATTRIBUTE).Value : null,
                    Path = themeElement.Attribute(PATH_ATTRIBUTE) != null ? themeElement.Attribute(PATH_ATTRIBUTE).Value : null,
                    IsDefault = themeElement.Attribute(IS_DEFAULT_ATTRIBUTE) != null ? XmlConvert.ToBoolean(themeElement.Attribute(IS_DEFAULT_ATTRIBUTE).Value) : false,
                    Fragments = new List<Fragment>(GetFragmentsFromThemeElement(themeElement))
                });
            }
            return themes;
        }

        /// <summary>
        /// Fragments are taken from the grandchildren of the theme element, so any grouping element
        /// between them is flattened. Each path is the theme Path and the fragment Path joined with
        /// Path.Combine. Type parses case-insensitively and throws on an unknown name. A missing
        /// Path or Type attribute throws, and UseInThemeDefinition is false unless set.
        /// </summary>
        private static IEnumerable<Fragment> GetFragmentsFromThemeElement(XElement themeElement)
        {
            List<Fragment> schemaFragments = new List<Fragment>();
            foreach (var element in themeElement.Elements().Elements())
            {
                schemaFragments.Add(new Fragment()
                {
                    Path = Path.Combine(themeElement.Attribute(PATH_ATTRIBUTE).Value, element.Attribute(PATH_ATTRIBUTE).Value),
                    Type = (FragmentType)Enum.Parse(typeof(FragmentType), element.Attribute(TYPE_ATTRIBUTE).Value, true),
                    Name = element.Attribute(NAME_ATTRIBUTE) == null ? null : element.Attribute(NAME_ATTRIBUTE).Value,
                    DependsOn = element.Attribute(DEPENDS_ON_ATTRIBUTE) == null ? null : element.Attribute(DEPENDS_ON_ATTRIBUTE).Value,
                    UseInThemeDefinition = element.Attribute(USE_IN_DEFINITION_ATTRIBUTE) != null ? XmlConvert.ToBoolean(element.Attribute(USE_IN_DEFINITION_ATTRIBUTE).Value) : false
                });
            }

            return schemaFragments;
        }

        /// <summary>
        /// Yields the direct children that carry an attribute whose local name is key in any case
        /// and any namespace, so x:Key and plain Key both qualify. Each Pair holds that attribute
        /// and the element. Children without such an attribute are skipped, and the sequence is
        /// evaluated lazily as the caller iterates.
        /// </summary>
        private static IEnumerable<Pair> GetKeyedElements(XElement root)
        {
            foreach (var element in root.Elements())
            {
                var keyAttribute = element.Attributes().FirstOrDefault((a) => { return a.Name.LocalName.ToLower() == "key"; });
                if (keyAttribute != null)
                {
                    yield return new Pair(keyAttribute, element);
                }
            }
        }

        /// <summary>
        /// Each child of the alias file must have unqualified Key and Value attributes; a missing
        /// attribute throws, and Dictionary.Add throws on a repeated Key.
        /// </summary>
        private static IDictionary<String, String> GetAliases(Fragment fragment)
        {
            Dictionary<String, String> aliases = new Dictionary<string, string>();
            String filePath = String.Format("{0}/{1}", WebPhysicalPath, fragment.Path);
            var fileElement = XElement.Load(filePath);
            foreach (var element in fileElement.Elements())
            {
                aliases.Add(element.Attribute(KEY_ATTRIBUTE).Value, element.Attribute(VALUE_ATTRIBUTE).Value);
            }
            return aliases;
        }

        /// <summary>
        /// Rewrites a file: value into an absolute URL under the site's theme folder. The relative
        /// part is checked first under the theme's own folder, then under the fragment file's
        /// folder; if neither file exists, the value is cleared. Example: theme Path Skins,
        /// fragment Skins/extra/colors.xaml and value file:bg.png check Skins/bg.png, then
        /// Skins/extra/bg.png.
        /// </summary>
        private static void PatchResourcePath(Theme theme, String path, XElement element, String serverPath = null)
        {
            if (String.IsNullOrEmpty(path))
                return;

            if (element == null)
                return;

            if (element.Value == null)
                return;

            // Values without the file: prefix, including URLs that are already absolute, are left
            // as they are.
            if (!element.Value.StartsWith("file:"))
                return;

            // Defaults to WebPhysicalPath; GetThemeResourceUrl passes its own theme folder
            // instead.
            if (String.IsNullOrEmpty(serverPath))
                serverPath = WebPhysicalPath;

            // Removes every file: occurrence to leave the relative path, so file:img/bg.png
            // becomes img/bg.png.
            var localPath = element.Value.Replace("file:", String.Empty);
            var parentDir = System.IO.Path.GetDirectoryName(path);

            var themePath = theme.Path;
            var parentPath = Path.Combine(Path.Combine(serverPath, parentDir), localPath);
            var themeResource = Path.Combine(Path.Combine(serverPath, themePath), localPath);

            // The scheme and host come from the current request, so this step needs an HttpContext
            // even when serverPath is supplied.
            UriBuilder resourceUriBuilder = new UriBuilder(HttpContext.Current.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped));

            if (File.Exists(themeResource))
            {
                resourceUriBuilder.Path = Path.Combine(HttpContext.Current.Request.ApplicationPath, THEME_BASE_DIRECTORY, themePath);
                resourceUriBuilder.Path = Path.Combine(resourceUriBuilder.Path, localPath);
                element.Value = resourceUriBuilder.Uri.AbsoluteUri;
            }
            else if (File.Exists(parentPath))
            {
                resourceUriBuilder.Path = Path.Combine(HttpContext.Current.Request.ApplicationPath, THEME_BASE_DIRECTORY, parentDir);
                resourceUriBuilder.Path = Path.Combine(resourceUriBuilder.Path, localPath);
                element.Value = resourceUriBuilder.Uri.AbsoluteUri;
            }
            else
            {
                element.Value = String.Empty;
            }
        }

        /// <summary>
        /// Builds an x:Key attribute. Every key created here is namespace-qualified, unlike the
        /// plain Key attributes written on Font and Brush elements.
        /// </summary>
        private static XAttribute GetAttributeForKey(String keyName)
        {
            return new XAttribute(KeyNamespace + KEY_ATTRIBUTE, keyName);
        }

        /// <summary>
        /// The element name is the category name without its last letter, so Colors yields a Color
        /// element that holds the color text and is keyed by the color name.
        /// </summary>
        private static XElement GetElementForThemeColor(ThemeColor themeColor)
        {
            return new XElement(RootNamespace + FragmentType.Colors.ToString().Remove(FragmentType.Colors.ToString().Length - 1)
                , GetAttributeForKey(themeColor.Name), themeColor.Color);
        }

        /// <summary>
        /// An image is emitted as a sys:String whose text is the stored image Id.
        /// </summary>
        private static XElement GetElementForThemeImage(ThemeImage themeImage)
        {
            return new XElement(CoreNamespace + "String"
                , GetAttributeForKey(themeImage.Name), themeImage.Id);
        }

        /// <summary>
        /// Default values are written as sys:Double with the stored value as text.
        /// </summary>
        private static XElement GetElementForThemeDefault(ThemeDefault themeDefault)
        {
            return new XElement(CoreNamespace + "Double"
                , GetAttributeForKey(themeDefault.Name), themeDefault.Value);
        }

        /// <summary>
        /// Serializes the property value with XamlWriter and tags the result with an x:Key equal to
        /// the property name. Any exception, such as one for a value XamlWriter cannot write,
        /// returns null, and callers skip that property.
        /// </summary>
        private static XElement GetElementForProperty(PropertyInfo prop, object obj)
        {
            try
            {
                string saved = XamlWriter.Save(prop.GetValue(obj, null));
                XElement element = XElement.Parse(saved);
                element.Add(GetAttributeForKey(prop.Name));

                return element;
            }
            catch(Exception)
            {
                return null; 
            }
        }


        // Adds an element for each set property of the device profile to the element collection
        private static void ElementsForDeviceProfile(ThemeDeviceProfile deviceProfile, IList<Pair> elements, IEnumerable<XAttribute> knownAttributes = null)
        {
            // Iterates the public properties of the profile's runtime type and keys each entry by
            // property name. A new key is always added. An existing key is replaced unless
            // Use<Name>Default is true, or, when that property does not exist, unless the value is
            // null.
            if (deviceProfile != null)
            {
                foreach (PropertyInfo prop in deviceProfile.GetType().GetProperties())
                {
                    bool hasValue = true;

                    var element = GetElementForProperty(prop, deviceProfile);
                    if (element == null)
                    {
                        continue;
                    }

                    if (knownAttributes != null)
                    {
                        // Only the first namespace declaration on the serialized element is
                        // checked, and it must match the value of some attribute in
                        // knownAttributes. An element with no namespace declaration passes.
                        foreach (var attribute in element.Attributes())
                        {
                            if (attribute.IsNamespaceDeclaration)
                            {
                                hasValue = knownAttributes.FirstOrDefault((item) => item.Value == attribute.Value) != null;
                                break;
                            }
                        }

                        if (!hasValue)
                        {
                            continue;
                        }
                    }

                    // Has<Name> is looked up on ThemeDeviceProfile itself, while Use<Name>Default
                    // below is looked up on the runtime type. When the Has property is missing or
                    // not bool, hasValue stays true.
                    PropertyInfo hasProp = typeof(ThemeDeviceProfile).GetProperty(string.Format("Has{0}", prop.Name));
                    if (hasProp != null && hasProp.PropertyType == typeof(bool))
                        hasValue = (bool)hasProp.GetValue(deviceProfile);

                    if (!hasValue)
                    {
                        continue;
                    }

                    bool useDefault = false;

                    PropertyInfo useDefaultProp = deviceProfile.GetType().GetProperty(String.Format("Use{0}Default", prop.Name));
                    if (useDefaultProp != null)
                    {
                        useDefault = (bool)useDefaultProp.GetValue(deviceProfile, null);
                    }
                    else
                    {
                        useDefault = prop.GetValue(deviceProfile, null) == null;
                    }

                    var existing = elements.FirstOrDefault((p) => ((XAttribute)p.First).Value == prop.Name);
                    if (existing == null)
                    {
                        if (null != element)
                        {
                            existing = new Pair
                            {
                                First = GetAttributeForKey(prop.Name),
                                Second = element
                            };

                            elements.Add(existing);
                        }
                    }
                    else if (!useDefault)
                    {
                        if (null != element)
                        {
                            existing.Second = element;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear yields a LinearGradientBrush with StartPoint, EndPoint and one GradientStop per
        /// stop. Solid yields a SolidColorBrush with the gradient's Color. Any other type returns
        /// null.
        /// </summary>
        private static XElement GetElementForThemeGradient(ThemeGradient themeGradient)
        {
            if (themeGradient.GradientType == ThemeGradientType.Linear)
            {
                return new XElement(RootNamespace + "LinearGradientBrush"
                        , GetAttributeForKey(themeGradient.Name), new XAttribute("StartPoint", themeGradient.StartPoint), new XAttribute("EndPoint", themeGradient.EndPoint),
                        themeGradient.GetElementForThemeGradientBreak());
            }
            else if (themeGradient.GradientType == ThemeGradientType.Solid)
            {
                return new XElement(RootNamespace + "SolidColorBrush"
                    , GetAttributeForKey(themeGradient.Name), new XAttribute("Color", themeGradient.Color));
            }
            else return null;
        }

        /// <summary>
        /// Replaces everything before the first dash with S, so C-Accent gives S-Accent and
        /// Base-Red gives S-Red. The brush refers to the color through StaticResource instead of
        /// copying its value. Returns null for a key without a dash and expects the color element
        /// to carry an x:Key.
        /// </summary>
        private static XElement GetSolidColorBrush(XElement color)
        {
            var colorName = color.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
            if (colorName.IndexOf("-") == -1) return null;

            var brushName = String.Format("S{0}", colorName.Substring(colorName.IndexOf("-")));

            return new XElement(RootNamespace + "SolidColorBrush"
                , GetAttributeForKey(brushName), new XAttribute("Color", String.Format("{{StaticResource {0}}}", colorName)), null);
        }

        /// <summary>
        /// Extension method that lazily yields one GradientStop per stored stop, carrying its
        /// Offset and Color.
        /// </summary>
        private static IEnumerable<XElement> GetElementForThemeGradientBreak(this ThemeGradient themeGradient)
        {
            foreach (var g in themeGradient.Gradients)
            {
                yield return new XElement(RootNamespace + "GradientStop"
                                    , new XAttribute("Offset", g.Offset), new XAttribute("Color", g.Color));
            }
        }

        /// <summary>
        /// Writes a Font element with an unqualified Key, FontFamily and FontSize, plus FontWeight
        /// (Bold or Normal), FontStyle (Italic or Normal) and FontStretch (Normal when unset).
        /// GenerateFontElements turns these font attributes into typed resources.
        /// </summary>
        private static XElement GetElementForThemeFont(ThemeFont themeFont)
        {
            var fontElement = new XElement(RootNamespace + "Font"
                , new XAttribute(KEY_ATTRIBUTE, themeFont.Name)
                , new XAttribute("FontFamily", themeFont.FontName)
                );
            fontElement.Add(new XAttribute("FontSize", themeFont.Size));
            fontElement.Add(new XAttribute("FontWeight", themeFont.Bold ? "Bold" : "Normal"));
            fontElement.Add(new XAttribute("FontStyle", themeFont.Italic ? "Italic" : "Normal"));
            fontElement.Add(new XAttribute("FontStretch", themeFont.Stretch != null ? themeFont.Stretch : "Normal"));

            // A label also asks for a TextBlock style and adds only the properties that differ
            // from their unset values. NaN sizes, opacity 1.0, blank strings, an Arrow cursor and
            // None trimming are left out, so the style sets nothing for them.
            if (themeFont is ThemeLabel)
            {
                fontElement.Add(new XAttribute(GENERATE_TEXT_BLOCK_ATTRIBUTE, true));
                // Set remaining TextBlock-Style settable properties
                var textElement = (ThemeLabel)themeFont;
                if (!Double.IsNaN(textElement.Width)) fontElement.Add(new XAttribute("Width", textElement.Width));
                if (!Double.IsNaN(textElement.Height)) fontElement.Add(new XAttribute("Height", textElement.Height));
                if (!String.IsNullOrWhiteSpace(textElement.Visibility)) fontElement.Add(new XAttribute("Visibility", textElement.Visibility));
                if (textElement.Opacity != 1.0) fontElement.Add(new XAttribute("Opacity", textElement.Opacity));
                if (!String.IsNullOrWhiteSpace(textElement.Cursor) && textElement.Cursor != "Arrow") fontElement.Add(new XAttribute("Cursor", textElement.Cursor));
                if (!String.IsNullOrWhiteSpace(textElement.Foreground)) fontElement.Add(new XAttribute("Foreground", textElement.Foreground));
                if (!Double.IsNaN(textElement.LineHeight)) fontElement.Add(new XAttribute("LineHeight", textElement.LineHeight));
                if (!String.IsNullOrWhiteSpace(textElement.Text)) fontElement.Add(new XAttribute("Text", textElement.Text));
                if (textElement.Underlined) fontElement.Add(new XAttribute("Underlined", "Underline"));
                if (!String.IsNullOrWhiteSpace(textElement.TextWrapping)) fontElement.Add(new XAttribute("TextWrapping", textElement.TextWrapping));
                if (!String.IsNullOrWhiteSpace(textElement.TextAlignment)) fontElement.Add(new XAttribute("TextAlignment", textElement.TextAlignment));
                if (!String.IsNullOrWhiteSpace(textElement.TextTrimming) && textElement.TextTrimming != "None") fontElement.Add(new XAttribute("TextTrimming", textElement.TextTrimming));
                if (!String.IsNullOrWhiteSpace(textElement.VerticalAlignment)) fontElement.Add(new XAttribute("VerticalAlignment", textElement.VerticalAlignment));
                if (!String.IsNullOrWhiteSpace(textElement.HorizontalAlignment)) fontElement.Add(new XAttribute("HorizontalAlignment", textElement.HorizontalAlignment));
            }

            return fontElement;
        }

        /// <summary>
        /// Copies each attribute of second onto first, overwriting a value with the same name and
        /// adding the others; second is not modified.
        /// </summary>
        private static void MergeElementsAttributes(XElement first, XElement second)
        {
            foreach (var attribute in second.Attributes())
            {
                var firstAttribute = first.Attributes(attribute.Name).FirstOrDefault();
                if (firstAttribute != null) firstAttribute.SetValue(attribute.Value);
                else first.Add(attribute);
            }
        }

        /// <summary>
        /// Produces the definition-side Brush element. Key is Category.Control.Property, and Value
        /// is the gradient key when it is not blank, otherwise the color key.
        /// </summary>
        private static XElement GetElementForThemeBrush(ThemeBrush themeBrush)
        {
            var mappingKeyString = String.Format("{0}.{1}.{2}", themeBrush.Category, themeBrush.Control, themeBrush.Property);
            var brushValueString = String.IsNullOrWhiteSpace(themeBrush.Gradient) ? themeBrush.Color : themeBrush.Gradient;
            return new XElement(RootNamespace + "Brush"
                        , new XAttribute(KEY_ATTRIBUTE, mappingKeyString), new XAttribute(VALUE_ATTRIBUTE, brushValueString), null);
        }

        /// <summary>
        /// Returns no resources when the font lacks an unqualified Key, for example a file font
        /// keyed only by x:Key. Otherwise it returns one element per known font attribute, in
        /// attribute order, and ignores the other attributes.
        /// </summary>
        private static XElement[] GenerateFontElements(XElement fontElement)
        {
            List<XElement> resources = new List<XElement>();
            var keyAttribute = fontElement.Attribute(KEY_ATTRIBUTE);
            if (keyAttribute == null) return new XElement[0];            
            foreach (var attr in fontElement.Attributes())
            {
                if (attr == keyAttribute)
                {
                    //Ignore
                }
                else if (!KnownBaseFontAttributesTypes.ContainsKey(attr.Name.LocalName))
                {
                    continue;
                }
                else
                {
                    // Example: font Title with FontSize gives key Title.FontSize and type Double;
                    // FontFamily gives Title.FontFamily and type String.
                    var key = String.Format("{0}.{1}", fontElement.Attribute(KEY_ATTRIBUTE).Value, attr.Name);
                    var type = KnownBaseFontAttributesTypes[attr.Name.LocalName];
                    var element = GenerateFontElement(key, type, attr);
                    if (element != null)
                        resources.Add(element);
                }
            }
            return resources.ToArray();
        }
        /// <summary>
        /// Creates sys:&lt;type&gt; with the key as x:Key and the attribute text as content; the
        /// text is not checked against the type.
        /// </summary>
        private static XElement GenerateFontElement(String key, String type, XAttribute attribute)
        {
            return new XElement(CoreNamespace + type, GetAttributeForKey(key), attribute.Value);
        }
        /// <summary>
        /// Only a font with an unqualified Key and GenerateTextBlock set to true gets a TextBlock
        /// Style, keyed by the font key.
        /// </summary>
        private static XElement GetFontStyle(XElement fontElement)
        {
            var keyAttribute = fontElement.Attribute(KEY_ATTRIBUTE);
            if (keyAttribute == null) return null;

            bool needsStyle = fontElement.Attribute(GENERATE_TEXT_BLOCK_ATTRIBUTE) != null ? XmlConvert.ToBoolean(fontElement.Attribute(GENERATE_TEXT_BLOCK_ATTRIBUTE).Value) : false;
            if (!needsStyle) return null;

            return new XElement(RootNamespace + "Style",
                GetAttributeForKey(keyAttribute.Value),
                new XAttribute("TargetType", "TextBlock"),
                GenerateSettersForElement(fontElement, keyAttribute)
                );

        }
        /// <summary>
        /// Known font attributes become setters that point at the resources GenerateFontElements
        /// created, for example {StaticResource Title.FontSize}. Every other attribute except Key
        /// and GenerateTextBlock becomes a setter with its literal value.
        /// </summary>
        private static IEnumerable<XElement> GenerateSettersForElement(XElement element, XAttribute keyAttribute)
        {
            foreach (var attribute in element.Attributes())
            {
                if (KnownBaseFontAttributesTypes.ContainsKey(attribute.Name.LocalName))
                {
                    yield return new XElement(RootNamespace + "Setter",
                        new XAttribute("Property", attribute.Name.LocalName),
                        new XAttribute(VALUE_ATTRIBUTE, String.Format("{{StaticResource {0}.{1}}}", keyAttribute.Value, attribute.Name.LocalName)));
                }
                else if (attribute.Name.LocalName != KEY_ATTRIBUTE && attribute.Name.LocalName != GENERATE_TEXT_BLOCK_ATTRIBUTE)
                {
                    yield return new XElement(RootNamespace + "Setter",
                        new XAttribute("Property", attribute.Name.LocalName),
                        new XAttribute(VALUE_ATTRIBUTE, attribute.Value));
                }

            }
        }

        /// <summary>
        /// Always returns an entry keyed Timestamp. A null timestamp prints DateTime.MinValue, and
        /// the text uses the current culture's default DateTime format.
        /// </summary>
        private static XElement GenerateThemeTimestamp(DateTime? timestamp)
        {
            // We stick the timestamp as the first element to be processed
            return new XElement(CoreNamespace + "String"
                , GetAttributeForKey("Timestamp"), timestamp.GetValueOrDefault().ToString());
        }
    }
}
