using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenriZa
{
    public partial class ChangePassword
    {
        protected HtmlHead Head1;

        protected HtmlGenericControl mainForm;

        protected HtmlForm Form1;

        protected Label lbl_error;

        protected HtmlGenericControl hide_on_change_password;

        protected Label lbl_login_username;

        protected TextBox txt_login_username;

        protected RequiredFieldValidator valIDate_UsernameRequired;

        protected Label lblPassword;

        protected TextBox txt_Password;

        protected RequiredFieldValidator valIDate_Password;

        protected Label lblNewPassword;

        protected TextBox txt_NewPassword;

        protected RequiredFieldValidator valIDate_NewPassword;

        protected Label lblConfirmPassword;

        protected TextBox txt_ConfirmPassword;

        protected RequiredFieldValidator valIDate_ConfirmPassword;

        protected CompareValidator comparePassword;

        protected Button btn_Submit;

        protected HyperLink lnkGoBackToLogin;
    }
}
