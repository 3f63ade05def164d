namespace InstInterface
{
    /// <summary>
    /// A licence file to install with the product.
    /// </summary>
    public interface ILicense
    {
        byte[] Content { get; }
    }
}
