namespace InstInterface
{
    /// <summary>
    /// What the installer does with a product.
    /// </summary>
    public enum ProductInstructionStatusEnum
    {
        None,
        Install,
        Update,
        Uninstall,
        Disabled,
        NotInstalled
    }
}
