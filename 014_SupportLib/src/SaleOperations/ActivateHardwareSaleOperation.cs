namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Activates a computer of the sale; the cheapest step.
    /// </summary>
    public class ActivateHardwareSaleOperation : SaleOperation
    {
        public ResultValue<HardwareDescription> HardwareValue { get; set; }

        public override int Cost
        {
            get { return 1; }
        }

        public override bool Do()
        {
            ErrCode errCode;
            bool result = UserAreaFunctions.Instance.SetHardwareActivateStatus(User.Login, User.PasswordHash, Sale, HardwareValue.Value, true, out errCode);
            ErrorCode = errCode;
            return result;
        }
    }
}
