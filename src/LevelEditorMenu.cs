/*
 * Drives the level editor's main menu. Start wires each button to a handler, and each handler acts
 * on TAP or RELEASE only while its button has release enabled. Back hides the menu and clears the
 * editor's isMenu flag, and New swaps this menu for the new-level panel. Load, Save and Duplicate
 * hide the menu and open the shared password popup, registering its submit and cancel callbacks on
 * every press. Saving, TryCo and Exit run as coroutines on the LevelEditorLogic singleton, because
 * this object deactivates itself and Unity stops coroutines running on an inactive object.
 */
using UnityEngine;
using System.Collections;
using ZenraTra;

public class LevelEditorMenu : MonoBehaviour {

	public UIButton btn_Back;

	public UIButton btn_New;
	public UIButton btn_Load;
	public UIButton btn_Save;
	public UIButton btn_Try;
	public UIButton btn_Exit;
	public UIButton btn_Duplicate;
	
	public NewLevelGUI newLevelGui;
	public SavingPopup savingPopup;
	public LoadLevelGUI loadLevelGUI;

	public ValidationErrorPopup validationErrorPopup;
	
	void Start()
	{
		btn_Back.SetInputDelegate (OnBtn_Back_Input);

		btn_New.SetInputDelegate (OnBtn_New_Input);
		btn_Load.SetInputDelegate (OnBtn_Load_Input);
		btn_Save.SetInputDelegate (OnBtn_Save_Input);
		btn_Duplicate.SetInputDelegate (OnBtn_Duplicate_Input);
		btn_Try.SetInputDelegate (OnBtn_Try_Input);
		btn_Exit.SetInputDelegate (OnBtn_Exit_Input);
	}
	
	void OnBtn_Back_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			// The cast gives the button that raised the event, and returning early ignores input
			// while that button has release disabled.
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			// Leaving the menu takes three steps on the singleton: hide inputEater, hide this menu
			// through its levelEditorMenu reference, and clear isMenu.
			LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
			LevelEditorLogic.instance.levelEditorMenu.gameObject.SetActive(false);
			LevelEditorLogic.instance.isMenu = false;
			break;
		}
	}

	void OnBtn_New_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			gameObject.SetActive(false);
			newLevelGui.gameObject.SetActive(true);

			break;
		}
	}
	void OnBtn_Load_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			gameObject.SetActive(false);
			
			LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(true);
			
			// Submit only shows the load panel, and cancel hides the popup and brings this menu
			// back.
			LevelEditorLogic.instance.passwordPopup.SetOnSubmitDelegate(delegate() {
				
				loadLevelGUI.gameObject.SetActive(true);
				
			});
			
			LevelEditorLogic.instance.passwordPopup.SetOnCancelDelegate(delegate() {
				
				LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(false);
				
				gameObject.SetActive(true);
				
			});
			
			break;
			
		}
	}
	void OnBtn_Save_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			gameObject.SetActive(false);

			LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(true);

			// Saving is started on the singleton rather than on this menu, so it keeps running
			// while this menu stays inactive.
			LevelEditorLogic.instance.passwordPopup.SetOnSubmitDelegate(delegate() {

				savingPopup.gameObject.SetActive(true);
				LevelEditorLogic.instance.StartCoroutine(Saving());

			});

			LevelEditorLogic.instance.passwordPopup.SetOnCancelDelegate(delegate() {
				
				LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(false);
				
				gameObject.SetActive(true);
				
			});

			break;
			
		}
	}

	/// <summary>
	/// Waits one frame so the saving popup can be drawn, then sets the level password and
	/// recomputes hasTaskKey. It then exports the level and saves it to the server, passing the
	/// saving popup's OnSaveFinished as the completion callback.
	/// </summary>
	IEnumerator Saving() {

		yield return 0;

		// When the editor password equals this literal, the level keeps its own password and takes
		// the editor's only if its own is empty. Any other editor password replaces the level's
		// password.
		if(LevelEditorLogic.instance.password == "MASTER_PASSWORD_PLACEHOLDER") {
			if(LevelEditorLogic.instance.loadedLevel.password == string.Empty)
				LevelEditorLogic.instance.loadedLevel.password = LevelEditorLogic.instance.password;
		}
		else {
			LevelEditorLogic.instance.loadedLevel.password = LevelEditorLogic.instance.password;
		}

		// The flag is reset to 0 first, so a level with no MissionTaskKey element left is saved as
		// 0. The scan below sets it to 1 when some block holds one.
		LevelEditorLogic.instance.loadedLevel.hasTaskKey = 0;

		foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors) {
			foreach(LevelElement le in be.block.levelElements) {
				if(le.type == LevelElement.eElementType.MissionTaskKey) {
					LevelEditorLogic.instance.loadedLevel.hasTaskKey = 1;
					break;
				}
			}
		}

		LevelEditorLogic.instance.loadedLevel.Export().SaveToServer(savingPopup.OnSaveFinished);
	}

	void OnBtn_Duplicate_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			gameObject.SetActive(false);
			
			// Duplicate differs from Save only in setting the level id to -1 before the same
			// password and Saving flow.
			LevelEditorLogic.instance.loadedLevel.id = -1;
			
			LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(true);
			
			LevelEditorLogic.instance.passwordPopup.SetOnSubmitDelegate(delegate() {
				
				savingPopup.gameObject.SetActive(true);
				LevelEditorLogic.instance.StartCoroutine(Saving());
				
			});
			
			LevelEditorLogic.instance.passwordPopup.SetOnCancelDelegate(delegate() {
				
				LevelEditorLogic.instance.passwordPopup.gameObject.SetActive(false);
				
				gameObject.SetActive(true);
				
			});
			
			break;
			
		}
	}

	void OnBtn_Try_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			LevelEditorLogic.instance.StartCoroutine(TryCo());

			break;
		}
	}

	/// <summary>
	/// Shows the waiting popup and yields one frame so it renders before ValidateLevel runs. A null
	/// result means the level is valid: the exported level goes into CGame.editorTryLevel and the
	/// MainMenu scene loads. Any other string hides the waiting popup and is shown in the
	/// validation error popup.
	/// </summary>
	IEnumerator TryCo() {
		LevelEditorLogic.instance.waitingPopup.SetActive(true);

		yield return 0;

		string validationError = LevelEditorLogic.instance.ValidateLevel();

		if(validationError == null) {
			gameObject.SetActive(false);

			// One more frame passes after the menu is hidden, before the export and the scene
			// load.
			yield return 0;

			CGame.editorTryLevel = LevelEditorLogic.instance.loadedLevel.Export();

			Application.LoadLevel("MainMenu");
			
		}
		else {
			gameObject.SetActive(false);

			LevelEditorLogic.instance.waitingPopup.SetActive(false);

			validationErrorPopup.gameObject.SetActive(true);
			validationErrorPopup.SetErrorMessage(validationError);
		}
	}

	void OnBtn_Exit_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			LevelEditorLogic.instance.StartCoroutine(Exit());

			break;
		}
	}


	/// <summary>
	/// Hides the menu and shows the waiting popup, then waits one frame so the popup is drawn
	/// before MainMenu starts loading.
	/// </summary>
	IEnumerator Exit() {
		gameObject.SetActive(false);

		LevelEditorLogic.instance.waitingPopup.SetActive(true);

		yield return 0;

		Application.LoadLevel("MainMenu");
	}

}
