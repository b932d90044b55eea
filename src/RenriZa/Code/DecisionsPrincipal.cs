using System.Security.Principal;

namespace RenriZa.Code
{
    /// <summary>
    /// The signed-in user of a request: wraps the DecisionsIdentity built from the forms ticket.
    /// </summary>
    public class DecisionsPrincipal : IPrincipal
    {
        private readonly DecisionsIdentity identity;

        public DecisionsPrincipal(DecisionsIdentity identity)
        {
            this.identity = identity;
        }

        public IIdentity Identity
        {
            get { return identity; }
        }

        public bool IsInRole(string role)
        {
            return false;
        }
    }
}
