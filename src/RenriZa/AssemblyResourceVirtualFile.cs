using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Compilation;

namespace RenriZa
{
	/// <summary>
	/// A virtual file whose contents come from a manifest resource. The path is made app-relative
	/// once, at construction.
	/// </summary>
	class AssemblyResourceVirtualFile : VirtualFile
	{
		private string path;

		public AssemblyResourceVirtualFile(string virtualPath)
			: base(virtualPath)
		{
			// The ToAppRelative way is more semantically correct way of 
			// stripping an application path (app path, e.g. "/WebApp")
			// and giving the app-relative path (i.e. where the app is the
			// root), e.g. "~/App_Resource/..." or "~/Pages/Default.aspx"
			path = VirtualPathUtility.ToAppRelative(virtualPath);
		}

		// Loads the resource from an assembly; the path holds the assembly name:
		// e.g. "~/App_Resource/Assemblyname/AssemblyResourceName.aspx"
		public override Stream Open()
		{
			// Split the path into a string array for easier handling
			var pathParts = path.Split('/');
			// The 3rd part of the path will be the name of the assembly;
			// e.g. "~/App_Resource/Assemblyname/AssemblyResourceName.aspx"
			//                     |--------------
			string assemblyName = pathParts[2];
			// The 4th part of the path will be the name of the resource; and
			// note that the resource name follows standard .NET naming rules
			// so e.g. "~/AppCode/NS1/NS2/ClassName.cs" becomes "NS1.NS2.ClassName.cs"
			// For simple imaginary path you can see the first resourceName 
			// is "AssemblyResourceName.aspx"
			// e.g. "~/App_Resource/Assemblyname/AssemblyResourceName.aspx"
			//                                   |--------------------------
			string resourceName = pathParts[3];

			// Find the assembly among those the application references; it's
			// just the name (or short name) of the assembly, not the FQN.
			Assembly assembly = BuildManager.GetReferencedAssemblies().Cast<Assembly>().FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
			// Only assemblies the application references are searched. The short name is matched
			// ignoring case, so "mylib" finds "MyLib".
			if (assembly == null)
			{
				throw new Exception(string.Format(
						"Can't load assembly by name {0}", assemblyName));
			}

			// Get the resource we are interested in
			Stream resource = assembly.GetManifestResourceStream(resourceName);
			// The manifest resource name must match exactly and with the same case. Only the
			// fourth path segment is used, so the full dotted name must sit there:
			// "~/App_Resource/Lib/NS1.Page.aspx" asks for "NS1.Page.aspx".
			if (resource == null)
				throw new Exception(string.Format(
						"The file '{0}' was not found in resource ", resourceName));
			// The caller owns the returned stream and must close it.
			return resource;
		}
	}
}
