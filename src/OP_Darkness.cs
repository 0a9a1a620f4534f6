/// <summary>
/// Panel with no controls, so Init registers nothing.
/// </summary>
public class OP_Darkness : ObjectPanel {

	public override void Init()
	{
	}
}
