using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Services.Protocols;


namespace lanteNex
{
    public class FileCache
    {
        /// <summary> The service that will be cached </summary>
        private string service;

        /// <summary> Construct the FileCache for a given service </summary>
        public FileCache(string service)
        {
            this.service = service;
        }

        /// <summary> <para>Read a cache file. A cache file should contain
        /// 1 entry per line.</para>
        ///
        /// <para>If a file doesn't exists or is older than 30 days
        /// or if cannot be read it will return null.</para>
        ///
        /// <para>Otherwise it will return the list of non empty lines as a String array</para>
        /// </summary>
        private string[] ReadCache(string file)
        {
            FileInfo cachedFile = null;
            try
            {
                // check the cached file
                cachedFile = new FileInfo(FormMainSenseUI.ApplicationDataCacheFile(file));
                // The age check uses the last write time, so rewriting a list restarts its thirty
                // days; an entry written more than thirty days ago is treated as missing.
                if (cachedFile == null ||
                    cachedFile.LastWriteTime.AddDays(30) < DateTime.Now)
                {
                    // cache file not found or old (> 30 days)
                    // discard it
                    return null;
                }

            }
            catch (Exception)
            {
                // invalid cache file
                return null;
            }

            StreamReader readCacheFileStream = null;
            try
            {
                // OpenRead throws when the file does not exist; the catch below turns that into a
                // null result, the same as a stale file.
                readCacheFileStream = new StreamReader(cachedFile.OpenRead());
                if (readCacheFileStream != null)
                {
                    // load the cached list
                    List<String> cachedList = new List<String>();
                    while (!readCacheFileStream.EndOfStream)
                    {
                        // Each line is trimmed and blank lines are dropped, so a value with
                        // leading or trailing spaces does not read back exactly as it was written.
                        String line = readCacheFileStream.ReadLine().Trim();
                        if (!String.IsNullOrEmpty(line))
                        {
                            cachedList.Add(line);
                        }
                    }
                    return cachedList.ToArray();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // close the stream 
                if (readCacheFileStream != null)
                {
                    try
                    {
                        readCacheFileStream.Close();
                    }
                    catch
                    {
                    }
                }
            }

            // Reached only when opening or reading failed, so a caller cannot tell a failed read
            // from a missing or stale file.
            return null;
        }

        /// <summary> Write the content of an array of String into the Cache </summary>
        private void WriteCache(string file, string[] lines)
        {
            // detect invalid input params
            if (lines != null && lines.Length > 0)
            {
                StreamWriter writeCacheFileStream = null;
                try
                {
                    DirectoryInfo cachePathInfo = new DirectoryInfo(FormMainSenseUI.ApplicationDataCachePath);
                    if (cachePathInfo == null || !cachePathInfo.Exists)
                    {
                        // create cache path as needed
                        cachePathInfo.Create();
                    }
                    // The writer replaces any earlier file, so the cache holds only the latest
                    // list and never merges with older entries.
                    writeCacheFileStream = new StreamWriter(FormMainSenseUI.ApplicationDataCacheFile(file));
                    
                    if (writeCacheFileStream != null)
                    {
                        // save the list
                        foreach (String line in lines)
                        {
                            // Each entry becomes one line, so an entry that itself holds a line
                            // break is read back as two entries.
                            writeCacheFileStream.WriteLine(line);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // close the stream 
                    if (writeCacheFileStream != null)
                    {
                        try
                        {
                            // An error while closing is swallowed too, because a failed cache
                            // write must not reach the caller.
                            writeCacheFileStream.Close();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary> A cache for the list of readed services </summary>
        public string[] TranslatorServices
        {
            get { return this.ReadCache("TranslatorServices"); }
            // Assigning null or an empty array writes nothing and leaves the earlier file in
            // place.
            set { this.WriteCache("TranslatorServices", value); }
        }

        /// <summary> A cache for the list of the supported language of the given service  </summary>
        public string[] Languages
        {
            get
            {
                // the service is invalid 
                // do not try to read the cache file
                if (String.IsNullOrEmpty(service))
                {
                    // Without a service there is no file name to build, so the language list
                    // counts as not cached.
                    return null;
                }

                // The service name becomes part of the file name, so each service keeps its own
                // language list; for "Foo" the file is "LanguagesFoo".
                return this.ReadCache(String.Format("Languages{0}", service));
            }
            set
            {
                // the service is invalid 
                // do not try to save the cache file
                if (String.IsNullOrEmpty(service))
                {
                    return;
                }

                this.WriteCache(String.Format("Languages{0}", service), value);

            }
        }
    }
}
