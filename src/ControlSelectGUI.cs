/*
 * Runs a control-selection popup that doubles as a tilt calibration screen. Init hides the HUD's
 * on-screen controls by pushing them 2000 units back in z, fits the two bound objects to the
 * screen edges, wires the buttons and marks the saved control; OnClose later moves the HUD
 * controls forward by the same amount before closing the popup. Each frame Update turns the
 * accelerometer into Physics.gravity for the saved mode and keeps the close button hidden until
 * pac has stayed near the centre for three seconds. Every selection writes UserSaveData.Control
 * and the level drag, then WaitForButtonUpdate redraws the highlight a frame later.
 */
using UnityEngine;
using System.Collections;
using ZenraTra;

public class ControlSelectGUI : GUIPopup
{
	public SpriteText lbl_title;
	public SpriteText lbl_desc;
	public SpriteText lbl_inst;
	public UIButton btn_tilt_floor;
	public UIButton btn_tilt_natural;
	public UIButton btn_tilt_wall;
	public UIButton btn_touch;
	public UIButton btn_touch2;
	public UIButton btn_touch3;
	public UIButton btn_close;
	public SpriteText lbl_tilt_floor;
	public SpriteText lbl_tilt_natural;
	public SpriteText lbl_tilt_wall;
	public SpriteText lbl_touch;
	public SpriteText lbl_touch2;
	public SpriteText lbl_touch3;
	/// <summary>
	/// Moved onto the chosen button by WaitForButtonUpdate, then pushed 2 units along its own z
	/// axis.
	/// </summary>
	public GameObject selector;
	/// <summary>
	/// Its material turns green while pac is within 50 units of its parent's origin and red
	/// otherwise.
	/// </summary>
	public MeshRenderer target;
	public Transform pac;
	/// <summary>
	/// Placed by Init at the left and right screen edges as seen by the GUI camera; only their x is
	/// changed.
	/// </summary>
	public GameObject leftBound;
	public GameObject rightBound;
	public SpriteText lbl_countdown;
	
	/// <summary>
	/// Seconds pac has stayed inside the 50-unit zone without a break; reset to zero the moment it
	/// leaves.
	/// </summary>
	private float calibrationTime;
	/// <summary>
	/// Last computed tilt vector; if the saved control matches none of Update's cases it keeps its
	/// value from the previous frame.
	/// </summary>
	private Vector3 grav;
	/// <summary>
	/// Set by the Select methods; WaitForButtonUpdate dereferences it, so one of them must run
	/// before that coroutine resumes.
	/// </summary>
	private UIButton selectedButton;
	
	/// <summary>
	/// Converts the accelerometer reading into scene gravity every frame so pac can be steered
	/// here, then times how long it stays centred.
	/// </summary>
	protected override void Update(){
		
		// Reads the saved control as an eTiltType by its numeric value; the cases below only apply
		// when the stored number equals one of theirs.
		eTiltType type = (eTiltType)UserSaveData.Control;
		
		Vector3 currGrav = Input.acceleration;
		
		Vector3 default_gravity = Vector3.zero;
		
		switch (type) 
		{
			case eTiltType.Floor:
			
				// A device lying flat, screen up, reads about (0,0,-1), so subtracting it makes
				// that pose zero. Example: a reading of (0.1,0,-0.99) gives (0.2,0,0) after
				// doubling x and y and dropping z.
				default_gravity = new Vector3(0, 0, -1.0f);
			
				grav = currGrav - default_gravity;
				
				grav.x = grav.x * 2;
				grav.y = grav.y * 2;
				grav.z = 0;
			
				break;
			
			case eTiltType.Natural:
			
				// Neutral pose is halfway between upright and flat. y is clamped to ±0.5 before
				// doubling, so it stays in [-1,1]; a reading of (0,-1,0) gives y = clamp(-0.5) * 2
				// = -1.
				default_gravity = new Vector3(0, -0.5f, -0.5f);
			
			
				Vector3 gravityNatural = currGrav - default_gravity;
				
				gravityNatural.x = gravityNatural.x * 2;
				gravityNatural.y = Mathf.Clamp(gravityNatural.y, -0.5f, 0.5f) * 2 * 1;
				gravityNatural.z = 0; 		
			
				grav = gravityNatural;
			
				break;
			
			case eTiltType.Wall:
			
				// Neutral pose is the device held upright. Forward and back tilt come from z
				// instead of y: it is clamped to ±0.5, negated and doubled, so a z of 0.3 gives y
				// = -0.6.
				default_gravity = new Vector3(0, -1.0f, 0);
			
				grav = currGrav - default_gravity;
				
				grav.x = grav.x * 2;
				grav.y = -Mathf.Clamp(grav.z, -0.5f, 0.5f) * 2;
				grav.z = 0;
			
				break;
			
			case eTiltType.Ceil:
			
				// Neutral pose reads (0,0,1), the device face down; both axes are negated as well
				// as doubled.
				default_gravity = new Vector3(0, 0, 1.0f);
			
				grav = currGrav - default_gravity;
				
				grav.x = -grav.x * 2;
				grav.y = -grav.y * 2;
				grav.z = 0;
			
				break;
		}
		
		// The same sensitivity and GravityForce from CGame.gameMode are applied here, so changing
		// either setting changes how pac moves on this screen too.
		Vector3 scaled = grav;
		scaled.x *= CGame.gameMode.sensitivity;
		scaled.y *= CGame.gameMode.sensitivity;
		scaled.z *= CGame.gameMode.sensitivity;
		
		Physics.gravity = new Vector3 (scaled.x,  scaled.y, scaled.z) * CGame.gameMode.GravityForce;
		
		// Calibration passes only while pac stays within 50 units of its parent's origin for three
		// unbroken seconds; leaving resets the timer and hides the close button again.
		if (pac.localPosition.magnitude < 50f) {
			
			calibrationTime += Time.deltaTime;
			
			target.material.color = new Color(0,1,0,1);
			
			if(calibrationTime >= 3f){
				
				if(!btn_close.gameObject.activeSelf){
					btn_close.gameObject.SetActive(true);
				}
				if(lbl_countdown.gameObject.activeSelf){
					lbl_countdown.gameObject.SetActive(false);
				}
			}
			else{
				if(!lbl_countdown.gameObject.activeSelf){
					lbl_countdown.gameObject.SetActive(true);
				}
				// Counts down 3, 2, 1: after the first frame the time is above zero, so 4 - 0.5 =
				// 3.5 truncates to 3, and 4 - 2.5 gives 1.
				lbl_countdown.Text = ((int)(4f - calibrationTime)).ToString();
			};
		} 
		else {
			
			calibrationTime = 0f;
			
			target.material.color = new Color(1,0,0,1);
			
			if(lbl_countdown.gameObject.activeSelf){
				lbl_countdown.gameObject.SetActive(false);
			}
			if(btn_close.gameObject.activeSelf){
				btn_close.gameObject.SetActive(false);
			}
		}
	
	}    
    
    /// <summary>
    /// Run once when the popup opens. It shifts four HUD groups back by 2000 in z, a change OnClose
    /// reverses. InitButtons hides the close button so only calibration can reveal it, and
    /// InitSelectedControl sets selectedButton before any WaitForButtonUpdate resumes.
    /// </summary>
    public void Init() {
		
		Vector3 join =  CGame.gameMode._hud.leftControls.transform.position;
		join.z -= 2000;
		CGame.gameMode._hud.leftControls.transform.position = join;
		join = CGame.gameMode._hud.rightControls.transform.position;
		join.z -= 2000;
		CGame.gameMode._hud.rightControls.transform.position = join;
		join = CGame.gameMode._hud.joy.transform.position;
		join.z -= 2000;
		CGame.gameMode._hud.joy.transform.position = join;
		join = CGame.gameMode._hud.dPad.transform.position;
		join.z -= 2000;
		CGame.gameMode._hud.dPad.transform.position = join;
		
		Vector3 leftPos =  leftBound.transform.position;
		// ScreenToWorldPoint at screen x 0 and at Screen.width gives the world x of the left and
		// right screen edges for any aspect ratio.
		leftPos.x = CGame.Instance.GUICamera.ScreenToWorldPoint(Vector3.zero).x;
		leftBound.transform.position = leftPos;
		Vector3 rightPos = rightBound.transform.position;
		rightPos.x = CGame.Instance.GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
		rightBound.transform.position = rightPos;
		
        InitLabels();
        InitButtons();
        BlackGUIBehind();
        InitSelectedControl();
		
        StartCoroutine(PlayShowAnim());
    }
    
    /// <summary>
    /// Prepares every element, waits 0.2 s, then shows them one at a time, each waiting for the
    /// previous animation; the buttons appear in a different order from the prepare calls. It ends
    /// by reapplying the selection highlight.
    /// </summary>
    private IEnumerator PlayShowAnim()
    {
        LayerGUI.ComponentAnimation_Prepare(lbl_title.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_tilt_floor.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_tilt_natural.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_tilt_wall.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_touch.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_touch2.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_touch3.transform);
        LayerGUI.ComponentAnimation_Prepare(lbl_desc.transform);
        LayerGUI.ComponentAnimation_Prepare(lbl_inst.transform);
        
        yield return new WaitForSeconds(0.2f);
        
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_title.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_desc.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_tilt_floor.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_tilt_wall.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_tilt_natural.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_touch3.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_touch.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_touch2.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_inst.transform));
        
        StartCoroutine(WaitForButtonUpdate());
    }

    /// <summary>
    /// Hides the elements one after another in roughly reverse show order; lbl_desc alone is passed
    /// 0.0f as its extra argument.
    /// </summary>
    private IEnumerator PlayHideAnim()
    {   
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_touch2.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_touch.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_touch3.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_tilt_natural.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_tilt_wall.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_tilt_floor.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_desc.transform, 0.0f));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_title.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_inst.transform));
    }

    private void InitLabels()
    {   
        lbl_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_inst.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_tilt_floor.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_tilt_natural.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_tilt_wall.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_touch.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_touch2.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;	
        lbl_touch3.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        
        lbl_title.SetText(Localization.Localize("CONTROLSELECT_title"));
        lbl_desc.SetText(Localization.Localize("CONTROLSELECT_description"));
        lbl_inst.SetText(Localization.Localize("CONTROLSELECT_instruction"));
        
        lbl_tilt_floor.SetText(Localization.Localize("CONTROL_tilt_floor"));
        lbl_tilt_natural.SetText(Localization.Localize("CONTROL_tilt_natural"));
        lbl_tilt_wall.SetText(Localization.Localize("CONTROL_tilt_wall"));
        lbl_touch.SetText(Localization.Localize("CONTROL_tilt_touch"));
        lbl_touch2.SetText(Localization.Localize("CONTROL_tilt_touch2"));
        lbl_touch3.SetText(Localization.Localize("CONTROL_tilt_touch3"));
    }

    /// <summary>
    /// The close button starts hidden; only Update turns it on, after three seconds of calibration.
    /// </summary>
    private void InitButtons()
    {
        btn_tilt_floor.SetInputDelegate(OnBtn_TiltFloor_Input);
        btn_tilt_natural.SetInputDelegate(OnBtn_TiltNatural_Input);
        btn_tilt_wall.SetInputDelegate(OnBtn_TiltWall_Input);
        btn_touch.SetInputDelegate(OnBtn_Touch_Input);
        btn_touch2.SetInputDelegate(OnBtn_Touch2_Input);
		btn_touch3.SetInputDelegate(OnBtn_Touch3_Input);
        btn_close.SetInputDelegate(OnBtn_Close_Input);

		btn_close.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Marks the saved control on entry. tilt_ceil has no button of its own and is shown as floor
    /// tilt; since SelectTiltFloor saves tilt_floor, opening this popup with ceil saved changes it
    /// to floor.
    /// </summary>
    private void InitSelectedControl()
    {
        switch (UserSaveData.Control) {

		case UserSaveData.eControl.tilt_floor:
		case UserSaveData.eControl.tilt_ceil:
			{
				SelectTiltFloor();
			};
			break;
		case UserSaveData.eControl.tilt_natural:
			{
				SelectTiltNatural();
			}			
			break;
		case UserSaveData.eControl.tilt_wall:
			{
				SelectTiltWall();
			}
			break;
		case UserSaveData.eControl.touch:
			{
				SelectTouch();
			}
			break;
		case UserSaveData.eControl.touch_d:
			{	
				SelectTouch2();
			}
			break;
		case UserSaveData.eControl.touch_j:
			{
				SelectTouch3();
			}
			break;
		}
		
		StartCoroutine(WaitForButtonUpdate());
    }
	
	/// <summary>
	/// Waits one frame, then sets all six option buttons to state 0 and the chosen one to state 1,
	/// moving the selector onto it. Running a frame late lets it overwrite whatever state the input
	/// event leaves on the buttons.
	/// </summary>
	private IEnumerator WaitForButtonUpdate(){

		yield return 0;
		
		btn_tilt_floor.SetState(0);
		btn_tilt_natural.SetState(0);
		btn_tilt_wall.SetState(0);
		btn_touch.SetState(0);
		btn_touch2.SetState(0);
		btn_touch3.SetState(0);

		selectedButton.SetState(1);
		selector.transform.position = selectedButton.transform.position;
		selector.transform.Translate (0, 0, 2.0f);
	}
	
 	/// <summary>
 	/// Every option handler has this shape: TAP or RELEASE selects the option unless the button
 	/// reports release disabled, and any other event still restarts WaitForButtonUpdate so the
 	/// highlight is put back. The early return for a disabled release skips that restart.
 	/// </summary>
 	private void OnBtn_TiltFloor_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTiltFloor ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
	
	/// <summary>
	/// Tilt modes hide all on-screen HUD controls and set moving-element drag to 0 with min/max
	/// drag 2 and 5; the touch modes below use 3, and 2 and 9. Each selection also clears
	/// NeedControlChange.
	/// </summary>
	private void SelectTiltFloor(){
		UserSaveData.Control = UserSaveData.eControl.tilt_floor;
        UserSaveData.NeedControlChange = false;
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons(false);
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (0.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 5.0f);
		}
        selectedButton = btn_tilt_floor;
	}
    
	private void OnBtn_TiltNatural_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTiltNatural ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
    
	private void SelectTiltNatural(){
		UserSaveData.Control = UserSaveData.eControl.tilt_natural;
        UserSaveData.NeedControlChange = false;
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons(false);
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (0.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 5.0f);
		}
        selectedButton = btn_tilt_natural;
	}
	
	private void OnBtn_TiltWall_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTiltWall ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
	
	private void SelectTiltWall(){
		UserSaveData.Control = UserSaveData.eControl.tilt_wall;
        UserSaveData.NeedControlChange = false;
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons(false);
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (0.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 5.0f);
		}
        selectedButton = btn_tilt_wall;
	}
    
	private void OnBtn_Touch_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTouch ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
	
	/// <summary>
	/// Unlike the other options, touch turns the HUD control buttons on; the comparison is always
	/// true here because Control was just set to touch.
	/// </summary>
	private void SelectTouch(){
	    
		UserSaveData.Control = UserSaveData.eControl.touch;
        UserSaveData.NeedControlChange = false;
		
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons((UserSaveData.Control == UserSaveData.eControl.touch));
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (3.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 9.0f);
		}
        selectedButton = btn_touch;
	}
	
	private void OnBtn_Touch2_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTouch2 ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
	
	/// <summary>
	/// touch_d and touch_j keep every HUD control hidden; apart from that they differ from
	/// SelectTouch only in the saved value and selectedButton.
	/// </summary>
	private void SelectTouch2(){
	    
		UserSaveData.Control = UserSaveData.eControl.touch_d;
        UserSaveData.NeedControlChange = false;
		
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons(false);
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (3.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 9.0f);
		}
        selectedButton = btn_touch2;
	}
	
	private void OnBtn_Touch3_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    SelectTouch3 ();
                }
                break;
        }
        
        StartCoroutine(WaitForButtonUpdate());
    }
	
	private void SelectTouch3(){
	    
		UserSaveData.Control = UserSaveData.eControl.touch_j;
        UserSaveData.NeedControlChange = false;
		
		CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
		CGame.gameMode._hud.ShowControlButtons(false);
		CGame.gameMode._hud.ShowJoystick(false);
		if (CGame.gameMode != null)
		{
			CGame.gameMode.Level.SetMovingElementDrag (3.0f);
			CGame.gameMode.Level.SetMinMaxDrag (2.0f, 9.0f);
		}
        selectedButton = btn_touch3;
	}
    
	/// <summary>
	/// Close calls no WaitForButtonUpdate because it is not one of the six option buttons.
	/// </summary>
	private void OnBtn_Close_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    StartCoroutine(OnClose());
                }
                break;
        }
    }
    
    /// <summary>
    /// Marks the popup as seen before anything else, waits 0.1 s, plays the hide sound and
    /// animation, then adds back the 2000 in z taken away in Init before closing.
    /// </summary>
    private IEnumerator OnClose()
    {
		UserSaveData.IsControlSelectShowed = true;
        yield return new WaitForSeconds(0.1f);
        
        SoundManager.PlayHidePopupSound();
        
        yield return StartCoroutine(PlayHideAnim());

		// Mirrors the shift in Init; the two must change together or the HUD controls end up out
		// of place.
		Vector3 join =  CGame.gameMode._hud.leftControls.transform.position;
		join.z += 2000;
		CGame.gameMode._hud.leftControls.transform.position = join;
		join = CGame.gameMode._hud.rightControls.transform.position;
		join.z += 2000;
		CGame.gameMode._hud.rightControls.transform.position = join;
		join = CGame.gameMode._hud.joy.transform.position;
		join.z += 2000;
		CGame.gameMode._hud.joy.transform.position = join;
		join = CGame.gameMode._hud.dPad.transform.position;
		join.z += 2000;
		CGame.gameMode._hud.dPad.transform.position = join;
		
        CGame.popupLayer.CloseControlSelectGUI();
    }
}
