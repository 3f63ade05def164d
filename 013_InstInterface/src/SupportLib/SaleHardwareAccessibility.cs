using System;
using System.Collections.Generic;
using InstGlobal.UserAuth;
using InstInterface;
using SupportLib.SaleOperations;

namespace SupportLib
{
    /// <summary>
    /// Класс отвечающий за реализацию операций над выборкой продукта.
    /// </summary>
    public class SaleHardwareAccessibility
    {
        /// <summary>
        /// Список операций, которые необходимо выполнить.
        /// </summary>
        private readonly List<ISaleOperation> _operations = new List<ISaleOperation>();

        /// <summary>
        /// Результат, который необходим в дальнейшем.
        /// </summary>
        private ResultValue<HardwareDescription> _hardwareValue;

        /// <summary>
        /// Продукт.
        /// </summary>
        public SaleDescription Sale { get; set; }

        /// <summary>
        /// Оборудование для операций.
        /// </summary>
        public HardwareDescription Hardware { get; set; }

        /// <summary>
        /// Пользователь, который будет отвечать за операции над выборкой.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// Доступность операции.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Версия программного продукта на котором производится операция.
        /// </summary>
        public string ProductVersion { set; get; }

        /// <summary>
        /// Стоимость операции.
        /// </summary>
        public int Cost
        {
            get
            {
                if (IsAvailable)
                {
                    // Only meaningful after DefineOperations has run; the sum covers whatever plan
                    // it left, including an empty one when the hardware was already active.
                    return DotNet4Replacement.Linq.Sum<ISaleOperation>(_operations, item => item.Cost);
                }
                // An unavailable plan reports the largest int, so comparing costs always ranks it
                // after any available plan.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Ошибка операции.
        /// </summary>
        public ErrCode ErrorCode { get; set; }

        /// <summary>
        /// Метод определения необходимых операций.
        /// </summary>
        public void DefineOperations()
        {
            if (Sale == null)
                throw new ArgumentNullException("Sale");

            if (Hardware == null)
                throw new ArgumentNullException("Hardware");

            // The flag and the list are reset first, so a call that throws or exits early never
            // leaves an earlier plan marked available.
            IsAvailable = false;
            _operations.Clear();

            // Результат добавления оборудования.
            ResultValue<HardwareDescription> addedHardware = null;

            // Оборудование, удаляемое из выборки.
            HardwareDescription removedHardware = null;

            // Если оборудования нет в списке.
            if (!Sale.HardwareList.Contains(Hardware))
            {
                // Если лимит оборудования исчерпан.
                if (Sale.HardwareLimit == Sale.HardwareList.Count)
                {
                    // Если удаления оборудования недоступны.
                    if (Sale.CountOfAvailableRemovals == 0)
                    {
                        // Описание ошибки и выход из метода.
                        ErrorCode = ErrCode.CanNotDeleteHardware;
                        IsAvailable = false;
                        return;
                    }

                    // Sorting puts the least recently used machine first; a single item is already
                    // in place.
                    if (Sale.HardwareList.Count > 1)
                    {
                        // Сортируем в порядке возрастания времени последнего использования.
                        Sale.HardwareList.Sort((item1, item2) => DateTime.Compare(item1.UsageDate, item2.UsageDate));
                    }

                    // Удаляем оборудование с самым старым временем использования.
                    removedHardware = Sale.HardwareList[0];
                    // This removal frees a slot for the new hardware, so it is queued ahead of the
                    // add step.
                    _operations.Add(new RemoveHardwareSaleOperation { HardwareValue = new ResultValue<HardwareDescription>(removedHardware) });
                }

                // Добавляем идентификатор оборудования.
                AddHardwareSaleOperation addOperation = new AddHardwareSaleOperation
                {
                    Base64HardwareFile = Hardware.Base64FileContent,
                    ComputerName = Environment.MachineName
                };
                _operations.Add(addOperation);
                // The activation step shares this result object, so it sees the hardware that the
                // add step stores in it while the steps run in order.
                addedHardware = addOperation.AddedHardware;
            }

            ResultValue<HardwareDescription> hardwareValue;
            if (addedHardware != null)
            {
                hardwareValue = addedHardware;
            }
            else
            {
                hardwareValue = new ResultValue<HardwareDescription>();
                // This branch is reached only when Hardware is already in the list, so Find should
                // locate it, provided equality and Id agree.
                hardwareValue.Value = Sale.HardwareList.Find(item => item.Id == Hardware.Id);

                // Если оборудование уже активировано, других операций не требуется.
                if (hardwareValue.Value.IsActivated)
                {
                    // The plan stays empty here, so Cost is zero and ExecuteOperations does
                    // nothing, but the result is kept for the license download.
                    IsAvailable = true;
                    _hardwareValue = hardwareValue;
                    return;
                }
            }

            // Находим активированное оборудование.
            var activeHardware = Sale.HardwareList.FindAll(item => item.IsActivated);

            // Если лимит активаций исчерпан.
            if (activeHardware.Count == Sale.ActivatedLimit)
            {
                // The activated list is sorted separately from HardwareList, so the oldest active
                // machine is chosen even when it is not the oldest machine overall.
                if (activeHardware.Count > 1)
                {
                    // Сортируем в порядке возрастания времени последнего использования.
                    activeHardware.Sort((item1, item2) => DateTime.Compare(item1.UsageDate, item2.UsageDate));
                }

                // Выбираем оборудование для деактивации.
                var deactivatedHardware = activeHardware[0];

                // Если оно не удаляется, добавляем операцию деактивации.
                if (removedHardware != deactivatedHardware)
                {
                    // When the oldest active machine is the one just removed, its removal already
                    // frees the activation, so no separate deactivation is queued.
                    _operations.Add(new DeactivateHardwareSaleOperation { HardwareValue = new ResultValue<HardwareDescription>(deactivatedHardware) });
                }
            }

            // Операция активации.
            _operations.Add(new ActivateHardwareSaleOperation { HardwareValue = hardwareValue });

            // Выход из метода.
            IsAvailable = true;
            _hardwareValue = hardwareValue;
        }

        /// <summary>
        /// Произвести операции над выборкой с сервера.
        /// </summary>
        /// <returns>True - все операции выполнены. False - операция не удалась.</returns>
        public bool ExecuteOperations()
        {
            // Определяемся с результатом.
            bool result = true;

            // Обнуляем описание ошибки.
            ErrorCode = ErrCode.None;

            // Для каждой операции в списке.
            foreach (var item in _operations)
            {
                // Each step gets the current user and sale just before it runs, so they may be
                // changed between planning and execution.
                item.User = User;
                item.Sale = Sale;
                InstInterface.Logger.Write(item.ToString());

                // Если операция не удалась.
                if (!item.Do())
                {
                    result = false;
                    ErrorCode = item.ErrorCode;
                    // Steps depend on earlier ones, so the first failure stops the run; steps that
                    // already succeeded are not rolled back.
                    break;
                }
            }

            // Выход.
            return result;
        }

        /// <summary>
        /// Установить лиценз файлы.
        /// </summary>
        /// <returns></returns>
        public License GetLicensesForThisAccessibility()
        {
            if (!IsAvailable)
                throw new ArgumentException("Невочможно скачать лиценз файл для этой операции, так как она недоступна.");

            // On the add path this value is filled in only while the steps run, so the download
            // must follow a successful ExecuteOperations.
            if (_hardwareValue.Value == null)
                throw new ArgumentException("Во время скачки лиценз файла произошла ошибка, невозможно сконвертировать сертификат безопасности в честный лиензи файл без номера оборудования.");

            ErrCode error;
            var licenses = UserAreaFunctions.Instance.DownloadLiscenseFiles(User.Login, User.PasswordHash, ProductVersion, Sale, _hardwareValue.Value, out error);

            // The download error replaces any earlier error code, including None on success.
            ErrorCode = error;

            return licenses;
        }

        /// <summary>
        /// Строковое описание операций.
        /// </summary>
        /// <returns>Строковое описание операций.</returns>
        public override string ToString()
        {
            return string.Format("Sale.ProductPackName = {0}\nSale.SaleDate=\"{1}\"\nSale.HardwareList.Count={2}\nSale.HardwareLimit={3}", Sale.ProductPackName, Sale.SaleDate, Sale.HardwareList.Count, Sale.HardwareLimit);
        }
    }
}
