/*
 * Reports system health using the support service and the Windows service manager. The service
 * check signals failure by throwing an HTTP 550 rather than by returning a value. The static web
 * methods return memory, database and file-system details only when the HealthCheckInSecure
 * setting is not true, and answer 404 otherwise. The button handler asks the support service to
 * simulate an outage, which the service check then reports as a failure.
 */
using DecisionsFramework.ServiceLayer.Services.Support;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Web.Configuration;
using System.Web.UI;
using System.ServiceProcess;
using System.Web.Services;
using RenriZa.Models.Account;
using System.Collections.Generic;
using RenriZa.Code;
using System.Security.AccessControl;

namespace RenriZa
{
    public partial class HealthCheck : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.AppendCookie(new System.Web.HttpCookie("cookietest", "1"));
        }
        
        /// <summary>
        /// Sets the status and then throws, so a caller never continues past a failed check.
        /// </summary>
        private void SendError(int code, string message)
        {
            Response.StatusCode = code;
            throw new System.Web.HttpException(code, message);
        }

        public FSHealthCheckData TryToGetFSHealthData()
        {
            SupportServiceClient supportServiceClient = new SupportServiceClient();
            return supportServiceClient.GetFSHealth();
        }

        /// <summary>
        /// Returns OK only if the check did not throw; InstName selects a named service instance.
        /// </summary>
        public string GetSHMStatus()
        {
            if (Request.Params != null && Request.Params["InstName"] != null)
            {
                IsSHMRunning(Request.Params["InstName"]);
            }
            else
            {
                IsSHMRunning(null);
            }
            return "OK";
        }

        public string GetAuthMode()
        {
            System.Configuration.Configuration rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~");
            System.Web.Configuration.SystemWebSectionGroup webSectionGroup =
           (System.Web.Configuration.SystemWebSectionGroup)rootWebConfig.GetSectionGroup("system.web");


            AuthenticationSection authSection = webSectionGroup.Authentication;

            // The mode is read from the system.web authentication section of the root web.config.
            return authSection.Mode.ToString();
        }

        private void IsSHMRunning(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                instanceName = "ServiceHostManager";
            }
            else
            {
                // With InstName Inst1, the service checked is ServiceHostManager$Inst1.
                instanceName = "ServiceHostManager$" + instanceName;

            }
            ServiceController shmService = new ServiceController(instanceName);
            bool isSimulatedOutageActive = false;
            // If the support service cannot be reached, no simulated outage is assumed and only
            // the service status decides.
            try
            {
                
                SupportServiceClient supportServiceClient = new SupportServiceClient();
                isSimulatedOutageActive = supportServiceClient.IsSimulatedOutageActive();
            }
            catch
            {

            }

            // Any status other than Running fails the check, including transitional states such as
            // StartPending.
            if (shmService.Status != ServiceControllerStatus.Running || isSimulatedOutageActive)
            {
                SendError(550, "ServiceHostManager failed health check.  Contact Support.");
            }
        }

        public static string GetVirtualPath()
        {
            // A root application gives an empty string instead of /, and /app is returned
            // unchanged.
            return System.Web.HttpRuntime.AppDomainAppVirtualPath.Equals("/") ? string.Empty : System.Web.HttpRuntime.AppDomainAppVirtualPath;
        }

        [WebMethod]
        public static MemoryDetalis GetMemoryDetals()
        {
            // Convert.ToBoolean treats a missing setting as false, so details are returned unless
            // the setting reads true; any value other than true or false throws.
            bool isHealthCheckInSecure = Convert.ToBoolean(WebConfigurationManager.AppSettings["HealthCheckInSecure"]);
            if (!isHealthCheckInSecure)
            {
                // This is available physical memory in GiB, divided as a decimal so the fraction
                // is kept.
                var memory = (decimal)new Microsoft.VisualBasic.Devices.ComputerInfo().AvailablePhysicalMemory / (1024 * 1024 * 1024);
                Process[] processes = Process.GetProcesses();
                List<ProcessDetails> processList = new List<ProcessDetails>();

                foreach (Process process in processes)
                {
                    // The division is done on integers before the conversion, so sizes are whole
                    // MiB. For example, 524,812,288 bytes (500.5 MiB) gives 500 and is not listed,
                    // because only values above 500 are.
                    decimal memoryusage = process.PrivateMemorySize64 / (1024 * 1024);
                    if (memoryusage > 500)
                    {
                        processList.Add(new ProcessDetails(process.ProcessName, memoryusage));
                    }
                }
                MemoryDetalis memoryDetalis = new MemoryDetalis();
                memoryDetalis.AvailableMemory = memory;
                memoryDetalis.ProcessDetails = processList.ToArray();
                return memoryDetalis;
            }
            else
            {
                throw new System.Web.HttpException((int)System.Net.HttpStatusCode.NotFound, "Not Found");
            }
        }

        [WebMethod]
        public static DatabaseHealthTableData[] GetDatabaseDetails()
        {
            bool isHealthCheckInSecure = Convert.ToBoolean(WebConfigurationManager.AppSettings["HealthCheckInSecure"]);
            if (!isHealthCheckInSecure)
            {
                // A null health result or a null table list yields an empty array.
                return ServicesHolder.SupportService.GetDBHealth()?.TableData ?? new DatabaseHealthTableData[0];
            }
            else
            {
                throw new System.Web.HttpException((int)System.Net.HttpStatusCode.NotFound, "Not Found");
            }
        }


        [WebMethod]
        public static FSUnitHealth[] GetFileSystemDetails()
        {
            bool isHealthCheckInSecure = Convert.ToBoolean(WebConfigurationManager.AppSettings["HealthCheckInSecure"]);
            if (!isHealthCheckInSecure)
            {
                var fileSystemHealthCheck = ServicesHolder.SupportService.GetFSHealth();
                return fileSystemHealthCheck?.FSHealth ?? new FSUnitHealth[0];
            }
            else
            {
                throw new System.Web.HttpException((int)System.Net.HttpStatusCode.NotFound, "Not Found");
            }
        }


        protected void simOutage_Click(object sender, EventArgs e)
        {
            SupportServiceClient supportServiceClient = new SupportServiceClient();
            // Int32.Parse throws if the seconds box is empty or not numeric.
            supportServiceClient.SimulateOutageOnHealthCheckPage(Int32.Parse(tbOutTimeInSeconds.Text));
        }
    }
}
