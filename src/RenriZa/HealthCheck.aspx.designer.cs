namespace RenriZa
{
    public partial class HealthCheck
    {
        protected global::System.Web.UI.WebControls.TextBox tbOutTimeInSeconds;

        protected global::System.Web.UI.WebControls.Button simOutageButton;
    }
}
