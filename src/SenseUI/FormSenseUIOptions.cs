/*
 * Shows a scrolling list of translator settings for the main form. It seeds the list from the main
 * form's TranslatorOptions and, when the dialog closes with OK, writes the edited values back.
 * InitSense builds the list on the UI thread and starts LoadDataThread, which fills the service
 * and interface-language combos and then calls LoadLanguagesThread to fill the From and To combos.
 * Each item add, selection and reset made by these workers goes through Invoke, and picking
 * another service later starts LoadLanguagesThread again on a new thread. The isLoadingData flag
 * is shared by the workers, the service change handler and the Closing handler; isSetData keeps
 * each height trackbar in step with its numeric row without re-entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Threading;
using StedySoft.SenseSDK;

namespace lanteNex.SenseUI
{
    /// <summary>
    /// Results go back to the caller by changing the main form's TranslatorOptions object in place
    /// from the Closing handler; DialogResult tells the caller whether that happened.
    /// </summary>
    public class FormSenseUIOptions : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenuMain;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.MenuItem menuItemOK;
        private SenseHeaderControl senseHeaderCtrl;
        private SenseListControl senseListCtrl;
        private SensePanelDividerItem senseDividerDefaultValues;
        private SensePanelComboItem senseComboxServices;
        private SensePanelComboItem senseComboxFrom;
        private SensePanelComboItem senseComboxTo;
        private SensePanelOnOffItem senseOnOffPlayWMP;
        private SensePanelDividerItem senseDividerUIOptions;
        private SensePanelComboItem senseComboxUILanguage;
        private SensePanelOnOffItem senseOnOffLeft2Right;
        private SensePanelTrackbarItem senseTrackbarInputHeight;
        private SensePanelTrackbarItem senseTrackbarOutputHeight;
        private SensePanelNumericItem senseNumericInputHeight;
        private SensePanelNumericItem senseNumericOutputHeight;
        private SensePanelOnOffItem senseOnOffFullScreen;
        /// <summary>
        /// True while one height handler is copying its value into the paired control, so the
        /// handler that this copy reaches returns at once instead of copying back.
        /// </summary>
        private bool isSetData;
        /// <summary>
        /// Set while a worker is filling combos. While it is true, the service change handler
        /// ignores events and the Closing handler cancels the close. LoadLanguagesThread clears it
        /// at its end.
        /// </summary>
        private bool isLoadingData;

        /// <summary>
        /// Pixel range that the height trackbars show as 0 to 100 percent, through
        /// TextboxHeightPercent and TextboxHeightPixel.
        /// </summary>
        private int textboxHeightMin = 40;
        private int textboxHeightMax = 800;

        /// <summary>
        /// Main form whose TranslatorOptions, LocalizationText and language lists feed every
        /// control here; InitSense dereferences it, so it has to be set before InitSense runs.
        /// </summary>
        public FormMainSenseUI FormMainSenseUI { get; set; }

        public FormSenseUIOptions()
        {
            InitializeComponent();
            InitSense();

        }

        /// <summary>
        /// The main form is stored before InitializeComponent and InitSense, because InitSense
        /// reads its options and localized strings.
        /// </summary>
        public FormSenseUIOptions(FormMainSenseUI main)
        {
            FormMainSenseUI = main;
            InitializeComponent();
            InitSense();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the OK and Cancel menu and wires the Closing and Closed handlers; InitSense
        /// replaces the captions set here with localized text. With ControlBox false there is no
        /// title-bar close box, so closing normally goes through these two menu items.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuMain = new System.Windows.Forms.MainMenu();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.menuItemOK = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

            this.mainMenuMain.MenuItems.Add(this.menuItemOK);
            this.mainMenuMain.MenuItems.Add(this.menuItemCancel);

            this.menuItemCancel.Text = "&Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

            this.menuItemOK.Text = "&OK";
            this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Menu = this.mainMenuMain;
            this.Name = "FormSenseUIOptions";
            this.Text = "jaltaVex Translator :: Options";
            this.Closed += new System.EventHandler(this.FormSenseUIOptions_Closed);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormSenseUIOptions_Closing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the header and list control in code and adds each settings row, seeded from
        /// TranslatorOptions. It then starts the worker that fills the combos. Heights are shown as
        /// percentages: an input height of 420 pixels appears as 50 on both the trackbar and its
        /// numeric row.
        /// </summary>
        private void InitSense()
        {
            // The full-screen option also decides how this dialog itself opens.
            if (FormMainSenseUI.TranslatorOptions.FullScreen)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                WindowState = FormWindowState.Normal;
            }

            this.menuItemOK.Text = FormMainSenseUI.LocalizationText[37];     
            this.menuItemCancel.Text = FormMainSenseUI.LocalizationText[38];

            // Layout is suspended while both controls are configured and added, so docking is
            // worked out once at ResumeLayout.
            SuspendLayout();

            senseHeaderCtrl = new SenseHeaderControl();
            senseHeaderCtrl.Dock = DockStyle.Top;
            senseHeaderCtrl.Location = new Point(0, 0);
            senseHeaderCtrl.Name = "senseHeaderCtrl";
            senseHeaderCtrl.Size = new Size(240, 25);
            senseHeaderCtrl.TabIndex = 0;
            senseHeaderCtrl.Text = FormMainSenseUI.LocalizationText[3]; 

            senseListCtrl = new SenseListControl();
            senseListCtrl.Dock = DockStyle.Fill;
            senseListCtrl.FocusedItem = null;
            senseListCtrl.IsSecondaryScrollType = false;
            senseListCtrl.Location = new Point(0, 25);
            senseListCtrl.MinimumMovement = 15;
            senseListCtrl.Name = "senseListCtrl";
            senseListCtrl.ShowScrollIndicator = false;
            senseListCtrl.Size = new Size(240, 243);
            senseListCtrl.Springback = 0.35F;
            senseListCtrl.TabIndex = 1;
            senseListCtrl.ThreadSleep = 80;
            senseListCtrl.TopIndex = 0;
            senseListCtrl.Velocity = 0.9F;

            Controls.Add(senseListCtrl);
            Controls.Add(senseHeaderCtrl);

            ResumeLayout(false);

            // BeginUpdate and EndUpdate bracket the row additions. Rows appear in the order added:
            // the default-values section first, then the UI options section.
            senseListCtrl.BeginUpdate();

            senseDividerDefaultValues = new SensePanelDividerItem("DefaultValues", FormMainSenseUI.LocalizationText[15]);
            senseListCtrl.AddItem(senseDividerDefaultValues);

            senseComboxServices = new SensePanelComboItem("DefaultValuesServices");
            senseComboxServices.LabelText = FormMainSenseUI.LocalizationText[16];
            senseComboxServices.ShowSeparator = true;
            senseListCtrl.AddItem(senseComboxServices);

            senseComboxFrom = new SensePanelComboItem("DefaultValuesFrom");
            senseComboxFrom.LabelText = FormMainSenseUI.LocalizationText[17];
            senseComboxFrom.ShowSeparator = true;
            senseListCtrl.AddItem(senseComboxFrom);

            senseComboxTo = new SensePanelComboItem("DefaultValuesTo");
            senseComboxTo.LabelText = FormMainSenseUI.LocalizationText[18];
            senseComboxTo.ShowSeparator = true;
            senseListCtrl.AddItem(senseComboxTo);

            senseOnOffPlayWMP = new SensePanelOnOffItem("OthersOnOffWMP");
            senseOnOffPlayWMP.PrimaryText = FormMainSenseUI.LocalizationText[30];
            senseOnOffPlayWMP.SecondaryText = FormMainSenseUI.LocalizationText[31];
            senseOnOffPlayWMP.ShowSeparator = true;
            // Each on/off row mirrors its current boolean option; the Closing handler reads Status
            // back the same way.
            if (FormMainSenseUI.TranslatorOptions.PlaySoundWithWMP)
            {
                senseOnOffPlayWMP.Status = ItemStatus.On;
            }
            else
            {
                senseOnOffPlayWMP.Status = ItemStatus.Off;
            }
            senseListCtrl.AddItem(senseOnOffPlayWMP);

            senseDividerUIOptions = new SensePanelDividerItem("UIOptions", FormMainSenseUI.LocalizationText[32]);
            senseListCtrl.AddItem(senseDividerUIOptions);

            senseComboxUILanguage = new SensePanelComboItem("UIOptionsUILanguage");
            senseComboxUILanguage.LabelText = FormMainSenseUI.LocalizationText[39];
            senseComboxUILanguage.ShowSeparator = true;
            senseListCtrl.AddItem(senseComboxUILanguage);

            senseOnOffLeft2Right = new SensePanelOnOffItem("UIOptionsLeft2Right");
            senseOnOffLeft2Right.PrimaryText = FormMainSenseUI.LocalizationText[40];
            senseOnOffLeft2Right.SecondaryText = FormMainSenseUI.LocalizationText[41];
            senseOnOffLeft2Right.ShowSeparator = true;
            if (FormMainSenseUI.TranslatorOptions.Left2Right)
            {
                senseOnOffLeft2Right.Status = ItemStatus.On;
            }
            else
            {
                senseOnOffLeft2Right.Status = ItemStatus.Off;
            }
            senseListCtrl.AddItem(senseOnOffLeft2Right);

            senseOnOffFullScreen = new SensePanelOnOffItem("UIOptionsFullScreen");
            senseOnOffFullScreen.PrimaryText = FormMainSenseUI.LocalizationText[35];
            senseOnOffFullScreen.SecondaryText = FormMainSenseUI.LocalizationText[36];
            senseOnOffFullScreen.ShowSeparator = true;
            if (FormMainSenseUI.TranslatorOptions.FullScreen)
            {
                senseOnOffFullScreen.Status = ItemStatus.On;
            }
            else
            {
                senseOnOffFullScreen.Status = ItemStatus.Off;
            }
            senseListCtrl.AddItem(senseOnOffFullScreen);

            senseTrackbarInputHeight = new SensePanelTrackbarItem("UIOptionsTrackbarInputHeight");
            senseTrackbarInputHeight.ShowSeparator = false;
            senseTrackbarInputHeight.Text = FormMainSenseUI.LocalizationText[33];
            // The trackbar shows the stored pixel height as a percent. The numeric row below
            // starts from the same number, so the pair agree before any change handler is
            // attached.
            senseTrackbarInputHeight.Value = TextboxHeightPercent(FormMainSenseUI.TranslatorOptions.TextboxInputHeight);
            senseListCtrl.AddItem(senseTrackbarInputHeight);

            senseNumericInputHeight = new SensePanelNumericItem("UIOptionsNumericInputHeight");
            senseNumericInputHeight.ShowSeparator = true;
            senseNumericInputHeight.PrimaryText = String.Empty;
            // The numeric range stops at 99; the trackbar handlers pull a value of 100 or more
            // down to 99, so the pair stay equal.
            senseNumericInputHeight.Minimum = 0;
            senseNumericInputHeight.Maximum = 99;
            senseNumericInputHeight.Value = senseTrackbarInputHeight.Value;
            senseNumericInputHeight.AutoShowDialog = true;
            senseNumericInputHeight.AutoShowDialogText = FormMainSenseUI.LocalizationText[33];
            senseListCtrl.AddItem(senseNumericInputHeight);

            senseTrackbarOutputHeight = new SensePanelTrackbarItem("UIOptionsTrackbarOutputHeight");
            senseTrackbarOutputHeight.ShowSeparator = false;
            senseTrackbarOutputHeight.Text = FormMainSenseUI.LocalizationText[34];
            senseTrackbarOutputHeight.Value = TextboxHeightPercent(FormMainSenseUI.TranslatorOptions.TextboxOutputHeight);
            senseListCtrl.AddItem(senseTrackbarOutputHeight);

            senseNumericOutputHeight = new SensePanelNumericItem("UIOptionsNumericOutputHeight");
            senseNumericOutputHeight.ShowSeparator = true;
            senseNumericOutputHeight.PrimaryText = String.Empty;
            senseNumericOutputHeight.Minimum = 0;
            senseNumericOutputHeight.Maximum = 99;
            senseNumericOutputHeight.Value = senseTrackbarOutputHeight.Value;
            senseNumericOutputHeight.AutoShowDialog = true;
            senseNumericOutputHeight.AutoShowDialogText = FormMainSenseUI.LocalizationText[34];
            senseListCtrl.AddItem(senseNumericOutputHeight);

            senseListCtrl.EndUpdate();


            // Combo contents come from a worker thread so the form can show before they are
            // filled. The height handlers are attached after this start, and the seeding done
            // above raises none of them. The thread Invokes on this form at once, so its handle is
            // made first.
            CreateHandle();
            new Thread(new ThreadStart(LoadDataThread)).Start();

            senseNumericInputHeight.OnValueChanged += new SensePanelNumericItem.ValueChangedEventHandler(senseNumericInputHeight_OnValueChanged);
            senseNumericOutputHeight.OnValueChanged += new SensePanelNumericItem.ValueChangedEventHandler(senseNumericOutputHeight_OnValueChanged);
            senseTrackbarInputHeight.OnValueChanged += new SensePanelTrackbarItem.ValueEventHandler(senseTrackbarInputHeight_OnValueChanged);
            senseTrackbarOutputHeight.OnValueChanged += new SensePanelTrackbarItem.ValueEventHandler(senseTrackbarOutputHeight_OnValueChanged);
        }

        /// <summary>
        /// Copies the output trackbar into its numeric row, clamping 100 to 99 on both controls. If
        /// setting the numeric value raises its change handler, that handler returns because
        /// isSetData is already true; without the flag the two controls would keep setting each
        /// other.
        /// </summary>
        void senseTrackbarOutputHeight_OnValueChanged(object Sender, int Value)
        {
            if (isSetData)
            {
                return;
            }

            isSetData = true;

            if (senseTrackbarOutputHeight.Value >= 100)
            {
                senseTrackbarOutputHeight.Value = 99;
                senseNumericOutputHeight.Value = 99;
            }
            else
            {
                senseNumericOutputHeight.Value = senseTrackbarOutputHeight.Value;
            }

            // Messages are pumped while the flag is still set, so any height handler reached
            // during this pump returns without copying.
            Application.DoEvents();

            isSetData = false;
        }

        /// <summary>
        /// Same as the output pair, for the input height trackbar and its numeric row.
        /// </summary>
        void senseTrackbarInputHeight_OnValueChanged(object Sender, int Value)
        {
            if (isSetData)
            {
                return;
            }
            
            isSetData = true;

            if (senseTrackbarInputHeight.Value >= 100)
            {
                senseTrackbarInputHeight.Value = 99;
                senseNumericInputHeight.Value = 99;
            }
            else
            {
                senseNumericInputHeight.Value = senseTrackbarInputHeight.Value;
            }

            Application.DoEvents();

            isSetData = false;
        }

        /// <summary>
        /// Reverse direction: a value entered in the numeric row moves the trackbar. No clamp is
        /// applied because the numeric row is limited to 0 through 99.
        /// </summary>
        void senseNumericOutputHeight_OnValueChanged(object Sender, int Value)
        {
            if (isSetData)
            {
                return;
            }

            isSetData = true;

            senseTrackbarOutputHeight.Value = senseNumericOutputHeight.Value;

            Application.DoEvents();

            isSetData = false;
            
        }

        /// <summary>
        /// Reverse direction for the input pair, guarded by the same shared flag.
        /// </summary>
        void senseNumericInputHeight_OnValueChanged(object Sender, int Value)
        {
            if (isSetData)
            {
                return;
            }

            isSetData = true;

            senseTrackbarInputHeight.Value = senseNumericInputHeight.Value;

            Application.DoEvents();

            isSetData = false;
        }

        
        /// <summary>
        /// Maps a pixel height to 0 through 100 with integer division. Example: 420 gives
        /// (420-40)*100/760 = 50; 10 gives a negative result clamped to 0; 1000 gives 126, clamped
        /// to 100.
        /// </summary>
        private int TextboxHeightPercent(int val)
        {
            int per = (val - textboxHeightMin) * 100 / (textboxHeightMax - textboxHeightMin);
            if (per < 0)
            {
                per = 0;
            }
            else if (per > 100)
            {
                per = 100;
            }
            return per;
        }

        /// <summary>
        /// Inverse of TextboxHeightPercent, again with integer division. Example: 50 gives
        /// 50*760/100+40 = 420, and 99, the highest value the controls keep, gives 752+40 = 792.
        /// Truncation can lower a height on a round trip: 100 pixels becomes 7 percent, which maps
        /// back to 93.
        /// </summary>
        private int TextboxHeightPixel(int per)
        {
            int val = (per * (textboxHeightMax - textboxHeightMin) / 100) + textboxHeightMin;
            if (val < textboxHeightMin)
            {
                val = textboxHeightMin;
            }
            else if (val > textboxHeightMax)
            {
                val = textboxHeightMax;
            }
            return val;
        }
        

        /// <summary>
        /// Runs on the UI thread through Invoke from the worker threads. Invoke waits for it, so
        /// the item is in the combo before the worker takes its next step.
        /// </summary>
        private delegate void AddComboItemThreadDelegate(StedySoft.SenseSDK.SensePanelComboItem.Item item, StedySoft.SenseSDK.SensePanelComboItem combo);
        private void AddComboItemThread(StedySoft.SenseSDK.SensePanelComboItem.Item item, StedySoft.SenseSDK.SensePanelComboItem combo)
        {
            combo.Items.Add(item);
        }


        /// <summary>
        /// Invoked from the workers to select an item, passing the same item object the worker
        /// created and added.
        /// </summary>
        private delegate void SetSelectComboItemThreadDelegate(StedySoft.SenseSDK.SensePanelComboItem.Item item, StedySoft.SenseSDK.SensePanelComboItem combo);
        private void SetSelectComboItemThread(StedySoft.SenseSDK.SensePanelComboItem.Item item, StedySoft.SenseSDK.SensePanelComboItem combo)
        {
            combo.SelectedItem = item;
        }

        /// <summary>
        /// Worker started by InitSense. It adds each service and each localization file name and
        /// picks the saved default, or else the first other entry. It then fills the language
        /// combos for the selected service. The service change handler is attached only at the end,
        /// so the selections made here never reach it.
        /// </summary>
        private void LoadDataThread()
        {
            // Closing is refused from here until LoadLanguagesThread clears the flag.
            isLoadingData = true;

            // Services list
            string[] services = this.FormMainSenseUI.TranslatorServices;
            StedySoft.SenseSDK.SensePanelComboItem.Item defaultServiceItem = null;
            StedySoft.SenseSDK.SensePanelComboItem.Item serviceItem = null;
            StedySoft.SenseSDK.SensePanelComboItem.Item tmpItem = null;
            // defaultServiceItem becomes the first entry equal to the saved DefaultService;
            // serviceItem becomes the first entry that did not become the default. With services A
            // and B and default B, they end as B and A.
            foreach (string service in services)
            {
                tmpItem = new StedySoft.SenseSDK.SensePanelComboItem.Item(service, service);
                if ((defaultServiceItem == null) && (service.Equals(this.FormMainSenseUI.TranslatorOptions.DefaultService)))
                {
                    defaultServiceItem = tmpItem;
                }
                else if (serviceItem == null)
                {
                    serviceItem = tmpItem;
                }
                this.Invoke(new AddComboItemThreadDelegate(AddComboItemThread), tmpItem, senseComboxServices);
            }

            // Languages list
            try
            {
                StedySoft.SenseSDK.SensePanelComboItem.Item item;
                // Interface languages are the files in the localization folder with the data
                // extension. Any exception from listing or trimming the names ends this part
                // silently, keeping whatever was already added; the service selection below still
                // runs.
                string[] files = Directory.GetFiles(FormMainSenseUI.ApplicationDataLocalizationPath, "*." + FormMainSenseUI.ApplicationDataFileExt);
                StedySoft.SenseSDK.SensePanelComboItem.Item defaultUILangItem = null;
                StedySoft.SenseSDK.SensePanelComboItem.Item UILangItem = null;
                foreach (string file in files)
                {
                    // Cuts the dot and extension, then the folder prefix, so a file named folder +
                    // name + '.' + extension leaves name. The prefix cut counts characters, so it
                    // gives the bare name only when GetFiles returns paths that start with exactly
                    // ApplicationDataLocalizationPath.
                    string s = file.Remove(file.Length - (1 + FormMainSenseUI.ApplicationDataFileExt.Length));
                    s = s.Remove(0, FormMainSenseUI.ApplicationDataLocalizationPath.Length);
                    item = new StedySoft.SenseSDK.SensePanelComboItem.Item(s, s);

                    if ((defaultUILangItem == null) && (s.Equals(this.FormMainSenseUI.TranslatorOptions.UILanguage)))
                    {
                        defaultUILangItem = item;
                    }
                    else if (UILangItem == null)
                    {
                        UILangItem = item;
                    }

                    this.Invoke(new AddComboItemThreadDelegate(AddComboItemThread), item, senseComboxUILanguage);
                }
                // Selects the saved interface language if it was found, otherwise the first other
                // file; with no files the combo stays unselected.
                if (defaultUILangItem != null)
                {
                    this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultUILangItem, senseComboxUILanguage);
                }
                else if (UILangItem != null)
                {
                    this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), UILangItem, senseComboxUILanguage);
                }
            }
            catch
            {
                // Ignorer les exceptions
            }

            // With the saved service found, languages are loaded before it is selected.
            // SelectedItem is still null at that point, so LoadLanguagesThread falls back to
            // DefaultService, which names the same service.
            if (defaultServiceItem != null)
            {
                LoadLanguagesThread();
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultServiceItem, senseComboxServices);
            }
            else if (serviceItem !=null)
            {
                // The fallback service is selected first, so its languages are the ones loaded.
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), serviceItem, senseComboxServices);
                LoadLanguagesThread();
            }

            // add event
            senseComboxServices.OnSelectedIndexChanged += new SensePanelComboItem.SelectedIndexChangedEventHandler(senseComboxServices_OnSelectedIndexChanged);
        }

        /// <summary>
        /// Reloads the language combos on a new thread when the user picks another service. Events
        /// that arrive while a load is running are ignored. The flag is set before the thread
        /// starts, so a second pick in that gap is ignored too.
        /// </summary>
        void senseComboxServices_OnSelectedIndexChanged(object Sender, int Index)
        {
            if (isLoadingData)
            {
                return;
            }
            if ((senseComboxServices.Items.Count >= 0) && (senseComboxServices.Items.Count > Index))
            {
                isLoadingData = true;
                new Thread(new ThreadStart(LoadLanguagesThread)).Start();
            }
        }

        /// <summary>
        /// Empties both language combos before a reload, so the new service's languages are not
        /// mixed with the old ones. Selections are cleared before the items.
        /// </summary>
        private delegate void ResetComboLanguagesThreadDelegate();
        private void ResetComboLanguagesThread()
        {
            senseComboxFrom.SelectedIndex = -1;
            senseComboxTo.SelectedIndex = -1;
            senseComboxFrom.Items.Clear();
            senseComboxTo.Items.Clear();
        }


        /// <summary>
        /// Fills the From and To combos for the service selected in the services combo, or for
        /// DefaultService when nothing is selected, and selects the saved defaults. It runs on a
        /// worker thread, either inside LoadDataThread or started by the service change handler.
        /// </summary>
        private void LoadLanguagesThread()
        {
            isLoadingData = true;

            StedySoft.SenseSDK.SensePanelComboItem.Item defaultFrom = null;
            StedySoft.SenseSDK.SensePanelComboItem.Item fromItem = null;
            StedySoft.SenseSDK.SensePanelComboItem.Item defaultTo = null;
            StedySoft.SenseSDK.SensePanelComboItem.Item toItem = null;

            this.Invoke(new ResetComboLanguagesThreadDelegate(ResetComboLanguagesThread));

            // Languages is read while the main form's TranslatorService is switched to the chosen
            // service; the old service is then put back, so the main form's current service ends
            // as it was.
            string oldService = this.FormMainSenseUI.TranslatorService;
            if (senseComboxServices.SelectedItem != null)
            {
                this.FormMainSenseUI.TranslatorService = senseComboxServices.SelectedItem.Value.ToString();
            }
            else
            {
                this.FormMainSenseUI.TranslatorService = this.FormMainSenseUI.TranslatorOptions.DefaultService;
            }
            string[] languages = this.FormMainSenseUI.Languages;
            this.FormMainSenseUI.TranslatorService = oldService;

            // A null list leaves both combos empty and unselected.
            if (languages != null)
            {
                // From gets an extra first entry with an empty value. It is the From fallback, and
                // it becomes the selected default when DefaultFromLang is null or empty.
                StedySoft.SenseSDK.SensePanelComboItem.Item item = new StedySoft.SenseSDK.SensePanelComboItem.Item("Auto Detect", "");
                this.Invoke(new AddComboItemThreadDelegate(AddComboItemThread), item, senseComboxFrom);

                fromItem = item;
                if (String.IsNullOrEmpty(this.FormMainSenseUI.TranslatorOptions.DefaultFromLang))
                {
                    defaultFrom = item;
                    this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultFrom, senseComboxFrom);
                }

                for (int i = 0; i < languages.Length; i++)
                {
                    // Each entry must split on '|' into exactly two parts, value then display
                    // text; for example code|Name gives an item shown as Name with value code.
                    // Other entries are skipped.
                    string[] values = languages[i].Split('|');
                    if ((values != null) && (values.Length == 2))
                    {
                        // Separate item objects are made for the two combos, so each combo holds
                        // its own instance.
                        StedySoft.SenseSDK.SensePanelComboItem.Item fromLanguageItem = new StedySoft.SenseSDK.SensePanelComboItem.Item(values[1], values[0]);
                        StedySoft.SenseSDK.SensePanelComboItem.Item toLanguageItem = new StedySoft.SenseSDK.SensePanelComboItem.Item(values[1], values[0]);

                        // A code equal to DefaultFromLang is marked only for From, even if it also
                        // equals DefaultToLang. This selection can happen before the item is
                        // added; the final selection below runs after every item is in.
                        if (values[0].Equals(this.FormMainSenseUI.TranslatorOptions.DefaultFromLang))
                        {
                            defaultFrom = fromLanguageItem;
                            this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultFrom, senseComboxFrom);
                        }
                        else if (values[0].Equals(this.FormMainSenseUI.TranslatorOptions.DefaultToLang))
                        {
                            defaultTo = toLanguageItem;
                            this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultTo, senseComboxTo);
                        }

                        if (fromItem == null)
                        {
                            fromItem = fromLanguageItem;
                        }
                        // toItem ends as the first valid language, which is the To fallback.
                        if (toItem == null)
                        {
                            toItem = toLanguageItem;
                        }

                        this.Invoke(new AddComboItemThreadDelegate(AddComboItemThread), fromLanguageItem, senseComboxFrom);
                        this.Invoke(new AddComboItemThreadDelegate(AddComboItemThread), toLanguageItem, senseComboxTo);

                    }
                }
            }

            // Final selections: the saved default first, then the fallback. From has a fallback
            // whenever the list was not null; To has one when at least one entry was valid.
            if (defaultFrom != null)
            {
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultFrom, senseComboxFrom);
            }
            else if (fromItem != null)
            {
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), fromItem, senseComboxFrom);
            }

            if (defaultTo != null)
            {
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), defaultTo, senseComboxTo);
            }
            else if (toItem != null)
            {
                this.Invoke(new SetSelectComboItemThreadDelegate(SetSelectComboItemThread), toItem, senseComboxTo);
            }

            // From here the form may close, and a new service pick can start a reload.
            isLoadingData = false;
        }


        /// <summary>
        /// DialogResult is set before Close so the Closing handler knows whether to save.
        /// </summary>
        private void menuItemOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Refuses to close while a worker is filling combos. On OK, it copies each control back
        /// into TranslatorOptions, keeping the current value for any combo with no selection, and
        /// converts heights from percent back to pixels. The list is then emptied, whichever button
        /// was used.
        /// </summary>
        private void FormSenseUIOptions_Closing(object sender, CancelEventArgs e)
        {
            if (isLoadingData)
            {
                e.Cancel = true;
                return;
            }

            if (DialogResult == DialogResult.OK)
            {
                string defaultService = this.FormMainSenseUI.TranslatorOptions.DefaultService;
                if (senseComboxServices.SelectedIndex >= 0)
                {
                    StedySoft.SenseSDK.SensePanelComboItem.Item item = this.senseComboxServices.SelectedItem;
                    if (item != null)
                    {
                        // Service and interface language are saved from Text; for these items Text
                        // and Value hold the same string.
                        defaultService = item.Text;
                    }
                }
                this.FormMainSenseUI.TranslatorOptions.DefaultService = defaultService;

                string defaultFromLang = this.FormMainSenseUI.TranslatorOptions.DefaultFromLang;
                string defaultFromLangName = this.FormMainSenseUI.TranslatorOptions.DefaultFromLangName;
                if (senseComboxFrom.SelectedIndex >= 0)
                {
                    StedySoft.SenseSDK.SensePanelComboItem.Item itemFrom = this.senseComboxFrom.SelectedItem;
                    if (itemFrom != null)
                    {
                        // Languages store the code from Value and the shown name from Text
                        // separately; the Auto Detect entry saves an empty code.
                        defaultFromLang = itemFrom.Value.ToString();
                        defaultFromLangName = itemFrom.Text;
                    }
                }
                this.FormMainSenseUI.TranslatorOptions.DefaultFromLang = defaultFromLang;
                this.FormMainSenseUI.TranslatorOptions.DefaultFromLangName = defaultFromLangName;

                string defaultToLang = this.FormMainSenseUI.TranslatorOptions.DefaultToLang;
                string defaultToLangName = this.FormMainSenseUI.TranslatorOptions.DefaultToLangName;
                if (senseComboxTo.SelectedIndex >= 0)
                {
                    StedySoft.SenseSDK.SensePanelComboItem.Item itemTo = this.senseComboxTo.SelectedItem;
                    if (itemTo != null)
                    {
                        defaultToLang = itemTo.Value.ToString();
                        defaultToLangName = itemTo.Text;
                    }
                }
                this.FormMainSenseUI.TranslatorOptions.DefaultToLang = defaultToLang;
                this.FormMainSenseUI.TranslatorOptions.DefaultToLangName = defaultToLangName;

                // Example: a trackbar at 50 saves 420 pixels.
                this.FormMainSenseUI.TranslatorOptions.TextboxInputHeight = TextboxHeightPixel(senseTrackbarInputHeight.Value);
                this.FormMainSenseUI.TranslatorOptions.TextboxOutputHeight = TextboxHeightPixel(senseTrackbarOutputHeight.Value);

                if (senseOnOffPlayWMP.Status == ItemStatus.On)
                {
                    this.FormMainSenseUI.TranslatorOptions.PlaySoundWithWMP = true;
                }
                else
                {
                    this.FormMainSenseUI.TranslatorOptions.PlaySoundWithWMP = false;
                }

                if (senseOnOffFullScreen.Status == ItemStatus.On)
                {
                    this.FormMainSenseUI.TranslatorOptions.FullScreen = true;
                }
                else
                {
                    this.FormMainSenseUI.TranslatorOptions.FullScreen = false;
                }

                if (senseOnOffLeft2Right.Status == ItemStatus.On)
                {
                    this.FormMainSenseUI.TranslatorOptions.Left2Right = true;
                }
                else
                {
                    this.FormMainSenseUI.TranslatorOptions.Left2Right = false;
                }

                string uiLanguage = this.FormMainSenseUI.TranslatorOptions.UILanguage;
                if (senseComboxUILanguage.SelectedIndex >= 0)
                {
                    StedySoft.SenseSDK.SensePanelComboItem.Item item = this.senseComboxUILanguage.SelectedItem;
                    if (item != null)
                    {
                        uiLanguage = item.Text;
                    }
                }
                this.FormMainSenseUI.TranslatorOptions.UILanguage = uiLanguage;
            }

            if (senseListCtrl != null)
            {
                this.senseListCtrl.Clear();
            }
        }

        /// <summary>
        /// Disposes the list control after the form has closed and drops the reference; the null
        /// check skips this when the control is already gone.
        /// </summary>
        private void FormSenseUIOptions_Closed(object sender, EventArgs e)
        {
            if (senseListCtrl != null)
            {
                senseListCtrl.Dispose();
                senseListCtrl = null;
            }
        }
    }
}
