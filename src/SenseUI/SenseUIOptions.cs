using System;
using System.IO;
using System.Reflection;
#if (WM)
using Microsoft.WindowsCE.Forms;
#else
using System.Windows.Forms;
#endif
using StedySoft.SenseSDK.SenseUI;

namespace lanteNex.SenseUI
{
    public class SenseUIOptions
    {
        private static string optionsFileName = "Options";

        private static string OptionsFileName
        {
            get
            {
                return string.Format("{0}{1}.{2}", FormMainSenseUI.ApplicationDataPath, optionsFileName,
                    FormMainSenseUI.ApplicationDataFileExt);
            }
        }

        #region Properties

        public string DefaultService { get; set; }

        public string DefaultFromLang { get; set; }

        public string DefaultFromLangName { get; set; }

        public string DefaultToLang { get; set; }

        public string DefaultToLangName { get; set; }

        public int TextboxInputHeight { get; set; }

        public int TextboxOutputHeight { get; set; }

        public string UILanguage { get; set; }

        public bool PlaySoundWithWMP { get; set; }

        public bool FullScreen { get; set; }

        public bool Left2Right { get; set; }

        #endregion

        public static SenseUIOptions Load()
        {
            SenseUIOptions obj = new SenseUIOptions();
            obj.DefaultService = "BING";
            obj.DefaultFromLang = string.Empty;
            obj.DefaultFromLangName = "Auto Detect";
            obj.DefaultToLang = "vi";
            obj.DefaultToLangName = "Vietnamese";
            obj.TextboxInputHeight = 192;
            obj.TextboxOutputHeight = 192;
            obj.UILanguage = "English";
            obj.PlaySoundWithWMP = true;
            obj.FullScreen = true;
            obj.Left2Right = true;
            Type t = obj.GetType();
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(OptionsFileName);
                if (reader != null)
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine().Trim();
                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                        {
                            string[] tokens = line.Split(new char[] { ':' });
                            if (tokens != null && tokens.Length == 2)
                            {
                                try
                                {
                                    PropertyInfo pi = t.GetProperty(tokens[0]);
                                    if (pi != null && pi.CanWrite)
                                    {
                                        pi.SetValue(obj, Convert.ChangeType(tokens[1], pi.PropertyType, null), null);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                        reader.Dispose();
                        reader = null;
                    }
                    catch { }
                }
            }
            return obj;
        }

        public static void Save(SenseUIOptions opt)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(OptionsFileName, false);
                if (writer != null)
                {
                    PropertyInfo[] propList = opt.GetType().GetProperties();
                    foreach (PropertyInfo prop in propList)
                    {
                        if (prop != null)
                        {
                            if (prop.CanRead)
                            {
                                writer.WriteLine(prop.Name + ":" + prop.GetValue(opt, null).ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }
                    catch { }
                }
            }
        }
    }
}
