/*
 * Shows the action's fixed Text in an information dialog with an empty title and label and a Close
 * button label. Nothing is sent back to the repository.
 */
using RenriZa.Actions.UI.Concrete;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa.Actions.Handlers.Abstract;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class DisplayStringActionHandler : ShowInformationDataActionHandler<DisplayStringAction, DisplayStringActionDialogUserControl>
    {
        protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, DisplayStringActionDialogUserControl dialog, DisplayStringAction action)
        {
            dialog.SetupDialog("", "", "Close", _entityAction.Text);
        }
    }
}
