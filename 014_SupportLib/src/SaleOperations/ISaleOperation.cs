/*
 * A sale operation for a User, run by Do, exposing Cost and ErrorCode.
 */
using InstGlobal.UserAuth;

namespace SupportLib.SaleOperations
{
    public interface ISaleOperation
    {
        User User { get; set; }

        SaleDescription Sale { get; set; }

        int Cost { get; }

        ErrCode ErrorCode { get; }

        bool Do();
    }
}
