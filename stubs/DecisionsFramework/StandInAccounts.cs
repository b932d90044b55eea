// Stand-in for the platform's server, continued: self-registration, account confirmation, passwords
// (policy, change, security question, reset), the support and health calls. Accounts live in the one
// store (the seed's Accounts element); the e-mails the platform would send go through
// System.Net.Mail, which Web.config's mailSettings deliver to a pickup folder.
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Support;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static DateTime simulatedOutageUntil = DateTime.MinValue;

        internal static void AddAccount(Account account, string[] groups, string password)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(account.EmailAddress) || FindAccount(account.EmailAddress) != null)
                    throw Fault(30008, "An account with the e-mail address '" + account.EmailAddress + "' already exists");
                var element = new XElement("Account", new XAttribute("id", account.EmailAddress), new XAttribute("password", password ?? ""),
                    new XAttribute("groups", string.Join(";", groups ?? new string[0])), new XAttribute("FirstName", account.FirstName ?? ""),
                    new XAttribute("IsConfirmed", account.IsConfirmed), new XAttribute("IsActive", account.IsActive),
                    new XAttribute("CanUsePortal", account.CanUsePortal), new XAttribute("EntityDescription", account.EntityDescription ?? ""));
                if (!account.IsConfirmed) element.SetAttributeValue("confirmationCode", Guid.NewGuid().ToString("N"));
                Seed.Element("Accounts").Add(element);
            }
        }

        internal static void SendConfirmationEmail(string accountId)
        {
            string code = (string)AccountElement(accountId).Attribute("confirmationCode");
            if (code == null) throw Fault(30009, "The account " + accountId + " needs no confirmation");
            SendMail(accountId, "Confirm your account", "Confirm your account at " + PortalUrl("ConfirmAccount.aspx?id=" + code));
        }

        private static XElement AccountByCode(string confirmationCode)
        {
            return AccountElements.FirstOrDefault(a => confirmationCode != null && (string)a.Attribute("confirmationCode") == confirmationCode);
        }

        internal static void ConfirmAccount(string confirmationCode)
        {
            var element = AccountByCode(confirmationCode);
            if (element == null) throw Fault(30010, "Invalid confirmation code");
            element.SetAttributeValue("IsConfirmed", true);
        }

        internal static Account GetAccountByConfirmationCode(string confirmationCode)
        {
            var element = AccountByCode(confirmationCode);
            return element == null ? null : ToAccount((string)element.Attribute("id"));
        }

        private static XElement AccountElement(string accountId)
        {
            var element = FindAccount(accountId);
            if (element == null) throw Fault(30004, "No account was found with userid " + accountId);
            return element;
        }

        internal static bool IsValidPassword(string password)
        {
            return password != null && Regex.IsMatch(password, (string)Seed.Element("PasswordPolicy").Attribute("pattern"));
        }

        internal static void SetPassword(string accountId, string newPassword)
        {
            AccountElement(accountId).SetAttributeValue("password", newPassword);
        }

        internal static string GetSecurityQuestion(string accountId)
        {
            return (string)AccountElement(accountId).Attribute("SecurityQuestion");
        }

        internal static bool IsSecurityAnswer(string accountId, string answer)
        {
            string expected = (string)AccountElement(accountId).Attribute("SecurityAnswer");
            return expected != null && string.Equals(expected, (answer ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Gives the account a temporary password and mails it with the link to change it.</summary>
        internal static void SendResetPasswordLink(string accountId)
        {
            string temporary = Guid.NewGuid().ToString("N").Substring(0, 10);
            SetPassword(accountId, temporary);
            SendMail(accountId, "Reset your password", "Your temporary password is " + temporary + ". Change it at "
                + PortalUrl("ChangePassword.aspx?UserEmail=" + HttpUtility.UrlEncode(accountId)));
        }

        internal static void SendSupportData()
        {
            SendMail((string)Seed.Element("SupportAddress"), "Support data", "Accounts: " + AccountElements.Count() + ", sessions: " + sessions.Count);
        }

        internal static DBHealthCheckData GetDBHealth()
        {
            return new DBHealthCheckData { TableData = Seed.Elements().Where(e => e.HasElements).Select(e => new DatabaseHealthTableData { TableName = e.Name.LocalName, RowCount = e.Elements().Count() }).ToArray() };
        }

        internal static FSHealthCheckData GetFSHealth()
        {
            string path = Path.GetTempPath();
            var unit = new FSUnitHealth { Name = "Temp", Path = path, IsHealthy = true, Message = "OK" };
            string probe = Path.Combine(path, Path.GetRandomFileName());
            try { File.WriteAllText(probe, "ok"); File.Delete(probe); }
            catch (System.Exception e) { unit.IsHealthy = false; unit.Message = e.Message; }
            return new FSHealthCheckData { FSHealth = new[] { unit } };
        }

        internal static void SimulateOutage(int seconds) { simulatedOutageUntil = DateTime.UtcNow.AddSeconds(seconds); }

        internal static bool IsSimulatedOutageActive { get { return DateTime.UtcNow < simulatedOutageUntil; } }

        private static string PortalUrl(string page)
        {
            HttpRequest request = HttpContext.Current.Request;
            return request.Url.GetLeftPart(UriPartial.Authority) + VirtualPathUtility.ToAbsolute("~/" + page);
        }

        internal static void SendMail(string to, string subject, string body)
        {
            // Mono's SmtpClient reads only the network part of mailSettings, so the delivery is set here.
            var section = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            using (var client = new SmtpClient { DeliveryMethod = section.DeliveryMethod, PickupDirectoryLocation = section.SpecifiedPickupDirectory.PickupDirectoryLocation })
                client.Send((string)Seed.Element("MailFrom"), to, subject, body);
        }
    }
}
