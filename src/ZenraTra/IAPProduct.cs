/*
 * Holds one store product: its kind, the price as display text, and the currency code with the
 * decimal amount. All four are fixed at construction.
 */
namespace ZenraTra
{
	public sealed class IAPProduct
	{
		public readonly eIAP kind;
		
		public readonly string formattedPrice;
		
		public readonly string currency;
		
		public readonly decimal price;
		
		public IAPProduct(eIAP kind, string formattedPrice, string currency, decimal price)
		{
			this.kind = kind;
			this.formattedPrice = formattedPrice;
			this.currency = currency;
			this.price = price;
		}
	}
}
