// Stand-in for EZ GUI's controls (AutoSpriteControlBase, UIButton, UIRadioBtn, UIStateToggleBtn, UISlider, UITextField); Tap, Slide and Type are stand-in-only and do what a finger does.
using System.Reflection;
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	string textValue = "";
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	bool releaseArmed;

	public string Text
	{
		get { return textValue; }
		set { textValue = value; }
	}

	public string text
	{
		get { return Text; }
		set { Text = value; }
	}

	// True once per tap, on the first TAP or RELEASE that asks, so a handler taking both acts once.
	public bool IsReleaseEnabled
	{
		get
		{
			bool armed = releaseArmed;
			releaseArmed = false;
			return armed;
		}
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	protected virtual bool CanTap()
	{
		return gameObject.activeInHierarchy && enabled && !IsHidden();
	}

	// Stand-in only: a finger pressed and lifted on the control.
	public void Tap()
	{
		if (!CanTap())
			return;
		Pointer(POINTER_INFO.INPUT_EVENT.PRESS);
		// A handler may close the control's screen; a closed control gets no further events.
		if (CanTap())
			Pointer(POINTER_INFO.INPUT_EVENT.TAP);
		if (CanTap())
			Pointer(POINTER_INFO.INPUT_EVENT.RELEASE);
	}

	void Pointer(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		OnInput(ref ptr);
	}

	void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			releaseArmed = true;
			OnTap();
			InvokeMethod();
		}
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
			releaseArmed = false;
	}

	protected virtual void OnTap()
	{
	}

	protected void RaiseValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
	}

	void InvokeMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;
		MethodInfo m = scriptWithMethodToInvoke.GetType().GetMethod(methodToInvoke,
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m != null)
			m.Invoke(scriptWithMethodToInvoke, null);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	CONTROL_STATE state;

	public CONTROL_STATE controlState
	{
		get { return state; }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	protected override bool CanTap()
	{
		return base.CanTap() && state != CONTROL_STATE.DISABLED;
	}
}

public class UIRadioBtn : AutoSpriteControlBase
{
	bool value;

	// Radio buttons under the same parent form one group: setting one turns the others off.
	public bool Value
	{
		get { return value; }
		set
		{
			if (this.value == value)
				return;
			this.value = value;
			if (value && transform.parent != null)
			{
				foreach (Transform sibling in transform.parent)
				{
					UIRadioBtn other = sibling.GetComponent<UIRadioBtn>();
					if (other != null && other != this)
						other.Value = false;
				}
			}
			RaiseValueChanged();
		}
	}

	protected override void OnTap()
	{
		Value = true;
	}
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;

	int stateNum;

	public int StateNum
	{
		get { return stateNum; }
	}

	public void SetToggleState(int s)
	{
		stateNum = s;
		SetState(s);
	}

	protected override void OnTap()
	{
		SetToggleState((stateNum + 1) % stateCount);
		RaiseValueChanged();
	}
}

public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;

	float value;

	public float Value
	{
		get { return value; }
		set { this.value = System.Math.Clamp(value, 0f, 1f); }
	}

	void Start()
	{
		Value = defaultValue;
	}

	// Stand-in only: a finger drags the knob to v (0..1).
	public void Slide(float v)
	{
		if (!CanTap())
			return;
		Value = v;
		RaiseValueChanged();
	}
}

public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	EZValidationDelegate validationDelegate;
	EZKeyboardCommitDelegate commitDelegate;

	public string Content
	{
		get { return Text; }
	}

	public void SetValidationDelegate(EZValidationDelegate del)
	{
		validationDelegate = del;
	}

	public void SetCommitDelegate(EZKeyboardCommitDelegate del)
	{
		commitDelegate = del;
	}

	// Stand-in only: the user types s over the field's text and commits it.
	public void Type(string s)
	{
		if (!CanTap())
			return;
		int insertion = s.Length;
		if (validationDelegate != null)
			s = validationDelegate(this, s, ref insertion);
		Text = s;
		if (commitDelegate != null)
			commitDelegate(this);
	}
}
