/*
 * Carries settings over from source files to matching target files, following a list of import
 * configurations. For each configuration, Do replaces a placeholder in the search string and looks
 * for exactly one source file and one target file whose full path contains it. It then either
 * copies the whole file or copies selected node texts or attribute values from the source XML into
 * the target XML and saves the result. SourceFiles, TargetFiles and ImportList must be filled
 * before Do is called. Missing files and failed reads, copies or parameters are logged as warnings
 * and skipped, while an ambiguous match throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Функция переноса настроек
    /// </summary>
    public class XmlImportSettingsAction : InstallerAction
    {
        private readonly List<XmlImportConf> _ImportList;

        /// <summary>
        /// Настрйоки импорта
        /// </summary>
        public List<XmlImportConf> ImportList { get { return _ImportList; } }
        /// <summary>
        /// Исходные файлы
        /// </summary>
        public List<FileSystemInfo> SourceFiles { get; set; }
        /// <summary>
        /// Конечные файлы
        /// </summary>
        public List<FileSystemInfo> TargetFiles { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public override string Name { get { return "Перенос настроек"; } }

        /// <summary>
        /// Действие
        /// </summary>
        public override bool Do()
        {
            XmlNode nodeSearch = null;
            foreach (XmlImportConf iconf in ImportList)
            {
                //Ищем исходный файл
                string confSearch = iconf.ConfigSearch.Replace("%InstanceName%", "CyneRex.InstanceName");
                // Matching is an ordinal, case-sensitive substring test on the full path, so a
                // search string such as a folder name matches any file beneath that folder.
                List<FileSystemInfo> sourceFiles = SourceFiles.FindAll(fsi => fsi.FullName.Contains(confSearch));

                // With no source there is nothing to carry over, so only a warning is logged. Two
                // or more matches throw ArgumentException, which is not caught here and ends Do
                // for every remaining configuration.
                if (sourceFiles.Count == 0)
                {
                    Logger.Write(string.Format("В каталоге {0} отсутствует настройка.", confSearch), Logger.MessageStatus.Warning);
                    continue;
                }
                else if (sourceFiles.Count >= 2)
                    throw new ArgumentException(string.Format("В каталоге {0} найдено больше одной совпадающей настройки.", confSearch));

                // Exactly one match is left at this point.
                FileSystemInfo sourceFile = sourceFiles[0];

                //Ищем конечный файл
                List<FileSystemInfo> targetFiles = TargetFiles.FindAll(fsi => fsi.FullName.Contains(confSearch));

                // A missing target is likewise only a warning, and the configuration is skipped
                // without copying anything.
                if (targetFiles.Count == 0)
                {
                    Logger.Write(string.Format("Повторная установка. Каталог {0} отсутствует. Для пропуска установки будет скопирована настройка из предыдущей установки.", confSearch), Logger.MessageStatus.Warning);
                    continue;
                }
                else if (targetFiles.Count >= 2)
                    throw new ArgumentException(string.Format("В каталоге {0} найдено больше одной совпадающей настройки.", confSearch));

                FileSystemInfo targetFile = targetFiles[0];

                // A null or empty parameter list means the whole source file replaces the target;
                // the third argument of File.Copy allows an existing target to be overwritten.
                if (iconf.ParamsList == null || iconf.ParamsList.Count == 0)
                {
                    //Копируем файл целиком
                    try
                    {
                        File.Copy(sourceFile.FullName, targetFile.FullName, true);
                        Logger.Write(string.Format("Настройка успешно перенесена из {0} в {1}", sourceFile.FullName, targetFile.FullName));
                    }
                    catch (Exception ex)
                    {
                        // A failed copy is logged, and the loop goes on to the next configuration.
                        Logger.Write("Ошибка во время копирования настроек: " + ex, Logger.MessageStatus.Warning);
                    }
                }
                else
                { 
                    //Работа с файлами настроек
                    XmlDocument sourceXML = new XmlDocument { XmlResolver = null };
                    // XmlResolver is null on both documents, so Load does not resolve external
                    // resources the files refer to.
                    XmlDocument targetXML = new XmlDocument { XmlResolver = null };
                    try
                    {
                        // Each file is read with the encoding that Utils.DetectEncodingUtf8OrAnsi
                        // picks for it. The reader is disposed right after loading, so the target
                        // file is not held open when it is saved later.
                        using (StreamReader sr = new StreamReader(sourceFile.FullName, Utils.DetectEncodingUtf8OrAnsi(sourceFile.FullName)))
                            sourceXML.Load(sr);
                        using (StreamReader sr = new StreamReader(targetFile.FullName, Utils.DetectEncodingUtf8OrAnsi(targetFile.FullName)))
                            targetXML.Load(sr);
                    }
                    catch (Exception ex)
                    {
                        // If either file fails to open or parse, neither is changed and this
                        // configuration is skipped.
                        Logger.Write("Ошибка во время открытия файлов: " + ex, Logger.MessageStatus.Warning);
                        continue;
                    }

                    //Копирем параметры в файле
                    foreach (ParamSearch param in iconf.ParamsList)
                        try
                        {
                            // The same XPath expression is evaluated in both documents, so the
                            // node must exist at that path in each. If either lookup returns null,
                            // the access below throws NullReferenceException, which the catch
                            // turns into a warning for this parameter alone.
                            XmlNode sourceNode = sourceXML.SelectSingleNode(param.NodeSearch);
                            nodeSearch = targetXML.SelectSingleNode(param.NodeSearch);

                            // Without an attribute name, the node's inner text is copied. With
                            // one, only that attribute's value is copied, and the attribute must
                            // already exist on both nodes.
                            if (string.IsNullOrEmpty(param.AttributeName))
                            {
                                nodeSearch.InnerText = sourceNode.InnerText;
                                Logger.Write(string.Format("Ключ {0} успешно сохранен из {1} в {2}", sourceFile.FullName, targetFile.FullName, param.NodeSearch, nodeSearch.InnerText));
                            }
                            else
                            {
                                nodeSearch.Attributes[param.AttributeName].Value = sourceNode.Attributes[param.AttributeName].Value;
                                Logger.Write(string.Format("Атрибут {2} ключа {3} успешно сохранен из {0} в {1}", sourceFile.FullName, targetFile.FullName,
                                    param.NodeSearch, param.AttributeName, nodeSearch.Attributes[param.AttributeName].Value));
                            }
                        }
                        catch (Exception ex)
                        {
                            // One failed parameter stops neither the remaining parameters nor the
                            // save.
                            Logger.Write("Ошибка во время копировании ключа настроек: " + ex, Logger.MessageStatus.Warning);
                        }

                    // The target document is written back to its own path even if every parameter
                    // failed, and an exception here is not caught and leaves Do.
                    targetXML.Save(targetFile.FullName);
                }
            }
            
            // Do returns true whenever it gets this far, so failures inside the loop show up only
            // as warnings in the log.
            return true;
        }

        /// <summary>
        /// Откат действия
        /// </summary>
        public override void Undo()
        {
        }

        /// <summary>
        /// Конфигурация импорта файлов
        /// </summary>
        public class XmlImportConf
        {
            /// <summary>
            /// The list is created in the constructor and exposed without a setter, so callers add
            /// parameters to it rather than replace it.
            /// </summary>
            private readonly List<ParamSearch> _ParamsList;

            /// <summary>
            /// Конфиг поиска файлов
            /// </summary>
            public string ConfigSearch { get; set; }
            /// <summary>
            /// Параметреры перезаписи
            /// </summary>
            public List<ParamSearch> ParamsList { get { return _ParamsList; } }

            /// <summary>
            /// Конструктор
            /// </summary>
            public XmlImportConf()
            {
                _ParamsList = new List<ParamSearch>();
            }
        }

        /// <summary>
        /// Структура параметра XML
        /// </summary>
        public struct ParamSearch
        {
            /// <summary>
            /// Параметра ключа
            /// </summary>
            public string NodeSearch { get; set; }
            /// <summary>
            /// Параметра атрибута
            /// </summary>
            public string AttributeName { get; set; }

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="nodeSearch">Параметр ключа</param>
            public ParamSearch(string nodeSearch)
            {
                // Assigning a default value first makes every field definitely assigned, which C#
                // requires before property setters can be called on this inside a struct
                // constructor.
                this = new ParamSearch();
                NodeSearch = nodeSearch;
            }

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="nodeSearch">Параметр ключа</param>
            /// <param name="attributeName">Параметра атрибута</param>
            public ParamSearch(string nodeSearch, string attributeName)
            {
                // The same assignment is needed here; setting AttributeName makes Do copy an
                // attribute value instead of inner text.
                this = new ParamSearch();
                NodeSearch = nodeSearch;
                AttributeName = attributeName;
            }
        }
    }
}
