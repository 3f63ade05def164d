/*
 * Pairs a ProxyData object with an AnalizeWay value.
 */
namespace CommonTypes
{
	public class ProxyWay
	{
		public ProxyData Data { get; set; }
		public AnalizeWay Way { get; set; }
	}
}
