using System;
using System.Net;

namespace lanteNex.SenseUI
{
    public class FileDownloader
    {
        /// <summary>
        /// Saves what the URL answers into the file. Returns false when the download failed.
        /// </summary>
        public static bool DownloadFile(string url, string file)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
