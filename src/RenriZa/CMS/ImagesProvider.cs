/*
 * Serves as the CuteEditor file storage back end, so the editor's image browser lists
 * DecisionsFramework folders as directories and their documents as files. Paths from the editor
 * are first resolved against VirtualRoot by CalcPath; listings and uploads then go through a
 * Helper, which calls the folder and document services. The constructor needs the session values
 * "pagePath" and "currentPath": the first is the base for GetFileUrl links, the second prefixes
 * each listed file's URL. Only listing, uploading and path queries work; copy, move, rename,
 * delete, directory creation and reading file bytes throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using CuteEditor.Impl;
using CuteEditor;

using System.IO;
using System.Web;
using DecisionsFramework.Data.DataTypes;
namespace RenriZa.CMS
{
    public class ImagesProvider : CuteEditor.Impl.FileStorage
	{
		/// <summary>
		/// Created per provider, so the Helper's one-entry folder caches last as long as this
		/// instance.
		/// </summary>
		private Helper helper;
		private string pagePath;
		private string currentPath;
		private string virtualRoot = "/";
		DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(ImagesProvider));

		public ImagesProvider(HttpContext context)
			: base(context)
		{
			helper = new Helper();
			pagePath = (string)context.Session["pagePath"];
			if (pagePath == null)
				throw new System.Exception("pagePath has not been set");
			// Forced to end in "/" so MakeRelativePath treats it as a directory.
			pagePath = pagePath.TrimEnd(new char[] { '/' }) + "/";
			currentPath = context.Session["currentPath"] != null ? context.Session["currentPath"].ToString() : null;
			if (currentPath == null)
				throw new System.Exception("currentPath has not been set");

		}

		/// <summary>
		/// Resolves relpath against path: a rooted relpath replaces it, while a relative one is
		/// walked segment by segment, with ".." dropping the last segment and empty segments
		/// skipped.
		/// </summary>
		private string CalcPath(string path, string relpath)
		{
			path = path.Replace('\\', '/');
			// A path that is not rooted is first resolved against VirtualRoot itself, so this
			// recursion ends at a rooted path.
			if (!path.StartsWith("/"))
				path = this.CalcPath(this.VirtualRoot, path);
			if (relpath == null || relpath == "")
			{
				return path;
			}
			else if (relpath.StartsWith("/"))
			{
				// Rooted input may not contain "..", so it cannot climb above the root.
				if (relpath.IndexOf("..") != -1)
					throw new Exception("Absolute path can't contain '..'");
				if (relpath == "/")
					return relpath;
				else
					return relpath.TrimEnd(new char[] { '/' });
			}
			else
			{
				// Both "/" and "\" count as separators here.
				string[] sp = relpath.Split("/\\".ToCharArray());
				foreach (string s in sp)
				{
					if (s == "")
					{
						continue;
					}
					else if (s == "..")
					{
						int i = -1;
						if (path != null && path != "")
							i = path.LastIndexOf('/', path.Length - 2);
						if (i == -1)
						{
							path = null;
						}
						else
						{
							path = path.Substring(0, i);
						}
					}
					else
					{
						// Starting from "/" this yields "//a"; the Replace at the end reduces it
						// to "/a".
						path = path + "/" + s;
					}
				}
				// Backing out of "/a" with ".." leaves "", which is returned as the root "/".
				if (path == "")
					return "/";
				else
					return path.Replace("//", "/");
			}
		}

		/// <summary>
		/// Compares paths with trailing slashes ignored, so "/" and "" match, as do "/a/" and "/a".
		/// </summary>
		private bool PathsAreEquals(string path1, string path2)
		{
			if (path1 == null)
				throw new System.ArgumentNullException("path1");
			if (path2 == null)
				throw new System.ArgumentNullException("path2");
			return path1.TrimEnd(new char[] { '/' }) == path2.TrimEnd(new char[] { '/' });
		}

		public override string CopyDirectory(string dirpath, string targetdir)
		{
			throw new NotSupportedException();
		}

		public override string CopyFile(string filepath, string targetdir)
		{
			throw new NotSupportedException();
		}

		public override string CreateDirectory(string dirpath, string dirname)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The document goes into the folder at the resolved path; an existing document there is
		/// replaced. Its title is the file name without extension. Example: dirpath "img" and
		/// "logo.png" store in "/img" and return "/img/logo.png".
		/// </summary>
		public override string CreateFile(string dirpath, string filename, byte[] filedata)
		{
			string path = CalcPath(this.VirtualRoot, dirpath);
            helper.DocumentClient.AddDocumentInFolderPath(helper.UserContext, path, new TitleDescriptionAndFile { File = new FileData { FileName = filename, Contents = filedata }, Title = System.IO.Path.GetFileNameWithoutExtension(filename) }, DecisionsFramework.ServiceLayer.Services.Document.DocumentExistsBehavior.Replace);
			return path.TrimEnd(new char[] { '/' }) + "/" + filename;
		}

		public override void DeleteDirectory(string dirpath)
		{
			throw new NotSupportedException();
		}

		public override void DeleteFile(string filepath)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The root lists the user's root folders from the folder tree; any other path lists only
		/// the subfolders among the folder's entities, and its documents are left to GetFileItems.
		/// </summary>
		public override CuteEditor.Impl.DirectoryItem[] GetDirectoryItems(string dirpath, bool getcount)
		{
			if (dirpath == null)
				throw new System.ArgumentNullException("dirpath");

			string path = CalcPath(this.VirtualRoot, dirpath);

			List<CuteEditor.Impl.DirectoryItem> res = new List<CuteEditor.Impl.DirectoryItem>();
			if (path == "/")
			{
				//return root folders
				log.LogDebug(null, "getting my root folders");
				DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] folders = helper.GetMyRootFoldersForTree();
				for (int i = 0; i < folders.Length; i++)
				{
					DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree folder = folders[i];
					CuteEditor.Impl.DirectoryItem item = new CuteEditor.Impl.DirectoryItem();
					item.Name = folder.FolderName;
					item.Path = "/" + folder.FolderName;
					// A ChildCount of 1 only marks the folder as expandable; the real number of
					// children is not counted.
					if (getcount && folder.HasSubFolders)
						item.ChildCount = 1;
					res.Add(item);
				}
			}
			else
			{
				log.LogDebug(null, "getting all entities in folder '{0}'", path);
				DecisionsFramework.Data.ORMapper.EntityHeaderData[] entities = helper.GetAllEntitiesByPath(path);
				for (int i = 0; i < entities.Length; i++)
				{
					DecisionsFramework.Data.ORMapper.EntityHeaderData entity = entities[i];
					// Entities are matched by full type name, so only Folder entries become
					// directory items.
					if (entity.TypeName == typeof(DecisionsFramework.ServiceLayer.Services.Folder.Folder).FullName)
					{
						//it's a subfolder, add it to the response
						CuteEditor.Impl.DirectoryItem item = new CuteEditor.Impl.DirectoryItem();
						item.Name = entity.EntityName;
						item.Path = path.TrimEnd(new char[] { '/' }) + "/" + entity.EntityName;
						// No subfolder check is made here, so every subfolder is shown as
						// expandable when counts are asked for.
						if (getcount)
							item.ChildCount = 1;
						res.Add(item);
					}
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// No size is computed; every directory reports 0.
		/// </summary>
		public override double GetDirectorySize(string dirpath)
		{
			return 0;
		}

		public override string GetDirectoryText(string dirpath)
		{
			dirpath = CalcPath(this.VirtualRoot, dirpath);
			return dirpath;
		}

		public override byte[] GetFileData(string filepath)
		{
			throw new NotSupportedException();
		}

		public override CuteEditor.Impl.FileItem[] GetFileItems(string dirpath, string searchpattern)
		{
			string path = CalcPath(this.VirtualRoot, dirpath);
			// The search pattern gives only its extension, without the dot: "*.jpg" yields "jpg",
			// the form GetDocumentsByExt takes.
			string ext = System.IO.Path.GetExtension(searchpattern).TrimStart(new char[] { '.' });
			List<CuteEditor.Impl.FileItem> res = new List<CuteEditor.Impl.FileItem>();
			log.LogDebug(null, "getting documents in folder '{0}' with extension '{1}'", path, ext);
			DecisionsFramework.ServiceLayer.Services.Document.Document[] docs = helper.GetDocumentsByExt(path, ext);
			for (int i = 0; i < docs.Length; i++)
			{
				DecisionsFramework.ServiceLayer.Services.Document.Document doc = docs[i];
				CuteEditor.Impl.FileItem item = new FileItem();
				item.Name = doc.DocumentName;
				item.LastWriteTime = doc.ModifiedDate;
				item.CreationTime = doc.CreatedOnDate;
				item.Length = doc.DocumentSize;
				// The first path segment is dropped and replaced by currentPath. Example: path
				// "/sites/site1/img" with currentPath "/x/" and document "logo" gives
				// "/x/site1/img/logo.jpg".
				string[] elems = path.Trim(new char[] { '/' }).Split(new char[] { '/' });
				string fullPath = string.Empty;
				for (int x = 1; x < elems.Length; x++)
				{
					fullPath += elems[x] + "/";
				}
				// The extension is appended here because the document name is stored without it.
				item.Path = item.Url = this.currentPath + fullPath + doc.DocumentName + "." + ext;
				res.Add(item);
			}
			return res.ToArray();
		}

		public override string GetFileName(string filepath)
		{
			filepath = CalcPath(this.VirtualRoot, filepath);
			return System.IO.Path.GetFileName(filepath);
		}

		public override string GetFileUrl(string filepath)
		{
			// Links are made relative to the page being edited, with any leading "/" trimmed.
			return helper.MakeRelativePath(filepath, this.pagePath).TrimStart(new char[] { '/' });
		}

		public override string GetParentDirectory(string dirpath)
		{
			string path = CalcPath(this.VirtualRoot, dirpath);
			// At the virtual root there is no parent, so null is returned.
			if (PathsAreEquals(path, this.VirtualRoot))
				return null;
			try
			{
				// System.IO.Path may give backslashes, which are turned back into "/". Example:
				// "/a/b" gives "/a".
				return System.IO.Path.GetDirectoryName(dirpath).Replace("\\", "/");
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(string.Format("error getting parent directory for '{0}'", dirpath), ex);
			}
		}

		public override string MoveDirectory(string dirpath, string targetdir)
		{
			throw new NotSupportedException();
		}

		public override string MoveFile(string filepath, string targetdir)
		{
			throw new NotSupportedException();
		}

		public override string RenameDirectory(string dirpath, string name)
		{
			throw new NotSupportedException();
		}

		public override string RenameFile(string filepath, string name)
		{
			throw new NotSupportedException();
		}

		public override string TranslateTargetDirectory(string dirpath, string relpath)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// CalcPath uses this as the base for relative paths; it defaults to "/".
		/// </summary>
		public override string VirtualRoot
		{
			get { return this.virtualRoot; }
			set { this.virtualRoot = value; }
		}

	}
}
