/*
 * Creates a new element registration from query parameters and then sends the request to that
 * element's SLUI editor. The request needs ID and Type keys and a supported location, and Name is
 * also required. The folder comes from folderID, else from folderPath, else from the default
 * design folder in the designer settings. Validation, the folder lookup and the existence check
 * all run before CreateElement, so a failing request throws without creating anything. Afterwards
 * the query string is rewritten to carry registrationId and Action=edit.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Web;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using RenriZa.Code;
using DecisionsFramework.ServiceLayer;

namespace RenriZa.RewriteURL.Rules
{
    public class CreateElementRegistrationRule : IRewriteRule
    {
        private const string ID_PARAM = "ID";
        private const string Type_PARAM = "Type";
        private const string ACTION_PARAM_NAME = "Action";

        public string Name => "Create ElementRegistration Rule";
        public int Order => 80;
        public Processing GetProcessingInstruction(RewriteContext context)
        {
            return Processing.Stop;
        }

        public bool IsMatch(RewriteContext context)
        {
            if (context.QueryString.AllKeys.Contains(ID_PARAM, StringComparer.OrdinalIgnoreCase) && context.QueryString.AllKeys.Contains(Type_PARAM, StringComparer.OrdinalIgnoreCase))
            {
                string id;
                string type;
                // Optional parameters stay null when their key is absent, and the IsNullOrEmpty
                // checks below treat null the same as an empty value.
                string name = null;
                string templateId = null;
                string behavior = null;
                string folderId = null;
                string folderPath = null;
                Regex pageIsSupportedRegex = RewriteContext.PARAMETER_RULE_REGEX;
                if (pageIsSupportedRegex.IsMatch(context.Location))
                {
                    id = context.QueryString[ID_PARAM];
                    type = context.QueryString[Type_PARAM];
                    if (context.QueryString.AllKeys.Contains("Name", StringComparer.OrdinalIgnoreCase))
                        name = context.QueryString["Name"];
                    if (context.QueryString.AllKeys.Contains("templateID", StringComparer.OrdinalIgnoreCase))
                        templateId = context.QueryString["templateID"];
                    if (context.QueryString.AllKeys.Contains("behavior", StringComparer.OrdinalIgnoreCase))
                        behavior = context.QueryString["behavior"];
                    if (context.QueryString.AllKeys.Contains("folderID", StringComparer.OrdinalIgnoreCase))
                        folderId = context.QueryString["folderID"];
                    if (context.QueryString.AllKeys.Contains("folderPath", StringComparer.OrdinalIgnoreCase))
                        folderPath = context.QueryString["folderPath"];

                    // Type is checked before Name, so a request missing both reports "Type not
                    // specified".
                    if (String.IsNullOrEmpty(type))
                        throw new Exception("Type not specified");
                    if (String.IsNullOrEmpty(name))
                        throw new Exception("Name not specified");
                    // The user context is fetched once and reused for the folder lookup, the
                    // existence check, the settings read and the creation call.
                    var userContext = UserContextHolder.GetCurrentUserContext();

                    // An explicit folderID wins; folderPath is only looked up when folderID is
                    // missing or empty. An unknown path throws rather than falling back to the
                    // default folder.
                    if (String.IsNullOrEmpty(folderId) && !String.IsNullOrEmpty(folderPath))
                    {
                        var folder = ServicesHolder.FolderServiceClient.GetFolderByPath(userContext, folderPath);
                        if (folder == null)
                            throw new Exception($"Folder not found for path ='{folderPath}'");
                        folderId = folder.FolderID;
                    }

                    // The check uses the caller-supplied id, so an id that already exists aborts
                    // with an exception before CreateElement is called.
                    bool exists = ServicesHolder.ConfigurationStorageServiceClient.Exists(userContext, id);

                    if (exists)
                        throw new Exception($"{type} already exists for id '{id}'");

                    // Enum.Parse is case-sensitive here, so "flow" throws while "Flow" works. Any
                    // parsed type other than the five handled in the switch throws before the
                    // element is created.
                    ElementType elementType = (ElementType)Enum.Parse(typeof(ElementType), type);
                    if (!new[] { ElementType.Flow, ElementType.BusinessRule, ElementType.Page, ElementType.Form, ElementType.Report }.Contains(elementType))
                        throw new Exception("Invalid type passed to create element registration");
                    // This is reached only when neither folderID nor folderPath was supplied,
                    // because a resolved folderPath has already filled folderId.
                    if (String.IsNullOrEmpty(folderId))
                    {
                        folderId = Helper.GetPortalSettingsServiceClient().GetDesignerSettings(userContext).DefaultDesignFolder;
                    }

                    // The returned value replaces id, so the registrationId added below is
                    // whatever CreateElement hands back.
                    id = ServicesHolder.ConfigurationStorageServiceClient.CreateElement(userContext, folderId, name, templateId, elementType, behavior, id);
                    
                    // Only type, Id and folderID are removed; Name, templateID, behavior and
                    // folderPath stay in the query string passed on to the editor.
                    context.QueryString.Remove("type");
                    context.QueryString.Remove("Id");
                    context.QueryString.Remove("folderID");
                    context.AddToQueryString("registrationId", id);
                    context.AddToQueryString(ACTION_PARAM_NAME, "edit");
                    // Example: Type=Form on a supported location ends at FormEdit.aspx, with
                    // registrationId and Action=edit added to the query.
                    switch (elementType)
                    {
                        case ElementType.Flow:
                            context.Location = context.ResolveLocation("~/{0}/FlowEdit.aspx", "SLUI");
                            break;
                        case ElementType.BusinessRule:
                            context.Location = context.ResolveLocation("~/{0}/RuleEdit.aspx", "SLUI");
                            break;
                        case ElementType.Page:
                            context.Location = context.ResolveLocation("~/{0}/PageEdit.aspx", "SLUI");
                            break;
                        case ElementType.Form:
                            context.Location = context.ResolveLocation("~/{0}/FormEdit.aspx", "SLUI");
                            break;
                        case ElementType.Report:
                            context.Location = context.ResolveLocation("~/{0}/ReportDesigner.aspx", "SLUI");
                            break;
                        default:
                            throw new Exception("Invalid type passed to create element registration");
                    }

                    return true;
                }
            }
            return false;
        }
    }
}
