/*
 * Serves virtual paths of the form ~/App_Resource/<assembly>/<resource> from manifest resources
 * embedded in assemblies the application references, and passes every other path to the base
 * provider. FileExists and GetFile recognise the prefix, and GetFile returns an
 * AssemblyResourceVirtualFile. That file's Open finds the assembly and resource only when the
 * content is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Hosting;
using System.Web.Caching;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Web.Compilation;

namespace Decisions.IPhoneWebApp {
	public class AssemblyResourceProvider : VirtualPathProvider {

		public AssemblyResourceProvider() {}

		private bool IsAppResourcePath(String virtualPath) {
			String checkPath = VirtualPathUtility.ToAppRelative(virtualPath);
			return checkPath.StartsWith("~/App_Resource/", StringComparison.InvariantCultureIgnoreCase);
		}

		public override bool FileExists(string virtualPath) {
			// Any path under the prefix reports as existing, even when no such resource is
			// present; a missing assembly or resource only shows up when Open throws.
			return (IsAppResourcePath(virtualPath) || base.FileExists(virtualPath));
		}

		public override VirtualFile GetFile(string virtualPath) {
			if (IsAppResourcePath(virtualPath))
				return new AssemblyResourceVirtualFile(virtualPath);
			else
				return base.GetFile(virtualPath);
		}

		public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart) {
			// Embedded resources have no file on disk to watch, so no cache dependency is returned
			// for them.
			if (IsAppResourcePath(virtualPath))
				return null;
			return base.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
		}
	}

	internal class AssemblyResourceVirtualFile : VirtualFile {
		private string path;

		public AssemblyResourceVirtualFile(string virtualPath)
			: base(virtualPath) {
			path = VirtualPathUtility.ToAppRelative(virtualPath);
		}

		public override Stream Open() {
			// Example: ~/App_Resource/MyLib/MyLib.logo.png splits into ~, App_Resource, MyLib and
			// MyLib.logo.png; a shorter path throws IndexOutOfRangeException, and segments past
			// the fourth are ignored.
			string[] parts = path.Split(new char[] { '/' });
			//path must be valid here (was checked in GetFile()) : ~/App_Resource/<assembly name>/<resource name>
			//parts[2] : the assembly name
			//parts[3] : the manifest resource name inside the assembly
			string resAssemblyname = parts[2];
			string resName = parts[3];

			// only an assembly the application references, never one the request names from elsewhere
			Assembly assembly = BuildManager.GetReferencedAssemblies().Cast<Assembly>().FirstOrDefault(a => string.Equals(a.GetName().Name, resAssemblyname, StringComparison.OrdinalIgnoreCase));
			if (assembly == null) {
				throw new Exception(string.Format("Can't load assembly by name {0}", resAssemblyname));
			}
			Stream res = assembly.GetManifestResourceStream(resName);
			if (res == null)
				throw new Exception(string.Format("The file '{0}' was not found in resource ", resName));

			return res;
		}
	}
}
