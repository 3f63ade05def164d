namespace SupportLib.SaleOperations
{
    /// <summary>
    /// Binds this computer to the sale; AddedHardware then holds the server's record of it.
    /// Taking a free slot costs more than an activation alone.
    /// </summary>
    public class AddHardwareSaleOperation : SaleOperation
    {
        private readonly ResultValue<HardwareDescription> addedHardware = new ResultValue<HardwareDescription>();

        public string Base64HardwareFile { get; set; }

        public string ComputerName { get; set; }

        public ResultValue<HardwareDescription> AddedHardware
        {
            get { return addedHardware; }
        }

        public override int Cost
        {
            get { return 2; }
        }

        public override bool Do()
        {
            ErrCode errCode;
            addedHardware.Value = UserAreaFunctions.Instance.AddHardware(User.Login, User.PasswordHash, Sale, Base64HardwareFile, ComputerName, out errCode);
            ErrorCode = errCode;
            return addedHardware.Value != null;
        }
    }
}
