/*
 * Signs in the Windows-authenticated user and reports the result as a small XML document.
 * Page_Load writes the root element and then picks a path based on the server's multi-instance
 * setting. DoLogin handles a single instance; DoMultiInstancesLogin resolves the target instance,
 * checks the user against it and logs in. Both paths write to the response as they go, so their
 * output lands inside the root element ahead of whatever Page_Load writes with their return value.
 * Failures are swallowed and show up only as a missing or empty session value.
 */
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Authentication;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Contract;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Strings;
using RenriZa.Code;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DecisionsFramework.Utilities.Localization;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using System.ServiceModel.Web;
using DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities.BusinessCalendars;
using RenriZa.ServerConfiguration;


namespace RenriZa {
    /// <summary>
    /// The page serves as a way for the system to automatically login a user from Windows AD
    /// </summary>
    public partial class WindowsLogin : System.Web.UI.Page {
        private static Log log = new Log(typeof (WindowsLogin));
        protected void Page_Load(object sender, EventArgs e) {
            if(!Page.IsPostBack) {
                // The name comes from Windows authentication. With no authenticated user it is
                // empty, and the reply is just an empty root element.
                string adUserName = Context.User.Identity.Name;

                // Clearing first drops anything already buffered, so the XML declaration is the
                // first thing sent.
                Response.Clear();
                Response.ContentType = "text/xml";

                Response.Write("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><decisions>");
                if (!string.IsNullOrEmpty(adUserName)) {
                    ServerConfiguration.ServerConfiguration config = ServerConfigurationClient.GetServerConfiguration(true, true);
                    if (config.IsMultiInstances) {
                        var sessionValue = DoMultiInstancesLogin(adUserName);
                        // Any instanceName or instanceSelection element written during the login
                        // call comes before this sessionid element. An empty session value gives
                        // an empty element.
                        Response.Write("<sessionid>" + sessionValue + "</sessionid>");   
                    } else {
                        var loginResult = DoLogin(adUserName);
                        // DoLogin writes the session value itself as bare text and returns an
                        // empty string, so this line adds nothing. A successful login therefore
                        // shows as the session value directly inside the root element.
                        Response.Write(loginResult);
                    }
                }
                Response.Write("</decisions>");
            }
        }

        private string DoLogin(string adUserName) {
            var userContext = new DecisionsFramework.ServiceLayer.Utilities.WindowsLoginUserContext {
                AccountName = adUserName
            };

            AccountServiceClient service = new AccountServiceClient();
            try {
                // Any failure here, not only an unknown account, leads into the account-creation
                // attempt below.
                var result = service.LoginUser(userContext);
                Response.Write(result.SessionValue);
            }
            catch (Exception) {
                // try to create user
                try {
                    ActiveDirectoryServicesClient client = new ActiveDirectoryServicesClient();
                    var registration = client.GetActiveDirectoryServerRegistationForUser(adUserName);
                    // is this user registered and we are allowed to create user
                    if (registration != null && registration.AutoCreateUsersOnInitialLogin) {
                        client.AddActiveDirectoryAccount(adUserName);
                        userContext = new DecisionsFramework.ServiceLayer.Utilities.WindowsLoginUserContext {
                            AccountName = adUserName
                        };
                        var result = service.LoginUser(userContext);
                        Response.Write(result.SessionValue);
                    }
                } catch (Exception) {
                }
                
                // Don't do anything, the sessionvalue is not set in the cookie.
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the session value on success, and an empty string on any failed check or
        /// exception. A user with several running instances gets an instanceSelection flag instead,
        /// and must come back with an InstanceName.
        /// </summary>
        private string DoMultiInstancesLogin(string adUserName) {
            try {
                var userContext = new DecisionsFramework.ServiceLayer.Utilities.WindowsLoginUserContext {
                    AccountName = adUserName
                };

                AccountServiceClient service = new AccountServiceClient();
                // Every multi-instance login first requires the user to pass the check against the
                // default instance.
                if (!CheckUserContext(userContext, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName)) return string.Empty;
                // read query string
                string instanceName = System.Web.HttpContext.Current.Request.QueryString["InstanceName"];
                if (string.IsNullOrEmpty(instanceName)) {
                    // With no InstanceName given, instance users are routed by how many instances
                    // they have running. None is a failure, exactly one is chosen and its name
                    // written back, and several leave the choice to the client.
                    if (ServerConfigurationClient.CheckAccountIsInstanceUser(adUserName)) {
                        var runningInstances = ServerConfigurationClient.GetRunningUserInstances(adUserName);
                        if (runningInstances.Length == 0) {
                            log.Error("There are no running instances for the user: " + adUserName);
                            return string.Empty;
                        }else if(runningInstances.Length == 1) {
                            instanceName = runningInstances[0];
                            Server server;
                            // login to the instance server
                            if (LoginHelper.CheckIfInstanceOnDifferentServer(instanceName, out server)) {
                                LoginHelper.LoginToInstanceServer(adUserName, instanceName, server);
                            }
                            // check user context
                            if (!CheckInstance(instanceName) || !CheckUserContext(userContext, instanceName)) return string.Empty;
                            // send instance name back to client
                            Response.Write("<instanceName>" + instanceName + "</instanceName>");
                        } else {
                            // store adUserName and let the client select the instance
                            LoginHelper.StoreUserForInstanceSelection(adUserName);
                            Response.Write("<instanceSelection>true</instanceSelection>");
                            return string.Empty;
                        }
                    }
                    else {
                        // Users who are not instance users are checked against the default
                        // instance again and, if they pass, are logged in there.
                        if (!CheckUserContext(userContext, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName)) return string.Empty;
                    }
                }
                else {
                    // instanceName is supplied and we need to check if we can open that instance
                    if (ServerConfigurationClient.CheckAccountIsInstanceUser(adUserName)) {
                        // Instance users may not name the default instance. The exception is
                        // caught below and yields an empty session value.
                        if (String.Equals(instanceName, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName,
                                 StringComparison.InvariantCultureIgnoreCase)) {
                            throw new Exception(String.Format("This user cannot log in '{0}'", instanceName));
                        }

                        Server server;
                        // login to the instance server
                        if (LoginHelper.CheckIfInstanceOnDifferentServer(instanceName, out server)) {
                            LoginHelper.LoginToInstanceServer(adUserName, instanceName, server);
                        }
                    }
                    // Only a non-default instance goes through CheckInstance; for the default
                    // instance, just the user check runs.
                    if (!String.Equals(instanceName, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName, StringComparison.InvariantCultureIgnoreCase)) {
                        if (!CheckInstance(instanceName)) return string.Empty;
                    }
                    
                    // check user context
                    if (!CheckUserContext(userContext, instanceName)) return string.Empty;
                }
                var result = service.LoginUser(userContext);
                return result.SessionValue;
            }
            catch (Exception) {
                // Don't do anything, the sessionvalue is not set in the cookie.
            }

            return string.Empty;
        }

        /// <summary>
        /// Any exception from the helper's check becomes false, so callers can return an empty
        /// session value instead of throwing.
        /// </summary>
        private bool CheckUserContext(AbstractUserContext userContext, string instanceName) {
            bool result = true;
            try {
                LoginHelper.CheckUserContext(userContext, instanceName, true);
            }
            catch {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A null or empty name throws instead of returning false. Any failure while resetting the
        /// service client helper or setting it up for the instance is reported as false.
        /// </summary>
        private bool CheckInstance(string instanceName) {
            if(string.IsNullOrEmpty(instanceName)) 
                throw new ArgumentNullException("instanceName");

            bool result = true;
            try {
                ServiceClientsAspNetHelper.Reset();
                ServiceClientsAspNetHelper.Setup(instanceName);
            }
            catch (Exception) {
                result = false;
            }
            return result;
        }
    }
}
