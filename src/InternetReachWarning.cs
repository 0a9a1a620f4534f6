/// <summary>
/// Tells the player that this needs the internet; OK or back closes it.
/// </summary>
public class InternetReachWarning : PopupOk
{
	public void Init()
	{
		Init(Localization.Localize("INTERNET_warning_text"), null);
	}
	
	protected override void Close()
	{
		CGame.popupLayer.CloseInternetReachWarning();
	}
}
