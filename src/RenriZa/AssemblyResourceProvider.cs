/*
 * Serves any app-relative path under ~/App_Resource/ as a virtual file read from an embedded
 * assembly resource, and passes every other path to the next provider in the chain. FileExists,
 * GetFile and GetCacheDependency share one prefix test, so such paths report as existing, open
 * through AssemblyResourceVirtualFile, and get no cache dependency.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;

namespace RenriZa
{
    public class AssemblyResourceProvider : VirtualPathProvider
    {

        #region Constructor

        public AssemblyResourceProvider() { }

        #endregion

        #region Properties

        /// <summary>
        /// The path is mapped to app-relative form first and then compared ignoring case, so
        /// "/WebApp/app_resource/Lib/Page.aspx" under an application at "/WebApp" matches.
        /// </summary>
        private bool IsAppResourcePath(String virtualPath)
        {
            String checkPath =
                VirtualPathUtility.ToAppRelative(virtualPath);
            return checkPath.StartsWith("~/App_Resource/",
                StringComparison.InvariantCultureIgnoreCase);
            // Looking in app_resource folder
        }

        #endregion

        #region Overrides

        public override bool FileExists(string virtualPath)
        {
            return (IsAppResourcePath(virtualPath) || base.FileExists(virtualPath));
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            if (IsAppResourcePath(virtualPath))
                return new AssemblyResourceVirtualFile(virtualPath);
            else
                return base.GetFile(virtualPath);
        }

        public override CacheDependency GetCacheDependency(
            string virtualPath,
            IEnumerable virtualPathDependencies,
            DateTime utcStart)
        {
            if (IsAppResourcePath(virtualPath))
                return null;
            else
                return base.GetCacheDependency(
                    virtualPath, virtualPathDependencies, utcStart);
        }
        #endregion
    }
}
