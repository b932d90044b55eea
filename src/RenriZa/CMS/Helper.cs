/*
 * Wraps the DecisionsFramework folder and document service clients for the CMS pages and the
 * editor's image browser, all bound to the user context captured at construction. Folder and
 * entity lookups keep a one-entry cache per instance, so repeated calls with the same path skip
 * the service round trip. It also turns site paths into page-relative links and expands "~" URLs
 * against the running web application.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Net.Security;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.ServiceLayer.Services.Document.FileName;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.Data.DataTypes;
using System.Web;
namespace RenriZa.CMS
{
	public class Helper
	{
		public const string EDIT_PAGE = "EditPage.aspx";
		public const string CMS_DIR = "CMS";

		/// <summary>
		/// Captured once in the constructor and passed to every service call, so one Helper acts
		/// for a single user.
		/// </summary>
		DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext;
		DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient folderClient;
		DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient documentClient;
		private DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(Helper));

		/// <summary>
		/// Both service clients and the user context are created here, so they exist before any
		/// lookup runs.
		/// </summary>
		public Helper()
		{
			log.LogDebug(null, "creating FolderService client");
			folderClient = new DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient();

			log.LogDebug(null, "creating DocumentService client");
			documentClient = new DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient();

			userContext = RenriZa.Code.UserContextHolder.GetCurrentUserContext();

		}

		public DocumentServiceClient DocumentClient
		{
			get { return documentClient; }
		}

		public DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext UserContext
		{
			get { return userContext; }
		}

		/// <summary>
		/// One-entry cache: holds the folder for the last path asked. A later call with the same
		/// path returns it without calling the service, for the life of this instance.
		/// </summary>
		DecisionsFramework.ServiceLayer.Services.Folder.Folder result_GetFolderByPath = null;
		string path_GetFolderByPath = null;
		public Folder GetFolderByPath(string path)
		{
			if (path == null)
				throw new System.ArgumentNullException("path");
			// A null result is never reused, so a missing folder is asked for again on the next
			// call.
			if (path_GetFolderByPath == path && result_GetFolderByPath != null)
				return result_GetFolderByPath;

			path_GetFolderByPath = path;
			return result_GetFolderByPath = folderClient.GetFolderByPath(userContext, path);
		}

		/// <summary>
		/// Same one-entry cache scheme as GetFolderByPath, keyed on its own last path.
		/// </summary>
		DecisionsFramework.Data.ORMapper.EntityHeaderData[] result_GetAllEntitiesByPath = null;
		string path_GetAllEntititesByPath = null;
		public DecisionsFramework.Data.ORMapper.EntityHeaderData[] GetAllEntitiesByPath(string path)
		{
			if (path == null)
				throw new System.ArgumentNullException("path");
			if (path_GetAllEntititesByPath == path && result_GetAllEntitiesByPath != null)
				return result_GetAllEntitiesByPath;

			// Goes through GetFolderByPath, so its cache is filled or reused too; a missing folder
			// becomes an exception rather than a null.
			Folder folder = GetFolderByPath(path);
			if (folder == null)
				throw new System.Exception(string.Format("folder not found in path '{0}'", path));

			// The key is stored only after the folder was found, so a failed lookup leaves the
			// earlier cached pair in place.
			path_GetAllEntititesByPath = path;
			return result_GetAllEntitiesByPath = folderClient.GetAllEntities(userContext, folder.FolderID);
		}


		public DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetMyRootFoldersForTree()
		{
			return folderClient.GetMyRootFoldersForTree(userContext);
		}

		/// <summary>
		/// The extension is passed without a leading dot; ImagesProvider strips it before calling.
		/// </summary>
		public DecisionsFramework.ServiceLayer.Services.Document.Document[] GetDocumentsByExt(string path, string ext)
		{
			return documentClient.GetDocumentsByTypeAndPath(userContext, path, ext);
		}


		/// <summary>
		/// Both arguments are placed under the same dummy absolute prefix so Uri.MakeRelativeUri
		/// can compute the link. Example: file "sites/b/x.png" with dirPath "sites/a" gives
		/// "../b/x.png".
		/// </summary>
		public string MakeRelativePath(string file, string dirPath)
		{
			if (file == null)
				throw new System.ArgumentNullException("file");
			if (dirPath == null)
				throw new System.ArgumentNullException("path");

			const string prefix = "http://localhost/";

			Uri uri = new Uri(prefix + file.TrimStart(new char[] { '/' }).TrimEnd(new char[] { '/' }));
			// The trailing "/" makes the base a directory; without it the last segment would be
			// dropped when resolving the relative path.
			Uri baseUri = new Uri(prefix + dirPath.TrimStart(new char[] { '/' }).TrimEnd(new char[] { '/' }) + "/");
			Uri res = baseUri.MakeRelativeUri(uri);
			// OriginalString keeps the relative form exactly as MakeRelativeUri produced it.
			return res.OriginalString;
		}


		

		/// <summary>
		/// Null gives null, anything with "://" or not starting with "~" comes back unchanged, and
		/// "~" is expanded under the application's SLUI directory.
		/// </summary>
		public string ResolveUrl(string originalUrl)
		{

			//*** Absolute path - just return
			if (originalUrl == null)
				return null;

			if (originalUrl.IndexOf("://") != -1)
				return originalUrl;

			//*** Fix up image path for ~ root app dir directory
			if (originalUrl.StartsWith("~"))
			{
				// Example: ApplicationPath "/app" and "~/images/x.png" give
				// "/app/SLUI/images/x.png"; with ApplicationPath "/", the TrimEnd leaves "" and
				// the result is "/SLUI/images/x.png".
				string newUrl = "";
				if (HttpContext.Current != null)
					newUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/SLUI" +
						originalUrl.Substring(1).Replace("//", "/");
				else
					throw new ArgumentException("Invalid URL: Relative URL not allowed.");

				return newUrl;
			}

			return originalUrl;
		}
	}
}
