// Stand-in for the DecisionsFramework platform library: data types of the theme, CMS, document,
// comment and flow-execution services that the web application reads and fills.
using System;
using System.Collections.Generic;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public enum ThemeGradientType { Linear, Radial, Solid }
    public enum FragmentType { Colors, Gradients, Brushes, Fonts, BaseFonts, Resources, Defaults, DesktopDefaults, MobileDefaults, SlateDefaults, Aliases }

    [Serializable] public class ThemeCss { public string StartColor { get; set; } public string StopColor { get; set; } public string Css { get; set; } }
    [Serializable] public class ThemeNameAndId { public string Name { get; set; } public string Id { get; set; } public DateTime LastModifiedOn { get; set; } }
    [Serializable] public class ThemeColor { public string Name { get; set; } public string Color { get; set; } }
    [Serializable] public class ThemeGradientStop { public double Offset { get; set; } public string Color { get; set; } }
    [Serializable]
    public class ThemeGradient
    {
        public string Name { get; set; }
        public ThemeGradientType GradientType { get; set; }
        public string StartPoint { get; set; }
        public string EndPoint { get; set; }
        public string Color { get; set; }
        public IEnumerable<ThemeGradientStop> Gradients { get; set; }
    }
    [Serializable]
    public class ThemeFont
    {
        public string Name { get; set; }
        public string FontName { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public string Stretch { get; set; }
    }
    [Serializable]
    public class ThemeLabel : ThemeFont
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Opacity { get; set; }
        public double LineHeight { get; set; }
        public string Visibility { get; set; }
        public string Cursor { get; set; }
        public string Foreground { get; set; }
        public string Text { get; set; }
        public string TextWrapping { get; set; }
        public string TextAlignment { get; set; }
        public string TextTrimming { get; set; }
        public string VerticalAlignment { get; set; }
        public string HorizontalAlignment { get; set; }
        public bool Underlined { get; set; }
    }
    [Serializable] public class ThemeImage { public string Name { get; set; } public string Id { get; set; } }
    [Serializable] public class ThemeDefault { public string Name { get; set; } public string Value { get; set; } }
    [Serializable] public class ThemeBrush { public string Category { get; set; } public string Control { get; set; } public string Property { get; set; } public string Color { get; set; } public string Gradient { get; set; } }
    [Serializable]
    public class ThemeDeviceProfile
    {
        public double? FontSize { get; set; }
        public bool HasFontSize { get; set; }
        public bool UseFontSizeDefault { get; set; }
    }
    [Serializable]
    public class ThemeData
    {
        public DateTime? Timestamp { get; set; }
        public ThemeDeviceProfile DesktopDefaults { get; set; }
        public ThemeDeviceProfile MobileDefaults { get; set; }
        public ThemeDeviceProfile SlateDefaults { get; set; }
        public ThemeColor[] Colors { get; set; }
        public ThemeGradient[] Gradients { get; set; }
        public ThemeFont[] Fonts { get; set; }
        public ThemeImage[] Images { get; set; }
        public ThemeDefault[] Defaults { get; set; }
        public ThemeBrush[] Brushes { get; set; }
    }
    [Serializable]
    public class Fragment
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public string DependsOn { get; set; }
        public FragmentType Type { get; set; }
        public bool UseInThemeDefinition { get; set; }
    }
    [Serializable]
    public class Theme
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        public List<Fragment> Fragments { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Templates
{
    public enum PageTemplateType { Formatted, Plain }
    [Serializable] public class PageTemplate { public string EntityName { get; set; } public string PageTemplateId { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Snippet
{
    [Serializable] public class SnippetData { public string Data { get; set; } public string EntityName { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.CMS.Editing
{
    using DecisionsFramework.ServiceLayer.Services.CMS.Templates;

    [Serializable] public class ContentArea { public PageTemplateType Type { get; set; } }
    [Serializable] public class PageTextContent { public string Value { get; set; } public ContentArea ContentArea { get; set; } }

    [Serializable]
    public class PageEditContext
    {
        public string SiteRootFolderPath { get; set; }
        public string PageID { get; set; }
        public string SiteFolderID { get; set; }
        public string PageFolderPath { get; set; }
        public IEnumerable<string> SubPages { get; set; }
        public PageTextContent ContentArea1 { get; set; } public PageTextContent ContentArea2 { get; set; } public PageTextContent ContentArea3 { get; set; } public PageTextContent ContentArea4 { get; set; } public PageTextContent ContentArea5 { get; set; }
        public PageTextContent ContentArea6 { get; set; } public PageTextContent ContentArea7 { get; set; } public PageTextContent ContentArea8 { get; set; } public PageTextContent ContentArea9 { get; set; } public PageTextContent ContentArea10 { get; set; }
        public PageTextContent ContentArea11 { get; set; } public PageTextContent ContentArea12 { get; set; } public PageTextContent ContentArea13 { get; set; } public PageTextContent ContentArea14 { get; set; } public PageTextContent ContentArea15 { get; set; }
        public PageTextContent ContentArea16 { get; set; } public PageTextContent ContentArea17 { get; set; } public PageTextContent ContentArea18 { get; set; } public PageTextContent ContentArea19 { get; set; } public PageTextContent ContentArea20 { get; set; }
    }

    [Serializable]
    public class PageEditCompletedData
    {
        public string ContentArea1 { get; set; } public string ContentArea2 { get; set; } public string ContentArea3 { get; set; } public string ContentArea4 { get; set; } public string ContentArea5 { get; set; }
        public string ContentArea6 { get; set; } public string ContentArea7 { get; set; } public string ContentArea8 { get; set; } public string ContentArea9 { get; set; } public string ContentArea10 { get; set; }
        public string ContentArea11 { get; set; } public string ContentArea12 { get; set; } public string ContentArea13 { get; set; } public string ContentArea14 { get; set; } public string ContentArea15 { get; set; }
        public string ContentArea16 { get; set; } public string ContentArea17 { get; set; } public string ContentArea18 { get; set; } public string ContentArea19 { get; set; } public string ContentArea20 { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    public enum DocumentExistsBehavior { Replace, Fail }
    [Serializable] public class Document { public string DocumentName { get; set; } public DateTime ModifiedDate { get; set; } public DateTime CreatedOnDate { get; set; } public long DocumentSize { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.Comment
{
    [Serializable] public class Comment { public string CommentName { get; set; } public string CommentDescription { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.FileReference
{
    [Serializable] public class FileReference { public DateTime FileDateTime { get; set; } public string FileName { get; set; } public int Size { get; set; } }
}

namespace DecisionsFramework.Design.Flow
{
    [Serializable]
    [System.Runtime.Serialization.KnownType(typeof(FlowCompletedInstruction)), System.Runtime.Serialization.KnownType(typeof(CustomFormInstruction)), System.Runtime.Serialization.KnownType(typeof(NextFormInSessionInstruction))]
    [System.Runtime.Serialization.KnownType(typeof(EndFormInstruction)), System.Runtime.Serialization.KnownType(typeof(CloseFormSessionInstruction)), System.Runtime.Serialization.KnownType(typeof(ExceptionResultInstruction))]
    public class FlowExecutionStateInstruction { }
    [Serializable] public class FlowCompletedInstruction : FlowExecutionStateInstruction { public DataPair[] ResultData { get; set; } }
    [Serializable] public class CustomFormInstruction : FlowExecutionStateInstruction { public string HandlerUrl { get; set; } }
    [Serializable] public class NextFormInSessionInstruction : FlowExecutionStateInstruction { public string StepTrackingId { get; set; } public string FlowTrackingId { get; set; } }
    [Serializable] public class EndFormInstruction : FlowExecutionStateInstruction { }
    [Serializable] public class CloseFormSessionInstruction : FlowExecutionStateInstruction { public string Url { get; set; } }
    [Serializable] public class ExceptionResultInstruction : FlowExecutionStateInstruction { public string ExceptionMessage { get; set; } }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    [Serializable]
    public class HttpPostData
    {
        public string UserHostAddress { get; set; }
        public string UserHostName { get; set; }
        public string RawUrl { get; set; }
        public string PayloadData { get; set; }
        public DataPair[] QueryString { get; set; }
        public bool WasPost { get; set; }
    }
}
