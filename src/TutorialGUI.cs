/// <summary>
/// Shows the text of a level's tutorial (key TUTORIAL_&lt;id&gt;) before the level starts; OK or
/// back closes it.
/// </summary>
public class TutorialGUI : PopupOk
{
	public void Init(int tutId)
	{
		Init(Localization.Localize("TUTORIAL_" + tutId), null);
	}
	
	protected override void Close()
	{
		CGame.popupLayer.CloseTutorialGUI();
	}
}
