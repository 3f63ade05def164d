using System;
using System.Collections.Generic;
using System.Linq;

using InstInterface;
using InstGlobal;

using InstGlobal.UserAuth;
using SupportLib.SaleOperations;

namespace SupportLib
{
	public class SaleHardwareAccessibility
	{
        public SaleDescription Sale { get; set; } // выбранная покупка
        public HardwareDescription Hardware { get; set; } // таже самая машина. Для которой делаются проверки
        public User User { get; set; } // юзер с которым работаем.

        public bool IsAvailable { get; set; } // доступно ли лицензирование для данной покупки?
        public string ProductVersion { get; set; } // действия от версии софта

        private readonly List<ISaleOperation> SaleOperations;

        /// <summary>
        /// Стоимость операции
        /// </summary>
        public int Cost
        {
            get
            {
                // An unavailable sale reports Int32.MaxValue so that it always loses when cost is
                // compared. Example: two queued operations costing 1 and 2 give Cost 3.
                return this.IsAvailable ? SaleOperations.Sum(item => item.Cost) : Int32.MaxValue;
            }
        }

        /// <summary>
        /// Код ошибки проверки доступности операции с аппаратным ключом. Если бы нето проблем, то код равен None
        /// </summary>
        public ErrCode ErrorCode { get; set; }

        private ResultValue<HardwareDescription> mRefreshHardware;

        /// <summary>
        /// Описывает инициирующие процедуры
        /// </summary>
        public void DefineOperations()
        {
            if (Sale == null)
            {
                throw new ArgumentNullException();
            }
            if (Hardware == null)
            {
                throw new ArgumentNullException();
            }

            // Each call rebuilds the plan from scratch, so the availability flag and queued
            // operations from earlier calls never carry over.
            IsAvailable = false;
            SaleOperations.Clear();

            ResultValue<HardwareDescription> addedHardware = null; // результат добавления железа
            HardwareDescription least = null; // Для поиска имени с наименьшей датой активации

            // Определяем должны ли мы добавить имя данного компьютера в покупку
            if (!Sale.HardwareList.Contains(this.Hardware))
            {
                // Если свободных слотов не осталось, то сначала удаляем самое старое имя
                if (Sale.HardwareLimit == Sale.HardwareList.Count)
                {
                    // Если мы удаляем, то проверим можно ли
                    if (Sale.CountOfAvailableRemovals == 0)
                    {
                        // All slots are taken and no removals are left, so this computer cannot be
                        // bound. No operations are queued.
                        this.ErrorCode = ErrCode.CanNotDeleteHardware;
                        this.IsAvailable = false;
                        return;
                    }

                    // Сортируем ...
                    if (Sale.HardwareList.Count > 1)
                    {
                        // Oldest usage date goes first, so index 0 is the slot to free. The list
                        // is sorted in place, which changes the order the Sale holds.
                        Sale.HardwareList.Sort((item1, item2) => item1.UsageDate.CompareTo(item2.UsageDate));
                    }
                    // наименьшее - первое
                    least = Sale.HardwareList[0];

                    RemoveHardwareSaleOperation removeHardware = new RemoveHardwareSaleOperation
                    {
                        HardwareValue = new ResultValue<HardwareDescription>(least)
                    };
                    // The removal is queued before the add so that a slot is free when the add
                    // runs.
                    SaleOperations.Add(removeHardware);
                }

                // Добавляем имя данного компьютера
                AddHardwareSaleOperation addHardware = new AddHardwareSaleOperation
                {
                    Base64HardwareFile = Hardware.Base64FileContent,
                    ComputerName = Environment.MachineName
                };
                SaleOperations.Add(addHardware);
                // Holds the result slot of the add operation. It is read after ExecuteOperations
                // runs the add, so activation and the later license download both target the newly
                // added hardware.
                addedHardware = addHardware.AddedHardware;
            }

            // Необходимо ли активировать
            ResultValue<HardwareDescription> isRequiredActiavtion = null; // необходимо ли активировать
            if (addedHardware == null) // Если добавления железа не было, то проверим нужна ли переактивация
            {
                isRequiredActiavtion = new ResultValue<HardwareDescription>();
                // Поиск необходимо актитвировать данное железо...
                isRequiredActiavtion.Value = Sale.HardwareList.Find(a => a.Id == Hardware.Id);

                // Железо уже активировано - достаточно обновить лицензии
                if (isRequiredActiavtion.Value.IsActivated)
                {
                    IsAvailable = true;
                    // Already activated: no operations are queued, so Cost stays zero and only a
                    // license refresh is needed. Find returns null if no entry has an equal Id,
                    // and IsActivated would then throw.
                    mRefreshHardware = isRequiredActiavtion;
                    return;
                }
            }
            else
            {
                isRequiredActiavtion = addedHardware;
            }

            // Если достигнут предел активаций, то деактивируем наименьший по дате
            List<HardwareDescription> activated = Sale.HardwareList.FindAll(item => item.IsActivated);
            // This checks equality only. If the activated count is already above ActivatedLimit,
            // nothing is deactivated.
            if (activated.Count == Sale.ActivatedLimit)
            {
                if (activated.Count > 1)
                {
                    activated.Sort((item1, item2) => item1.UsageDate.CompareTo(item2.UsageDate));
                }
                HardwareDescription leastActivated = activated[0];

                // Удаленное железо повторно не деактивируем
                if (least != leastActivated)
                {
                    // Деактивируем наимешьший
                    DeactivateHardwareSaleOperation HardwareOperation = new DeactivateHardwareSaleOperation
                    {
                        HardwareValue = new ResultValue<HardwareDescription>(leastActivated)
                    };
                    SaleOperations.Add(HardwareOperation);
                }
            }

            // Пытаемся активировать

            // Условия садизма:
            // а) в выбранной нами покупке точно есть данное железо
            // б) в выбранной покупке мы не превысили количество лицензий при активации
            ActivateHardwareSaleOperation ActivationOperation = new ActivateHardwareSaleOperation
            {
                HardwareValue = isRequiredActiavtion
            };
            SaleOperations.Add(ActivationOperation);

            IsAvailable = true;
            mRefreshHardware = isRequiredActiavtion;
        }

        /// <summary>
        /// Выполнить операции
        /// </summary>
        /// <returns>Флаг, получилось ли выполнить операции и все завершить</returns>
        public bool ExecuteOperations()
        {
            bool result = true;
            ErrorCode = ErrCode.None;

            // Operations run in the order they were queued: remove, add, deactivate, activate.
            // Each one receives the current User and Sale just before it runs.
            foreach (ISaleOperation item in SaleOperations)
            {
                item.User = User;
                item.Sale = Sale;
                InstInterface.Logger.Write(item.ToString());

                // Stops at the first failure and keeps that operation's error code. Operations
                // that already succeeded are not undone.
                if (item.Do() == false)
                {
                    result = false;
                    ErrorCode = item.ErrorCode;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Получить ответ от сервера (только в случае, если текущая доступность допускает запуск операций лицензирования)
        /// </summary>
        /// <returns>null - возникли ошибки при получении, иначе - список файлов</returns>
        public License GetLicensesForThisAccessibility()
        {
            if (IsAvailable == false)
            {
                throw new ArgumentException("Мы не можем запрашивать данные, если сервис недоступен");
            }

            // mRefreshHardware is set only on the paths that make IsAvailable true. If IsAvailable
            // was set directly, it can still be null here.
            if (mRefreshHardware.Value == null)
            {
                throw new ArgumentException("Необходимо добавить покупку, по которой запрашиваем лицензии");
            }

            ErrCode errorCode;
            License licenses = UserAreaFunctions.Instance.DownloadLiscenseFiles(
                User.Login, User.PasswordHash, ProductVersion, Sale, mRefreshHardware.Value, out errorCode);
            // The download's error code replaces any earlier ErrorCode, including one left by
            // ExecuteOperations.
            ErrorCode = errorCode;
            return licenses;
        }

        public override string ToString()
        {
            return string.Format(
                "Покупка: [{0}] от [{1}] N={2} Max={3}."
                , Sale.ProductPackName
                , Sale.SaleDate
                , Sale.HardwareList.Count
                , Sale.HardwareLimit);
        }

        /// <summary>
        /// The operation list is created once and reused. DefineOperations clears it instead of
        /// replacing it, which keeps the field readonly.
        /// </summary>
        public SaleHardwareAccessibility()
        {
            SaleOperations = new List<ISaleOperation>();
        }
    }
}
