/*
 * Extends the handler contract with a host control and an Execute step.
 */
namespace RenriZa.Actions
{
    using System.Web.UI;

    public interface IWebEntityActionCustomUI: IWebEntityAction
    {
        void Execute();
        void SetContainer(Control container);
    }
}
