/// <summary>
/// In-app products. The member name is the product id in the store.
/// </summary>
public enum eIAP
{
	Cherry_3,
	Cherry_10,
	TimeSlow_3,
	TimeSlow_10,
	Bundle_Pack,
	Premium_Pack,
	No_Ads,
	Full_Life_Pack,
	Episode_Unlock,
	Lives_15_Pack
}
