/*
 * Plain data holder pairing a license name and product with raw content bytes.
 */
namespace InstInterface
{
    public class License : ILicense
    {
        public string Name { get; set; }
        public ProductDescription Product { get; set; }
        public byte[] Content { get; set; }
    }
}
