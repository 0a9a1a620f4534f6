using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every screen GUI, menus and popups: the show/hide animation of GUI parts and the back
/// key (Android back is KeyCode.Escape).
/// </summary>
public class LayerGUI : MonoBehaviour
{
	const float COMPONENT_ANIM_TIME = 0.15f;
	
	// One press of the back key is handled by one layer only, even when the handler closes its
	// layer and the layer below runs its Update later in the same frame.
	static bool _backHandled = false;
	
	Action _onBack;
	
	/// <summary>
	/// A popup is the top layer while no popup opened after it is still open. GUIMenu overrides
	/// this.
	/// </summary>
	protected virtual bool IsTopLayer()
	{
		return PopupLayer.IsTopPopup(this);
	}
	
	/// <summary>
	/// Replaces the previous back handler, so a layer calls this again when its screen changes.
	/// </summary>
	protected void InitBackButton(Action onBack)
	{
		_onBack = onBack;
	}
	
	protected virtual void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			_backHandled = false;
			return;
		}
		
		if (_onBack != null && !_backHandled && IsTopLayer())
		{
			_backHandled = true;
			_onBack();
		}
	}
	
	/// <summary>
	/// Puts a part in its hidden state (scale 0, inactive) until ComponentAnimation_Show.
	/// </summary>
	public static void ComponentAnimation_Prepare(Transform t)
	{
		t.localScale = Vector3.zero;
		t.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Activates the part, waits the delay, then scales it from 0 to 1.
	/// </summary>
	public static IEnumerator ComponentAnimation_Show(Transform t, float delay = 0f)
	{
		t.localScale = Vector3.zero;
		t.gameObject.SetActive(true);
		
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		
		float time = 0f;
		while (time < COMPONENT_ANIM_TIME)
		{
			if (t == null)
				yield break;
			t.localScale = Vector3.one * (time / COMPONENT_ANIM_TIME);
			yield return null;
			time += Time.deltaTime;
		}
		
		if (t != null)
			t.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Waits the delay, scales the part from its scale to 0, then deactivates it.
	/// </summary>
	public static IEnumerator ComponentAnimation_Hide(Transform t, float delay = 0f)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		
		if (t == null)
			yield break;
		
		Vector3 scale = t.localScale;
		float time = 0f;
		while (time < COMPONENT_ANIM_TIME)
		{
			if (t == null)
				yield break;
			t.localScale = Vector3.Lerp(scale, Vector3.zero, time / COMPONENT_ANIM_TIME);
			yield return null;
			time += Time.deltaTime;
		}
		
		if (t != null)
		{
			t.localScale = Vector3.zero;
			t.gameObject.SetActive(false);
		}
	}
}
