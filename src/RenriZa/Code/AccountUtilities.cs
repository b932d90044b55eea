/*
 * Turns any kind of framework user context into a session value string and fetches the current
 * account through the account service. For an impersonation context the real user's session is
 * used. Password or guest credentials are first logged in with the caller's IP address. Any other
 * context is cast to an existing session.
 */
using System;
using System.Linq;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using System.Web.Security;
using DecisionsFramework;
using System.ServiceModel;

namespace RenriZa.Code
{
   public class AccountUtilities
   {
      public static string GetSessionValueForUserContext(AbstractUserContext userContext, bool signOutIfAccountMissing = true)
      {
         try
         {
            AccountServiceClient accountService = new AccountServiceClient();
            SessionUserContext sessionContext = null;
            if (userContext is ImpersonateUserContext)
            {
               // The session comes from the real user behind the impersonation; if that inner
               // context is not a SessionUserContext, the as-cast gives null.
               sessionContext = (userContext as ImpersonateUserContext).RealUserContext as SessionUserContext;
            }
            else if (userContext is PasswordCredentialsUserContext || userContext is GuestUserContext)
            {
               // These contexts carry credentials but no session, so a login creates one; when the
               // request is null the IP passed is null.
               sessionContext = accountService.LoginUserWithIP(userContext, System.Web.HttpContext.Current.Request?.UserHostAddress);
            }
            else
               sessionContext = (SessionUserContext)userContext;
            return sessionContext.SessionValue;
         }
         catch (Exception e)
         {
            // Only a message containing that phrase (compared in lower case) signs the user out
            // and redirects to login, after which the method returns an empty string; every other
            // failure, and any failure when signOutIfAccountMissing is false, is rethrown.
            if (signOutIfAccountMissing && e.Message.ToLower().Contains("no account was found with userid"))
            {
               FormsAuthentication.SignOut();
               FormsAuthentication.RedirectToLoginPage();
            }
            else throw;
         }

         return String.Empty;
      }
      
      public static Account GetCurrentAccount(AbstractUserContext userContext)
      {
         AccountServiceClient accountService = new AccountServiceClient();
         return accountService.GetCurrentAccount(userContext);
      }

   }
}
