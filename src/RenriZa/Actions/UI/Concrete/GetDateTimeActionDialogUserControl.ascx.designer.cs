namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetDateTimeActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.DropDownList ddMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddDay;
        protected global::System.Web.UI.WebControls.DropDownList ddYear;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalDate;
    }
}
