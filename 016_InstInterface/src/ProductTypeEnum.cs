namespace InstInterface
{
    /// <summary>
    /// A Full product needs a licence before it installs; a Demo does not.
    /// </summary>
    public enum ProductTypeEnum
    {
        Full,
        Demo
    }
}
