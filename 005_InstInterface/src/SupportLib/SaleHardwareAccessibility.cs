using System;
using System.Collections.Generic;

using InstGlobal.UserAuth;

using SupportLib.SaleOperations;

namespace SupportLib
{
  /// <summary>
  /// Реализует функционал доступности лицензии на основе проверки кол-ва доступного и занятого оборудования.
  /// </summary>
  public class SaleHardwareAccessibility
  {
    #region Fields

    /// <summary>
    /// Список операций продажи, которые необходимо осуществить для запуска продукта на новом оборудовании.
    /// </summary>
    readonly List<ISaleOperation> operations;
    ResultValue<HardwareDescription> availableHardware;
    SaleDescription sale;
    HardwareDescription hardware;
    User user;
    bool isAvailable;
    string productVersion;
    ErrCode errorCode;
    #endregion


    #region Properties

    /// <summary>
    /// Лицензия, информация о которой должна быть перепроверена.
    /// </summary>
    public SaleDescription Sale { get { return sale; } set { sale = value; } }
    /// <summary>
    /// Устройство на котором осуществляется запуск лицензированного продукта.
    /// </summary>
    public HardwareDescription Hardware { get { return hardware; } set { hardware = value; } }

    public User User { get { return user; } set { user = value; } }
    /// <summary>
    /// Функциональная доступность: в случае TRUE лицензия не требует дополнительного внесения оплаты для запуска.
    /// </summary>
    public bool IsAvailable { get { return isAvailable; } set { isAvailable = value; } }
    /// <summary>
    /// Версия продукта.
    /// </summary>
    public string ProductVersion { get { return productVersion; } set { productVersion = value; } }

    /// <summary>
    /// Стоимость запуска лицензированного продукта.
    /// </summary>
    public int Cost
    {
      // While unavailable, int.MaxValue marks the launch as not purchasable, so any real plan
      // costs less.
      get
      {
        if (IsAvailable)
          return DotNet4Replacement.Linq.Sum<ISaleOperation>(operations, item => item.Cost);
        else
          return int.MaxValue;
      }
    }

    public ErrCode ErrorCode { get { return errorCode; } set { errorCode = value; } }
    #endregion


    #region Public Methods

    /// <summary>
    /// Разработать план операций, направленных на разрешение ситуации с доступностью или недоступностью запуска продукта на новом оборудовании.
    /// </summary>
    public void DefineOperations()
    {
      if (Sale == null)
        throw new ArgumentNullException("User");
      if (Hardware == null)
        throw new ArgumentNullException("Hardware");

      IsAvailable = false;
      operations.Clear();

      ResultValue<HardwareDescription> loc_added_hardware = null;
      HardwareDescription removed_hardware = null;
      ResultValue<HardwareDescription> loc_available_hardware;

      // Only a computer that is not yet registered on the sale needs a slot; a registered one
      // skips straight to the activation check.
      if (!Sale.HardwareList.Contains(Hardware))
      {
        // When every hardware slot is taken, the oldest machine must be removed before this one
        // can be added; with no removals left the plan stops and IsAvailable stays false.
        if (Sale.HardwareLimit == Sale.HardwareList.Count)
        {
          if (Sale.CountOfAvailableRemovals == 0)
          {
            ErrorCode = ErrCode.CanNotDeleteHardware;
            IsAvailable = false;
            return;
          }
          // Sorting by UsageDate puts the least recently used machine first, and that machine is
          // the one removed. This reorders Sale.HardwareList in place.
          if (Sale.HardwareList.Count > 1)
            Sale.HardwareList.Sort((item1, item2) => item1.UsageDate.CompareTo(item2.UsageDate));
          removed_hardware = Sale.HardwareList[0];
          operations.Add(new RemoveHardwareSaleOperation() { HardwareValue = new ResultValue<HardwareDescription>(removed_hardware) });
        }

        AddHardwareSaleOperation loc_add_hardware_op = new AddHardwareSaleOperation()
        {
          Base64HardwareFile = Hardware.Base64FileContent,
          ComputerName = Environment.MachineName
        };
        operations.Add(loc_add_hardware_op);
        // AddedHardware only receives its value when the add operation runs, so the activation
        // step below holds this same result object rather than a machine record.
        loc_added_hardware = loc_add_hardware_op.AddedHardware;
      }

      // A registered computer is looked up by Id. If it is already active, no operations are
      // planned and the licence is available at zero cost.
      if (loc_added_hardware == null)
      {
        loc_available_hardware = new ResultValue<HardwareDescription>();
        loc_available_hardware.Value = Sale.HardwareList.Find(item => item.Id == Hardware.Id);
        if (loc_available_hardware.Value.IsActivated)
        {
          IsAvailable = true;
          availableHardware = loc_available_hardware;
          return;
        }
      }
      else
        loc_available_hardware = loc_added_hardware;

      List<HardwareDescription> critical_hardware_list = Sale.HardwareList.FindAll(item => item.IsActivated);
      // When the active limit is reached, the active machine with the oldest UsageDate is
      // deactivated to make room for this one.
      if (critical_hardware_list.Count == Sale.ActivatedLimit)
      {
        if (critical_hardware_list.Count > 1)
          critical_hardware_list.Sort((item1, item2) => item1.UsageDate.CompareTo(item2.UsageDate));
        HardwareDescription senior_hardware = critical_hardware_list[0];
        // If that machine is the one already being removed, no separate deactivation is added. For
        // example, with a limit of 2 machines, 1 active, where the oldest is both registered and
        // active, only remove, add and activate are planned.
        if (!object.ReferenceEquals(removed_hardware, senior_hardware))
          operations.Add(new DeactivateHardwareSaleOperation() { HardwareValue = new ResultValue<HardwareDescription>(senior_hardware) });
      }

      operations.Add(new ActivateHardwareSaleOperation() { HardwareValue = loc_available_hardware });
      IsAvailable = true;
      availableHardware = loc_available_hardware;
    }

    /// <summary>
    /// Выполнить операции, направленные на разрешение ситуации с доступностью или недоступностью запуска продукта на новом оборудовании.
    /// </summary>
    /// <returns>Возвращает TRUE, если все операции были успешно выполнены.</returns>
    public bool ExecuteOperations()
    {
      bool result = true;
      ErrorCode = ErrCode.None;
      // Operations run in planned order and stop at the first failure, so later steps never run
      // after a failed earlier one; ErrorCode takes the failing operation's code.
      foreach (ISaleOperation op in operations)
      {
        op.User = User;
        op.Sale = Sale;
        InstInterface.Logger.Write(op.ToString());
        if (op.Do() == false)
        {
          result = false;
          ErrorCode = op.ErrorCode;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Загрузить и вернуть информацию о лицензии пользователя для пары Продажа - Оборудование из внутренней базы данных.
    /// </summary>
    /// <exception cref="ArgumentException">Ошибка, генерируемая в случае отсутствия или неполной информации о лицензии.</exception>
    /// <returns>Возвращает информацию о продаже в случае успешного завершения операции.</returns>
    public InstInterface.License GetLicensesForThisAccessibility()
    {
      ErrCode error;

      // This may only be called after DefineOperations has made the licence available, because the
      // download needs the chosen hardware record.
      if (IsAvailable == false)
        throw new ArgumentException("Проверка доступности не завершена ли не прошла.");
      if (availableHardware.Value == null)
        throw new ArgumentException("Невозможно найти запись о вторичном оборудовании.");
      // When an add operation was planned, availableHardware.Value is set only once
      // ExecuteOperations has run it.
      InstInterface.License result_license = UserAreaFunctions.Instance.DownloadLiscenseFiles(User.Login, User.PasswordHash, ProductVersion, Sale, availableHardware.Value, out error);
      ErrorCode = error;
      return result_license;
    }

    public override string ToString()
    {
      {
        return string.Format("Product Package Name: {0}, Sale Date: {1}, Operations Count: {2}, Hardware Limit: {3}", Sale.ProductPackName, Sale.SaleDate, Sale.HardwareList.Count, Sale.HardwareLimit);
      }
    }
    #endregion


    public SaleHardwareAccessibility()
    {
      operations = new List<ISaleOperation>();
    }
  }
}
