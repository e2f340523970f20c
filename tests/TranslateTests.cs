/*
 * Exercises translation on the main window: filling the service and language combos at start,
 * translating line by line, cancelling, swapping languages, saving defaults, speaking the output,
 * and the file cache beneath them. Tests start a MainWindow with option lines, act through named
 * controls and click handlers, and use MainWindow.WaitFor so that work on other threads can finish
 * before they assert. One test puts a local HttpListener behind the default web proxy, and another
 * points the TRANSLATOR_SOUND_FILE environment variable at a file to capture the sound that is
 * played.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using StedySoft.SenseSDK;
using Xunit;

namespace lanteNex.Tests
{
    public class TranslateTests
    {
        /// <summary>
        /// These option lines make English the From language and Spanish the To language at start.
        /// </summary>
        private static readonly string[] EnglishToSpanish = { "DefaultFromLang:en", "DefaultToLang:es" };

        /// <summary>
        /// Types text into the input box and presses Translate, then waits until the input box is
        /// enabled again; that is how the end of a translation is detected.
        /// </summary>
        private static void Translate(MainWindow main, string text)
        {
            main.Textbox("senseTextboxInput").Text = text;
            main.Press("senseButtonTranslate");
            MainWindow.WaitFor(() => main.Textbox("senseTextboxInput").Enabled);
        }

        [Fact]
        public void StartFillsServicesAndLanguagesFromTheServiceWithTheSavedDefaultsSelected()
        {
            using (MainWindow main = new MainWindow(EnglishToSpanish).Start())
            {
                // English[22] is the localized Auto Detect entry, which heads only the From list.
                Assert.Equal(new[] { "BING", "GOOGLE" }, MainWindow.Texts(main.Combo("senseComboxServices")));
                Assert.Equal(new[] { MainWindow.English[22], "English", "Spanish" }, MainWindow.Texts(main.Combo("senseComboxFrom")));
                Assert.Equal(new[] { "English", "Spanish" }, MainWindow.Texts(main.Combo("senseComboxTo")));
                // The saved defaults are matched by language code, en and es, held in each item's
                // Value rather than its text.
                Assert.Equal("en", main.Combo("senseComboxFrom").SelectedItem.Value);
                Assert.Equal("es", main.Combo("senseComboxTo").SelectedItem.Value);
            }

            // A service that answers with no service list leaves the built-in two.
            using (new MainWindow())
            using (HttpListener service = new HttpListener())
            {
                // The form's web requests reach this listener because the default proxy is pointed
                // at it below.
                service.Prefixes.Add("http://*:8082/");
                service.Start();
                // Only one request is taken, and it is answered with a SOAP envelope whose
                // ServicesResponse element is empty.
                service.BeginGetContext(call =>
                {
                    HttpListenerResponse response = service.EndGetContext(call).Response;
                    byte[] body = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + "<ServicesResponse xmlns=\"http://translator-service.example/v5/\"/></soap:Body></soap:Envelope>");
                    response.ContentType = "text/xml; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }, null);
                // The default proxy is process-wide, so it is restored in finally even when the
                // assertion fails, which keeps later tests off the listener.
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8082/");
                try
                {
                    using (FormMainSenseUI form = new FormMainSenseUI())
                    {
                        Assert.Equal(new[] { "BING", "GOOGLE" }, form.TranslatorServices);
                    }
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }
            }
        }

        [Fact]
        public void TranslateShowsOneTranslatedLinePerInputLine()
        {
            using (MainWindow main = new MainWindow(EnglishToSpanish).Start())
            {
                Translate(main, "Hello world\nThe house is red");
                // Two input lines come back as two output lines joined by Environment.NewLine, not
                // by the \n that was typed in.
                Assert.Equal("Hola Mundo" + Environment.NewLine + "La casa es roja", main.Textbox("senseTextboxOutput").Text);
                Assert.True(main.Get<SensePanelDividerItem>("senseDividerOutput").Visible);
                // English[13] is the idle Translate text, and the button shows it again once the
                // translation ends.
                Assert.Equal(MainWindow.English[13], main.Get<SensePanelButtonItem>("senseButtonTranslate").Text);
            }
        }

        [Fact]
        public void TranslateIgnoresEmptyInputCancelsOnASecondPressAndShowsTheServiceError()
        {
            using (MainWindow main = new MainWindow(EnglishToSpanish).Start())
            {
                SensePanelTextboxItem output = main.Textbox("senseTextboxOutput");
                // Empty input creates no translator and leaves the output divider hidden.
                Translate(main, "");
                Assert.False(main.Get<SensePanelDividerItem>("senseDividerOutput").Visible);
                Assert.Null(main.Get<object>("mTranslateTranslator"));

                main.Textbox("senseTextboxInput").Text = "Hello";
                main.Press("senseButtonTranslate");
                // While a translation runs the button shows English[38]; a second press cancels
                // it, so the button returns to English[13] and the input box is enabled at once.
                Assert.Equal(MainWindow.English[38], main.Get<SensePanelButtonItem>("senseButtonTranslate").Text);
                main.Press("senseButtonTranslate");
                Assert.Equal(MainWindow.English[13], main.Get<SensePanelButtonItem>("senseButtonTranslate").Text);
                Assert.True(main.Textbox("senseTextboxInput").Enabled);
                // Two seconds are waited out to show that the cancelled answer never reaches the
                // output box.
                DateTime end = DateTime.Now.AddSeconds(2);
                MainWindow.WaitFor(() => DateTime.Now > end);
                Assert.Equal("", output.Text);

                // A press while the answer comes in, with the window busy, is ignored and the answer shown.
                main.Press("senseButtonTranslate");
                // Waiting for the call to complete and then 500 ms more makes the next press land
                // while the answer is being delivered to the window.
                IAsyncResult call = main.Get<IAsyncResult>("mTranslateIAsyncResult");
                while (!call.IsCompleted) Thread.Sleep(20);
                Thread.Sleep(500);
                Thread window = Thread.CurrentThread;
                // If the press blocks this thread, the timer interrupts it after ten seconds so
                // that the blocked wait throws and the test fails instead of hanging. Disposing
                // the timer after the press stops the interrupt from firing later.
                using (new Timer(state => window.Interrupt(), null, 10000, Timeout.Infinite))
                {
                    main.Press("senseButtonTranslate");
                }
                MainWindow.WaitFor(() => main.Textbox("senseTextboxInput").Enabled);
                Assert.Equal("Hola", output.Text);
                // Once the answer is shown, the translator field is cleared again.
                Assert.Null(main.Get<object>("mTranslateTranslator"));

                // With English on both sides, the service's error text, which contains not
                // supported, is shown in the output box.
                MainWindow.Select(main.Combo("senseComboxTo"), "English");
                Translate(main, "Hello");
                Assert.Contains("not supported", output.Text);
            }
        }

        [Fact]
        public void ChangingTheServiceReloadsItsLanguagesSkippingEntriesWithoutOneBar()
        {
            using (MainWindow main = new MainWindow())
            {
                Directory.CreateDirectory(FormMainSenseUI.ApplicationDataPath);
                // The de entry has no bar and the it entry has two bars, so both are skipped,
                // leaving French and German.
                File.WriteAllLines(FormMainSenseUI.ApplicationDataCacheFile("LanguagesGOOGLE"), new[] { "fr|French", "de", "it|Italian|x", "de|German" });
                main.Start();
                MainWindow.Select(main.Combo("senseComboxServices"), "GOOGLE");
                main.WaitForLoad();
                Assert.Equal("GOOGLE", main.Form.TranslatorService);
                Assert.Equal(new[] { MainWindow.English[22], "French", "German" }, MainWindow.Texts(main.Combo("senseComboxFrom")));
                Assert.Equal(new[] { "French", "German" }, MainWindow.Texts(main.Combo("senseComboxTo")));
            }
        }

        [Fact]
        public void SwapExchangesFromAndToButNotFromAutoDetect()
        {
            using (MainWindow main = new MainWindow(EnglishToSpanish).Start())
            {
                main.Press("senseButtonSwapLang");
                Assert.Equal("Spanish", main.Combo("senseComboxFrom").SelectedItem.Text);
                Assert.Equal("English", main.Combo("senseComboxTo").SelectedItem.Text);

                // Index 0 of From is Auto Detect, and the To list has no such entry, so swapping
                // then leaves both combos as they were.
                main.Combo("senseComboxFrom").SelectedIndex = 0;
                main.Press("senseButtonSwapLang");
                Assert.Equal(MainWindow.English[22], main.Combo("senseComboxFrom").SelectedItem.Text);
                Assert.Equal("English", main.Combo("senseComboxTo").SelectedItem.Text);
            }
        }

        [Fact]
        public void SetAsDefaultSavesServiceFromAndToForTheNextStart()
        {
            using (MainWindow main = new MainWindow().Start())
            {
                // Languages are chosen only after the GOOGLE lists have reloaded.
                MainWindow.Select(main.Combo("senseComboxServices"), "GOOGLE");
                main.WaitForLoad();
                MainWindow.Select(main.Combo("senseComboxFrom"), "Spanish");
                MainWindow.Select(main.Combo("senseComboxTo"), "English");
                main.Press("senseButtonSetDefault");
                string[] saved = File.ReadAllLines(MainWindow.OptionsFile);
                Assert.Contains("DefaultService:GOOGLE", saved);
                Assert.Contains("DefaultFromLang:es", saved);
                Assert.Contains("DefaultToLang:en", saved);

                // Disposing the form and starting again reads the options file anew, so the
                // selections checked below come from the saved defaults.
                main.Form.Dispose();
                main.Start();
                Assert.Equal("GOOGLE", main.Combo("senseComboxServices").SelectedItem.Text);
                Assert.Equal("Spanish", main.Combo("senseComboxFrom").SelectedItem.Text);
                Assert.Equal("English", main.Combo("senseComboxTo").SelectedItem.Text);
            }
        }

        [Fact]
        public void TextToSpeechFromTheOutputBoxPlaysWithWmplayerOrTheSoundPlayer()
        {
            using (MainWindow main = new MainWindow(EnglishToSpanish).Start())
            {
                main.Textbox("senseTextboxOutput").Text = "Hola";
                // Both players are run in turn, each writing to its own device file named through
                // TRANSLATOR_SOUND_FILE.
                foreach (bool withWMP in new[] { true, false })
                {
                    string device = Path.Combine(main.Config, withWMP ? "wmplayer.raw" : "soundplayer.raw");
                    Environment.SetEnvironmentVariable("TRANSLATOR_SOUND_FILE", device);
                    // PlaySoundWithWMP selects which player the speak handler uses.
                    main.Form.TranslatorOptions.PlaySoundWithWMP = withWMP;
                    main.Click("menuItemTextboxOutputSpeak_Click");
                    // Mono's player closes the device, and so writes the device file, when it is collected.
                    MainWindow.WaitFor(() =>
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        return File.Exists(device) && new FileInfo(device).Length > 0;
                    });
                }
                // The two plays leave exactly one Sound file in the application data folder.
                Assert.Single(Directory.GetFiles(FormMainSenseUI.ApplicationDataPath, "Sound*"));
            }
        }

        [Fact]
        public void FileCacheReadsTrimmedNonBlankLinesForThirtyDays()
        {
            using (new MainWindow())
            {
                Directory.CreateDirectory(FormMainSenseUI.ApplicationDataPath);
                // Setting TranslatorServices writes the cache file, and reading it back trims the
                // entries and drops the blank one.
                FileCache cache = new FileCache(null);
                cache.TranslatorServices = new[] { " BING ", "", "GOOGLE" };
                Assert.Equal(new[] { "BING", "GOOGLE" }, cache.TranslatorServices);
                // Languages was never written, so it reads as null.
                Assert.Null(cache.Languages);

                string file = FormMainSenseUI.ApplicationDataCacheFile("TranslatorServices");
                // A cache file 29 days old is still read and one 31 days old reads as null, so
                // entries expire between the two.
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-29));
                Assert.NotNull(cache.TranslatorServices);
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-31));
                Assert.Null(cache.TranslatorServices);
            }
        }
    }
}
