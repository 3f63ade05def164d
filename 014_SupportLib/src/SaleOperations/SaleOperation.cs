using InstGlobal.UserAuth;

namespace SupportLib.SaleOperations
{
    /// <summary>
    /// What the sale operations share: the account and sale they work on, and the server's error.
    /// Cost ranks plans against each other: the cheapest is offered first.
    /// </summary>
    public abstract class SaleOperation : ISaleOperation
    {
        public User User { get; set; }

        public SaleDescription Sale { get; set; }

        public abstract int Cost { get; }

        public ErrCode ErrorCode { get; protected set; }

        public abstract bool Do();
    }
}
