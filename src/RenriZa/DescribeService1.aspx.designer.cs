namespace RenriZa
{
    public partial class DescribeService1
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl content;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl heading;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl getDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl geturl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl posturl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl postParameter;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl inputPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl xml;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl json;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl breakDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl exampleDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl getExampleDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl getexampleurl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl postexampleurl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl postExampleSessionId;
    }
}
