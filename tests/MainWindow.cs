using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using StedySoft.SenseSDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanteNex.Tests
{
    /// <summary>
    /// The main window as Program starts it, over an application data folder of its own that holds
    /// the English localization file; the constructor returns once the start-up load is done.
    /// </summary>
    public class MainWindow : IDisposable
    {
        public static readonly string[] English = File.ReadAllLines(Path.Combine(
            Path.GetDirectoryName(typeof(FormMainSenseUI).Assembly.Location), "Localization", "English.jaltaVex"))
            .Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();

        public FormMainSenseUI Form;
        public readonly string Config;

        /// <summary> options: lines for the options file, written before the window starts. </summary>
        public MainWindow(params string[] options)
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Config = Path.Combine(Path.GetTempPath(), "lanteNex-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Config);
            Directory.CreateDirectory(FormMainSenseUI.ApplicationDataLocalizationPath);
            File.WriteAllLines(FormMainSenseUI.ApplicationDataLocalizationFile("English"), English);
            if (options.Length > 0)
            {
                File.WriteAllLines(OptionsFile, options);
            }
        }

        public static string OptionsFile
        {
            get { return FormMainSenseUI.ApplicationDataPath + "Options." + FormMainSenseUI.ApplicationDataFileExt; }
        }

        public MainWindow Start()
        {
            Form = new FormMainSenseUI();
            Form.Show();
            WaitForLoad();
            return this;
        }

        public void WaitForLoad()
        {
            WaitFor(() => Loaded(Form));
        }

        /// <summary> The main window or the options screen has its services and languages in. </summary>
        public static bool Loaded(Form form)
        {
            // LoadDataThread hooks the service combo's event last, after the languages are in.
            FieldInfo hook = typeof(SensePanelComboItem).GetField("OnSelectedIndexChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            return hook.GetValue(Field<SensePanelComboItem>(form, "senseComboxServices")) != null && !Field<bool>(form, "isLoadingData");
        }

        public static void WaitFor(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public T Get<T>(string field)
        {
            return Field<T>(Form, field);
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public SensePanelComboItem Combo(string field) { return Get<SensePanelComboItem>(field); }
        public SensePanelTextboxItem Textbox(string field) { return Get<SensePanelTextboxItem>(field); }
        public MenuItem Menu(string field) { return Get<MenuItem>(field); }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        public void Click(string handler)
        {
            Call(Form, handler, null, EventArgs.Empty);
        }

        public void Press(string button)
        {
            Call(Form, button + "_OnClick", new object[] { null });
        }

        public static string[] Texts(SensePanelComboItem combo)
        {
            return combo.Items.Select(item => item.Text).ToArray();
        }

        public static void Select(SensePanelComboItem combo, string text)
        {
            combo.SelectedItem = combo.Items.First(item => item.Text == text);
        }

        /// <summary>
        /// Runs the modal dialog that open shows; once ready says the dialog of type T is filled,
        /// act works on it and closes it. An assertion that fails inside is raised after.
        /// </summary>
        public static void WithDialog<T>(Action open, Func<T, bool> ready, Action<T> act) where T : Form
        {
            Exception failure = null;
            bool done = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (done || dialog == null || !ready(dialog)) return;
                done = true;
                timer.Stop();
                try { act(dialog); }
                catch (Exception e) { failure = e; dialog.Close(); }
            };
            timer.Start();
            open();
            timer.Dispose();
            Assert.True(done, "the dialog did not open");
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        public void Dispose()
        {
            if (Form != null)
            {
                WaitFor(() => !Get<bool>("isLoadingData"));
                Form.Dispose();
            }
            try { Directory.Delete(Config, true); } catch (IOException) { }
        }
    }
}
