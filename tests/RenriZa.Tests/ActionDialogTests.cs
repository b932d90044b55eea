using System.Text.RegularExpressions;
using Xunit;

namespace RenriZa.Tests
{
    /// <summary>Entity actions through their dialogs on the mobile ActionController.</summary>
    public class ActionDialogTests
    {
        /// <summary>
        /// Every finished dialog answers with this script first, which hides the modal box. Tests
        /// use StartsWith because more may follow it, and DoesNotContain to show that a dialog
        /// stayed open.
        /// </summary>
        private const string Close = "<script type='text/javascript'>DECISIONS.dialog_boxes.hideActiveModalBox();</script>";

        /// <summary>
        /// Action and entity IDs are joined in without escaping, so they must already be URL-safe.
        /// </summary>
        private static string Path(string action, string entity) { return "/IPhone/ActionController.aspx?ActionID=" + action + "&EntityID=" + entity; }

        /// <summary>The entity's data as the browse action shows it.</summary>
        private static string Browse(Site site, string entity) { return Site.Text(site.Get(Path("Browse", entity))); }

        [Fact]
        public void GetStringDialogShowsTheAnswerSavesANewOneAndCancels()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditMemo&EntityID=report-04";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("<h3>Edit memo</h3>", dialog);
            Assert.Contains("name=\"ctl01$textBox\"", dialog);
            // The save posts back the HTML from the first GET, so the controls and form state are
            // those the dialog first rendered.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "Water the plants", "ctl01$btnOK", "OK")));
            // Reloading the dialog is how the saved answer is read back, as the text box's value.
            Assert.Contains("value=\"Water the plants\"", Site.Text(site.Get(path)));
            // Cancel also posts back the original page and closes the same way OK does.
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
            // An unknown action ID renders an error message instead of a dialog, with the
            // apostrophe HTML-encoded as &#39;.
            Assert.Contains("CAN&#39;T FIND ACTION WITH PROVIDED ID", Site.Text(site.Get("/IPhone/ActionController.aspx?ActionID=Nope&EntityID=report-05")));
        }
    

        [Fact]
        public void GetIntDialogRefusesAnEmptyOrNonNumericAnswerAndSavesANumber()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=EditCount&EntityID=report-06";
            string dialog = Site.Text(site.Get(path));
            Assert.Contains("value=\"3\" name=\"ctl01$textBox\"", dialog);
            // An empty box and text that is not a number both hit the same validator and message.
            foreach (string wrong in new[] { "", "many" })
            {
                string refused = Site.Text(site.PostBack(dialog, path, "ctl01$textBox", wrong, "ctl01$btnOK", "OK"));
                Assert.Contains("<span id=\"ctl01_ccvalDate\" style=\"color:Red;\">Enter a whole number</span>", refused);
                // A refused answer keeps the dialog open with the error shown, so no close script
                // is sent.
                Assert.DoesNotContain(Close, refused);
            }
            // The number is posted against the original page, not against the refused one.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "42", "ctl01$btnOK", "OK")));
            Assert.Contains("value=\"42\" name=\"ctl01$textBox\"", Site.Text(site.Get(path)));
        }

        [Fact]
        public void GetBoolDialogSavesTheCheckBox()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            const string path = "/IPhone/ActionController.aspx?ActionID=Approve&EntityID=report-07";
            string dialog = Site.Text(site.Get(path));
            // The box renders unchecked, so posting "on" is what turns the value on.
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
            // The stored decimal is shown with three places, so 9.5 reads 9.500.
            Assert.Contains("value=\"9.500\" name=\"ctl01$textBox\"", dialog);
            Assert.DoesNotContain(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "cheap", "ctl01$btnOK", "OK")));
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$textBox", "12.25", "ctl01$btnOK", "OK")));
            // Saving 12.25 reads back as 12.250, in the same three-place format.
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
            // An empty days box is refused even though hours, minutes and seconds are all given.
            string refused = Site.Text(site.PostBack(dialog, path, "ctl01$tbDays", "", "ctl01$tbHours", "5", "ctl01$tbMinutes", "0", "ctl01$tbSeconds", "0", "ctl01$btnOK", "OK"));
            Assert.Contains("Days: a whole number</span>", refused);
            Assert.DoesNotContain(Close, refused);
            // The saved duration is 2 days, 5 hours, 6 minutes and 7 seconds, and only the days
            // and seconds boxes are read back.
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
            // The label has two spaces before the colon, and this exact text is matched.
            Assert.Contains("<label>Entity ID  : draft-1</label>", dialog);
            // The folder listing before and after OK shows that the entity itself is gone, not
            // just its dialog.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "Yes")));
            Assert.DoesNotContain(">Draft 1</a>", Site.Text(site.Get("/IPhone/Folder.aspx?foldersPath=Private")));
        }

        [Fact]
        public void ApproveRejectDialogApprovesAndRejectsOnlyWithTheRequiredNotes()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("Review", "report-02"), dialog = Site.Text(site.Get(path));
            // Reject is the dialog's cancel button, so rejecting posts btnCancel and still records
            // a decision.
            Assert.Contains("name=\"ctl01$btnCancel\" value=\"Reject\"", dialog);
            // Rejecting needs notes, so with an empty box the error shows and no decision is made.
            string refused = Site.Text(site.PostBack(dialog, path, "ctl01$txtNotes", "", "ctl01$btnCancel", "Reject"));
            Assert.Contains("<span id=\"ctl01_lblError\" style=\"color:Red;\">Notes are required</span>", refused);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$txtNotes", "Wrong figures", "ctl01$btnCancel", "Reject")));
            Assert.Contains("<td>Review</td><td>Rejected: Wrong figures</td>", Browse(site, "report-02"));
            // Approving needs no notes, so the row reads "Approved: " with nothing after the
            // colon. It runs after the reject, so the row checked is the one the approval wrote.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$txtNotes", "", "ctl01$btnOK", "Approve")));
            Assert.Contains("<td>Review</td><td>Approved: </td>", Browse(site, "report-02"));
        }

        [Fact]
        public void ConfirmGoToFolderDialogSendsTheBrowserToTheEntityOrCloses()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("PublishAndShow", "report-01"), dialog = Site.Text(site.Get(path));
            Assert.Contains("<label>Publish and show the report?</label>", dialog);
            // Confirming answers with only a redirect script and no close script, and Equal pins
            // the whole body. The target is relative to the controller page and carries the
            // entity's folder path.
            Assert.Equal("<script type='text/javascript'>window.location='../IPhone/Item.aspx?foldersPath=Public/Reports&entityId=report-01';</script>",
                Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "Show")));
            // Declining sends the ordinary close script instead of a redirect.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnCancel", "Stay")));
        }

        [Fact]
        public void DisplayMethodReturnDialogShowsWhatTheServerReturned()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("CountRows", "report-01"), dialog = Site.Text(site.Get(path));
            Assert.Contains("<p class=\"message\">Report 01 has 2 rows</p>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnClose", "Close")));
        }

        [Fact]
        public void DownloadFileDialogStreamsTheFile()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("DownloadFile", "file-notes"), dialog = Site.Text(site.Get(path));
            Assert.Contains(">Download File</a>", dialog);
            // The download is a link button, so the post carries only __EVENTTARGET naming it and
            // no OK field.
            var file = site.PostBack(dialog, path, "__EVENTTARGET", "ctl01$lbDownloadFile");
            // The file comes back as a raw octet stream, not as a page.
            Assert.Equal("application/octet-stream", file.Content.Headers.ContentType.MediaType);
            Assert.Equal(60000, Site.Text(file).Length);
        }

        [Fact]
        public void EditListDialogSendsTheEditedList()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("EditTags", "report-01"), dialog = Site.Text(site.Get(path));
            // The dialog holds the list as HTML-encoded JSON in a hidden field.
            Assert.Contains("value=\"{&quot;items&quot;:[&quot;red&quot;,&quot;green&quot;]}\"", dialog);
            // The dialog's script posts the list as comma-separated text.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$hiddenItems", "red,blue,black", "ctl01$btnOK", "OK")));
            // The posted list replaces the stored one, so green is gone and blue and black follow
            // red in posted order.
            Assert.Contains("value=\"{&quot;items&quot;:[&quot;red&quot;,&quot;blue&quot;,&quot;black&quot;]}\"", Site.Text(site.Get(path)));
        }

        [Fact]
        public void EntityBrowseDialogShowsTheEntitysData()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("Browse", "report-06"), dialog = Site.Text(site.Get(path));
            Assert.Contains("<tr><th>Field</th><th>Value</th></tr><tr><td>Name</td><td>Report 06</td></tr><tr><td>Type</td><td>Report</td></tr>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnClose", "Close")));
        }

        [Fact]
        public void BrowseSearchDialogsFindEntitiesAndPickOne()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            foreach (var pick in new[] { new[] { "FileWith", "Report 0", "report-02", "Report 02" }, new[] { "LinkTo", "12", "report-12", "Report 12" } })
            {
                string path = Path(pick[0], "report-03"), dialog = Site.Text(site.Get(path));
                // Before a search there is no result list at all.
                Assert.DoesNotContain("rbListFoundItems", dialog);
                string found = Site.Text(site.PostBack(dialog, path, "ctl01$tbSearch", pick[1], "ctl01$btnSearch", "Search"));
                Assert.Contains("type=\"radio\" name=\"ctl01$rbListFoundItems\" value=\"" + pick[2] + "\"", found);
                // "Report 0" matches five entities for FileWith, and "12" matches just one for
                // LinkTo.
                Assert.Equal(pick[0] == "FileWith" ? 5 : 1, Regex.Matches(found, "type=\"radio\"").Count);
                // The pick posts back the search-result page and repeats the term, because the
                // radio list exists only on that page.
                Assert.StartsWith(Close, Site.Text(site.PostBack(found, path, "ctl01$tbSearch", pick[1], "ctl01$rbListFoundItems", pick[2], "ctl01$btnOK", "OK")));
                // Each action records its pick on report-03 under the action's name, shown as the
                // picked entity's display name.
                Assert.Contains("<td>" + pick[0] + "</td><td>" + pick[3] + "</td>", Browse(site, "report-03"));
            }
        }

        [Fact]
        public void GetDateTimeDialogRefusesAnImpossibleDateAndSavesTheDate()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("SetDueDate", "report-01"), dialog = Site.Text(site.Get(path));
            // The month and year lists open on the stored date's values.
            Assert.Contains("<option selected=\"selected\" value=\"3\">3</option>", dialog);
            Assert.Contains("<option selected=\"selected\" value=\"2026\">2026</option>", dialog);
            // The second month never has 30 days, so this date is refused and the validator
            // message shows.
            string refused = Site.Text(site.PostBack(dialog, path, "ctl01$ddMonth", "2", "ctl01$ddDay", "30", "ctl01$ddYear", "2027", "ctl01$btnOK", "OK"));
            Assert.Contains("<span id=\"ctl01_ccvalDate\" style=\"color:Red;\">Choose a valid date</span>", refused);
            // The last day of the twelfth month is valid and saved, and reloading selects it
            // again.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$ddMonth", "12", "ctl01$ddDay", "31", "ctl01$ddYear", "2027", "ctl01$btnOK", "OK")));
            string saved = Site.Text(site.Get(path));
            Assert.Contains("<option selected=\"selected\" value=\"12\">12</option>", saved);
            Assert.Contains("<option selected=\"selected\" value=\"31\">31</option>", saved);
        }

        [Fact]
        public void GetTitleDescriptionAndFileDialogUploadsTheFile()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("Attach", "report-07"), dialog = Site.Text(site.Get(path));
            // The form must be multipart for the file to travel with the other fields.
            Assert.Contains("enctype=\"multipart/form-data\"", dialog);
            Assert.Contains("value=\"Scan\" name=\"ctl01$tbTitle\"", dialog);
            // The body "Paid 120" is 8 characters, which Browse reports as 8 bytes under the
            // uploaded name.
            Assert.StartsWith(Close, Site.Text(site.PostFile(dialog, path, "ctl01$fuUpload", "invoice.txt", "Paid 120",
                "ctl01$tbTitle", "Invoice", "ctl01$tbDescription", "Paid in full", "ctl01$btnOK", "OK")));
            Assert.Contains("value=\"Invoice\" name=\"ctl01$tbTitle\"", Site.Text(site.Get(path)));
            Assert.Contains("<td>Attach</td><td>invoice.txt (8 bytes)</td>", Browse(site, "report-07"));
        }

        [Fact]
        public void SelectionDialogsShowTheirListTypeAndSaveTheChoice()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            // Each case gives an action, the list control it renders, the stored choice and the
            // one to save, covering a dropdown, radio buttons and a list box.
            foreach (var pick in new[] { new[] { "ChooseColour", "ddSelection", "red", "blue" }, new[] { "ChoosePriority", "rbSelection", "Low", "High" }, new[] { "ChooseSize", "lbSelection", "s", "l" } })
            {
                string path = Path(pick[0], "report-08"), dialog = Site.Text(site.Get(path));
                Assert.Contains("name=\"ctl01$" + pick[1] + "\"", dialog);
                // The pattern allows selected or checked before value, or value before checked, so
                // one assertion fits all three controls.
                Assert.Matches("(selected=\"selected\"|checked=\"checked\") value=\"" + pick[2] + "\"|value=\"" + pick[2] + "\" checked", dialog);
                Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$" + pick[1], pick[3], "ctl01$btnOK", "Pick")));
                Assert.Matches("(selected=\"selected\"|checked=\"checked\") value=\"" + pick[3] + "\"|value=\"" + pick[3] + "\" checked", Site.Text(site.Get(path)));
            }
        }

        [Fact]
        public void MultiSelectionDialogSavesTheCheckedChoices()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("ChooseChannels", "report-08"), dialog = Site.Text(site.Get(path));
            // Only checked boxes are posted, so leaving out box 0 unchecks mail while sms and post
            // become checked.
            Assert.Contains("name=\"ctl01$cbListSelection$0\" checked=\"checked\" value=\"mail\"", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$cbListSelection$1", "sms", "ctl01$cbListSelection$2", "post", "ctl01$btnOK", "OK")));
            string saved = Site.Text(site.Get(path));
            Assert.Contains("name=\"ctl01$cbListSelection$0\" value=\"mail\"", saved);
            Assert.Contains("name=\"ctl01$cbListSelection$1\" checked=\"checked\" value=\"sms\"", saved);
            Assert.Contains("name=\"ctl01$cbListSelection$2\" checked=\"checked\" value=\"post\"", saved);
        }

        [Fact]
        public void SelectionSearchDialogFiltersTheChoicesAndSavesThePick()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("ChooseOwner", "report-08"), dialog = Site.Text(site.Get(path));
            Assert.Contains("<option selected=\"selected\" value=\"ada\">Ada Admin</option>", dialog);
            // Searching "U" narrows the list, and the current owner drops out of the results.
            string found = Site.Text(site.PostBack(dialog, path, "ctl01$tbSearch", "U", "ctl01$btnSearch", "Search"));
            Assert.DoesNotContain("Ada Admin", found);
            Assert.Contains("<option value=\"uma\">Uma User</option>", found);
            // The pick posts the filtered page with the term again, so the chosen entry is among
            // those listed.
            Assert.StartsWith(Close, Site.Text(site.PostBack(found, path, "ctl01$tbSearch", "U", "ctl01$lbSearchList", "uma", "ctl01$btnOK", "Pick")));
            Assert.Contains("<option selected=\"selected\" value=\"uma\">Uma User</option>", Site.Text(site.Get(path)));
        }

        [Fact]
        public void SelectFolderDialogPicksFromTheFolderTree()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("FileIn", "report-05"), dialog = Site.Text(site.Get(path));
            // Nested folders show indented under their parent, with the folder ID as the option
            // value.
            Assert.Contains("<option value=\"reports-folder\">&#160;&#160;&#160;&#160;|__Reports</option>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$ddFoldersTree", "private-folder", "ctl01$btnOK", "Select")));
            // The folder is chosen by ID, but Browse shows its name.
            Assert.Contains("<td>FileIn</td><td>Private</td>", Browse(site, "report-05"));
        }

        [Fact]
        public void SelectEntityDialogPicksAFolderAsTheEntity()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("LinkFolder", "report-05"), dialog = Site.Text(site.Get(path));
            // This action reuses the folder tree and takes a folder as the selected entity.
            Assert.Contains("<h3>Select a Folder :</h3>", dialog);
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$ddFoldersTree", "reports-folder", "ctl01$btnOK", "Select")));
            Assert.Contains("<td>LinkFolder</td><td>Reports</td>", Browse(site, "report-05"));
        }

        [Fact]
        public void PickGroupsDialogSavesTheCheckedGroups()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("ShareWith", "report-08"), dialog = Site.Text(site.Get(path));
            Assert.Contains("checked=\"checked\" value=\"USERS GROUP\"", dialog);
            // Posting only box 0 leaves USERS GROUP out, so it ends unchecked and the posted set
            // replaces the stored one.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$cbGroupsTree$0", "ADMINISTRATORS GROUP", "ctl01$btnOK", "Select")));
            string saved = Site.Text(site.Get(path));
            Assert.Contains("checked=\"checked\" value=\"ADMINISTRATORS GROUP\"", saved);
            Assert.DoesNotContain("checked=\"checked\" value=\"USERS GROUP\"", saved);
        }

        [Fact]
        public void SendEmailDialogSendsTheActionsMessage()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            string path = Path("MailReport", "report-08"), dialog = Site.Text(site.Get(path));
            Assert.Contains("<h3>Send Email</h3>", dialog);
            // No fields are posted, because the recipient, subject and body come from the action
            // itself.
            Assert.StartsWith(Close, Site.Text(site.PostBack(dialog, path, "ctl01$btnOK", "OK")));
            string mail = Site.LastMailTo("boss@example.com");
            Assert.Contains("Subject: Monthly report", mail);
            Assert.Contains("The report is ready.", mail);
        }

        [Fact]
        public void NavigateToFolderActionSendsTheBrowserToTheFolder()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            // This action renders no dialog, and the GET alone answers with the redirect script.
            Assert.Equal("<script type='text/javascript'>window.location='../IPhone/Folder.aspx?foldersPath=Public/Reports';</script>", Site.Text(site.Get(Path("ShowReports", "report-01"))));
        }

        [Fact]
        public void OpenUrlActionRedirectsToTheUrl()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            // Here the redirect is an HTTP Location header, not a script.
            Assert.Equal("https://example.com/help", Site.Location(site.Get(Path("OpenHelp", "report-01"))));
        }

        [Fact]
        public void PreviewReportActionOpensTheReportPreview()
        {
            var site = Site.SignedInOnMobile("admin@example.com", "admin123");
            var preview = site.Get(Path("Preview", "report-01"));
            // The preview location is a site path, so a second GET fetches the preview itself.
            Assert.Equal("/IPhone/ReportPreview.aspx?entityID=report-01", Site.Location(preview));
            Assert.Contains("January: 120", Site.Text(site.Get(Site.Location(preview))));
        }
    }
}
