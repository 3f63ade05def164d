namespace CyneRex.FTP.Properties {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class CyneRex_FTPStringResources {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal CyneRex_FTPStringResources() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("CyneRex.FTP.Properties.CyneRex_FTPStringResources", typeof(CyneRex_FTPStringResources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ftp_browser_не_подготовлен_к_рабо {
            get {
                return ResourceManager.GetString("ftp_browser_не_подготовлен_к_рабо", resourceCulture);
            }
        }

        internal static string ftp_браузер_не_создан {
            get {
                return ResourceManager.GetString("ftp_браузер_не_создан", resourceCulture);
            }
        }

        internal static string внутренняя_ошибка {
            get {
                return ResourceManager.GetString("внутренняя_ошибка", resourceCulture);
            }
        }

        internal static string директория_0_не_найдена_на_ftp_уз {
            get {
                return ResourceManager.GetString("директория_0_не_найдена_на_ftp_уз", resourceCulture);
            }
        }

        internal static string директория_0_не_существует_на_ftp {
            get {
                return ResourceManager.GetString("директория_0_не_существует_на_ftp", resourceCulture);
            }
        }

        internal static string локальная_директория_0_не_существ {
            get {
                return ResourceManager.GetString("локальная_директория_0_не_существ", resourceCulture);
            }
        }

        internal static string локальный_путь_и_путь_на_сервере_ {
            get {
                return ResourceManager.GetString("локальный_путь_и_путь_на_сервере_", resourceCulture);
            }
        }

        internal static string локальный_путь_не_может_быть_пуст {
            get {
                return ResourceManager.GetString("локальный_путь_не_может_быть_пуст", resourceCulture);
            }
        }

        internal static string начальный_каталог_ {
            get {
                return ResourceManager.GetString("начальный_каталог_", resourceCulture);
            }
        }

        internal static string не_удалось_поключится_к_ftp_узлу_ {
            get {
                return ResourceManager.GetString("не_удалось_поключится_к_ftp_узлу_", resourceCulture);
            }
        }

        internal static string не_указаны_параметры_авторизации {
            get {
                return ResourceManager.GetString("не_указаны_параметры_авторизации", resourceCulture);
            }
        }

        internal static string объект_0_не_содержиться_по_указан {
            get {
                return ResourceManager.GetString("объект_0_не_содержиться_по_указан", resourceCulture);
            }
        }

        internal static string ошибка_изменение_атрибутов_на_ftp {
            get {
                return ResourceManager.GetString("ошибка_изменение_атрибутов_на_ftp", resourceCulture);
            }
        }

        internal static string ошибка_изменение_атрибутов_на_ftpb0a59e7a_0057_4ed7_8410_dfba430f8831 {
            get {
                return ResourceManager.GetString("ошибка_изменение_атрибутов_на_ftpb0a59e7a_0057_4ed7_8410_dfba430f8831", resourceCulture);
            }
        }

        internal static string ошибка_при_загрузке_списка_файлов {
            get {
                return ResourceManager.GetString("ошибка_при_загрузке_списка_файлов", resourceCulture);
            }
        }

        internal static string ошибка_при_передаче_данных_на_ftp {
            get {
                return ResourceManager.GetString("ошибка_при_передаче_данных_на_ftp", resourceCulture);
            }
        }

        internal static string ошибка_при_передачи_данных_на_ftp {
            get {
                return ResourceManager.GetString("ошибка_при_передачи_данных_на_ftp", resourceCulture);
            }
        }

        internal static string ошибка_при_переименовании_файла_0 {
            get {
                return ResourceManager.GetString("ошибка_при_переименовании_файла_0", resourceCulture);
            }
        }

        internal static string ошибка_при_подключении_к_ftp_узлу {
            get {
                return ResourceManager.GetString("ошибка_при_подключении_к_ftp_узлу", resourceCulture);
            }
        }

        internal static string ошибка_при_получении_данных_с_ftp {
            get {
                return ResourceManager.GetString("ошибка_при_получении_данных_с_ftp", resourceCulture);
            }
        }

        internal static string ошибка_при_получении_списка_файло {
            get {
                return ResourceManager.GetString("ошибка_при_получении_списка_файло", resourceCulture);
            }
        }

        internal static string ошибка_при_попытке_обновления_дан {
            get {
                return ResourceManager.GetString("ошибка_при_попытке_обновления_дан", resourceCulture);
            }
        }

        internal static string ошибка_при_попытке_обновления_дан9dfb23dd_38dd_49fa_98b1_2b83947e1217 {
            get {
                return ResourceManager.GetString("ошибка_при_попытке_обновления_дан9dfb23dd_38dd_49fa_98b1_2b83947e1217", resourceCulture);
            }
        }

        internal static string ошибка_при_проверке_существования {
            get {
                return ResourceManager.GetString("ошибка_при_проверке_существования", resourceCulture);
            }
        }

        internal static string ошибка_при_проверке_существования1575ba80_26dc_469e_b1be_3dd6675fef1b {
            get {
                return ResourceManager.GetString("ошибка_при_проверке_существования1575ba80_26dc_469e_b1be_3dd6675fef1b", resourceCulture);
            }
        }

        internal static string ошибка_при_работе_с_ftp {
            get {
                return ResourceManager.GetString("ошибка_при_работе_с_ftp", resourceCulture);
            }
        }

        internal static string ошибка_при_разъединении_c_ftp_узл {
            get {
                return ResourceManager.GetString("ошибка_при_разъединении_c_ftp_узл", resourceCulture);
            }
        }

        internal static string ошибка_при_смене_директории_0_на_ {
            get {
                return ResourceManager.GetString("ошибка_при_смене_директории_0_на_", resourceCulture);
            }
        }

        internal static string ошибка_при_смене_директории_на_ft {
            get {
                return ResourceManager.GetString("ошибка_при_смене_директории_на_ft", resourceCulture);
            }
        }

        internal static string ошибка_при_соединении_c_ftp_узлом {
            get {
                return ResourceManager.GetString("ошибка_при_соединении_c_ftp_узлом", resourceCulture);
            }
        }

        internal static string ошибка_при_соединении_c_sftp_узло {
            get {
                return ResourceManager.GetString("ошибка_при_соединении_c_sftp_узло", resourceCulture);
            }
        }

        internal static string ошибка_при_создании_новой_директо {
            get {
                return ResourceManager.GetString("ошибка_при_создании_новой_директо", resourceCulture);
            }
        }

        internal static string ошибка_при_удалении_директории_на {
            get {
                return ResourceManager.GetString("ошибка_при_удалении_директории_на", resourceCulture);
            }
        }

        internal static string ошибка_при_удалении_файла_на_ftp_ {
            get {
                return ResourceManager.GetString("ошибка_при_удалении_файла_на_ftp_", resourceCulture);
            }
        }

        internal static string передан_пустой_список_файлов_для_ {
            get {
                return ResourceManager.GetString("передан_пустой_список_файлов_для_", resourceCulture);
            }
        }

        internal static string получен_ответ_с_0 {
            get {
                return ResourceManager.GetString("получен_ответ_с_0", resourceCulture);
            }
        }

        internal static string проверка_существования_директории {
            get {
                return ResourceManager.GetString("проверка_существования_директории", resourceCulture);
            }
        }

        internal static string проверка_существования_файла_0_на {
            get {
                return ResourceManager.GetString("проверка_существования_файла_0_на", resourceCulture);
            }
        }

        internal static string состояние_текущего_подключения_ {
            get {
                return ResourceManager.GetString("состояние_текущего_подключения_", resourceCulture);
            }
        }

        internal static string файл_0_не_существует_на_ftp_узле_ {
            get {
                return ResourceManager.GetString("файл_0_не_существует_на_ftp_узле_", resourceCulture);
            }
        }
    }
}
