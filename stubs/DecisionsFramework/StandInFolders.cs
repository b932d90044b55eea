// Stand-in for the platform's server, continued: the folder tree (the seed's Folders; a folder's parent
// is its "parent" attribute; its entities are its Entity children, with descriptions) and each
// account's favourite and recent folders (account attributes); the actions of folders and entities.
using System;
using System.Linq;
using System.Xml.Linq;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static XElement[] FolderElements { get { return Seed.Element("Folders").Elements("Folder").ToArray(); } }

        private static XElement FolderElement(string id) { return FolderElements.FirstOrDefault(f => (string)f.Attribute("id") == id); }

        /// <summary>"Parent/Child" from the root.</summary>
        private static string FolderPath(XElement folder)
        {
            var parent = FolderElement((string)folder.Attribute("parent"));
            return (parent == null ? "" : FolderPath(parent) + "/") + (string)folder.Attribute("name");
        }

        private static FolderForTree ForTree(XElement folder)
        {
            return new FolderForTree { FolderID = (string)folder.Attribute("id"), FolderName = (string)folder.Attribute("name"), FolderTypeName = "Folder", CreatedBy = (string)folder.Attribute("createdBy"),
                HasSubFolders = FolderElements.Any(f => (string)f.Attribute("parent") == (string)folder.Attribute("id")) };
        }

        private static Folder ToFolder(XElement folder)
        {
            return new Folder { FolderID = (string)folder.Attribute("id"), EntityName = (string)folder.Attribute("name") };
        }

        internal static FolderForTree[] SubFolders(string parentId)
        {
            return FolderElements.Where(f => (string)f.Attribute("parent") == parentId).Select(ForTree).ToArray();
        }

        /// <summary>The account's folders listed in one of its attributes (favorites, recent).</summary>
        private static XElement[] AccountFolders(string accountId, string attribute)
        {
            var account = FindAccount(accountId);
            string ids = account == null ? "" : (string)account.Attribute(attribute) ?? "";
            return ids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(FolderElement).Where(f => f != null).ToArray();
        }

        internal static Folder[] Favorites(string accountId) { return AccountFolders(accountId, "favorites").Select(ToFolder).ToArray(); }

        internal static FolderForTree[] RecentFolders(string accountId) { return AccountFolders(accountId, "recent").Select(ForTree).ToArray(); }

        internal static void SetFavorite(string accountId, string folderId, bool favorite)
        {
            if (FolderElement(folderId) == null) throw Fault(30005, "No folder was found with id " + folderId);
            var account = FindAccount(accountId);
            lock (sync)
            {
                var ids = ((string)account.Attribute("favorites") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(id => id != folderId).ToList();
                if (favorite) ids.Add(folderId);
                account.SetAttributeValue("favorites", string.Join(";", ids));
            }
        }

        private static EntityHeaderData ToEntity(XElement entity)
        {
            string type = (string)entity.Attribute("type");
            return new EntityHeaderData { Id = (string)entity.Attribute("id"), EntityName = (string)entity.Attribute("name"), FolderID = (string)entity.Parent.Attribute("id"),
                TypeName = type, ShortTypeName = type.Split('.').Last(), CreatedBy = (string)entity.Attribute("createdBy"), Hidden = (bool?)entity.Attribute("hidden") ?? false };
        }

        private static XElement EntityElement(string id) { return FolderElements.Elements("Entity").FirstOrDefault(e => (string)e.Attribute("id") == id); }

        internal static EntityHeaderData[] FolderEntities(string folderId) { return FolderElements.Where(f => (string)f.Attribute("id") == folderId).Elements("Entity").Select(ToEntity).ToArray(); }

        /// <summary>A folder (its folder is its parent) or an entity of a folder, or null.</summary>
        internal static EntityHeaderData EntityById(string id)
        {
            var folder = FolderElement(id);
            if (folder == null) return EntityElement(id) == null ? null : ToEntity(EntityElement(id));
            return new EntityHeaderData { Id = id, EntityName = (string)folder.Attribute("name"), FolderID = (string)folder.Attribute("parent"),
                TypeName = typeof(Folder).FullName, ShortTypeName = "Folder", CreatedBy = (string)folder.Attribute("createdBy") };
        }

        /// <summary>The folders' entities whose name holds the text, filtered by type, creator, creation and modification date, folder and hidden flag.</summary>
        internal static EntityHeaderData[] Search(string text, string[] types, bool includeHidden, string createdBy, DateTime? createdAfter, DateTime? modifiedAfter, string folderId)
        {
            return FolderElements.Elements("Entity")
                .Where(e => createdAfter == null || (DateTime)e.Attribute("created") >= createdAfter)
                .Where(e => modifiedAfter == null || (DateTime)e.Attribute("modified") >= modifiedAfter)
                .Select(ToEntity)
                .Where(e => e.EntityName.IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(e => types == null || types.Length == 0 || types.Contains(e.TypeName))
                .Where(e => includeHidden || !e.Hidden)
                .Where(e => string.IsNullOrEmpty(createdBy) || string.Equals(e.CreatedBy, createdBy, StringComparison.OrdinalIgnoreCase))
                .Where(e => folderId == null || e.FolderID == folderId).ToArray();
        }

        internal static string[] EntityTypes()
        {
            return new[] { typeof(Folder).FullName }.Concat(FolderElements.Elements("Entity").Select(e => (string)e.Attribute("type"))).Distinct().ToArray();
        }

        /// <summary>A report's rows (its Row children); a row naming an entity carries that entity's report action.</summary>
        internal static Design.Report.Service.Comunication.ReportTextOutput[] ReportRows(string reportId, Design.Report.Service.Comunication.ReportTextOutputType type)
        {
            var report = EntityElement(reportId);
            if (report == null) throw Fault(30060, "No report was found with id " + reportId);
            return report.Elements("Row").Select(r => new Design.Report.Service.Comunication.ReportTextOutput
            {
                ItemText = type == Design.Report.Service.Comunication.ReportTextOutputType.Full ? "<html><body>" + r.Value + "</body></html>" : r.Value,
                Actions = r.Attribute("entity") == null ? null : new[] { new Design.Report.EntityReportAction { EntityID = (string)r.Attribute("entity"), EntityTypeName = ToEntity(EntityElement((string)r.Attribute("entity"))).TypeName } }
            }).ToArray();
        }

        internal static void DeleteEntity(string id)
        {
            var entity = EntityElement(id);
            if (entity == null) throw Fault(30061, "No entity was found with id " + id);
            lock (sync) entity.Remove();
        }

        /// <summary>The folder or entity element with that id; an unknown id fails.</summary>
        private static XElement KnownItem(string id)
        {
            var item = FolderElement(id) ?? EntityElement(id);
            if (item == null) throw Fault(30061, "No entity was found with id " + id);
            return item;
        }

        /// <summary>Keeps what an action's OK sent for an entity or folder (a Value child named by the action), shown with the entity's data.</summary>
        internal static void SetEntityValue(string id, string actionName, string value)
        {
            var entity = KnownItem(id);
            lock (sync)
            {
                entity.Elements("Value").Where(v => (string)v.Attribute("action") == actionName).Remove();
                entity.Add(new XElement("Value", new XAttribute("action", actionName), value));
            }
        }

        /// <summary>An entity's data, one field a row: its name, type and description, then the values its actions kept.</summary>
        internal static Design.Report.Service.Comunication.ResultData EntityData(string id)
        {
            var item = KnownItem(id);
            var header = EntityById(id);
            var fields = new[] { new object[] { "Name", header.EntityName }, new object[] { "Type", header.ShortTypeName }, new object[] { "Description", Description(id) } }
                .Concat(item.Elements("Value").Select(v => new object[] { (string)v.Attribute("action"), v.Value }));
            return new Design.Report.Service.Comunication.ResultData { Columns = new[] { "Field", "Value" }, Rows = fields.Select(f => new Design.Report.Service.Comunication.ReportRow { Data = f }).ToArray() };
        }

        /// <summary>A display-method action's return: its "format" filled with the entity's name and its number of report rows.</summary>
        internal static string DisplayMethodReturn(string actionName, string id)
        {
            var item = KnownItem(id);
            return string.Format((string)ActionElement(actionName).Attribute("format"), EntityById(id).EntityName, item.Elements("Row").Count());
        }

        internal static string Description(string id) { return (string)(FolderElement(id) ?? EntityElement(id))?.Attribute("description"); }

        /// <summary>The seed's actions that apply everywhere (global) or to entities of the type, of the asked action types when they name one.</summary>
        internal static ServiceLayer.Actions.BaseActionType[] Actions(ServiceLayer.Actions.EntityActionType[] actionTypes, bool global, string entityType)
        {
            return Seed.Element("Actions").Elements("Action")
                .Where(a => global ? (bool?)a.Attribute("global") == true : entityType != null && (string)a.Attribute("entityType") == entityType.Split('.').Last())
                .Where(a => a.Attribute("actionType") == null || actionTypes == null || actionTypes.Any(t => t.ToString() == (string)a.Attribute("actionType")))
                .Select(a => GetAction((string)a.Attribute("ActionUniqueName"))).ToArray();
        }
    }
}
