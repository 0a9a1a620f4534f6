using UnityEngine;

/// <summary>
/// Base of the popups that PopupLayer opens: the dim or blocking layer behind the popup and the
/// input flags the popups share.
/// </summary>
public class GUIPopup : LayerGUI
{
	/// <summary>
	/// Set by a tap while the popup is showing, so the popup can skip its waits.
	/// </summary>
	protected bool forceShow = false;
	
	/// <summary>
	/// Cleared by a popup while it handles a tap or animates; PopupLayer gives it back to the pause
	/// popup when options close.
	/// </summary>
	protected internal bool _inputEnabled = true;
	
	/// <summary>
	/// A half-dark full-screen button behind the popup: it dims what is under the popup and takes
	/// the taps meant for it.
	/// </summary>
	protected void BlackGUIBehind()
	{
		AddGUIBehind("black", new Color(0f, 0f, 0f, 0.5f));
	}
	
	/// <summary>
	/// Like BlackGUIBehind, but clear: it only takes the taps meant for what is under the popup.
	/// </summary>
	protected void BlockGUIBehind()
	{
		AddGUIBehind("block", new Color(0f, 0f, 0f, 0f));
	}
	
	void AddGUIBehind(string name, Color color)
	{
		UIButton behind = new GameObject(name).AddComponent<UIButton>();
		behind.transform.parent = transform;
		behind.transform.localPosition = new Vector3(0f, 0f, 10f);
		behind.SetSize(GfxSettings.Instance().GetScreenWidth(), GfxSettings.Instance().GetScreenHeight());
		behind.Color = color;
	}
}
