using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Register, confirm, forgot and change password, select portal: the account pages as a browser uses them.</summary>
    public class AccountPagesTests
    {
        /// <summary>
        /// Both address fields get the same email. The fixed display name contains an ampersand,
        /// which the confirmation page must show HTML-encoded.
        /// </summary>
        private static HttpResponseMessage Register(Site site, string email, string password, string confirmPassword)
        {
            return site.PostForm("/Register.aspx", "txt_Email", email, "txt_Confirm_Email", email, "txt_Password", password,
                "txt_Confirm_password", confirmPassword, "txt_Name", "Nina & Co", "btn_Register", "Register");
        }

        private static string Link(string mail)
        {
            return Regex.Match(mail, @"http://\S+").Value;
        }

        [Fact]
        public void RegisteredAccountSignsInOnceTheMailedLinkConfirmsIt()
        {
            string email = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var site = new Site();
            var response = Register(site, email, "secret1", "secret1");
            Assert.Equal("/RegistrationSuccessful.aspx", Site.Location(response));
            Assert.Contains("Check your e-mail", Site.Text(site.Get("/RegistrationSuccessful.aspx")));
            // A fresh Site carries none of the registering session's cookies. Its 200 shows that
            // an unconfirmed account cannot sign in yet.
            Assert.Equal(HttpStatusCode.OK, new Site().SignIn(email, "secret1").StatusCode);

            // Only the path and query of the mailed link are requested, so the call reaches the
            // test site whatever host the mail names.
            string confirmation = Site.Text(site.Get(new Uri(Link(Site.LastMailTo(email))).PathAndQuery));
            Assert.Contains(">" + email + "<", confirmation);
            // The name must come back HTML-encoded and followed by a space before its closing tag.
            Assert.Contains(">Nina &amp; Co <", confirmation);
            Assert.Equal("/Primary/", Site.Location(new Site().SignIn(email, "secret1")));
        }

        [Fact]
        public void RegisterShowsTheErrorForATakenAddressOrMismatchedPasswords()
        {
            var taken = Register(new Site(), "user@example.com", "secret1", "secret1");
            Assert.Equal(HttpStatusCode.OK, taken.StatusCode);
            Assert.Contains("already exists", Site.Text(taken));

            string email = "mismatch" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var mismatched = Register(new Site(), email, "secret1", "secret2");
            Assert.Equal(HttpStatusCode.OK, mismatched.StatusCode);
            Assert.Contains("The passwords do not match", Site.Text(mismatched));
            // A refused registration must send no confirmation mail.
            Assert.Null(Site.LastMailTo(email));
        }

        [Fact]
        public void UnknownConfirmationCodeEndsOnTheErrorPage()
        {
            string page = Site.Text(new Site().Get("/ConfirmAccount.aspx?id=nosuchcode"));
            Assert.Contains("INVALID CONFIRMATION CODE", page);
        }

        [Fact]
        public void ForgotPasswordBySecurityQuestionSetsTheNewPassword()
        {
            var site = new Site();
            string page = Site.Text(site.PostForm("/ForgotPassword.aspx", "txt_login_username", "pat@example.com",
                "rbl_Choose_Assistance_Option", "answer-security-question", "btn_Submit", "Continue"));
            Assert.Contains("Name of your first pet?", page);

            // The wrong answer is posted back from the question page and must not lead to the
            // new-password form.
            string wrong = Site.Text(site.PostBack(page, "/ForgotPassword.aspx", "txt_security_answer", "Tom", "btn_Submit_Answer", "Submit answer"));
            Assert.Contains("Incorrect Security Answer", wrong);
            Assert.DoesNotContain("txt_NewPassword", wrong);

            // From here, page holds the new-password form. All three password attempts post back
            // from it, so a refused attempt does not cost the step.
            page = Site.Text(site.PostBack(page, "/ForgotPassword.aspx", "txt_security_answer", "rex", "btn_Submit_Answer", "Submit answer"));
            Assert.Contains("txt_NewPassword", page);

            string weak = Site.Text(site.PostBack(page, "/ForgotPassword.aspx", "txt_NewPassword", "short", "txt_ConfirmPassword", "short", "btn_Submit_Password", "Change password"));
            Assert.Contains("Password Assistance failed to proceed", weak);
            Assert.DoesNotContain("changed successfully", weak);
            string mismatched = Site.Text(site.PostBack(page, "/ForgotPassword.aspx", "txt_NewPassword", "newpat1", "txt_ConfirmPassword", "newpat2", "btn_Submit_Password", "Change password"));
            Assert.Contains("The passwords do not match", mismatched);
            Assert.DoesNotContain("changed successfully", mismatched);
            // After both refusals, pat's original password must still sign in.
            Assert.Equal(HttpStatusCode.Found, new Site().SignIn("pat@example.com", "pat123").StatusCode);

            string done = Site.Text(site.PostBack(page, "/ForgotPassword.aspx", "txt_NewPassword", "newpat1", "txt_ConfirmPassword", "newpat1", "btn_Submit_Password", "Change password"));
            Assert.Contains("Your password has been changed successfully", done);
            Assert.Equal("/Primary/", Site.Location(new Site().SignIn("pat@example.com", "newpat1")));
        }

        [Fact]
        public void ResetLinkMailsATemporaryPasswordThatChangePasswordReplaces()
        {
            string sent = Site.Text(new Site().PostForm("/ForgotPassword.aspx", "txt_login_username", "reset@example.com",
                "rbl_Choose_Assistance_Option", "send-reset-link", "btn_Submit", "Continue"));
            Assert.Contains("Reset password link has been sent to 'reset@example.com'", sent);
            string mail = Site.LastMailTo("reset@example.com");
            // Picks the word after "temporary password is" in the mail. \w+ stops at the first
            // character that is not a letter, digit or underscore.
            string temporary = Regex.Match(mail, @"temporary password is (\w+)").Groups[1].Value;
            string link = new Uri(Link(mail)).PathAndQuery;
            // The @ of the address is URL-encoded as %40 in the query string.
            Assert.Equal("/ChangePassword.aspx?UserEmail=reset%40example.com", link);

            var site = new Site();
            string page = Site.Text(site.Get(link));
            Assert.Contains("Old Password:", page);
            // The page prefills the address from the UserEmail query value.
            Assert.Contains("value=\"reset@example.com\"", page);
            string done = Site.Text(site.PostBack(page, link, "txt_Password", temporary, "txt_NewPassword", "reset456", "txt_ConfirmPassword", "reset456", "btn_Submit", "Change password"));
            Assert.Contains("Your Password has been changed.", done);
            Assert.Equal("/Primary/", Site.Location(new Site().SignIn("reset@example.com", "reset456")));

            string unknown = Site.Text(new Site().PostForm("/ForgotPassword.aspx", "txt_login_username", "nobody@example.com",
                "rbl_Choose_Assistance_Option", "send-reset-link", "btn_Submit", "Continue"));
            // An unknown address gets the same general failure message, not a mail.
            Assert.Contains("Password Assistance failed to proceed", unknown);
        }

        [Fact]
        public void ChangePasswordRefusesAWrongOldOrWeakNewPasswordThenChangesIt()
        {
            // Each call posts straight to the page from a new Site, without loading the form
            // first. The parameters are the old password, the new one and its confirmation.
            Func<string, string, string, string> change = (old, newPassword, confirm) => Site.Text(new Site().PostForm("/ChangePassword.aspx",
                "txt_login_username", "change@example.com", "txt_Password", old, "txt_NewPassword", newPassword, "txt_ConfirmPassword", confirm, "btn_Submit", "Change password"));

            // With a wrong old password, the valid new password is not applied.
            Assert.Contains("Invalid User/Password", change("wrong", "change456", "change456"));
            string weak = change("change123", "weak", "weak");
            Assert.Contains("does not meet the password rules", weak);
            Assert.DoesNotContain("has been changed", weak);
            Assert.Contains("The passwords do not match", change("change123", "change456", "change789"));
            // After the three refusals, the original password must still sign in.
            Assert.Equal(HttpStatusCode.Found, new Site().SignIn("change@example.com", "change123").StatusCode);

            Assert.Contains("Your Password has been changed.", change("change123", "change456", "change456"));
            Assert.Equal("/Primary/", Site.Location(new Site().SignIn("change@example.com", "change456")));
        }

        [Fact]
        public void DesignerChoosesBetweenStudioAndUserPortalAndTheChoiceIsRemembered()
        {
            var site = new Site();
            // A designer account lands on the portal choice page, not on a portal.
            Assert.Equal("/SelectPortal.aspx", Site.Location(site.SignIn("admin@example.com", "admin123")));
            string page = Site.Text(site.Get("/SelectPortal.aspx"));
            Assert.Contains("href=\"mailto:admin@example.com\"", page);
            // Choosing the user portal without ticking remember redirects to /Primary/h/ and sets
            // no PortalChoice cookie.
            Assert.Equal("/Primary/h/", Site.Location(site.PostBack(page, "/SelectPortal.aspx", "btn_user_portal", "User portal")));
            Assert.Null(site.Cookie("PortalChoice"));

            var studio = site.PostBack(page, "/SelectPortal.aspx", "btn_designer_portal", "Studio", "cb_choice_remember", "on");
            Assert.Equal("/Primary/studio/", Site.Location(studio));
            Assert.Equal("DesignerPortal", site.Cookie("PortalChoice"));
            // The same Site now sends the DesignerPortal cookie, so signing in skips the choice
            // page and goes straight to the studio.
            Assert.Equal("/Primary/studio/", Site.Location(site.SignIn("admin@example.com", "admin123")));
        }
    }
}
