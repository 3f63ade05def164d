// The installer program's texts and pictures. The texts are read from the resource names; the
// pictures are blank placeholders.
using System.Drawing;

namespace InstHost.Properties
{
    internal static class Resources
    {
        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Software_cynerex__com__принадлежность_и__0___локали__1___750059
        {
            get { return "Software\\SOFTWARE\\CyneRex\\{0}\\{1}\\{2}"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание
        {
            get { return "Внимание"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Выполните_регистрацию_программы_прежде_чем_вызывать_специальную_программу_для_обновления_программы___0____1_____2
        {
            get { return "Выполните регистрацию программы, прежде чем вызывать специальную программу для обновления программы ({0} {1} {2})"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Запрос_на_вызов_программы_обновления_был_отклонён_по_причине_слишком_частых_запросов
        {
            get { return "Запрос на вызов программы обновления был отклонён по причине слишком частых запросов"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ИдётРегистрацияНаВашемКомпьютере
        {
            get { return "Идёт регистрация на вашем компьютере"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ЛицензииНеСкачаныСоСтатусом__
        {
            get { return "Лицензии не скачаны со статусом: {0}"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_совпала_некоторая_регистрационная_информация__для_продолжения_операции_выполните_повторную_регистрацию
        {
            get { return "Не совпала некоторая регистрационная информация, для продолжения операции выполните повторную регистрацию"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_удалось_корректно_подключиться_к_серверу_биллинга_во_избежании_загрузки_лицензии_не_для_тех_компьютеров__запрос_отменяется
        {
            get { return "Не удалось корректно подключиться к серверу биллинга; во избежание загрузки лицензии не для тех компьютеров запрос отменяется"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_удалось_получить_информацию_о_компьютере
        {
            get { return "Не удалось получить информацию о компьютере"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Неизвестная_ошибка
        {
            get { return "Неизвестная ошибка"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Обновление_не_сработало_Попробуйте_вручную
        {
            get { return "Обновление не сработало. Попробуйте вручную"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОбновлениеПошло
        {
            get { return "Обновление пошло"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Ошибка___0_
        {
            get { return "Ошибка: {0}"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОшибкаПриВызовеОбновления_
        {
            get { return "Ошибка при вызове обновления: "; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОшибкаПриВыпоненииОблегченнойАвторизации___0
        {
            get { return "Ошибка при выполнении облегчённой авторизации: {0}"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Подключаемся_к_серверу
        {
            get { return "Подключаемся к серверу"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Проверка_пользователя
        {
            get { return "Проверка пользователя"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПронумерованнаяОшибка_
        {
            get { return "Ошибка: {0}"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПроцессЗавершенБезОшибок
        {
            get { return "Процесс завершён без ошибок"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПроцессЗапускаемВхелпере
        {
            get { return "Процесс запускаем в хелпере"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Прошлый_запуск_вызова_специальной_программы_был_сделан___0____максимально_допустимый_интервал_между_запусками___1___Запрос_отменён
        {
            get { return "Прошлый запуск вызова специальной программы был сделан недавно, следующий возможен после {0}. Запрос отменён"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ЭтотПроцессУжеСтартован
        {
            get { return "Этот процесс уже стартован"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_HandleSalesChain_ОшибкаПриПолученииИнформацииОДоступныхПродажах
        {
            get { return "Ошибка при получении информации о доступных продажах"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_HandleSalesChain_ПоискДоступнойИнформацииПоПродажам
        {
            get { return "Поиск доступной информации по продажам"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_HandleSalesChain_ПопыткаАктивацииЛицензии
        {
            get { return "Попытка активации лицензии"; }
        }

        internal static string ActivateHardwareAndReloadLicenses_HandleSalesChain_ПытаемсяОбновитьЛицензии
        {
            get { return "Пытаемся обновить лицензии"; }
        }

        internal static string Installed
        {
            get { return " - installed"; }
        }

        internal static string Updated
        {
            get { return " - updated"; }
        }

        internal static string NotInstalled
        {
            get { return " - not installed"; }
        }

        internal static string Skipped
        {
            get { return " - skipped"; }
        }

        internal static string Removed
        {
            get { return " - removed"; }
        }

        internal static string NotRemoved
        {
            get { return " - not removed"; }
        }

        internal static Bitmap WelcomeImage
        {
            get { return Blank(); }
        }

        internal static Bitmap Winter
        {
            get { return Blank(); }
        }

        internal static Bitmap Gray
        {
            get { return Blank(); }
        }

        internal static Bitmap Loading_Big
        {
            get { return Blank(); }
        }

        internal static Bitmap OxJHNdS2vT()
        {
            return Blank();
        }

        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
