/*
 * Asks for free text. On first load the box is filled with the current answer. The GetTextType
 * value chooses the box mode: multi-line, single-line or password. GetAnswer returns the raw text
 * with no validation, so empty input is accepted as an empty string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace RenriZa.Actions.UI.Concrete
{
    public partial class GetStringActionDialogUserControl : Abstract.OkCancelDialogUserControl
    {
        
        public void SetupDialog(String title, String label, String currentAnswer, GetTextType textType)
        {
            // First load only; on postback the typed text is kept.
            if(!Page.IsPostBack)
                textBox.Text = currentAnswer;
            // LargeText and NormalText both get a multi-line box; ShortText and VeryShortText both
            // get a single line. Any other value throws before the base setup runs.
            switch (textType)
            {
                case GetTextType.LargeText:
                    textBox.TextMode = TextBoxMode.MultiLine;
                    break;
                case GetTextType.NormalText:
                    textBox.TextMode = TextBoxMode.MultiLine;
                    break;
                case GetTextType.PasswordText:
                    textBox.TextMode = TextBoxMode.Password;
                    break;
                case GetTextType.ShortText:
                    textBox.TextMode = TextBoxMode.SingleLine;
                    break;
                case GetTextType.VeryShortText:
                    textBox.TextMode = TextBoxMode.SingleLine;
                    break;
                default:
                    throw new NotSupportedException();
            }
            base.SetupDialog(title, label);
        }
        /// <summary>
        /// Returns exactly what was typed, including empty text.
        /// </summary>
        public string GetAnswer()
        {
            return textBox.Text;
        }
    }
}
