/*
 * Makes sure an existing key=value config file sets DisableSockets and LocalStorageLimit to 1. It
 * reads all lines, rewrites any line whose value differs, and appends a line for any key it never
 * finds. The file is written back only if something changed. A missing file is left alone, and any
 * I/O error is logged at debug level instead of being thrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;

namespace Global.Browser
{
    public class BrowserHelper
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public static void CheckFlashConfig(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    var isChanged = false;

                    var lines = File.ReadAllLines(path).ToList();

                    // The patterns are unanchored, so a key matched anywhere in a line causes the
                    // whole line to be replaced by the canonical text.
                    var rgx1 = new Regex(@"DisableSockets\s*=\s*(\d+)");
                    var rgx2 = new Regex(@"LocalStorageLimit\s*=\s*(\d+)");

                    var rget1 = false;
                    var rget2 = false;

                    for (var i = 0; i < lines.Count; i++)
                    {
                        var l = lines[i];

                        var m1 = rgx1.Match(l);
                        if (m1.Success && m1.Groups.Count == 2)
                        {
                            rget1 = true;
                            // The comparison is textual: "DisableSockets = 01" is rewritten to
                            // "DisableSockets=1" even though the number is equal.
                            if (m1.Groups[1].Value.Trim() != "1")
                            {
                                lines[i] = "DisableSockets=1";
                                isChanged = true;
                            }
                        }

                        var m2 = rgx2.Match(l);
                        if (m2.Success && m2.Groups.Count == 2)
                        {
                            rget2 = true;
                            if (m2.Groups[1].Value.Trim() != "1")
                            {
                                lines[i] = "LocalStorageLimit=1";
                                isChanged = true;
                            }
                        }
                    }

                    // Flags recorded during the scan decide whether a key must be appended at the
                    // end of the file.
                    if (!rget1)
                    {
                        lines.Add("DisableSockets=1");
                        isChanged = true;
                    }

                    if (!rget2)
                    {
                        lines.Add("LocalStorageLimit=1");
                        isChanged = true;
                    }

                    if (isChanged)
                    {
                        File.WriteAllLines(path,lines);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in CheckFlashConfig");
            }
        }
    }
}
