/*
 * Appends timestamped lines to one log file beside the executable and trims entries older than a
 * day. Add stamps each line with the time and the seconds since the previous Add, and
 * AddWithoutDate appends raw text. PurgeOldLines rewrites the file through a temporary copy and
 * needs stamped lines to start with a timeformat timestamp. Every method swallows its own
 * exceptions.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace ValraTo
{
    static class Log
    {
        public static string path = AppDomain.CurrentDomain.BaseDirectory + @"log";


        /// <summary>
        /// PurgeOldLines reads this many leading characters of a line as its timestamp.
        /// </summary>
        static string timeformat = "yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>
        /// Set when the class is first used, so the first Add reports seconds since then.
        /// </summary>
        static DateTime debugLastEntry = DateTime.Now;

        public static void PurgeOldLines()
        {
            try
            {
                if (File.Exists(path))
                {
                    bool oldlinepresent = false;
                    bool didrewrite = false;
                    string pathtemp = path + "_tmp";
                    FileStream fs = null;
                    using (StreamReader sr = File.OpenText(path))
                    {
                        string s = "";
                        if (File.Exists(pathtemp))
                            File.Delete(pathtemp);
                        // Copying starts at the first line newer than a day that follows an older
                        // one, and every earlier line is dropped; with no such line the file stays
                        // as it is.
                        while ((s = sr.ReadLine()) != null)
                        {
                            try
                            {
                                if (!didrewrite)
                                {
                                    // Short or unstamped lines throw here and are skipped by the
                                    // catch; once copying has started this check is bypassed, so
                                    // such lines are kept.
                                    DateTime parsedTime = DateTime.ParseExact(s.Substring(0, timeformat.Length), timeformat, CultureInfo.InvariantCulture);
                                    if (DateTime.Compare(parsedTime, DateTime.Now.AddDays(-1)) == -1)
                                        oldlinepresent = true;
                                    if (oldlinepresent)
                                    {
                                        if (DateTime.Compare(parsedTime, DateTime.Now.AddDays(-1)) == 1)
                                        {
                                            fs = File.OpenWrite(pathtemp);
                                            didrewrite = true;
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                            if (didrewrite && oldlinepresent && fs != null)
                            {
                                Byte[] filecontent = Encoding.UTF8.GetBytes(s + Environment.NewLine);
                                fs.Write(filecontent, 0, filecontent.Length);
                            }
                        }
                    }
                    if (didrewrite && oldlinepresent && fs != null)
                    {
                        fs.Close();
                        // The original is deleted first because File.Move fails when the target
                        // already exists.
                        File.Delete(path);
                        File.Move(pathtemp, path);
                    }
                }
            }
            catch (Exception) { }
        }

        public static void Add(string line)
        {
            try
            {
                // Ticks are 100 ns, so 15,000,000 ticks become "1.500" seconds.
                string time = ((DateTime.Now.Ticks - debugLastEntry.Ticks) / (float)TimeSpan.TicksPerSecond).ToString("n3");
                debugLastEntry = DateTime.Now;

                File.AppendAllText(path, debugLastEntry.ToString(timeformat) + ": (" + time + ") " + line + Environment.NewLine);
            }
            catch { }
        }

        public static void AddWithoutDate(string line)
        {
            try
            {
                File.AppendAllText(path, line + Environment.NewLine);
            }
            catch { }
        }

    }
}
