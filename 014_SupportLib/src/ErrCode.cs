/*
 * Lists result codes, each with a Russian user-facing message in its Description attribute. None
 * has the implicit value 0. Every other member has an explicit multiple of 10, from 10 to 180, so
 * the numbers stay fixed if members are reordered.
 */
using System.ComponentModel;

namespace SupportLib
{
    public enum ErrCode
    {
        /// <summary>
        /// None gets 0 because it has no initializer, so default(ErrCode) is the success code.
        /// </summary>
        [Description("Успех")]
        None,
        /// <summary>
        /// The gaps between values carry no names, but a cast such as (ErrCode)15 still compiles
        /// and yields an unnamed value.
        /// </summary>
        [Description("Неизвестная ошибка")]
        UnknownError = 10,
        [Description("Внутренняя ошибка сервера")]
        InternalServiceError = 20,
        [Description("Ошибка запроса к серверу")]
        ErrorRequest = 30,
        [Description("Неверный формат ответа")]
        ErrorResponseFormat = 40,
        [Description("Не указан адрес электронной почты")]
        NoSuchEmail = 50,
        [Description("Неверное имя пользователя или пароль")]
        NoSuchUser = 60,
        [Description("Устанавливаемый продукт не куплен")]
        NoSuchProduct = 70,
        [Description("Установка на виртуальные машины запрещена")]
        ThisHardwareIsVirtualPc = 80,
        [Description("Невозможно удалить оборудование")]
        CanNotDeleteHardware = 90,
        [Description("Не удалось получить информацию об оборудовании")]
        GetHardwareError = 100,
        [Description("Нет возможности активировать текущее оборудование")]
        CannotActivateThisHardware = 110,
        [Description("Срок использования демо-версии истек")]
        DemoExpired = 120,
        [Description("Такой пользователь уже существует")]
        UserAlreadyExists = 130,
        /// <summary>
        /// Only this description repeats the member name, followed by its message in parentheses.
        /// </summary>
        [Description("NoSuchHardwareForThisSale (Для данной продажи отсутствует оборудование. Необходима переустановка.)")]
        NoSuchHardwareForThisSale = 140,
        [Description("Не удалось получить корректные сведения об оборудовании")]
        InvalidHardwareFile = 150,
        [Description("Для добавления нового оборудования необходимо добавить текущий IP в список доверенных в личном кабинете")]
        UntrustedIp = 160,
        [Description("Ваш IP находится в чёрном списке, попробуйте авторизоваться в личном кабинете вручную")]
        BlockedIp = 170,
        [Description("Нет соединения с сервером авторизации. Проверьте настройки подключения")]
        NoServerConnection = 180,
    }
}
