/*
 * Drives the main window through the MainWindow helper. Each test starts a fresh window over its
 * own configuration folder, reaches private handlers and fields by reflection, and disposes the
 * window at the end. The tests run one at a time, because the window, the clipboard and the
 * default web proxy are shared across the process.
 */
using System;
using System.Net;
using System.Windows.Forms;
using lanteNex.SenseUI;
using Microsoft.WindowsCE.Forms;
using StedySoft.SenseSDK;
using Xunit;

namespace lanteNex.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartShowsTheLocalizedTextsAndTheFallbackServicesWhileNoServiceAnswers()
        {
            // DefaultWebProxy is process-wide, so the old proxy is kept and restored in finally.
            // Without that, later tests would be left with the proxy this test sets.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // With a proxy on port 1 of the local host, every web request fails at once, so the
            // window starts on its fallback services.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                using (MainWindow main = new MainWindow().Start())
                {
                    // Index 0 of the English file is the program's name, the same text the About
                    // list shows first.
                    Assert.Equal(MainWindow.English[0], main.Get<SenseHeaderControl>("senseHeaderCtrl").Text);
                    Assert.Equal(MainWindow.English[13], main.Get<SensePanelButtonItem>("senseButtonTranslate").Text);
                    // With no service answering, the combo holds exactly these two, and the first
                    // is selected.
                    Assert.Equal(new[] { "BING", "GOOGLE" }, MainWindow.Texts(main.Combo("senseComboxServices")));
                    Assert.Equal("BING", main.Combo("senseComboxServices").SelectedItem.Text);
                }
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void InputContextMenuEditsTheInputBox()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                TextBox input = main.Textbox("senseTextboxInput").Textbox;
                input.Text = "hello world";
                // The Popup handler sets each item's Enabled state from the current selection.
                // With nothing selected, Copy is off while Select All stays on.
                main.Click("contextMenuTextboxInput_Popup");
                Assert.False(main.Menu("menuItemTextboxInputCopy").Enabled);
                Assert.True(main.Menu("menuItemTextboxInputSelAll").Enabled);

                // Selects "world" (start 6, length 5). Pasting it at position 0 gives "worldhello
                // world", and the caret ends just after the pasted text, at 5.
                input.Select(6, 5);
                main.Click("contextMenuTextboxInput_Popup");
                Assert.True(main.Menu("menuItemTextboxInputCut").Enabled);
                main.Click("menuItemTextboxInputCopy_Click");
                input.Select(0, 0);
                main.Click("menuItemTextboxInputPaste_Click");
                Assert.Equal("worldhello world", input.Text);
                Assert.Equal(5, input.SelectionStart);

                // Cutting positions 0 to 5 removes the pasted "world" again and puts it on the
                // clipboard.
                input.Select(0, 5);
                main.Click("menuItemTextboxInputCut_Click");
                Assert.Equal("hello world", input.Text);
                Assert.Equal("world", Clipboard.GetDataObject().GetData(typeof(string)));

                // Positions 5 to 10 hold " world", so deleting them leaves "hello".
                input.Select(5, 6);
                main.Click("menuItemTextboxInputDelete_Click");
                Assert.Equal("hello", input.Text);

                main.Click("menuItemTextboxInputSelAll_Click");
                Assert.Equal("hello", input.SelectedText);

                // The two-line text checks that cut and paste carry the line break whole. The
                // paste replaces the selected "a" line break "b" rather than inserting beside it.
                string twoLines = "uno" + Environment.NewLine + "dos";
                input.Text = twoLines;
                main.Click("menuItemTextboxInputSelAll_Click");
                main.Click("menuItemTextboxInputCut_Click");
                Assert.Equal("", input.Text);
                Assert.Equal(twoLines, Clipboard.GetDataObject().GetData(typeof(string)));
                input.Text = "a" + Environment.NewLine + "b";
                main.Click("menuItemTextboxInputSelAll_Click");
                main.Click("menuItemTextboxInputPaste_Click");
                Assert.Equal(twoLines, input.Text);

                input.Text = "";
                // Paste goes through the textbox's edit, so it leaves an undo step; the handler
                // then takes it back to the empty text.
                input.Paste("typed");
                main.Click("contextMenuTextboxInput_Popup");
                Assert.True(main.Menu("menuItemTextboxInputUndoOrRedo").Enabled);
                main.Click("menuItemTextboxInputUndoOrRedo_Click");
                Assert.Equal("", input.Text);
            }
        }

        [Fact]
        public void OutputContextMenuSelectsAndCopiesTheOutput()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                TextBox output = main.Textbox("senseTextboxOutput").Textbox;
                output.Text = "hola mundo";
                main.Click("contextMenuTextboxOutput_Popup");
                Assert.False(main.Menu("menuItemTextboxOutputCopy").Enabled);

                // The output has no Cut, Paste or Delete to check. Copy turns on only once Select
                // All has made a selection.
                main.Click("menuItemTextboxOutputSelAll_Click");
                main.Click("contextMenuTextboxOutput_Popup");
                Assert.True(main.Menu("menuItemTextboxOutputCopy").Enabled);
                main.Click("menuItemTextboxOutputCopy_Click");
                Assert.Equal("hola mundo", Clipboard.GetDataObject().GetData(typeof(string)));
            }
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                FormSenseUIAbout about = null;
                // The dialog is acted on only once it is visible, that is, once its modal loop is
                // running. The OK handler then closes it, which ends the loop that main.Click
                // started.
                MainWindow.WithDialog<FormSenseUIAbout>(() => main.Click("menuItemAbout_Click"), dialog => dialog.Visible, dialog =>
                {
                    about = dialog;
                    Assert.Equal(MainWindow.English[2], ((SenseHeaderControl)dialog.Controls["senseHeaderCtrl"]).Text);
                    MainWindow.Call(dialog, "menuItemOK_Click", null, EventArgs.Empty);
                });
                // about is set inside the callback, so it is null here only if the dialog never
                // opened, and WithDialog has already asserted that it did.
                Assert.True(about.IsDisposed);
            }
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                Timer timer = new Timer();
                // The timer fires once inside the message loop that Application.Run starts.
                // Application.Run returns only when the form closes, so Exit must close it or the
                // test waits for ever.
                timer.Tick += delegate { timer.Stop(); main.Click("menuItemExit_Click"); };
                timer.Start();
                Application.Run(main.Form);
                Assert.False(main.Form.Visible);
            }
        }

        [Fact]
        public void OnScreenKeyboardScrollsACoveredInputBoxIntoViewAndBack()
        {
            // The options line makes the input box 2000 pixels tall, so its lower part lies below
            // the visible area and the keyboard covers it.
            using (MainWindow main = new MainWindow("TextboxInputHeight:2000").Start())
            {
                InputPanel keyboard = main.Get<InputPanel>("inputPanelMain");
                SenseListControl list = main.Get<SenseListControl>("senseListCtrl");
                // InputPanel raises EnabledChanged only when the value changes. Turning it off
                // first makes the later true a real change even if it started on.
                keyboard.Enabled = false;
                main.Textbox("senseTextboxInput").Textbox.Focus();
                keyboard.Enabled = true;
                // Focusing the input box before the keyboard opens gives the window a covered,
                // focused box to scroll into view.
                Assert.NotEqual(0, list.AutoScrollPosition.Y);
                keyboard.Enabled = false;
                Assert.Equal(0, list.AutoScrollPosition.Y);
            }
        }
    }
}
