/*
 * Carries configuration values from previously installed XML files into newly installed ones. For
 * each entry in ImportList, Do looks up exactly one source and one target file whose full path
 * contains the entry's search text. If the entry has no parameters, the whole source file
 * overwrites the target. Otherwise, each parameter's XPath is evaluated against both documents,
 * and the source's inner text or named attribute value is written into the target, which is then
 * saved. SourceFiles and TargetFiles must be set before Do runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using InstInterface;
using InstInterface.InstallerActions;

namespace InstInterface.InstallerActions
{
    public class XmlImportSettingsAction : InstallerAction
    {
        /// <summary>
        /// Filled by callers through the getter; the list itself is never replaced. Each entry is
        /// processed independently, in list order.
        /// </summary>
        private readonly List<XmlImportConf> importList = new List<XmlImportConf>();
        public List<XmlImportConf> ImportList
        {
            get { return importList; }
        }

        private List<FileSystemInfo> sourceFiles;
        public List<FileSystemInfo> SourceFiles
        {
            get { return sourceFiles; }
            set { sourceFiles = value; }
        }

        private List<FileSystemInfo> targetFiles;
        public List<FileSystemInfo> TargetFiles
        {
            get { return targetFiles; }
            set { targetFiles = value; }
        }

        public override string Name
        {
            get { return "Import configuration parameters."; }
        }

        /// <summary>
        /// Returns true whenever the loop finishes: missing files, load errors and per-parameter
        /// failures only log warnings. Only an ambiguous file match stops the run, by throwing.
        /// Targets already saved for earlier entries stay changed.
        /// </summary>
        public override bool Do()
        {
            XmlNode tNode;
            foreach (XmlImportConf import in this.importList)
            {
                string confSearch = import.ConfigSearch.Replace("\\\\", "\\");
                // The match is a case-sensitive substring test on the full path. For example,
                // conf\app.xml matches both x\conf\app.xml and y\myconf\app.xml, which is the
                // two-file case rejected below.
                List<FileSystemInfo> tmpSourceFiles = SourceFiles.FindAll(fsi => fsi.FullName.Contains(confSearch));
                if (tmpSourceFiles.Count == 0)
                {
                    Logger.Write(string.Format("Found no files for source '{0}', skipping...", confSearch), Logger.MessageStatus.Warning);
                    continue;
                }
                else if (tmpSourceFiles.Count >= 2)
                {
                    throw new ArgumentException(string.Format("More than 1 files matching search condition '{0}'.", confSearch));
                }
                FileSystemInfo sourceFile = tmpSourceFiles[0];
                List<FileSystemInfo> tmpTargetFiles = TargetFiles.FindAll(fsi => fsi.FullName.Contains(confSearch));
                if (tmpTargetFiles.Count == 0)
                {
                    Logger.Write(string.Format("Found no files for target '{0}', skipping...", confSearch), Logger.MessageStatus.Warning);
                    continue;
                }
                else if (tmpTargetFiles.Count >= 2)
                {
                    throw new ArgumentException(string.Format("More than 1 files matching search condition '{0}'.", confSearch));
                }
                FileSystemInfo targetFile = tmpTargetFiles[0];
                // An empty ParamsList means a whole-file copy that overwrites the target. Failures
                // there are only logged, so the loop moves on to the next entry.
                if (import.ParamsList == null || import.ParamsList.Count == 0)
                {
                    try
                    {
                        File.Copy(sourceFile.FullName, targetFile.FullName, true);
                        Logger.Write(string.Format("File '{0}' was copied to the folder '{1}'", sourceFile.FullName, targetFile.FullName));
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("Failed Search information copied:" + ex, Logger.MessageStatus.Warning);
                    }
                    continue;
                }
                XmlDocument xmlSourceDoc = new XmlDocument();
                XmlDocument xmlTargetDoc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the files are
                // not fetched while loading.
                xmlSourceDoc.XmlResolver = null;
                xmlTargetDoc.XmlResolver = null;
                try
                {
                    // Each file is decoded with the encoding Utils picks for that particular file,
                    // so source and target may differ.
                    using (StreamReader sr = new StreamReader(sourceFile.FullName, Utils.DetectEncodingUtf8OrAnsi(sourceFile.FullName)))
                        xmlSourceDoc.Load(sr);

                    using (StreamReader sr = new StreamReader(targetFile.FullName, Utils.DetectEncodingUtf8OrAnsi(targetFile.FullName)))
                        xmlTargetDoc.Load(sr);
                }
                catch (Exception ex)
                {
                    Logger.Write("Program_Config_error" + ex, Logger.MessageStatus.Warning);
                    continue;
                }
                // A missing node or attribute in either document raises an exception inside the
                // try. It is logged, and the remaining parameters are still applied.
                foreach (ParamSearch paramSearch in import.ParamsList)
                {
                    try
                    {
                       // The same XPath expression locates the node in both documents, so the two
                       // files must share that structure.
                       tNode = xmlTargetDoc.SelectSingleNode(paramSearch.NodeSearch);
                        XmlNode sNode = xmlSourceDoc.SelectSingleNode(paramSearch.NodeSearch);
                        if (string.IsNullOrEmpty(paramSearch.AttributeName))
                        {
                            tNode.InnerText = sNode.InnerText;
                            Logger.Write(string.Format("In the file '{0}' element with an address '{1}' has been changed to '{2}'", sourceFile.FullName, targetFile.FullName, paramSearch.NodeSearch, tNode.InnerText));
                        }
                        else
                        {
                            tNode.Attributes[paramSearch.AttributeName].Value = sNode.Attributes[paramSearch.AttributeName].Value;
                            Logger.Write(string.Format("In the file '{0}' attribute '{1}' element with an address '{2}' has a meaning '{3}'", sourceFile.FullName, targetFile.FullName, paramSearch.NodeSearch, paramSearch.AttributeName, tNode.Attributes[paramSearch.AttributeName].Value));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("Failed to register a value for the file" + ex, Logger.MessageStatus.Warning);
                    }
                }
                // Runs even if every parameter failed, rewriting the target file from the loaded
                // document.
                xmlTargetDoc.Save(targetFile.FullName);
            }
            return true;
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// One import rule: the path search text plus the values to carry over. The parameter list
        /// is created once and is never null.
        /// </summary>
        public class XmlImportConf
        {
            private string configSearch;

            public string ConfigSearch
            {
                get { return configSearch; }
                set { configSearch = value; }
            }
            private readonly List<ParamSearch> paramsList;
            public List<ParamSearch> ParamsList
            {
                get { return paramsList; }
            }

            public XmlImportConf()
            {
                paramsList = new List<ParamSearch>();
            }
        }

        /// <summary>
        /// Without an AttributeName (null or empty), the element's whole inner text is copied; with
        /// one, only that attribute's value is copied.
        /// </summary>
        public struct ParamSearch
        {
            /// <summary>
            /// Chaining to this() initialises the struct's fields first, which C# requires before
            /// auto-properties can be assigned in a struct constructor.
            /// </summary>
            public ParamSearch(string nodeSearch)
                : this()
            {
                this.NodeSearch = nodeSearch;
            }

            public ParamSearch(string nodeSearch, string attributeName)
                : this(nodeSearch)
            {
                this.AttributeName = attributeName;
            }

            public string NodeSearch { get; set; }
            public string AttributeName { get; set; }
        }
    }
}
