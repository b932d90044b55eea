using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Entity actions through their dialogs on the mobile ActionController.</summary>
    public class ActionDialogTests
    {
        private const string Close = "<script type='text/javascript'>DECISIONS.dialog_boxes.hideActiveModalBox();</script>";

        [Fact]
        public void GetStringDialogShowsTheAnswerSavesANewOneAndCancels()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditMemo&EntityID=report-04";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<h3>Edit memo</h3>", dialog);
            Assert.Contains("name=\"ctl01$textBox\"", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "Water the plants", "ctl01$btnOK", "OK")));
            Assert.Contains("value=\"Water the plants\"", Site.Text(site.Get(path)));
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnCancel", "Cancel")));
        }

        [Fact]
        public void SimpleActionDialogShowsItsMessageAndRunsOnOk()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=Archive&EntityID=report-05";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<span id=\"ctl01_lbMsg\">Archive this report?</span>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "OK")));
            Assert.Contains("CAN&#39;T FIND ACTION WITH PROVIDED ID", Site.Text(site.Get("/IPhone/ActionController.aspx?ActionID=Nope&EntityID=report-05")));
        }
    

        [Fact]
        public void GetIntDialogRefusesAnEmptyOrNonNumericAnswerAndSavesANumber()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditCount&EntityID=report-06";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("value=\"3\" name=\"ctl01$textBox\"", dialog);
            foreach (string wrong in new[] { "", "many" })
            {
                string refused = Site.Text(site.PostBack(dialog, path, "ctl01$textBox", wrong, "ctl01$btnOK", "OK"));
                Assert.Contains("<span id=\"ctl01_ccvalDate\" style=\"color:Red;\">Enter a whole number</span>", refused);
                Assert.DoesNotContain(Close, refused);
            }
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "42", "ctl01$btnOK", "OK")));
            Assert.Contains("value=\"42\" name=\"ctl01$textBox\"", Site.Text(site.Get(path)));
        }

        [Fact]
        public void GetBoolDialogSavesTheCheckBox()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=Approve&EntityID=report-07";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<input id=\"ctl01_cbStatus\" type=\"checkbox\" name=\"ctl01$cbStatus\" />", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$cbStatus", "on", "ctl01$btnOK", "OK")));
            Assert.Contains("name=\"ctl01$cbStatus\" checked=\"checked\" />", Site.Text(site.Get(path)));
        }
    

        [Fact]
        public void GetDecimalDialogSavesADecimalAndRefusesText()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditPrice&EntityID=report-08";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("value=\"9.500\" name=\"ctl01$textBox\"", dialog);
            Assert.DoesNotContain(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "cheap", "ctl01$btnOK", "OK")));
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "12.25", "ctl01$btnOK", "OK")));
            Assert.Contains("value=\"12.250\" name=\"ctl01$textBox\"", Site.Text(site.Get(path)));
        }

        [Fact]
        public void ConfirmDialogUsesTheActionsButtonLabelsAndRunsOnConfirm()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=Publish&EntityID=report-09";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<label>Publish this report?</label>", dialog);
            Assert.Contains("name=\"ctl01$btnOK\" value=\"Publish\"", dialog);
            Assert.Contains("name=\"ctl01$btnCancel\" value=\"Not now\"", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "Publish")));
        }

        [Fact]
        public void DisplayStringDialogShowsTheTextAndCloses()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=ShowSource&EntityID=report-10";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<p class=\"message\">Figures from the finance system</p>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnClose", "Close")));
        }
    

        [Fact]
        public void GetTimeSpanDialogRefusesAnEmptyPartAndSavesTheDuration()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditDuration&EntityID=report-11";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("value=\"1\" name=\"ctl01$tbDays\"", dialog);
            string refused = Site.Text(site.PostBack(dialog, path, "ctl01$tbDays", "", "ctl01$tbHours", "5", "ctl01$tbMinutes", "0", "ctl01$tbSeconds", "0", "ctl01$btnOK", "OK"));
            Assert.Contains("Days: a whole number</span>", refused);
            Assert.DoesNotContain(Close, refused);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$tbDays", "2", "ctl01$tbHours", "5", "ctl01$tbMinutes", "6", "ctl01$tbSeconds", "7", "ctl01$btnOK", "OK")));
            string saved = Site.Text(site.Get(path));
            Assert.Contains("value=\"2\" name=\"ctl01$tbDays\"", saved);
            Assert.Contains("value=\"7\" name=\"ctl01$tbSeconds\"", saved);
        }
    

        [Fact]
        public void GetTitleAndDescriptionDialogSavesBoth()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=Rename&EntityID=report-12";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("value=\"Q1\" name=\"ctl01$tbTitle\"", dialog);
            Assert.Contains("First quarter</textarea>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$tbTitle", "Q2", "ctl01$tbDescription", "Second quarter", "ctl01$btnOK", "OK")));
            string saved = Site.Text(site.Get(path));
            Assert.Contains("value=\"Q2\" name=\"ctl01$tbTitle\"", saved);
            Assert.Contains("Second quarter</textarea>", saved);
        }
    

        [Fact]
        public void DeleteEntityDialogAsksAndDeletesTheEntity()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            Assert.Contains(">Draft 1</a>", Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Private")));
            const string path = "/IPhone/ActionController.aspx?ActionID=Delete&EntityID=draft-1";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<h3>Delete this entity?</h3>", dialog);
            Assert.Contains("<label>Entity ID  : draft-1</label>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "Yes")));
            Assert.DoesNotContain(">Draft 1</a>", Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Private")));
        }
    }
}
