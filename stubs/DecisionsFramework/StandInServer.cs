// Stand-in for the platform's server: the in-memory store the service clients answer from.
using System;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        /// <summary>For the service calls whose job is not joined to the stand-in yet.</summary>
        public static NotImplementedException NotJoined()
        {
            return new NotImplementedException("The stand-in server does not answer this call yet.");
        }
    }
}
