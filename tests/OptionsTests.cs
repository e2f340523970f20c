/*
 * Drives the options dialog of a running main window through MainWindow helpers that reach
 * controls by their field names and call click handlers by name. Most tests start a MainWindow
 * with given option lines and open the dialog with WithOptions. They act inside the callback while
 * the dialog is up, close it through a menu handler, and then check the options file and the main
 * window. The last test parses the options file directly with SenseUIOptions.Load and opens no
 * dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lanteNex.SenseUI;
using StedySoft.SenseSDK;
using Xunit;

namespace lanteNex.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Opens the options dialog by invoking the main form's menuItemOptions_Click handler,
        /// waits with MainWindow.Loaded, and hands the dialog to act; every act here ends by
        /// closing the dialog through Close.
        /// </summary>
        private static void WithOptions(MainWindow main, Action<FormSenseUIOptions> act)
        {
            MainWindow.WithDialog<FormSenseUIOptions>(() => main.Click("menuItemOptions_Click"), MainWindow.Loaded, act);
        }

        /// <summary>
        /// Looks up a dialog control by its field name, so the strings passed in these tests follow
        /// the dialog's field names exactly.
        /// </summary>
        private static T Item<T>(FormSenseUIOptions options, string field)
        {
            return MainWindow.Field<T>(options, field);
        }

        /// <summary>
        /// Closes the dialog as a menu press would, by calling the handler named menuItem plus
        /// _Click with a null sender and empty event args; the tests below show that menuItemOK
        /// saves and menuItemCancel discards.
        /// </summary>
        private static void Close(FormSenseUIOptions options, string menuItem)
        {
            MainWindow.Call(options, menuItem + "_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void OptionsScreenOpensWithTheCurrentOptionsAndCancelKeepsThem()
        {
            // The heights are given in pixels and both on/off options are off, so the dialog has
            // to show each stored value, converted where needed, rather than its defaults.
            using (MainWindow main = new MainWindow("DefaultService:GOOGLE", "DefaultFromLang:en", "DefaultToLang:es",
                "PlaySoundWithWMP:False", "FullScreen:False", "TextboxInputHeight:420", "TextboxOutputHeight:230"))
            {
                // A Deutsch localization file holding the English lines adds a second UI language,
                // so the UI language combo is expected to list both, compared after sorting.
                File.WriteAllLines(FormMainSenseUI.ApplicationDataLocalizationFile("Deutsch"), MainWindow.English);
                main.Start();
                // The options file is read before the dialog opens so that the Cancel path can be
                // checked byte for byte.
                byte[] saved = File.ReadAllBytes(MainWindow.OptionsFile);
                WithOptions(main, options =>
                {
                    Assert.Equal("GOOGLE", Item<SensePanelComboItem>(options, "senseComboxServices").SelectedItem.Text);
                    SensePanelComboItem from = Item<SensePanelComboItem>(options, "senseComboxFrom");
                    // Auto Detect heads the From list ahead of the service's languages.
                    Assert.Equal(new[] { "Auto Detect", "English", "Spanish" }, MainWindow.Texts(from));
                    Assert.Equal("English", from.SelectedItem.Text);
                    Assert.Equal("Spanish", Item<SensePanelComboItem>(options, "senseComboxTo").SelectedItem.Text);
                    SensePanelComboItem uiLanguage = Item<SensePanelComboItem>(options, "senseComboxUILanguage");
                    Assert.Equal(new[] { "Deutsch", "English" }, MainWindow.Texts(uiLanguage).OrderBy(s => s));
                    Assert.Equal("English", uiLanguage.SelectedItem.Text);
                    Assert.Equal(ItemStatus.Off, Item<SensePanelOnOffItem>(options, "senseOnOffPlayWMP").Status);
                    Assert.Equal(ItemStatus.Off, Item<SensePanelOnOffItem>(options, "senseOnOffFullScreen").Status);
                    // 420 pixels lies halfway between the pixel ends 40 and 800 asserted in the
                    // trackbar test, which matches the 50 shown here; 230 likewise gives 25.
                    Assert.Equal(50, Item<SensePanelTrackbarItem>(options, "senseTrackbarInputHeight").Value);
                    Assert.Equal(25, Item<SensePanelNumericItem>(options, "senseNumericOutputHeight").Value);

                    // These edits exist only so the test can prove that Cancel throws them away.
                    Item<SensePanelOnOffItem>(options, "senseOnOffPlayWMP").Status = ItemStatus.On;
                    Item<SensePanelTrackbarItem>(options, "senseTrackbarInputHeight").Value = 10;
                    Close(options, "menuItemCancel");
                });
                // Cancel must leave both the saved file and the form's in-memory TranslatorOptions
                // as they were before the dialog opened.
                Assert.Equal(saved, File.ReadAllBytes(MainWindow.OptionsFile));
                Assert.False(main.Form.TranslatorOptions.PlaySoundWithWMP);
                Assert.Equal(420, main.Form.TranslatorOptions.TextboxInputHeight);
            }
        }

        [Fact]
        public void OkSavesTheOptionsAndTheMainWindowAppliesThem()
        {
            using (MainWindow main = new MainWindow())
            {
                // Prefixing each English line with Test makes a UI language whose strings can be
                // recognised in the main window after OK.
                string[] test = MainWindow.English.Select(line => "Test " + line).ToArray();
                File.WriteAllLines(FormMainSenseUI.ApplicationDataLocalizationFile("Test"), test);
                main.Start();
                WithOptions(main, options =>
                {
                    // The service is chosen first and the dialog is waited on before any language
                    // is picked, because a service change reloads the From and To lists, as the
                    // service test below shows.
                    MainWindow.Select(Item<SensePanelComboItem>(options, "senseComboxServices"), "GOOGLE");
                    MainWindow.WaitFor(() => MainWindow.Loaded(options));
                    MainWindow.Select(Item<SensePanelComboItem>(options, "senseComboxFrom"), "Spanish");
                    MainWindow.Select(Item<SensePanelComboItem>(options, "senseComboxTo"), "English");
                    MainWindow.Select(Item<SensePanelComboItem>(options, "senseComboxUILanguage"), "Test");
                    Item<SensePanelOnOffItem>(options, "senseOnOffPlayWMP").Status = ItemStatus.Off;
                    Item<SensePanelOnOffItem>(options, "senseOnOffFullScreen").Status = ItemStatus.Off;
                    SensePanelOnOffItem left2Right = Item<SensePanelOnOffItem>(options, "senseOnOffLeft2Right");
                    // Left2Right is checked to sit inside the dialog's list control before its
                    // status is set.
                    Assert.Same(Item<SenseListControl>(options, "senseListCtrl"), left2Right.Parent);
                    left2Right.Status = ItemStatus.Off;
                    // 50 and 25 on these controls are expected to be saved back as 420 and 230
                    // pixels, as the option lines below show.
                    Item<SensePanelTrackbarItem>(options, "senseTrackbarInputHeight").Value = 50;
                    Item<SensePanelNumericItem>(options, "senseNumericOutputHeight").Value = 25;
                    Close(options, "menuItemOK");
                });
                // OK applies the options to the main window, so the test waits for it to finish
                // loading before reading the file and the controls.
                main.WaitForLoad();

                // Only the presence of each name:value line is checked, so their order and any
                // other lines in the file do not matter.
                string[] saved = File.ReadAllLines(MainWindow.OptionsFile);
                foreach (string option in new[] { "DefaultService:GOOGLE", "DefaultFromLang:es", "DefaultToLang:en", "UILanguage:Test",
                    "PlaySoundWithWMP:False", "FullScreen:False", "Left2Right:False", "TextboxInputHeight:420", "TextboxOutputHeight:230" })
                {
                    Assert.Contains(option, saved);
                }
                // Shown under Mono, a window reports the state that the X server keeps, and with no
                // window manager that is always Normal; a window not yet shown reports its own.
                using (FormMainSenseUI next = new FormMainSenseUI())
                {
                    Assert.Equal(FormWindowState.Normal, next.WindowState);
                }
                // The saved pixel heights are applied to the main window's input and output boxes.
                Assert.Equal(420, main.Textbox("senseTextboxInput").Height);
                Assert.Equal(230, main.Textbox("senseTextboxOutput").Height);
                Assert.Equal("GOOGLE", main.Form.TranslatorService);
                Assert.Equal("Spanish", main.Combo("senseComboxFrom").SelectedItem.Text);
                Assert.Equal(test[0], main.Get<SenseHeaderControl>("senseHeaderCtrl").Text);
                Assert.Equal(test[13], main.Get<SensePanelButtonItem>("senseButtonTranslate").Text);
            }
        }

        [Fact]
        public void HeightTrackbarAndNumericStayInStepWithinTheirRange()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                WithOptions(main, options =>
                {
                    SensePanelTrackbarItem trackbar = Item<SensePanelTrackbarItem>(options, "senseTrackbarInputHeight");
                    SensePanelNumericItem numeric = Item<SensePanelNumericItem>(options, "senseNumericInputHeight");
                    // Setting either control moves the other, and a value past the top stops at 99
                    // on both.
                    trackbar.Value = 30;
                    Assert.Equal(30, numeric.Value);
                    numeric.Value = 60;
                    Assert.Equal(60, trackbar.Value);
                    trackbar.Value = 100;
                    Assert.Equal(99, trackbar.Value);
                    Assert.Equal(99, numeric.Value);

                    // Heights below and above the 40 to 800 pixel range come out as 0 and 100
                    // percent, and the two percent ends map back to 40 and 800 pixels.
                    Assert.Equal(0, MainWindow.Call(options, "TextboxHeightPercent", 10));
                    Assert.Equal(100, MainWindow.Call(options, "TextboxHeightPercent", 900));
                    Assert.Equal(40, MainWindow.Call(options, "TextboxHeightPixel", 0));
                    Assert.Equal(800, MainWindow.Call(options, "TextboxHeightPixel", 100));
                    Close(options, "menuItemCancel");
                });
            }
        }

        [Fact]
        public void ChangingTheServiceOnTheOptionsScreenReloadsItsLanguagesOnly()
        {
            using (MainWindow main = new MainWindow())
            {
                // A cached GOOGLE language list is written before start, so the service change in
                // the dialog fills its lists with French and German.
                Directory.CreateDirectory(FormMainSenseUI.ApplicationDataPath);
                File.WriteAllLines(FormMainSenseUI.ApplicationDataCacheFile("LanguagesGOOGLE"), new[] { "fr|French", "de|German" });
                main.Start();
                WithOptions(main, options =>
                {
                    MainWindow.Select(Item<SensePanelComboItem>(options, "senseComboxServices"), "GOOGLE");
                    MainWindow.WaitFor(() => MainWindow.Loaded(options));
                    // Auto Detect heads only the From list; the To list holds just the service's
                    // languages.
                    Assert.Equal(new[] { "Auto Detect", "French", "German" }, MainWindow.Texts(Item<SensePanelComboItem>(options, "senseComboxFrom")));
                    Assert.Equal(new[] { "French", "German" }, MainWindow.Texts(Item<SensePanelComboItem>(options, "senseComboxTo")));
                    Close(options, "menuItemCancel");
                });
                // After Cancel the main window still uses BING and its English target, so the
                // reload touched only the dialog's own lists.
                Assert.Equal("BING", main.Form.TranslatorService);
                Assert.Equal("English", main.Combo("senseComboxTo").SelectedItem.Text);
            }
        }

        [Fact]
        public void OptionsFileLoadsDefaultsAndSkipsLinesThatAreNotOneNameValuePair()
        {
            // MainWindow is created but never started, and no options file exists yet, so Load
            // returns the built-in defaults checked next.
            using (new MainWindow())
            {
                SenseUIOptions defaults = SenseUIOptions.Load();
                Assert.Equal("BING", defaults.DefaultService);
                Assert.Equal("", defaults.DefaultFromLang);
                Assert.Equal("vi", defaults.DefaultToLang);
                Assert.Equal(192, defaults.TextboxInputHeight);
                Assert.True(defaults.FullScreen);

                Directory.CreateDirectory(FormMainSenseUI.ApplicationDataPath);
                // Only lines with exactly one name and one value count, after trimming: the # line
                // does not set DefaultService, the blank, two-colon and colon-less lines change
                // nothing, Unknown is ignored, and the padded DefaultFromLang line is applied.
                File.WriteAllLines(MainWindow.OptionsFile, new[] { "# DefaultService:GOOGLE", "", "DefaultToLang:es:x",
                    "FullScreen", "TextboxInputHeight:300", "Unknown:1", " DefaultFromLang:en " });
                SenseUIOptions loaded = SenseUIOptions.Load();
                Assert.Equal("BING", loaded.DefaultService);
                Assert.Equal("vi", loaded.DefaultToLang);
                Assert.True(loaded.FullScreen);
                Assert.Equal(300, loaded.TextboxInputHeight);
                Assert.Equal("en", loaded.DefaultFromLang);
            }
        }
    }
}
