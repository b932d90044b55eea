/*
 * Data holder for one entry of a folder listing: display name, type, creator, identifier, and
 * whether the entry is a folder or hidden. It carries no behavior of its own.
 */
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Folder.FolderContent;
using DecisionsFramework.ServiceLayer.Utilities;

using Decisions.IPhoneWebApp.AppCode.Abstract;

namespace Decisions.IPhoneWebApp.AppCode.Concrete
{
    public class FolderContentItem
    {
        public string EntityName { get; set; }
        public string TypeName { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Lets the same listing mix subfolders with other entities.
        /// </summary>
        public bool IsFolder { get; set; }
        public string EntityId { get; set; }
        public bool Hidden { get; set; }
    }
}
