/*
 * Holds the build version string and parses it into a System.Version on each read.
 */
using System;

namespace Decisions {
    public class Version {
        public const string VERSION = "5.20.1.61570";

        private Version() {
        }

        public static System.Version VERSION_AS_VERSION => new System.Version(VERSION);
    }
}
