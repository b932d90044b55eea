namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetTimeSpanActionDialogUserControl
    {
        protected global::System.Web.UI.WebControls.TextBox tbDays;
        protected global::System.Web.UI.WebControls.TextBox tbHours;
        protected global::System.Web.UI.WebControls.TextBox tbMinutes;
        protected global::System.Web.UI.WebControls.TextBox tbSeconds;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalDays;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalHours;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalMinutes;
        protected global::System.Web.UI.WebControls.CustomValidator ccvalSeconds;
    }
}
