namespace SupportLib.SaleOperations
{
    /// <summary>
    /// A slot for a value that one sale operation fills when it runs and a later one reads.
    /// </summary>
    public class ResultValue<T>
    {
        public ResultValue()
        {
        }

        public ResultValue(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
