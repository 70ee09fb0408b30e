/*
 * Tests the dialogs and controls of TelbeRen.ValiFrame.UserInterface on a real display. For a
 * modal dialog, each test first arms WhenOpen, then makes the blocking call. The WinForms timer
 * that WhenOpen starts ticks inside that call's message loop, finds the form by its title and
 * clicks a button that Find locates. Non-modal forms are shown and pumped with
 * Application.DoEvents instead. Tests that change shared state (Services.UserInteraction,
 * SuppressAllDialogs, a logger subscription) undo the change before they finish.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// Dialogs of TelbeRen.ValiFrame.UserInterface under a display (xvfb-run). A modal dialog is answered from a timer
    /// that runs inside its message loop.
    /// </summary>
    public class UserInterfaceTests
    {
        /// <summary>
        /// Once a visible form with the given title is open, hands it to answer.
        /// </summary>
        private static void WhenOpen(string title, Action<Form> answer)
        {
            // A WinForms timer ticks only through the calling thread's message loop, so its 100 ms
            // polls can run while a modal dialog blocks the test.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Both conditions must hold: a hidden form, or a form whose title differs in any
                // character or in case, is not matched.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == title);
                // While nothing matches, the timer keeps running and tries again on the next tick.
                if (form == null) return;
                // Stopping before answering means the answer runs only once, even if it pumps
                // messages or closes the dialog.
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        /// <summary>
        /// Depth-first search through the child controls that returns the first match, checking
        /// each control before its children. The parent itself is never tested, and the method
        /// returns null when nothing matches.
        /// </summary>
        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t && match(t)) return t;
                T inner = Find(c, match);
                if (inner != null) return inner;
            }
            return null;
        }

        private static void Click(Form form, string buttonText)
        {
            // The text must match exactly, including any mnemonic ampersand, as with "&Abort"
            // below. If no button matches, Find returns null and the call throws.
            Find<Button>(form, b => b.Text == buttonText).PerformClick();
        }

        [Fact]
        public void MessageDialogReturnsOk()
        {
            WhenOpen("Note", f => Click(f, "OK"));
            // ShowMessage blocks in its own modal loop, which is why the answer is armed on the
            // line before.
            Assert.Equal(ResultE.OK, new VisualUserInteraction().ShowMessage("Sequence done", "Note"));
        }

        [Fact]
        public void QuestionDialogReturnsTheAnswer()
        {
            WhenOpen("Question", f => Click(f, "No"));
            // Clicking "No" must give ResultE.No even though DefaultOptionE.Button1 is passed.
            Assert.Equal(ResultE.No, new VisualUserInteraction().ShowMessage("Continue?", "Question", OptionsE.YesNo, IconE.Question, DefaultOptionE.Button1));
        }

        [Fact]
        public void NoLicenseDialogReturnsTheAnswer()
        {
            WhenOpen("License", f => Click(f, "OK"));
            Assert.Equal(ResultE.OK, new VisualUserInteraction().ShowNoLicenseDialog());
        }

        [Fact]
        public void ConnectionDialogShowsThePicture()
        {
            string png = Path.Combine(Path.GetTempPath(), "ui019-setup.png");
            // Writes a 300 by 120 blank PNG to the temp folder for the connection dialog to load.
            using (var bmp = new Bitmap(300, 120)) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            var setup = new VFConnectionSetup("Setup", "Connect the cable", png);
            Size? shownSize = null;
            // The ?. leaves shownSize null if no PictureBox has an image, so the size assertion
            // then fails. This dialog's button reads "Ok", not "OK".
            WhenOpen("Connect", f => { shownSize = Find<PictureBox>(f, p => p.Image != null)?.Image.Size; Click(f, "Ok"); });
            Assert.Equal(ResultE.OK, new VisualUserInteraction().ShowConnection(setup, null, "Connect", null, true, false));
            // VFConnectionSetup pads the picture by 10 pixels on each side.
            Assert.Equal(new Size(320, 140), shownSize);
        }

        [Theory]
        [InlineData(true, UIIconType.tickMark)]
        [InlineData(false, UIIconType.crossMark)]
        public void SequenceResultDialogShowsPassOrFail(bool pass, UIIconType icon)
        {
            // The dialog is shown without blocking, and DoEvents lets it process its pending
            // messages before its controls are inspected.
            using (var dialog = new VFSequenceResultDialog("Product X", pass))
            {
                dialog.Show();
                Application.DoEvents();
                // Assert.Same needs the very instance that VFUIIconCollection.Get returns, not an
                // equal image.
                Assert.Same(VFUIIconCollection.Get(icon), Find<PictureBox>(dialog, p => true).BackgroundImage);
                Assert.Equal("Product X", Find<TextBox>(dialog, t => true).Text);
            }
        }

        [Fact]
        public void LogFileViewerSelectsTheEntry()
        {
            string log = Path.GetTempFileName();
            // Entry 42 is the second of three lines, so a correct selection starts at "10:43".
            File.WriteAllText(log, "10:42 entry 41 start\r\n10:43 entry 42 measure\r\n10:44 entry 43 end\r\n");
            using (var viewer = new VFLogFileViewer())
            {
                Assert.True(viewer.LoadLogFile(log, 42));
                var text = Find<TextBox>(viewer, t => true);
                // StartsWith accepts a selection that also takes in the line break.
                Assert.StartsWith("10:43 entry 42 measure", text.SelectedText);
            }
        }

        [Fact]
        public void LogFileViewerReportsAMissingFile()
        {
            // Services is shared by all tests. The visual implementation is registered so the
            // error appears as a dialog the timer can answer, and the finally block puts the
            // previous one back.
            IUserInteraction previous = Services.UserInteraction;
            Services.RegisterUserInteraction(new VisualUserInteraction());
            bool shown = false;
            WhenOpen("Error", f => { shown = true; Click(f, "OK"); });
            try
            {
                using (var viewer = new VFLogFileViewer())
                {
                    // Loading a file that does not exist returns false.
                    Assert.False(viewer.LoadLogFile(Path.Combine(Path.GetTempPath(), "ui019-missing.log"), -1));
                }
            }
            finally
            {
                Services.RegisterUserInteraction(previous);
            }
            // Only the timer tick sets shown, and it does so while the error dialog is modal
            // inside LoadLogFile.
            Assert.True(shown);
        }

        [Fact]
        public void ParameterSetupDialogWritesTheEditedValue()
        {
            var value = new VFValue("Amplitude", 1.0, 0.0, 10.0, UnitType.Voltage);
            using (var dialog = new VFParameterSetupDialog { Text = "Setup", Parameters = new[] { value } })
            {
                // The edit box is found by its text, which equals value.ToString(). Its text is
                // replaced with "2.5" and "Set" is clicked.
                WhenOpen("Setup", f => { Find<TextBox>(f, t => t.Text == value.ToString()).Text = "2.5"; Click(f, "Set"); });
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            // The new value stays in the VFValue after the dialog has been disposed.
            Assert.Equal(2.5, value.Value);
        }

        [Fact]
        public void PropertyGridEditsTheOwnersParameterOnlyInExpertMode()
        {
            var owner = new VFPropertyOwner("Scope");
            var value = new VFValue("Offset", 1.0, 0.0, 10.0, UnitType.Voltage);
            owner.Properties.Add(value);
            using (var form = new Form())
            {
                var grid = new VFPropertyGrid { Dock = DockStyle.Fill, ExpertMode = false };
                form.Controls.Add(grid);
                form.Show();
                // SetProperties must be called again after ExpertMode changes (see 162) for the
                // grid to be rebuilt under the new mode.
                grid.SetProperties(owner);
                Assert.True(GridItem(grid, "Offset").PropertyDescriptor.IsReadOnly);

                grid.ExpertMode = true;
                grid.SetProperties(owner);
                // The string "3" goes through the descriptor's conversion and comes out as the
                // double 3.0 on the parameter.
                GridItem(grid, "Offset").PropertyDescriptor.SetValue(grid.SelectedObject, "3");
                Assert.Equal(3.0, value.Value);
                // The grid shows the parameter's new value.
                Assert.Equal(value.StringValue, GridItem(grid, "Offset").Value);
            }
        }

        private static GridItem GridItem(PropertyGrid grid, string label)
        {
            // Walks up from the selected item to the root so that Flatten covers the whole grid.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null) root = root.Parent;
            // First throws if no item has that label.
            return Flatten(root).First(i => i.Label == label);
        }

        /// <summary>
        /// Lazily yields the item and then every descendant in pre-order, recursing one level per
        /// nesting.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<GridItem> Flatten(GridItem item)
        {
            yield return item;
            foreach (GridItem child in item.GridItems)
                foreach (GridItem inner in Flatten(child))
                    yield return inner;
        }

        [Fact]
        public void BindingKeepsCheckBoxAndParameterInStep()
        {
            var enabled = new VFBoolean("Enabled", false);
            var expertMode = new VFBoolean("Expert", false);
            using (var checkBox = new CheckBox())
            {
                // Binding works both ways: parameter changes reach the check box (193) and check
                // box changes reach the parameter (195).
                VFBindingFactory.Bind(checkBox, enabled, expertMode);
                enabled.Value = true;
                Assert.True(checkBox.Checked);
                checkBox.Checked = false;
                Assert.False(enabled.Value);
                // The default rights let only experts edit the parameter.
                Assert.False(checkBox.Enabled);
                expertMode.Value = true;
                Assert.True(checkBox.Enabled);
                // Shown only in expert mode: the check box appears and goes with the mode.
                enabled.AccessRights.SetValues(AccessRightE.InExpertMode, AccessRightE.InExpertMode, AccessRightE.Always);
                // Switching expertMode off and on must hide and then show the check box.
                expertMode.Value = false;
                Assert.False(checkBox.Visible);
                expertMode.Value = true;
                Assert.True(checkBox.Visible);
            }
        }

        [Fact]
        public void DialogManagerShowsOrSuppressesADialog()
        {
            var manager = VFDialogManager.GetInstance();
            using (var dialog = new Form { Text = "Managed" })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                dialog.Controls.Add(ok);
                WhenOpen("Managed", f => Click(f, "OK"));
                // The manager shows the form modally, and the armed timer clicks OK to close it.
                Assert.Equal(DialogResult.OK, manager.ShowDialog(dialog));

                manager.SuppressAllDialogs = true;
                try
                {
                    // With suppression on, the form is not shown, and the DialogResult set
                    // beforehand must come back unchanged.
                    dialog.DialogResult = DialogResult.Ignore;
                    Assert.Equal(DialogResult.Ignore, manager.ShowDialog(dialog));
                    Assert.False(dialog.Visible);
                }
                finally
                {
                    // The manager is a shared instance, so suppression is switched off again even
                    // if an assertion fails.
                    manager.SuppressAllDialogs = false;
                }
            }
        }

        [Fact]
        public void ProgressButtonComesBackAfterAWorkerThatFails()
        {
            // The failure goes to the log instead of ending the process.
            string logged = null;
            // Records the text of the first log entry that mentions the worker's exception
            // message.
            EventHandler<TelbeRen.ValiFrame.Logging.VFLogEntryEventArgs> onEntry = (s, e) => { if (e.LogEntry.Text.Contains("worker failed")) logged = e.LogEntry.Text; };
            TelbeRen.ValiFrame.Logging.VFLogger.Instance.NewLogEntryInsert += onEntry;
            using (var form = new Form())
            {
                var button = new TelbeRen.Controls.VFProgressButton();
                form.Controls.Add(button);
                form.Show();
                button.DoWork(() => { throw new InvalidOperationException("worker failed"); });
                DateTime until = DateTime.Now.AddSeconds(10);
                // Pumps messages until the button is enabled again and the entry has been logged.
                // The 10-second limit stops the loop so the assertions can report a failure.
                while ((!button.Enabled || logged == null) && DateTime.Now < until)
                    Application.DoEvents();
                // The logger is a shared instance, so the handler is removed before the
                // assertions, which might throw.
                TelbeRen.ValiFrame.Logging.VFLogger.Instance.NewLogEntryInsert -= onEntry;
                Assert.True(button.Enabled);
                Assert.NotNull(logged);
            }
        }

        [Fact]
        public void OfflineBerReaderCountsTheUsersVerdict()
        {
            // FailNoErros and NoOfBits are the counts reported for a "Fail" verdict.
            var reader = new OfflineBerReader { FailNoErros = 5, NoOfBits = 100 };
            reader.InitDialog("Is the picture stable?", "Pass", "Fail", false);
            WhenOpen("Offline BER Reader", f => Click(f, "Fail"));
            // GetCounter shows the dialog modally, and the timer's click on "Fail" yields 100 bits
            // and 5 errors.
            reader.GetCounter(out double bits, out double errors);
            Assert.Equal(100, bits);
            Assert.Equal(5, errors);

            // An abort gives 0 bits and -1 errors, which sets it apart from any real count.
            WhenOpen("Offline BER Reader", f => Click(f, "&Abort"));
            reader.GetCounter(out bits, out errors);
            Assert.Equal(0, bits);
            Assert.Equal(-1, errors);
        }
    }
}
