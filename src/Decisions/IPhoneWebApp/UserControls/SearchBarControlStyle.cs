/*
 * Declares a two-value choice between TreeStyle and FolderStyle for the search bar control, with
 * no other members to handle.
 */
using Decisions.IPhoneWebApp.AppCode.Concrete;

namespace Decisions.IPhoneWebApp.UserControls
{
    using DecisionsFramework;
    using DecisionsFramework.ServiceLayer.Utilities;
    using RenriZa.Repositories;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using System.Web.UI.WebControls;

    public enum SearchBarControlStyle
    {
        TreeStyle,
        FolderStyle
    }
}
