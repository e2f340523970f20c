/*
 * Shows the About dialog. The constructor keeps the main window and builds a form with a single OK
 * menu item. It then adds a header and a list whose texts come from the main window's
 * LocalizationText. InitSense must run after InitializeComponent, since it rewrites the menu
 * item's text. It also needs the main window already stored, because every text it shows is read
 * through it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using StedySoft.SenseSDK;

namespace lanteNex.SenseUI
{
    public class FormSenseUIAbout : Form
    {
        private System.Windows.Forms.MainMenu mainMenuMain;
        private System.Windows.Forms.MenuItem menuItemOK;
        private SenseHeaderControl senseHeaderCtrl;
        private SenseListControl senseListCtrl;

        public FormMainSenseUI FormMainSenseUI { get; set; }

        public FormSenseUIAbout(FormMainSenseUI main)
        {
            FormMainSenseUI = main;
            InitializeComponent();
            InitSense();
        }

        private void InitializeComponent()
        {
            this.mainMenuMain = new System.Windows.Forms.MainMenu();
            this.menuItemOK = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

            this.mainMenuMain.MenuItems.Add(this.menuItemOK);

            this.menuItemOK.Text = "&OK";
            this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Menu = this.mainMenuMain;
            this.Name = "FormSenseUIAbout";
            this.Text = "jaltaVex Translator :: About";
            this.ResumeLayout(false);
        }

        private void InitSense()
        {
            this.menuItemOK.Text = FormMainSenseUI.LocalizationText[37];

            SuspendLayout();

            senseHeaderCtrl = new SenseHeaderControl();
            senseHeaderCtrl.Dock = DockStyle.Top;
            senseHeaderCtrl.Name = "senseHeaderCtrl";
            senseHeaderCtrl.Size = new Size(240, 25);
            senseHeaderCtrl.Text = FormMainSenseUI.LocalizationText[2];

            senseListCtrl = new SenseListControl();
            senseListCtrl.Dock = DockStyle.Fill;
            senseListCtrl.Name = "senseListCtrl";

            // The list is added before the header because docking runs in reverse order of the
            // Controls collection: the header takes the top first, and the list fills what is left
            // below it.
            Controls.Add(senseListCtrl);
            Controls.Add(senseHeaderCtrl);

            ResumeLayout(false);

            // The program's name and version, each on a line of the list.
            senseListCtrl.BeginUpdate();
            senseListCtrl.AddItem(new SensePanelDividerItem("AboutName", FormMainSenseUI.LocalizationText[0]));
            // The version comes from the running assembly and is shown with all four parts, as in
            // 1.2.0.0.
            senseListCtrl.AddItem(new SensePanelDividerItem("AboutVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            senseListCtrl.EndUpdate();
        }

        /// <summary>
        /// Setting DialogResult hands OK to the code that showed the dialog modally.
        /// </summary>
        private void menuItemOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
