namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Frees a slot of the sale by removing a computer from it. It spends one of the sale's few
    /// removals, so it costs the most.
    /// </summary>
    public class RemoveHardwareSaleOperation : SaleOperation
    {
        public ResultValue<HardwareDescription> HardwareValue { get; set; }

        public override int Cost
        {
            get { return 4; }
        }

        public override bool Do()
        {
            ErrCode errCode;
            bool result = UserAreaFunctions.Instance.RemoveHardware(User.Login, User.PasswordHash, Sale, HardwareValue.Value, out errCode);
            ErrorCode = errCode;
            return result;
        }
    }
}
