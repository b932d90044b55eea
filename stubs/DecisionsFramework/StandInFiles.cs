// Stand-in for the platform's server, continued: documents and stored images, file references read
// in ranges, the download-file action, the text action, the web client's DLLs and element
// registrations, on the one store (the seed's Documents, Images, Files and Actions; the DLLs are those
// of the web application's bin).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.FileReference;

namespace DecisionsFramework
{
    public static partial class StandInServer
    {
        private static XElement FindById(string collection, string id, string what)
        {
            var element = Seed.Element(collection).Elements().FirstOrDefault(e => (string)e.Attribute("id") == id);
            if (element == null) throw Fault(30030, string.Format("No {0} was found with id {1}", what, id));
            return element;
        }

        internal static byte[] DocumentData(string documentId) { return Convert.FromBase64String((string)FindById("Documents", documentId, "document").Attribute("data")); }

        /// <summary>The stored image as PNG, scaled to the size when one is given.</summary>
        internal static byte[] StoredImage(string imageId, int width, int height)
        {
            byte[] data = Convert.FromBase64String((string)FindById("Images", imageId, "image").Attribute("data"));
            if (width <= 0 || height <= 0) return data;
            using (var source = new Bitmap(new MemoryStream(data)))
            using (var scaled = new Bitmap(source, width, height))
            using (var output = new MemoryStream())
            {
                scaled.Save(output, ImageFormat.Png);
                return output.ToArray();
            }
        }

        /// <summary>A file's contents: its text repeated "repeat" times.</summary>
        private static byte[] FileContents(XElement file)
        {
            return Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat(file.Value, (int?)file.Attribute("repeat") ?? 1)));
        }

        internal static FileReference GetFileReference(string id)
        {
            var file = FindById("Files", id, "file");
            return new FileReference { FileName = (string)file.Attribute("name"), FileDateTime = (DateTime)file.Attribute("modified"), Size = FileContents(file).Length };
        }

        internal static FileData GetFileData(FileReference reference, int offset, int count)
        {
            var file = Seed.Element("Files").Elements().First(f => (string)f.Attribute("name") == reference.FileName);
            return new FileData(reference.FileName, FileContents(file).Skip(offset).Take(count).ToArray());
        }

        internal static FileData DownloadFile(string actionName, string entityId)
        {
            var file = FindById("Files", entityId, "file");
            if ((string)file.Attribute("downloadAction") != actionName) throw Fault(30031, string.Format("The action {0} does not apply to {1}", actionName, entityId));
            return new FileData((string)file.Attribute("name"), FileContents(file));
        }

        internal static FileInfoData[] WebDlls()
        {
            return new DirectoryInfo(HttpRuntime.BinDirectory).GetFiles("*.dll").Select(f => new FileInfoData { FileName = f.Name, Size = f.Length, ModifiedDate = f.LastWriteTimeUtc }).ToArray();
        }

        internal static FileData WebDll(string name)
        {
            string path = Path.Combine(HttpRuntime.BinDirectory, Path.GetFileName(name));
            if (!File.Exists(path)) throw Fault(30032, "No DLL named " + name);
            return new FileData(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        private static XElement ActionElement(string uniqueName)
        {
            return Seed.Element("Actions").Elements("Action").FirstOrDefault(a => (string)a.Attribute("ActionUniqueName") == uniqueName);
        }

        /// <summary>The action of the seed's Actions with that unique name (of its type, else a GetStringAction, which keeps its current answer), or null;
        /// its choices are its Choice children, its groups the names in "groups".</summary>
        internal static ServiceLayer.Actions.BaseActionType GetAction(string uniqueName)
        {
            var element = ActionElement(uniqueName);
            if (element == null) return null;
            string type = (string)element.Attribute("type");
            var action = type == null ? new ServiceLayer.Actions.Common.GetStringAction()
                : (ServiceLayer.Actions.BaseActionType)Activator.CreateInstance(typeof(StandInServer).Assembly.GetTypes().First(t => t.Name == type));
            Fill(action, element);
            var answer = action.GetType().GetProperty("CurrentAnswer");
            if (answer != null && answer.PropertyType == typeof(ServiceLayer.Actions.Common.TitleAndDescription))
                answer.SetValue(action, new ServiceLayer.Actions.Common.TitleAndDescription { Title = (string)element.Attribute("answerTitle"), Description = (string)element.Attribute("answerDescription") }, null);
            var choices = action.GetType().GetProperty("Choices");
            if (choices != null)
                choices.SetValue(action, element.Elements("Choice").Select(c => new ServiceLayer.Actions.Common.ActionSelectionItem { Id = (string)c.Attribute("Id"), DisplayText = (string)c.Attribute("DisplayText") }).ToArray(), null);
            var groups = action as ServiceLayer.Actions.Common.SelectGroupsAction;
            if (groups != null)
                groups.Groups = ((string)element.Attribute("groups") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(g => new ServiceLayer.Services.Groups.Group { GroupId = g, EntityName = g }).ToArray();
            if (element.Attribute("handler") != null)
                action.WebFormActionHandler = new ServiceLayer.Actions.WebFormActionHandlerInfo { ClassName = (string)element.Attribute("handler") };
            return action;
        }

        /// <summary>Keeps a value on the action (its answer "CurrentAnswer", the entity it last ran for "lastEntity" ...), read back by GetAction.</summary>
        internal static void SetActionAttribute(string uniqueName, string name, string value)
        {
            var element = ActionElement(uniqueName);
            if (element == null) throw Fault(30033, "No action is named " + uniqueName);
            lock (sync) element.SetAttributeValue(name, value);
        }

        internal static ElementRegistration ElementRegistration(string id, string accountId)
        {
            var element = ReadableElement(id, accountId);
            return new ElementRegistration { ComponentRegistrationId = id, EntityName = (string)element.Attribute("name"), ElementAttribute = TypesOf(element) };
        }

        /// <summary>An element's configuration: its definition as stored.</summary>
        internal static byte[] ElementConfiguration(string id, string accountId) { return Encoding.UTF8.GetBytes(ReadableElement(id, accountId).ToString()); }

        /// <summary>An element whose "readers" names accounts (separated by ';') is read by those accounts only.</summary>
        private static XElement ReadableElement(string id, string accountId)
        {
            var element = FindElement(id, null);
            if (element.Attribute("readers") != null && !((string)element.Attribute("readers")).Split(';').Contains(accountId)) throw Fault(30026, "The account may not read " + id);
            return element;
        }
    }
}
