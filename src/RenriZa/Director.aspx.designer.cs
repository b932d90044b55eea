namespace RenriZa
{
    public partial class Director
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
