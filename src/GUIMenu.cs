/*
 * Counts this menu as the top layer only while no popup is open.
 */
using UnityEngine;
using ZenraTra;

public class GUIMenu : LayerGUI
{
	protected override bool IsTopLayer()
	{
		return !PopupLayer.HasOpenedPopup();
	}
}
