/*
 * Describes a signed-in user for forms authentication: it always reports IsAuthenticated true and
 * type "Forms", and uses the user ID as Name. It carries the instance name and lock flag fixed at
 * construction, plus a user context that can be replaced later.
 */
using System.Security.Principal;
using System.Web;

using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Code
{
    public class DecisionsIdentity : IIdentity
    {
        private string instanceName;
        private string userID;
        private AbstractUserContext userContext;
        private bool canBeLocked = true;

        public DecisionsIdentity(string instanceName, string userID, AbstractUserContext userContext, bool canBeLocked = true)
        {
            this.instanceName = instanceName;
            this.userID = userID;
            this.userContext = userContext;
            this.canBeLocked = canBeLocked;
        }

        public string AuthenticationType
        {
            get { return "Forms"; }
        }

        public bool IsAuthenticated
        {
            get { return true; }
        }

        public string Name
        {
            get { return userID; }
        }

        /// <summary>
        /// The only member that can change after construction; UserContextHolder reads it for the
        /// current request.
        /// </summary>
        public AbstractUserContext UserContext
        {
            get
            {
                return userContext;
            }
            set
            {
                userContext = value;
            }
        }

        public string InstanceName
        {
            get { return instanceName; }
        }

        public bool CanBeLocked
        {
            get { return canBeLocked; }
        }
    }
}
