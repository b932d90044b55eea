/*
 * Shows an email dialog for a SendEmailAction, filled with the action's subject, recipients, body
 * and attachment. On accept, a SimpleEmail is built and sent through the common action service's
 * ProcessSendEmailAction along with the action's unique name and the entity id.
 */
using System.Web;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Workflow;
using RenriZa.Actions.Handlers.Abstract;
using RenriZa.Actions.UI.Concrete;

namespace RenriZa.Actions.Handlers.Concrete
{
    public class SendEmailActionHandler : BasicGetDataActionHandler<SendEmailAction, SendEmailActionDialogUserControl>
    {
        protected override void BeforeShowDialog(AbstractUserContext userContext, string entityID, SendEmailActionDialogUserControl dialog, SendEmailAction action)
        {
            dialog.SetUpDialog(action.Subject, action.To, action.Body, action.Attachment);
        }

        protected override void AfterAcceptDialog(AbstractUserContext userContext, string entityID, SendEmailActionDialogUserControl dialog, SendEmailAction action)
        {
            // The email's subject, recipients, body and attachment are copied from the action
            // object, not read back from the dialog.
            SimpleEmail email = new SimpleEmail();
            email.Subject = action.Subject;
            email.To = action.To;
            email.HtmlBody = action.Body;
            
            // The attachment list always holds exactly one element, the action's Attachment.
            email.Attachments = new FileData[] { action.Attachment };

            CommonActionServiceClient serviceClient = new CommonActionServiceClient();
            serviceClient.ProcessSendEmailAction(userContext, _entityAction.ActionUniqueName, entityID, email);
        }
    }
}
