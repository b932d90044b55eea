/*
 * Base page holding the navigation state that the folder, item, search and action pages share. The
 * current path comes from the foldersPath request value or else the session. The request's folder
 * and entity are fetched lazily, at most once per page instance, and the listing filter lives in
 * session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Data.ORMapper;

namespace Decisions.IPhoneWebApp
{
	public abstract class BasePage : Page
	{
		private bool _folderWasFetched;

		private DecisionsFramework.ServiceLayer.Services.Folder.Folder _currentFolder;
		public string CurrentPath
		{
			get
			{
				return string.IsNullOrEmpty(Request["foldersPath"]) ? ((string)Session["CurrentPath"] ?? string.Empty) : Request["foldersPath"];
			}
		}

		public string CurrentPathForUrl
		{
			get
			{
				// Each segment is URL-encoded separately and the segments are rejoined with '/',
				// with empty ones dropped: /Root/My Folder/ becomes Root/My+Folder.
				return string.IsNullOrEmpty(CurrentPath) ? string.Empty : CurrentPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(string.Empty, (line, next) => line + (line.Length == 0 ? Server.UrlEncode(next) : "/" + Server.UrlEncode(next)));
			}
		}

		public DecisionsFramework.ServiceLayer.Services.Folder.Folder CurrentFolder
		{
			get
			{
				if (_folderWasFetched) return _currentFolder; // so if it is another folder name - will still look for it only once

				// The flag is set before the lookup, so a null result is cached too and not
				// queried again.
				_folderWasFetched = true;

				_currentFolder = RepositoryFactory.GetInstance().FoldersRepository().GetCurrentFolder(Request.GetCurrentContext(), CurrentPath);

				return _currentFolder;
			}
		}

		private EntityHeaderData _currentEntity;
		private bool _entityWasFetched;
		public EntityHeaderData CurrentEntity
		{
			get
			{
				if (_entityWasFetched) return _currentEntity;

				_entityWasFetched = true;

				if (string.IsNullOrEmpty(Request["entityId"]))
					return null;

				string entityId = Request["entityId"];
				_currentEntity = RepositoryFactory.GetInstance().FoldersRepository().GetEntity(Request.GetCurrentContext(), entityId);

				return _currentEntity;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Only Folder pages write the path back, so other pages without foldersPath fall back
			// to the last folder viewed.
			if(this is Folder)
				Session["CurrentPath"] = CurrentPath;
		}

		public FilterDescription CurrentFilterDescription {
			get {
				if(Session["CurrentFilterDescription"] == null)
					Session["CurrentFilterDescription"] = new FilterDescription(string.Empty, false);

				return (FilterDescription)Session["CurrentFilterDescription"];
			}
			set {
				Session["CurrentFilterDescription"] = value;
			}
		}

    
	}
}
