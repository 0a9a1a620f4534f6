/*
 * Places fruit elements. The checked radio button's index is added to Fruit_Orange to pick the
 * enum value, and mouse-down instantiates that type's prefab when LevelEditorLogic permits. A
 * click selects the block's fruit, and Awake publishes the component through the static instance.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutFruit : LevelEditorMode {
	public static LEM_PutFruit instance;
	
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Fruit_Orange;
		buttons[0].Value = true;
	}
	
	void On_TypeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		if (rb.Value) {
			for (int i=0; i<buttons.Count; i++) {
				if (rb == buttons[i]) {
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode (int index) {
		// Button i maps to Fruit_Orange + i, so the fruit enum values must run contiguously in
		// button order; for example, the third button gives Fruit_Orange + 2.
		currentType = index + (int)LevelElement.eElementType.Fruit_Orange;
	}
	
	public override void Awake () {
		// base.Awake runs first, and only then does instance point at this component for other
		// code to reach.
		base.Awake ();
		instance = this;
	}
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetFruit);
	}

	public override void OnBlockMouseDrag (BlockEditor be){
	
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
}
