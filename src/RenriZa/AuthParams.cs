/*
 * Holds the credential fields a request may supply; Helper.InternalGetUserContext takes the first
 * non-empty one, in a fixed priority, to build a user context.
 */
using System.Web;
using DecisionsFramework.Utilities.Data.Json;

namespace RenriZa
{
    public class AuthParams
    {
        public string GuestAccount { get; set; }
        public string SessionID { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public string AuthId { get; set; }
        public string JWTToken { get; set; }
    }
}
