/*
 * Lists the three folder views, ChildItems, Actions and Details, and no others.
 */
namespace Decisions.IPhoneWebApp
{
    public enum ViewFolderType
    {
        ChildItems,
        Actions,
        Details
    }
}
