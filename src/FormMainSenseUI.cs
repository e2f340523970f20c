/*
 * Runs the main translation screen. It loads UI strings from a per-language text file and builds a
 * scrolling list of input, output and option items in code. It fills the service and language
 * pickers on a worker thread that routes every combo change back through Invoke. Service and
 * language lists come from a memory cache, then a file cache, then the translation web service. A
 * translation runs asynchronously on a web service proxy, and its callback posts the result lines
 * back to the UI thread; the same button cancels a request still in flight. The shared
 * isLoadingData flag makes most handlers, closing and exit do nothing while lists are loading.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Drawing;
using Microsoft.WindowsCE.Forms;
using StedySoft.SenseSDK;
using StedySoft.SenseSDK.DrawingCE;
using lanteNex.SenseUI;
using lanteNex.Translator;

namespace lanteNex
{
	/// <summary>
	/// Main translator form.
	/// </summary>
	public class FormMainSenseUI : System.Windows.Forms.Form, StedySoft.SenseSDK.DrawingCE.IPaintControl
	{
		#region Properties
		/// <summary>
		/// Backing field for the options; it is null until the first read, and that read loads the
		/// options from storage.
		/// </summary>
		private lanteNex.SenseUI.SenseUIOptions mTranslatorOptions = null;
		/// <summary>
		/// The getter loads the options on first use. The setter ignores null; otherwise it
		/// replaces the in-memory copy and saves it at once. Changing a property of the returned
		/// object does not save anything until SenseUIOptions.Save is called.
		/// </summary>
		public lanteNex.SenseUI.SenseUIOptions TranslatorOptions
		{
			get {
				if( mTranslatorOptions == null )
                    mTranslatorOptions = lanteNex.SenseUI.SenseUIOptions.Load();
					
				return mTranslatorOptions;
			}
			set {
				if( value != null ) {
					mTranslatorOptions = value;
					lanteNex.SenseUI.SenseUIOptions.Save( value );
				}
			}
		}

		/// <summary>
		/// Current service name; null means none is chosen yet, and TranslatorService then falls
		/// back to the saved default.
		/// </summary>
		private string mTranslatorService = null;
		/// <summary>
		/// Each read builds a new proxy with UTF-8 request encoding, so the caller owns that
		/// instance and disposes it. Two reads never share a proxy, so aborting a translation
		/// leaves other calls untouched.
		/// </summary>
		public lanteNex.Translator.Translator TranslatorWebservice
		{
			get {
				lanteNex.Translator.Translator translator = new lanteNex.Translator.Translator();
				translator.Url = "http://translator-service.example/v5/translator.asmx";
                translator.RequestEncoding = UTF8Encoding.UTF8;
				return translator;
			}
		}
		/// <summary>
		/// The setter changes only the in-memory choice used by later Languages, translate and
		/// speak calls; it does not write the options.
		/// </summary>
		public string TranslatorService
		{
            get { if (mTranslatorService == null) mTranslatorService = TranslatorOptions.DefaultService; return mTranslatorService; }
            set { mTranslatorService = value; }
		}

		/// <summary>
		/// Maps a service name to its array of "code|name" strings, so switching back to a service
		/// that is already loaded skips both the file cache and the network.
		/// </summary>
		private Hashtable languagesMemCache = new Hashtable();
		/// <summary>
		/// UI strings by position, filled by LoadLocalization; entries stay null until it runs.
		/// Indices 0 to 20 label controls, 21 is the download failure message, 22 is the text of
		/// the leading empty-valued From item, and 38 is the Translate button text while a request
		/// runs.
		/// </summary>
		public string[] LocalizationText = new string[100];

		/// <summary>
		/// Memory copy of the service list; once the getter sets it, it is returned for the rest of
		/// the form's life.
		/// </summary>
		private string[] mTranslatorServices = null;
		public string[] TranslatorServices
		{
			// Order of lookup: memory, then the file cache, then the web service. If all of these
			// fail or give no list, a fixed two-entry list is used and also written to the cache.
			get {
				if( mTranslatorServices != null ) {
					return mTranslatorServices;
				}

				try {
					FileCache cache = new FileCache( null );
					string[] services = cache.TranslatorServices;
					if( services == null ) {
						lanteNex.Translator.Translator translator = TranslatorWebservice;
						services = translator.Services();
						translator.Dispose();
						// A list goes to the file cache only when it has at least two entries; a
						// shorter list is still used for this session.
						if( services != null && services.Length > 1 ) {
							cache.TranslatorServices = services;
						}
					}
					// A null from both the cache and the service, or an exception anywhere above,
					// falls through to the fixed list below.
					if( services != null ) {
						mTranslatorServices = services;
						return services;
					}
				} catch( Exception ) {
				}

				// Fixed fallback list. It is also written to the file cache, which this getter
				// reads before asking the service.
				string[] strDefault = new string[]{ "BING" , "GOOGLE" };
				try {
					FileCache cache = new FileCache( null );
					cache.TranslatorServices = strDefault;
				} catch( Exception ) {}
				mTranslatorServices = strDefault;
				return strDefault;
			}
		}

		// Language for current translator service
		public string[] Languages
		{
			get {
				// Check memory cache
				object obj = languagesMemCache[ TranslatorService ];
				// The type check makes only a real string array count as a hit; a stored null
				// forces another fetch.
				if( obj != null && ( obj is string[] ) ) return obj as string[];

				// Get languages
				try {
					// The file cache is constructed for this service name, so each service has its
					// own cached language list.
					FileCache cache = new FileCache( TranslatorService );
					string[] langs = cache.Languages;
					if( langs == null ) {
						lanteNex.Translator.Translator translator = TranslatorWebservice;
						// The service first returns the language codes; their names are then
						// requested in "en" for the same codes, so both arrays line up by index.
						langs = translator.LanguagesForTranslateLocale( TranslatorService );
						if( langs != null ) {
							string[] names = translator.LanguagesForTranslateName( TranslatorService , "en" , langs );
							// Codes and names are joined only when both arrays have the same
							// length. For example, {"de","fr"} with {"German","French"} becomes
							// {"de|German","fr|French"}. On a length mismatch the bare codes are
							// kept, and LoadLanguagesThread later skips them because they do not
							// split into two parts.
							if( names != null && names.Length == langs.Length ) {
								for( int i = 0 ; i < langs.Length ; i++ ) {
									langs[ i ] = langs[ i ] + "|" + names[ i ];
								}
								// Only lists with more than one entry are written to the file
								// cache.
								if( langs.Length > 1 ) {
									cache.Languages = langs;
								}
							}
						}
						translator.Dispose();
					}

					// Save to Member cache
					languagesMemCache[ TranslatorService ] = langs;
					// Even a null result is stored in the memory cache before it is returned; the
					// type check above then treats that null as a miss.
					return langs;
				} catch( Exception ) {
				}

				// Reached only after an exception; callers get null and show no languages.
				return null;
			}
		}
		#endregion Properties

		/// <summary>
		/// Builds the designer controls, sets the window state from the saved full-screen option
		/// and removes the folder named by ApplicationDataPathOld. The list items themselves are
		/// created later, in the Load handler.
		/// </summary>
		public FormMainSenseUI()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// FullScreen option
			if( TranslatorOptions.FullScreen ) {
				WindowState = FormWindowState.Maximized;
			} else {
				WindowState = FormWindowState.Normal;
			}
			
			// Remove old ApplicationDataPath
			try {
				// Deletes that folder and everything under it recursively; any failure is
				// swallowed, so construction continues.
				DirectoryInfo di = new DirectoryInfo( ApplicationDataPathOld );
				if( di.Exists ) {
					di.Delete( true );
				}
			} catch {}
		}

		#region Common Properties
		/// <summary>
		/// Adds a separator only when the system folder lacks one, then appends the app subfolder
		/// with its own trailing separator. For example, "\Application Data" becomes "\Application
		/// Data\lanteNexV5\", so callers append file names directly.
		/// </summary>
		public static string ApplicationDataPath
		{
			get {
				string strPath = System.Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
				if( !strPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
					strPath += Path.DirectorySeparatorChar;
				strPath += "lanteNexV5" + Path.DirectorySeparatorChar;
				return strPath;
			}
		}
		/// <summary>
		/// Built the same way as ApplicationDataPath, but with "lanteNex"; the constructor deletes
		/// this folder.
		/// </summary>
		public static string ApplicationDataPathOld
		{
			get {
				string strPath = System.Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
				if( !strPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
					strPath += Path.DirectorySeparatorChar;
				strPath += "lanteNex" + Path.DirectorySeparatorChar;
				return strPath;
			}
		}
		public static string ApplicationDataFileExt
		{
			get { return "jaltaVex"; }
		}

        public static string ApplicationDataCacheFileExt
        {
            get { return "cache"; }
        }

		/// <summary>
		/// The localization folder under the data path, ending in a separator.
		/// </summary>
		public static string ApplicationDataLocalizationPath
		{
			get { return ApplicationDataPath + "Localization" + Path.DirectorySeparatorChar; }
		}
		/// <summary>
		/// Cache files live directly in the data folder itself.
		/// </summary>
		public static string ApplicationDataCachePath
		{
			get { return ApplicationDataPath; }
		}

		/// <summary>
		/// A null or empty language falls back to "English", which gives "&lt;data
		/// path&gt;Localization\English.jaltaVex".
		/// </summary>
		public static string ApplicationDataLocalizationFile( string local )
		{
			if( string.IsNullOrEmpty( local ) )
				local = "English";
			return string.Format( "{0}{1}.{2}" , ApplicationDataLocalizationPath , local , ApplicationDataFileExt );
		}
		/// <summary>
		/// An empty name yields an empty string rather than a path, so callers must check the
		/// result before opening it.
		/// </summary>
		public static string ApplicationDataCacheFile( string name )
		{
			if( string.IsNullOrEmpty( name ) ) return string.Empty;
			return string.Format( "{0}{1}.{2}" , ApplicationDataCachePath , name , ApplicationDataCacheFileExt );
		}
		#endregion Common Properties

		/// <summary>
		/// A form shown with ShowDialog is not disposed when it closes, hence the explicit Dispose
		/// after it returns.
		/// </summary>
		private void menuItemAbout_Click( object sender , System.EventArgs e )
		{
			FormSenseUIAbout frm = new FormSenseUIAbout( this );
			frm.ShowDialog();
			frm.Dispose();
		}

		/// <summary>
		/// Pumps messages while waiting up to 10 × 200 ms = 2 s for loading to finish, so the
		/// worker's Invoke calls can complete. If loading is still running after that, the exit is
		/// dropped and the user has to choose Exit again.
		/// </summary>
		private void menuItemExit_Click( object sender , System.EventArgs e )
		{
			// Wait task for Close
			int loop = 0; while( ( isLoadingData ) && ( loop < 10 ) ) { Application.DoEvents(); Thread.Sleep ( 200 ); loop++; }
			if( isLoadingData ) {
				return;
			}
			Application.Exit();
		}

		#region Interface
		/// <summary>
		/// Reads the file for the chosen UI language line by line. Each line is trimmed, and blank
		/// lines are skipped so they take no slot, so the nth non-empty line becomes
		/// LocalizationText[n-1]. Any error clears every entry to an empty string, so labels become
		/// blank rather than null. That includes a missing file or more than 100 non-empty lines.
		/// </summary>
		private void LoadLocalization()
		{
            StreamReader sr = null;
			try {
				sr = new StreamReader( ApplicationDataLocalizationFile( TranslatorOptions.UILanguage ) );
				if( sr != null ) {
					int i = 0;
					while( !sr.EndOfStream ) {
						string text = sr.ReadLine().Trim();
						if( !string.IsNullOrEmpty( text ) ) {
							LocalizationText[ i ] = text;
							i++;
						}
					}
				}
			} catch( Exception ) {
				for( int i = 0; i < LocalizationText.Length; i++ )
					LocalizationText[ i ] = string.Empty;
			} finally {
				// The reader is closed in finally, so it is released on both the success and the
				// error path.
				if( sr != null ) {
					try {
						sr.Close();
						sr = null;
					} catch {}
				}
			}
		}
		/// <summary>
		/// Re-applies the strings to controls that already exist, and is used after the UI language
		/// changes. It creates no items, so it must only run after the Load handler has built them.
		/// </summary>
		private void ApplyLocalization()
		{
			// Header
			senseHeaderCtrl.Text = LocalizationText[ 0 ];

			// Menu
			menuItemMenu.Text = LocalizationText[ 1 ];
			menuItemAbout.Text = LocalizationText[ 2 ];
			menuItemOptions.Text = LocalizationText[ 3 ];
			menuItemExit.Text = LocalizationText[ 4 ];

			// InputTextbox's Contextmenu
			menuItemTextboxInputUndoOrRedo.Text = LocalizationText[ 5 ];
			menuItemTextboxInputCut.Text = LocalizationText[ 6 ];
			menuItemTextboxInputCopy.Text = LocalizationText[ 7 ];
			menuItemTextboxOutputCopy.Text = LocalizationText[ 7 ];
			menuItemTextboxInputPaste.Text = LocalizationText[ 8 ];
			menuItemTextboxInputDelete.Text = LocalizationText[ 9 ];
			menuItemTextboxInputSelAll.Text = LocalizationText[ 10 ];
			menuItemTextboxOutputSelAll.Text = LocalizationText[ 10 ];
			menuItemTextboxInputSpeak.Text = LocalizationText[ 11 ];
			menuItemTextboxOutputSpeak.Text = LocalizationText[ 11 ];

			// InputTextbox's Panel
			senseDividerInput.Text = LocalizationText[ 12 ];

			// Process Button's Panel
			senseButtonTranslate.Text = LocalizationText[ 13 ];

			// OutputTextbox's Panel
			senseDividerOutput.Text = LocalizationText[ 14 ];

			// Options Panel
			senseDividerOptions.Text = LocalizationText[ 15 ];
			senseComboxServices.LabelText = LocalizationText[ 16 ];
			senseComboxFrom.LabelText = LocalizationText[ 17 ];
			senseComboxTo.LabelText = LocalizationText[ 18 ];
			senseButtonSwapLang.Text = LocalizationText[ 19 ];
			senseButtonSetDefault.Text = LocalizationText[ 20 ];
		}
		/// <summary>
		/// Strings are loaded first because the items are created with their labels. The header and
		/// the list are built in code, and the list is filled between BeginUpdate and EndUpdate.
		/// Data loading then starts on a worker thread, and only after that are the item events
		/// hooked.
		/// </summary>
		private void FormMainSenseUI_Load( object sender, System.EventArgs e )
		{
			LoadLocalization();

			// Suspend Form Layout
			SuspendLayout();

			// Menu
			menuItemMenu.Text = LocalizationText[ 1 ];
			menuItemAbout.Text = LocalizationText[ 2 ];
			menuItemOptions.Text = LocalizationText[ 3 ];
			menuItemExit.Text = LocalizationText[ 4 ];

			// InputTextbox's Contextmenu
			menuItemTextboxInputUndoOrRedo.Text = LocalizationText[ 5 ];
			menuItemTextboxInputCut.Text = LocalizationText[ 6 ];
			menuItemTextboxInputCopy.Text = LocalizationText[ 7 ];
			menuItemTextboxInputPaste.Text = LocalizationText[ 8 ];
			menuItemTextboxInputDelete.Text = LocalizationText[ 9 ];
			menuItemTextboxInputSelAll.Text = LocalizationText[ 10 ];
			menuItemTextboxInputSpeak.Text = LocalizationText[ 11 ];
			// OutputTextbox's Contextmenu
			menuItemTextboxOutputCopy.Text = LocalizationText[ 7 ];
			menuItemTextboxOutputSelAll.Text = LocalizationText[ 10 ];
			menuItemTextboxOutputSpeak.Text = LocalizationText[ 11 ];

			// HeaderControl
			senseHeaderCtrl = new StedySoft.SenseSDK.SenseHeaderControl();
			senseHeaderCtrl.Dock = System.Windows.Forms.DockStyle.Top;
			senseHeaderCtrl.Location = new System.Drawing.Point(0, 0);
			senseHeaderCtrl.Name = "senseHeaderCtrl";
			senseHeaderCtrl.Size = new System.Drawing.Size( 240 , 25 );
			senseHeaderCtrl.TabIndex = 0;
			senseHeaderCtrl.Text = LocalizationText[ 0 ];

			// ListControl
			senseListCtrl = new StedySoft.SenseSDK.SenseListControl();
			senseListCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			senseListCtrl.FocusedItem = null;
			senseListCtrl.IsSecondaryScrollType = false;
			senseListCtrl.Location = new System.Drawing.Point(0, 25);
			senseListCtrl.MinimumMovement = 15;
			senseListCtrl.Name = "senseListCtrl";
			senseListCtrl.ShowScrollIndicator = false;
			senseListCtrl.Size = new System.Drawing.Size( 240, 243 );
			senseListCtrl.Springback = 0.35F;
			senseListCtrl.TabIndex = 1;
			senseListCtrl.ThreadSleep = 80;
			senseListCtrl.TopIndex = 0;
			senseListCtrl.Velocity = 0.9F;
			// The list is added before the header. Docking runs in reverse z-order, so the
			// later-added header takes the top strip first and the Fill list gets the rest.
			Controls.Add( senseListCtrl );

			// Add Header and ListControl
			Controls.Add( senseHeaderCtrl );

			// Resume Form Layout
			ResumeLayout( false );

			// Suspend ListControl layout and drawing
			senseListCtrl.BeginUpdate();

			#region Add Input Panel
			{
				// Add Panel
				senseDividerInput = new StedySoft.SenseSDK.SensePanelDividerItem( "Input" , LocalizationText[ 12 ] );
				senseListCtrl.AddItem( senseDividerInput );

				// Add Inputbox
				senseTextboxInput = new StedySoft.SenseSDK.SensePanelTextboxItem();
				senseTextboxInput.AcceptsReturn = false;
				senseTextboxInput.AcceptsTab = false;
				// The heights come from the saved options and are applied again after the options
				// dialog closes with OK.
				senseTextboxInput.Height = TranslatorOptions.TextboxInputHeight;
				senseTextboxInput.MaxLength = Int32.MaxValue;
				senseTextboxInput.LabelWidth = 0;
				senseTextboxInput.LabelText = "";
				senseTextboxInput.Multiline = true;
				senseTextboxInput.ShowSeparator = false;
				senseTextboxInput.Text = "";
				senseTextboxInput.WordWrap = true;
				// Attaches the form's edit menu to the inner textbox; its Popup handler enables
				// items from the current selection and the clipboard.
				senseTextboxInput.Textbox.ContextMenu = this.contextMenuTextboxInput;
				senseListCtrl.AddItem( senseTextboxInput );

				// Add Translate Button
				senseButtonTranslate = new StedySoft.SenseSDK.SensePanelButtonItem( "Translate" );
				senseButtonTranslate.ShowSeparator = true;
				senseButtonTranslate.LabelText = null;
				senseButtonTranslate.Text = LocalizationText[ 13 ];
				senseListCtrl.AddItem( senseButtonTranslate );
			}
			#endregion Add Input Panel

			#region Add Output Panel
			{
				// Add Panel
				senseDividerOutput = new StedySoft.SenseSDK.SensePanelDividerItem( "Output" , LocalizationText[ 14 ] );
				// The output divider and box stay hidden until a translation produces text;
				// EndTranslateArray or the start-error path shows them.
				senseDividerOutput.Visible = false;
				senseListCtrl.AddItem( senseDividerOutput );

				// Add Outputbox
				senseTextboxOutput = new StedySoft.SenseSDK.SensePanelTextboxItem();
				senseTextboxOutput.AcceptsReturn = false;
				senseTextboxOutput.AcceptsTab = false;
				senseTextboxOutput.Height = TranslatorOptions.TextboxOutputHeight;
				senseTextboxOutput.MaxLength = Int32.MaxValue;
				senseTextboxOutput.LabelWidth = 0;
				senseTextboxOutput.LabelText = "";
				senseTextboxOutput.Multiline = true;
				senseTextboxOutput.ShowSeparator = true;
				senseTextboxOutput.Text = "";
				senseTextboxOutput.WordWrap = true;
				senseTextboxOutput.Visible = false;
				senseTextboxOutput.Textbox.ContextMenu = this.contextMenuTextboxOutput;
				senseListCtrl.AddItem( senseTextboxOutput );
			}
			#endregion Add Output Panel

			#region Add Options Panel
			{
				// Add Panel
				senseDividerOptions = new StedySoft.SenseSDK.SensePanelDividerItem( "Options" , LocalizationText[ 15 ] );
				senseListCtrl.AddItem( senseDividerOptions );

				// Add Service Combo
				senseComboxServices = new StedySoft.SenseSDK.SensePanelComboItem( "Services" );
				senseComboxServices.LabelText = LocalizationText[ 16 ];
				senseComboxServices.ShowSeparator = true;
				senseListCtrl.AddItem( senseComboxServices );

				// Add From Language Combo
				senseComboxFrom = new StedySoft.SenseSDK.SensePanelComboItem( "From" );
				senseComboxFrom.LabelText = LocalizationText[ 17 ];
				senseComboxFrom.ShowSeparator = true;
				senseListCtrl.AddItem( senseComboxFrom );

				// Add To Language Combo
				senseComboxTo = new StedySoft.SenseSDK.SensePanelComboItem( "To" );
				senseComboxTo.LabelText = LocalizationText[ 18 ];
				senseComboxTo.ShowSeparator = true;
				senseListCtrl.AddItem( senseComboxTo );

				// Add SwapLang Button
				senseButtonSwapLang = new StedySoft.SenseSDK.SensePanelButtonItem( "SwapLangs" );
				senseButtonSwapLang.ShowSeparator = true;
				senseButtonSwapLang.LabelText = null;
				senseButtonSwapLang.Text = LocalizationText[ 19 ];
				senseListCtrl.AddItem( senseButtonSwapLang );

				// Add SetDefault Button
				senseButtonSetDefault = new StedySoft.SenseSDK.SensePanelButtonItem( "SetDefault" );
				senseButtonSetDefault.ShowSeparator = true;
				senseButtonSetDefault.LabelText = null;
				senseButtonSetDefault.Text = LocalizationText[ 20 ];
				senseListCtrl.AddItem( senseButtonSetDefault );
			}
			#endregion Add Options Panel
			
			// Resume - Resumes writing and drawing of the Control.
			senseListCtrl.EndUpdate();

			// Focus on InputBox
			senseTextboxInput.Textbox.Focus();

			// Set Enabled for InputPanel
			inputPanelMain.Enabled = true;

			// Load All Datas in Threads
			new Thread( new ThreadStart( LoadDataThread ) ).Start();

			// Event ( InputPanel ,Delegate that gets called when the textbox item gets input focus )
			senseTextboxInput.GotFocus += new EventHandler( senseTextboxInput_GotFocus );

			// Event ( InputPanel ,Delegate that gets called when the textbox item loses input focus )
			senseTextboxInput.LostFocus += new EventHandler( senseTextboxInput_LostFocus );

			// Event ( Translate Button, Delegate for SenseUIButtonItem.Click event )
			senseButtonTranslate.OnClick += new StedySoft.SenseSDK.SensePanelButtonItem.ClickEventHandler( senseButtonTranslate_OnClick );

			// Event ( SwapLang Button, Delegate for SenseUIButtonItem.Click event )
			senseButtonSwapLang.OnClick += new StedySoft.SenseSDK.SensePanelButtonItem.ClickEventHandler( senseButtonSwapLang_OnClick );

			// Event ( SetDefault Button, Delegate for SenseUIButtonItem.Click event )
			senseButtonSetDefault.OnClick += new StedySoft.SenseSDK.SensePanelButtonItem.ClickEventHandler( senseButtonSetDefault_OnClick );
            
			// Resize
			this.senseListCtrl.Resize += new System.EventHandler( this.senseListCtrl_Resize );
		}
		/// <summary>
		/// Sets button heights for the screen: 37 and 33 px on a non-VGA screen, 75 and 67 px on
		/// VGA. It runs on every list resize, so the heights are applied again each time.
		/// </summary>
		private void senseListCtrl_Resize( object sender , System.EventArgs e )
		{
			// Is QVGA
			if( !isVGARes() ) {
				senseButtonSetDefault.Height = 37;
				senseButtonSwapLang.Height = 37;
				senseButtonTranslate.Height = 33;
				return;
			}

			// Is VGA
			senseButtonSetDefault.Height = 75;
			senseButtonSwapLang.Height = 75;
			senseButtonTranslate.Height = 67;
		}
		/// <summary>
		/// Saves the service, From and To, in that order, and each stage needs a selected item or
		/// the method returns. The options fields are written stage by stage. A return at the From
		/// or To stage therefore leaves earlier fields changed in memory but not saved to storage.
		/// </summary>
		private void senseButtonSetDefault_OnClick( object Sender )
		{
			if( isLoadingData ) {
				return;
			}

			// Save service
			string sTranslatorService = TranslatorOptions.DefaultService;
			if( senseComboxServices.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = senseComboxServices.SelectedItem;
				if( si != null ) {
					sTranslatorService = si.Text;
				} else {
					return;
				}
			} else {
				return;
			}

			// Save From
			TranslatorOptions.DefaultService = sTranslatorService;
			string sDefaultFromLang = TranslatorOptions.DefaultFromLang;
			string sDefaultFromLangName = TranslatorOptions.DefaultFromLangName;
			if( senseComboxFrom.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = ( senseComboxFrom.SelectedItem );

				if( si != null ) {
					// Stores the item's Value, the code part of the "code|name" entry, as the
					// default, and its Text, the display name, separately.
					sDefaultFromLang = si.Value.ToString();
					sDefaultFromLangName = si.Text;
				} else {
					return;
				}
			} else {
				return;
			}

			// Save To
			TranslatorOptions.DefaultFromLang = sDefaultFromLang;
			TranslatorOptions.DefaultFromLangName = sDefaultFromLangName;
			string sDefaultToLang = TranslatorOptions.DefaultToLang;
			string sDefaultToLangName = TranslatorOptions.DefaultToLangName;
			if( senseComboxTo.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = ( senseComboxTo.SelectedItem );
				if( si != null ) {
					sDefaultToLang = si.Value.ToString();
					sDefaultToLangName = si.Text;
				} else {
					return;
				}
			} else {
				return;
			}

			// Save Option
			TranslatorOptions.DefaultToLang = sDefaultToLang;
			TranslatorOptions.DefaultToLangName = sDefaultToLangName;
			// One save at the end writes all three stages to storage.
			lanteNex.SenseUI.SenseUIOptions.Save( TranslatorOptions );
		}

		/// <summary>
		/// Swaps by display text: From takes the item whose Text equals the current To name, and To
		/// the reverse. It refuses when From's value is empty, which is the leading item only the
		/// From combo has, since To has no match for it. If a name is missing from the other combo,
		/// that combo keeps its selection.
		/// </summary>
		private void senseButtonSwapLang_OnClick( object Sender )
		{
			if( isLoadingData ) {
				return;
			}

			// Get From
			string sDefaultFromLangName = TranslatorOptions.DefaultFromLangName;
			if( senseComboxFrom.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = ( senseComboxFrom.SelectedItem );
				if( si != null ) {
					if( string.IsNullOrEmpty( si.Value.ToString() ) )
						return;
					sDefaultFromLangName = si.Text;
				} else {
					return;
				}
			} else {
				return;
			}

			// Get To
			string sDefaultToLangName = TranslatorOptions.DefaultToLangName;
			if( senseComboxTo.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = ( senseComboxTo.SelectedItem );
				if( si != null ) {
					sDefaultToLangName = si.Text;
				} else {
					return;
				}
			} else {
				return;
			}

			// Set From
			foreach( StedySoft.SenseSDK.SensePanelComboItem.Item it in senseComboxFrom.Items ) {
				if( it.Text.Equals( sDefaultToLangName ) ) {
					senseComboxFrom.SelectedItem = it;
					break;
				}
			}
			// Set To
			foreach( StedySoft.SenseSDK.SensePanelComboItem.Item it in senseComboxTo.Items ) {
				if( it.Text.Equals( sDefaultFromLangName ) ) {
					senseComboxTo.SelectedItem = it;
					break;
				}
			}
		}

		private void senseTextboxInput_LostFocus( object sender, System.EventArgs e )
		{
		}

		private void senseTextboxInput_GotFocus( object sender, System.EventArgs e )
		{
			// Selects all input on focus, so typing replaces the previous text.
			senseTextboxInput.SelectAll();
		}

		/// <summary>
		/// Ignored while loading. Otherwise it sets the flag before starting the worker, so other
		/// handlers back off at once, switches the current service and reloads the language combos
		/// in the background.
		/// </summary>
		private void senseComboxServices_OnSelectedIndexChanged( object Sender , int Index )
		{
			if( isLoadingData ) {
				return;
			}
			// Only indexes inside the current item list are acted on.
			if( senseComboxServices.Items.Count >= 0 && senseComboxServices.Items.Count > Index ) {
				isLoadingData = true;
				TranslatorService = senseComboxServices.Items[ Index ].Value as string;

				new Thread( new ThreadStart( LoadLanguagesThread ) ).Start();
			}
		}
		#endregion Interface

		#region  Data
		/// <summary>
		/// Shared by the UI and worker threads. It is set true by the loaders and by the services
		/// handler, and cleared at the end of LoadLanguagesThread. Most handlers, closing and exit
		/// check it and do nothing while it is true.
		/// </summary>
		private bool isLoadingData = false;
		/// <summary>
		/// Called through Invoke, so the body runs on the UI thread that owns the combo, not on the
		/// worker; the workers route every combo addition through it.
		/// </summary>
		private delegate void AddComboItemThreadDelegate( StedySoft.SenseSDK.SensePanelComboItem.Item item , StedySoft.SenseSDK.SensePanelComboItem combo );
		// Run in background thread
		// Attaches the itmes to the combo control.
		private void AddComboItemThread( StedySoft.SenseSDK.SensePanelComboItem.Item item , StedySoft.SenseSDK.SensePanelComboItem combo )
		{ 
			// Add to Combo
			combo.Items.Add( item );
		}

		/// <summary>
		/// Also called through Invoke, so the selection is made on the UI thread.
		/// </summary>
		private delegate void SetSelectComboItemThreadDelegate( StedySoft.SenseSDK.SensePanelComboItem.Item item , StedySoft.SenseSDK.SensePanelComboItem combo );
		// Run in background thread
		// Sets the combo's selected item
		private void SetSelectComboItemThread( StedySoft.SenseSDK.SensePanelComboItem.Item item , StedySoft.SenseSDK.SensePanelComboItem combo )
		{ 
			// Select
			combo.SelectedItem = item;
		}
		// Run in background thread
		// Overview: Loads all the data for initial display, generally at startup 
		private void LoadDataThread()
		{
			// Runs on a worker started by the Load handler. It builds one item per service, with
			// the name as both text and value, and remembers the item matching the current service
			// and the first item. The match is preferred; if none matches, the first service
			// becomes current. The event is hooked only at the end, so these programmatic
			// selections start no second load.
			isLoadingData = true;

			StedySoft.SenseSDK.SensePanelComboItem.Item siTranslatorService = null;
			StedySoft.SenseSDK.SensePanelComboItem.Item siTranslatorService_Firts = null;

			foreach( string strService in this.TranslatorServices ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si = new StedySoft.SenseSDK.SensePanelComboItem.Item( strService , strService );

				// processing
				if( siTranslatorService == null ) {
					// for current translator service
					if( strService.Equals( TranslatorService ) )	
						siTranslatorService = si;
				}
				if( siTranslatorService_Firts == null ) {
					// for first translator service
					siTranslatorService_Firts = si;
				}
				
				// Invoke blocks until the UI thread has added the item, which keeps the items in
				// service order.
				Invoke( new AddComboItemThreadDelegate( AddComboItemThread ) ,
					new object[]{ si , senseComboxServices } );
			}

			if( siTranslatorService != null ) {
				// Called directly, so it runs on this worker and clears isLoadingData when it
				// finishes.
				LoadLanguagesThread();
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siTranslatorService , senseComboxServices } );
			} else if( siTranslatorService_Firts != null ) {
				TranslatorService = siTranslatorService_Firts.Value as string;
				LoadLanguagesThread();
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siTranslatorService_Firts , senseComboxServices } );
			}

			// Event ( SensePanelComboItem index changed )
			senseComboxServices.OnSelectedIndexChanged += new SensePanelComboItem.SelectedIndexChangedEventHandler( senseComboxServices_OnSelectedIndexChanged );
		}

		/// <summary>
		/// Invoked on the UI thread to clear both language combos before they are refilled.
		/// </summary>
		private delegate void ResetComboLanguagesThreadDelegate();
		// Run in background thread
		// Resets the Languages Combox
		private void ResetComboLanguagesThread()
		{
			senseComboxFrom.SelectedIndex = -1;
			senseComboxTo.SelectedIndex = -1;
			senseComboxFrom.Items.Clear();
			senseComboxTo.Items.Clear();
		}

		// Run in background thread
		// Overview: Loads the languages for the given translator service,
		//			the selected translator may have changed.
		private void LoadLanguagesThread()
		{
			// Runs on a worker, or inside LoadDataThread. It clears both combos, then adds to From
			// a leading item with an empty value, followed by one item per "code|name" entry in
			// both combos. The saved From and To codes are selected when found. Otherwise From
			// falls back to the leading item and To to the first language.
			isLoadingData = true;

			// Defalt select item
			StedySoft.SenseSDK.SensePanelComboItem.Item siComboLanguageDefaultSelectFrom = null;
			StedySoft.SenseSDK.SensePanelComboItem.Item siComboLanguageDefaultSelectFrom_Firts = null;
			StedySoft.SenseSDK.SensePanelComboItem.Item siComboLanguageDefaultSelectTo = null;
			StedySoft.SenseSDK.SensePanelComboItem.Item siComboLanguageDefaultSelectTo_Firts = null;

			// Reset Combox
			Invoke( new ResetComboLanguagesThreadDelegate( ResetComboLanguagesThread ) );

			// Get Languages
			string[] languages = this.Languages;
			if( languages != null ) {
				// For Translate From
				StedySoft.SenseSDK.SensePanelComboItem.Item siComboFrom = new StedySoft.SenseSDK.SensePanelComboItem.Item( LocalizationText[ 22 ] , "" );
				Invoke( new AddComboItemThreadDelegate( AddComboItemThread ) , new object[]{ siComboFrom , senseComboxFrom } );
				// This sets From's fallback to the empty-valued item whenever languages exist, so
				// From never falls back to the first language.
				siComboLanguageDefaultSelectFrom_Firts = siComboFrom;

				// An empty saved From code selects the leading item straight away.
				if( string.IsNullOrEmpty( TranslatorOptions.DefaultFromLang ) ) {
					siComboLanguageDefaultSelectFrom = siComboFrom;
					Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectFrom , senseComboxFrom } );
				}

				for( int i = 0 ; i < languages.Length; i++ ) {
					// An entry must split into exactly two parts. For example, "fr|French" gives
					// an item with text "French" and value "fr", while a bare "fr" is skipped.
					string[] values = languages[ i ].Split( new Char[]{'|'} );
					if( values != null && values.Length == 2 ) {
						StedySoft.SenseSDK.SensePanelComboItem.Item siFrom = new StedySoft.SenseSDK.SensePanelComboItem.Item( values[ 1 ] , values[ 0 ] );
						// Each combo gets its own item object for the same language.
						StedySoft.SenseSDK.SensePanelComboItem.Item siTo = new StedySoft.SenseSDK.SensePanelComboItem.Item( values[ 1 ] , values[ 0 ] );

						// processing
						if( values[ 0 ].Equals( TranslatorOptions.DefaultFromLang ) ) {
							// for default translate from language
							siComboLanguageDefaultSelectFrom = siFrom;
							Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectFrom , senseComboxFrom } );
						} else if( values[ 0 ].Equals( TranslatorOptions.DefaultToLang ) ) {
							// for default translate to language
							siComboLanguageDefaultSelectTo = siTo;
							// Because of the else-if, a code equal to the saved From code is never
							// tested against the saved To code. If both saved codes are equal, To
							// falls back to its first item.
							Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectTo , senseComboxTo } );
						}

						if( siComboLanguageDefaultSelectFrom_Firts == null ) {
							siComboLanguageDefaultSelectFrom_Firts = siFrom;
						}
						if( siComboLanguageDefaultSelectTo_Firts == null ) {
							siComboLanguageDefaultSelectTo_Firts = siTo;
						}

						Invoke( new AddComboItemThreadDelegate( AddComboItemThread ) , new object[]{ siFrom , senseComboxFrom } );
						Invoke( new AddComboItemThreadDelegate( AddComboItemThread ) , new object[]{ siTo , senseComboxTo } );
					}
				}
			}

			// Set select item
			if( siComboLanguageDefaultSelectFrom != null ) {
				// The final selection repeats the choice after all items are in the combos; the
				// selections inside the loop happen before the matching item is added.
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectFrom , senseComboxFrom } );
			} else if( siComboLanguageDefaultSelectFrom_Firts != null ) {
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectFrom_Firts , senseComboxFrom } );
			}

			if( siComboLanguageDefaultSelectTo != null ) {
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectTo , senseComboxTo } );
			} else if( siComboLanguageDefaultSelectTo_Firts != null ) {
				Invoke( new SetSelectComboItemThreadDelegate( SetSelectComboItemThread ) , new object[]{ siComboLanguageDefaultSelectTo_Firts , senseComboxTo } );
			}

			// Ends the loading state started by LoadDataThread or by the services handler.
			isLoadingData = false;
		}
		#endregion Data

		#region Translate
		/// <summary>
		/// Guards the proxy and result pair shared by the click handler and the callback thread.
		/// Both non-null means a request is pending or its callback has not yet cleared them.
		/// </summary>
		private object lockObj = new object();
		private IAsyncResult mTranslateIAsyncResult = null;
		private lanteNex.Translator.Translator mTranslateTranslator = null;
		/// <summary>
		/// The button has two roles. With a request pending and not yet completed, it aborts and
		/// disposes the proxy, restores the button and input, and clears the pair. If the result is
		/// already complete, it returns and leaves the reset to the callback's posted work. With no
		/// pending request, it starts a translation unless data is loading or the input is empty.
		/// </summary>
		private void senseButtonTranslate_OnClick( object Sender )
		{
			// Cancel translate text in backgorund thread
			if( mTranslateIAsyncResult != null && mTranslateTranslator != null ) {
				lock( lockObj ) {
					try {
						if( !mTranslateIAsyncResult.IsCompleted ) {
							mTranslateTranslator.Abort();
							mTranslateTranslator.Dispose();
						} else {
							return;
						}
					} catch {
					}

					// UI
					senseButtonTranslate.Text = LocalizationText[ 13 ];
					senseTextboxInput.Enabled = true;
					senseListCtrl.Invalidate();

					mTranslateTranslator = null;
					mTranslateIAsyncResult = null;
				}
				return;
			}

			// Is loading data
			if( isLoadingData ) {
				return;
			}

			// Get Text for translate
			string strText = senseTextboxInput.Text;
			if( !string.IsNullOrEmpty( strText ) ) {
				// Hide InputPanel
				inputPanelMain.Enabled = false;

				// UI
				senseTextboxInput.Enabled = false;
				// While busy, the button shows LocalizationText[38]; both completion paths set it
				// back to [13].
				senseButtonTranslate.Text = LocalizationText[ 38 ];

				// Service
				string strService = TranslatorService;

				// Get From Lang
				string strLangFrom = TranslatorOptions.DefaultFromLang;
				// A selected combo value overrides the saved default, and with no selection the
				// saved code is used; the leading From item passes an empty code.
				if( senseComboxFrom.SelectedIndex >= 0 ) {
					StedySoft.SenseSDK.SensePanelComboItem.Item si;
					si = ( senseComboxFrom.SelectedItem );
					if( si != null ) {
						strLangFrom = ( si.Value as string );
					}
				}

				// Get To Lang
				string strLangTo = TranslatorOptions.DefaultToLang;
				if( senseComboxTo.SelectedIndex >= 0 ) {
					StedySoft.SenseSDK.SensePanelComboItem.Item si;
					si = ( senseComboxTo.SelectedItem );
					if( si != null ) {
						strLangTo = ( si.Value as string );
					}
				}

				// Translate Text
				try {
					// Reset Outputbox
					senseTextboxOutput.Text = string.Empty;

					// Split sentence
					string[] strSources = strText.Trim().Split( new Char[]{'\n'} );

					// Translate Text in background thread
					lock( lockObj ) {
						// Translate Text by Given Lines
						mTranslateTranslator = TranslatorWebservice;
						// The input is trimmed, then split on '\n', one array element per line, so
						// "Hi\nBye" sends {"Hi","Bye"}. The callback runs when the request
						// finishes and posts all its UI work back with BeginInvoke.
						mTranslateIAsyncResult = mTranslateTranslator.BeginTranslateArray( strService , strSources , strLangFrom , strLangTo , new AsyncCallback( EndTranslateArray ) , strSources );
					}
				} catch( Exception except ) {
					// If starting the request throws, its message goes to the output box, which is
					// made visible. The UI is restored here, since no callback will run.
					senseTextboxOutput.Text = except.Message;
					senseTextboxInput.Enabled = true;
					senseButtonTranslate.Text = LocalizationText[ 13 ];
					senseDividerOutput.Visible = true;
					senseTextboxOutput.Visible = true;
					lock( lockObj ) {
						try {
							mTranslateTranslator.Dispose();
						} catch {}
						mTranslateIAsyncResult = null;
						mTranslateTranslator = null;
					}
				}
			}
		}
		/// <summary>
		/// Argument-less delegate type used to post anonymous blocks through BeginInvoke.
		/// </summary>
		delegate void MethodInvoker();
		// Text Translated
		private void EndTranslateArray( IAsyncResult result )
		{
			// Under the lock it ends the call only if the pair is still set. After a cancel both
			// are null, so no text is added, but the final reset is still posted. A service
			// exception becomes a single output line holding its message. The outer catch swallows
			// any other error.
			try {
			lock( lockObj ) {
				string[] strText = null;
				try {
					if( mTranslateTranslator != null && mTranslateIAsyncResult != null )
						strText = mTranslateTranslator.EndTranslateArray( mTranslateIAsyncResult );
				} catch( Exception except ) {
					strText = new string[ 1 ];
					strText[ 0 ] = except.Message;
				}

				// Status
				if( strText != null && strText.Length > 0 ) {
					// Each BeginInvoke runs on the UI thread in order, so the shared index adds a
					// newline before every line except the first. For the results "a", "b" the
					// output becomes "a", a newline, then "b".
					int index = 0;
					foreach( string temp in strText ) {
						// Trims spaces and newlines from each line; sTemp is declared inside the
						// loop, so each posted block captures its own value.
						string sTemp = temp.Trim( new Char[]{ ' ' , '\n' } );
						BeginInvoke( new MethodInvoker( delegate() {
							if( index > 0 ) {
								senseTextboxOutput.Text = string.Concat( senseTextboxOutput.Text , Environment.NewLine );
							}
							senseTextboxOutput.Text = string.Concat( senseTextboxOutput.Text , sTemp );
							index++;
						} ) );
					}
				}
				
				// Posted after the line appends, so it runs after them on the UI thread. It
				// reveals the output only when text arrived, then disposes the proxy and clears
				// the pair under the lock.
				BeginInvoke( new MethodInvoker( delegate() {
					senseTextboxInput.Enabled = true;
					senseButtonTranslate.Text = LocalizationText[ 13 ];
					if( senseTextboxOutput.Text.Length > 0 ) {
						senseDividerOutput.Visible = true;
						senseTextboxOutput.Visible = true;
						// On screens less than 500 px tall, the output item is scrolled into view.
						if( Resolution.ScreenHeight < 500 ) {
							senseListCtrl.ScrollIntoView( senseTextboxOutput );
						}
						senseTextboxOutput.SelectAll();
						senseTextboxOutput.Textbox.Focus();
					}
					senseListCtrl.Invalidate();

					lock( lockObj ) {
						try {
							mTranslateTranslator.Dispose();
						} catch {}
						mTranslateTranslator = null;
						mTranslateIAsyncResult = null;
					}
				} ) );
			}
			} catch {}
		}
		#endregion Translate

		#region Utility
		private bool isVGARes()
		{
			return Resolution.ScreenIsVGA;
		}

		/// <summary>
		/// Loads "SenseSDKDemo.Resources.&lt;resource&gt;.png" from this assembly, so "logo" reads
		/// "SenseSDKDemo.Resources.logo.png". The stream is cast to MemoryStream so its buffer,
		/// with Length bytes, can be handed to the imaging factory.
		/// </summary>
		private IImage getIImageFromResource( string resource )
		{
			IImage image ;
			using( MemoryStream ms = (MemoryStream)Assembly.GetExecutingAssembly().GetManifestResourceStream( "SenseSDKDemo.Resources." + resource + ".png" ) ) 
			{
				ImagingFactory.GetImaging().CreateImageFromBuffer(ms.GetBuffer() , (uint)ms.Length , BufferDisposalFlag.BufferDisposalFlagNone , out image );
			}
			return image;
		}
		#endregion Utility

		/// <summary>
		/// Closing is cancelled while loading, since the worker still calls Invoke on this form.
		/// Otherwise the list items are cleared before the Closed handler disposes the list.
		/// </summary>
		private void FormMainSenseUI_Closing( object sender , CancelEventArgs e )
		{
			if( isLoadingData ) {
				e.Cancel = true;
				return;
			}
			senseListCtrl.Clear();
		}

		private void FormMainSenseUI_Closed( object sender, System.EventArgs e )
		{
			senseListCtrl.Dispose();
		}

		/// <summary>
		/// Keeps the focused textbox visible above the soft input panel; ignored while loading. For
		/// example, an item bottom of 300 with a visible desktop height of 180 gives an offset of
		/// 120, and the list scrolls by -120. When the panel is disabled, the list scrolls back by
		/// +120 and the offset resets to 0.
		/// </summary>
		private void inputPanelMain_EnabledChanged( object sender , System.EventArgs e )
		{
			if( isLoadingData ) {
				return;
			}

			// Input panel enabled
			if( inputPanelMain.Enabled ) {
				// Get focused item
                StedySoft.SenseSDK.SenseListControl.ISenseListItem item = senseListCtrl.FocusedItem;
				if( item != null ) {
					// Get focused item rect by screen
					Rectangle itemRect = item.ClientRectangle;
					// Shifts the item rectangle by the list's top edge before comparing it with
					// the visible desktop height.
					itemRect.Offset( 0 , senseListCtrl.Bounds.Top );

					// Input Item Top
					if( item is StedySoft.SenseSDK.SensePanelTextboxItem ) {
						if( itemRect.Bottom > this.inputPanelMain.VisibleDesktop.Height ) {
							inputPanelMainOffset = Math.Abs( inputPanelMain.VisibleDesktop.Height - itemRect.Bottom );
							senseListCtrl.ScrollList( - inputPanelMainOffset );
							senseListCtrl.Invalidate();
						}
					}
				}
			} else {
				if( !inputPanelMainOffset.Equals( 0 ) ) {
					senseListCtrl.ScrollList( inputPanelMainOffset );
					senseListCtrl.Invalidate();
				}
				inputPanelMainOffset = 0;
			}
		}
		#region MenuInput Event
		/// <summary>
		/// Enables each edit command from the current state. Undo follows CanUndo; cut, copy and
		/// delete need a selection; select all and speak need text; paste needs non-empty string
		/// data on the clipboard. An error leaves the items as they were.
		/// </summary>
		private void contextMenuTextboxInput_Popup( object sender, System.EventArgs e )
		{
			try {
				// Undo
				if( senseTextboxInput.Textbox.CanUndo ) {
					this.menuItemTextboxInputUndoOrRedo.Enabled = true;
				} else {
					this.menuItemTextboxInputUndoOrRedo.Enabled = false;
				}
				
				// Cut , Copy
				bool HasSelectText = senseTextboxInput.Textbox.SelectionLength > 0;
				this.menuItemTextboxInputCut.Enabled = HasSelectText;
				this.menuItemTextboxInputCopy.Enabled = HasSelectText;
				this.menuItemTextboxInputDelete.Enabled = HasSelectText;

				// SelAll
				bool HasText = senseTextboxInput.Textbox.Text.Length > 0;
				this.menuItemTextboxInputSelAll.Enabled = HasText;
				this.menuItemTextboxInputSpeak.Enabled = HasText;

				// Paste
				IDataObject data = Clipboard.GetDataObject();
				this.menuItemTextboxInputPaste.Enabled = ( data != null && !string.IsNullOrEmpty( data.GetData(typeof(string)) as string ) );

			} catch( Exception ) {}
		}

		private void menuItemTextboxInputUndoOrRedo_Click( object sender, System.EventArgs e )
		{
			senseTextboxInput.Undo();
		}

		/// <summary>
		/// Cut is a copy followed by a delete of the same selection.
		/// </summary>
		private void menuItemTextboxInputCut_Click( object sender, System.EventArgs e )
		{
			this.menuItemTextboxInputCopy_Click( sender , e );
			this.menuItemTextboxInputDelete_Click( sender , e );
		}

		private void menuItemTextboxInputCopy_Click( object sender, System.EventArgs e )
		{
			string strText = senseTextboxInput.SelectedText;
			if( !string.IsNullOrEmpty( strText ) ) {
				try {
					Clipboard.SetDataObject( strText );
				} catch( Exception ) {}
			}
		}

		/// <summary>
		/// Replaces the selection with the clipboard text and puts the caret after it. For example,
		/// "abcdef" with start 2, length 2 and "XY" becomes "abef", then "abXYef", with the caret
		/// at 4. With no string on the clipboard, GetData gives null, ToString throws, and the
		/// catch leaves the text unchanged.
		/// </summary>
		private void menuItemTextboxInputPaste_Click( object sender, System.EventArgs e )
		{
			try {
				string strPaste = Clipboard.GetDataObject().GetData( typeof( string ) ).ToString();
				int start = senseTextboxInput.SelectionStart;
				if( start >= 0 ) {
					int length =  senseTextboxInput.SelectionLength;
					if( length > 0 )  
						senseTextboxInput.Text = senseTextboxInput.Text.Remove( start , length );
					senseTextboxInput.Text = senseTextboxInput.Text.Insert( start , strPaste );
					senseTextboxInput.SelectionStart = start + strPaste.Length;
				} else {
					senseTextboxInput.Text += strPaste;
				}
			} catch( Exception ) {
			}
		}

		/// <summary>
		/// Removes the selected range; with no selection nothing changes.
		/// </summary>
		private void menuItemTextboxInputDelete_Click( object sender, System.EventArgs e )
		{
			int start = senseTextboxInput.SelectionStart;
			if( start >= 0 ) {
				int length =  senseTextboxInput.SelectionLength;
				if( length > 0 )  
					senseTextboxInput.Text = senseTextboxInput.Text.Remove( start , length );
			}
		}

		private void menuItemTextboxInputSelAll_Click( object sender, System.EventArgs e )
		{
			senseTextboxInput.SelectAll();
		}

		/// <summary>
		/// Speaks the selection, or all text when nothing is selected, in the From language; with
		/// no From selection nothing is spoken. The leading From item passes an empty language.
		/// </summary>
		private void menuItemTextboxInputSpeak_Click( object sender, System.EventArgs e )
		{
			string strText = senseTextboxInput.SelectedText;
			if( string.IsNullOrEmpty( strText ) )
				strText = senseTextboxInput.Text;
			if( string.IsNullOrEmpty( strText ) )
				return;
			
			// Get From Lang
			string strLangFrom = TranslatorOptions.DefaultFromLang;
			if( senseComboxFrom.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si;
				si = ( senseComboxFrom.SelectedItem );
				if( si != null ) {
					strLangFrom = ( si.Value.ToString() );
				} else {
					return;
				}
			} else {
				return;
			}

			// Play sound
			PlaySound( strText , strLangFrom );
		}
		#endregion MenuInput Event

		#region MenuOutput Event
		/// <summary>
		/// This menu has only copy, select all and speak, so only those three are updated.
		/// </summary>
		private void contextMenuTextboxOutput_Popup( object sender, System.EventArgs e )
		{
			try {
				// Cut , Copy
				bool HasSelectText = senseTextboxOutput.Textbox.SelectionLength > 0;
				this.menuItemTextboxOutputCopy.Enabled = HasSelectText;

				// SelAll
				bool HasText = senseTextboxOutput.Textbox.Text.Length > 0;
				this.menuItemTextboxOutputSelAll.Enabled = HasText;
				this.menuItemTextboxOutputSpeak.Enabled = HasText;

			} catch( Exception ) {}
		}

		private void menuItemTextboxOutputCopy_Click( object sender, System.EventArgs e )
		{
			string strText = senseTextboxOutput.SelectedText;
			if( !string.IsNullOrEmpty( strText ) ) {
				try {
					Clipboard.SetDataObject( strText );
				} catch( Exception ) {}
			}
		}

		private void menuItemTextboxOutputSelAll_Click( object sender, System.EventArgs e )
		{
			senseTextboxOutput.SelectAll();
		}

		/// <summary>
		/// Same as the input speak command, but for the output text and the To language.
		/// </summary>
		private void menuItemTextboxOutputSpeak_Click( object sender, System.EventArgs e )
		{
			string strText = senseTextboxOutput.SelectedText;
			if( string.IsNullOrEmpty( strText ) )
				strText = senseTextboxOutput.Text;
			if( string.IsNullOrEmpty( strText ) )
				return;

			// Get To Lang
			string strLangTo = TranslatorOptions.DefaultToLang;
			if( senseComboxTo.SelectedIndex >= 0 ) {
				StedySoft.SenseSDK.SensePanelComboItem.Item si;
				si = ( senseComboxTo.SelectedItem );
				if( si != null ) {
					strLangTo = ( si.Value.ToString() );
				} else {
					return;
				}
			} else {
				return;
			}

			// Play sound
			PlaySound( strText , strLangTo );
		}
		#endregion MenuOutput Event

		#region MenuUtility Event
		/// <summary>
		/// Remembers the UI language before the dialog, so localization is reloaded only when it
		/// changed. After OK it saves the options and applies the window state and textbox heights
		/// again. It also selects the service item whose text equals the saved default service.
		/// </summary>
		private void menuItemOptions_Click( object sender , System.EventArgs e )
		{
			string strUILanguage = TranslatorOptions.UILanguage;
			FormSenseUIOptions frm = new FormSenseUIOptions( this );

			// FullScreen option
			if( frm.ShowDialog() == DialogResult.OK )
			{
				// Save Option
				lanteNex.SenseUI.SenseUIOptions.Save( TranslatorOptions );

				// FullScreen option
				if( TranslatorOptions.FullScreen ) {
					WindowState = FormWindowState.Maximized;
				} else {
					WindowState = FormWindowState.Normal;
				}

				// Resize List Items
				senseListCtrl.BeginUpdate();
				senseTextboxInput.Height = TranslatorOptions.TextboxInputHeight;
				senseTextboxOutput.Height = TranslatorOptions.TextboxOutputHeight;
				senseListCtrl.EndUpdate();

				// Update TranslatorService
				try {
					// Matching is by display text, which equals the value for service items.
					foreach( StedySoft.SenseSDK.SensePanelComboItem.Item it in senseComboxServices.Items ) {
						if( it != null && it.Text.Equals( TranslatorOptions.DefaultService ) ) {
							senseComboxServices.SelectedItem = it;
							break;
						}
					}
				} catch( Exception ) {
				}

				// Update UILanguage
				if( !strUILanguage.Equals( TranslatorOptions.UILanguage ) ) {
					// Apply Localization
					this.LoadLocalization();
					this.ApplyLocalization();
				}
			}
			
			frm.Dispose();
		}
		#endregion MenuUtility Event

		#region SoundUtility
		/// <summary>
		/// Asks the service for an audio URL and downloads the audio into the data folder as
		/// "Sound&lt;ticks&gt;", with an extension chosen by service name. It plays the file, then
		/// deletes every other "Sound*" file there. An error at either stage is shown in a warning
		/// box. It does nothing while loading or for empty text.
		/// </summary>
		private void PlaySound( string text , string lang )
		{
			#region Code
			if( isLoadingData || string.IsNullOrEmpty( text ) ) {
				return;
			}
			try {
				// Service
				string strService = TranslatorService;

				// Get generated sound URL
				lanteNex.Translator.Translator translator = TranslatorWebservice;
				string strSoundURL = translator.Speak( strService , text , lang );
				translator.Dispose();
				if( !string.IsNullOrEmpty( strSoundURL ) ) {
					try {
						// Datas ApplicationDataPath
						string strSoundLocalDir = FormMainSenseUI.ApplicationDataPath;
						
                        // Local Sound File Path
                        string strLocalSoundFile = strSoundLocalDir;
						// The two fixed service names map to .wav and .mp3; any other service gets
						// .tmp.
						if( strService.Equals( "BING" ) ) {
							strLocalSoundFile += "Sound{0}.wav";
						} else if( strService.Equals( "GOOGLE" ) ) {
							strLocalSoundFile += "Sound{0}.mp3";
						} else {
							strLocalSoundFile += "Sound{0}.tmp";
						}
						// Current ticks make the name unique per call; ticks of 1234 give
						// "Sound1234.wav".
						strLocalSoundFile = string.Format( strLocalSoundFile , System.DateTime.Now.Ticks );

						// Download Sound to LocalSoundFile
						if( lanteNex.SenseUI.FileDownloader.DownloadFile( strSoundURL , strLocalSoundFile ) ) {
                            if( TranslatorOptions.PlaySoundWithWMP )
                            {
                                // The path is quoted so a folder path containing spaces is passed
                                // as one argument.
                                System.Diagnostics.Process.Start( "wmplayer" , "\"" + strLocalSoundFile +"\"" );
							} else {
                                new lanteNex.SenseUI.SoundPlayer().PlaySound( strLocalSoundFile );
							}
						} else {
						// A failed download shows LocalizationText[21]; the cleanup below still
						// runs.
						MessageBox.Show( LocalizationText[ 21 ] , "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
						}

						// Delete none used sound file
						DirectoryInfo di = new DirectoryInfo( strSoundLocalDir );
						// Cleanup keeps only the file just written; a file that cannot be deleted
						// is skipped.
						FileInfo[] fis = di.GetFiles( "Sound*" );
						if( fis != null && fis.Length > 0 ) {
							foreach( FileInfo fi in fis ) {
								if( !fi.FullName.Equals( strLocalSoundFile ) ) {
									// Delete
									try { fi.Delete(); } catch {}
								}
							}
						}
					} catch( Exception except ) {
						MessageBox.Show( except.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
					}
				}
			} catch( Exception except ) {
				MessageBox.Show( except.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
			}
			#endregion Code
		}
		#endregion SoundUtility

		#region UI
		/// <summary>
		/// Exposes the protected paint methods to callers that use the form through IPaintControl.
		/// </summary>
		public void InvokePaint( PaintEventArgs e )
		{
			OnPaint( e );
		}

		public void InvokePaintBackground( PaintEventArgs e )
		{
			OnPaintBackground( e );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer components; the list control is disposed separately in the
			// Closed handler.
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion UI

		#region Controls
		/// <summary>
		/// Pixels the list was scrolled when the input panel opened, used to scroll back when it
		/// closes; 0 when no scroll was applied.
		/// </summary>
		private int inputPanelMainOffset = 0;
		private StedySoft.SenseSDK.SenseHeaderControl senseHeaderCtrl;
		private StedySoft.SenseSDK.SenseListControl senseListCtrl;
		private StedySoft.SenseSDK.SensePanelDividerItem senseDividerInput;
		private StedySoft.SenseSDK.SensePanelTextboxItem senseTextboxInput;
		private StedySoft.SenseSDK.SensePanelButtonItem senseButtonTranslate;
		private StedySoft.SenseSDK.SensePanelDividerItem senseDividerOutput;
		private StedySoft.SenseSDK.SensePanelTextboxItem senseTextboxOutput;
		private StedySoft.SenseSDK.SensePanelDividerItem senseDividerOptions;
		private StedySoft.SenseSDK.SensePanelComboItem senseComboxServices;
		private StedySoft.SenseSDK.SensePanelComboItem senseComboxFrom;
		private StedySoft.SenseSDK.SensePanelComboItem senseComboxTo;
		private StedySoft.SenseSDK.SensePanelButtonItem senseButtonSwapLang;
		private StedySoft.SenseSDK.SensePanelButtonItem senseButtonSetDefault;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.MenuItem menuItemExit;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanelMain;
		private System.Windows.Forms.ContextMenu contextMenuTextboxInput;
		private System.Windows.Forms.MenuItem menuItemTextboxInputUndoOrRedo;
		private System.Windows.Forms.MenuItem menuItemTextboxInputSep1;
		private System.Windows.Forms.MenuItem menuItemTextboxInputCut;
		private System.Windows.Forms.MenuItem menuItemTextboxInputCopy;
		private System.Windows.Forms.MenuItem menuItemTextboxInputPaste;
		private System.Windows.Forms.MenuItem menuItemTextboxInputDelete;
		private System.Windows.Forms.MenuItem menuItemTextboxInputSep2;
		private System.Windows.Forms.MenuItem menuItemTextboxInputSelAll;
		private System.Windows.Forms.MenuItem menuItemTextboxInputSep3;
		private System.Windows.Forms.MenuItem menuItemTextboxInputSpeak;
		private System.Windows.Forms.ContextMenu contextMenuTextboxOutput;
		private System.Windows.Forms.MenuItem menuItemTextboxOutputCopy;
		private System.Windows.Forms.MenuItem menuItemTextboxOutputSep1;
		private System.Windows.Forms.MenuItem menuItemTextboxOutputSelAll;
		private System.Windows.Forms.MenuItem menuItemTextboxOutputSep2;
		private System.Windows.Forms.MenuItem menuItemTextboxOutputSpeak;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemOptions;
		#endregion Controls

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemMenu = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.inputPanelMain = new Microsoft.WindowsCE.Forms.InputPanel( this.components );
			this.contextMenuTextboxInput = new System.Windows.Forms.ContextMenu();
			this.menuItemTextboxInputUndoOrRedo = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputSep1 = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputCut = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputCopy = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputPaste = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputDelete = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputSep2 = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputSelAll = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputSep3 = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxInputSpeak = new System.Windows.Forms.MenuItem();
			this.contextMenuTextboxOutput = new System.Windows.Forms.ContextMenu();
			this.menuItemTextboxOutputCopy = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxOutputSep1 = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxOutputSelAll = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxOutputSep2 = new System.Windows.Forms.MenuItem();
			this.menuItemTextboxOutputSpeak = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add( this.menuItemMenu );
			this.mainMenu.MenuItems.Add( this.menuItemExit );
			// 
			// menuItemMenu
			// 
			this.menuItemMenu.MenuItems.Add( this.menuItemAbout );
			this.menuItemMenu.MenuItems.Add( this.menuItemOptions );
			this.menuItemMenu.Text = "&Menu";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Text = "&Check Update";
			this.menuItemAbout.Click += new System.EventHandler( this.menuItemAbout_Click );
			// 
			// menuItemOptions
			// 
			this.menuItemOptions.Text = "&Options";
			this.menuItemOptions.Click += new System.EventHandler( this.menuItemOptions_Click );
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "&Exit";
			this.menuItemExit.Click += new System.EventHandler( this.menuItemExit_Click );
			// 
			// inputPanelMain
			// 
			this.inputPanelMain.EnabledChanged += new System.EventHandler( this.inputPanelMain_EnabledChanged );
			// 
			// contextMenuTextboxInput
			// 
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputUndoOrRedo );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputSep1 );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputCut );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputCopy );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputPaste );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputDelete );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputSep2 );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputSelAll );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputSep3 );
			this.contextMenuTextboxInput.MenuItems.Add( this.menuItemTextboxInputSpeak );
			this.contextMenuTextboxInput.Popup += new System.EventHandler( this.contextMenuTextboxInput_Popup );
			// 
			// menuItemTextboxInputUndoOrRedo
			// 
			this.menuItemTextboxInputUndoOrRedo.Text = "Undo or Redo";
			this.menuItemTextboxInputUndoOrRedo.Click += new System.EventHandler( this.menuItemTextboxInputUndoOrRedo_Click );
			// 
			// menuItemTextboxInputSep1
			// 
			this.menuItemTextboxInputSep1.Text = "-";
			// 
			// menuItemTextboxInputCut
			// 
			this.menuItemTextboxInputCut.Text = "Cu&t";
			this.menuItemTextboxInputCut.Click += new System.EventHandler( this.menuItemTextboxInputCut_Click );
			// 
			// menuItemTextboxInputCopy
			// 
			this.menuItemTextboxInputCopy.Text = "&Copy";
			this.menuItemTextboxInputCopy.Click += new System.EventHandler( this.menuItemTextboxInputCopy_Click );
			// 
			// menuItemTextboxInputPaste
			// 
			this.menuItemTextboxInputPaste.Text = "&Paste";
			this.menuItemTextboxInputPaste.Click += new System.EventHandler( this.menuItemTextboxInputPaste_Click );
			// 
			// menuItemTextboxInputDelete
			// 
			this.menuItemTextboxInputDelete.Text = "&Delete";
			this.menuItemTextboxInputDelete.Click += new System.EventHandler( this.menuItemTextboxInputDelete_Click );
			// 
			// menuItemTextboxInputSep2
			// 
			this.menuItemTextboxInputSep2.Text = "-";
			// 
			// menuItemTextboxInputSelAll
			// 
			this.menuItemTextboxInputSelAll.Text = "Select &All";
			this.menuItemTextboxInputSelAll.Click += new System.EventHandler( this.menuItemTextboxInputSelAll_Click );
			// 
			// menuItemTextboxInputSep3
			// 
			this.menuItemTextboxInputSep3.Text = "-";
			// 
			// menuItemTextboxInputSpeak
			// 
			this.menuItemTextboxInputSpeak.Text = "&Text To Speech";
			this.menuItemTextboxInputSpeak.Click += new System.EventHandler( this.menuItemTextboxInputSpeak_Click );
			// 
			// contextMenuTextboxOutput
			// 
			this.contextMenuTextboxOutput.MenuItems.Add( this.menuItemTextboxOutputCopy );
			this.contextMenuTextboxOutput.MenuItems.Add( this.menuItemTextboxOutputSep1 );
			this.contextMenuTextboxOutput.MenuItems.Add( this.menuItemTextboxOutputSelAll );
			this.contextMenuTextboxOutput.MenuItems.Add( this.menuItemTextboxOutputSep2 );
			this.contextMenuTextboxOutput.MenuItems.Add( this.menuItemTextboxOutputSpeak );
			this.contextMenuTextboxOutput.Popup += new System.EventHandler( this.contextMenuTextboxOutput_Popup );
			// 
			// menuItemTextboxOutputCopy
			// 
			this.menuItemTextboxOutputCopy.Text = "&Copy";
			this.menuItemTextboxOutputCopy.Click += new System.EventHandler( this.menuItemTextboxOutputCopy_Click );
			// 
			// menuItemTextboxOutputSep1
			// 
			this.menuItemTextboxOutputSep1.Text = "-";
			// 
			// menuItemTextboxOutputSelAll
			// 
			this.menuItemTextboxOutputSelAll.Text = "Select &All";
			this.menuItemTextboxOutputSelAll.Click += new System.EventHandler( this.menuItemTextboxOutputSelAll_Click );
			// 
			// menuItemTextboxOutputSep2
			// 
			this.menuItemTextboxOutputSep2.Text = "-";
			// 
			// menuItemTextboxOutputSpeak
			// 
			this.menuItemTextboxOutputSpeak.Text = "&Text To Speech";
			this.menuItemTextboxOutputSpeak.Click += new System.EventHandler( this.menuItemTextboxOutputSpeak_Click );
			// 
			// FormMainSenseUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96F , 96F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size( 240 , 268 );
			this.Menu = this.mainMenu;
			this.Name = "FormMainSenseUI";
			this.Text = "jaltaVex Translator";
			this.Load += new System.EventHandler( this.FormMainSenseUI_Load );
			this.Closed += new System.EventHandler( this.FormMainSenseUI_Closed );
			this.Closing += new System.ComponentModel.CancelEventHandler( this.FormMainSenseUI_Closing );
			this.ResumeLayout( false );
		}
		#endregion Windows Form Designer generated code
	}
}
