namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Deactivates another computer of the sale to make room for an activation; it stops the
    /// product there, so it costs more than adding a slot.
    /// </summary>
    public class DeactivateHardwareSaleOperation : SaleOperation
    {
        public ResultValue<HardwareDescription> HardwareValue { get; set; }

        public override int Cost
        {
            get { return 3; }
        }

        public override bool Do()
        {
            ErrCode errCode;
            bool result = UserAreaFunctions.Instance.SetHardwareActivateStatus(User.Login, User.PasswordHash, Sale, HardwareValue.Value, false, out errCode);
            ErrorCode = errCode;
            return result;
        }
    }
}
