/// <summary>
/// Tells the player that a gift is waiting; OK or back closes it, and the gift is shown next.
/// </summary>
public class QuavilorGiftPopup : PopupOk
{
	public void Init()
	{
		Init(Localization.Localize("QUAVILORGIFT_text"), null);
	}
	
	protected override void Close()
	{
		CGame.popupLayer.CloseQuavilorGiftPopup();
	}
}
