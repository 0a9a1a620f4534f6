// Stand-in for EZ GUI's input types: POINTER_INFO, the control interfaces and the delegates.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		RELEASE_OUTSIDE
	}

	/// <summary>
	/// EZ GUI's POINTER_INFO also carries ray, hit and position fields.
	/// </summary>
	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public interface IUIObject
{
	bool IsReleaseEnabled { get; }
}

public interface IKeyFocusable
{
	string Content { get; }
}

public interface IUIListObject
{
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate string EZValidationDelegate(UITextField field, string text, ref int insertion);

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);
