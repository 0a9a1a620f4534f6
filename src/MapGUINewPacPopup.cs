/*
 * Announces the friend character tied to a level's map index. Init resolves the character type,
 * then sets up the label, the full-screen button and the portrait. A coroutine then reveals the
 * panel, portrait and label one after another, and registers the back button only at the end. Both
 * a background tap and back call OnClose, which asks the popup layer to destroy this popup.
 */
using System.Collections;
using UnityEngine;

public class MapGUINewPacPopup : GUIPopup {
  public GameObject go_anim_comp;
  public UIButton btn_black;
  public SpriteText lbl_name;

  public PackedSprite ps_character;

  private MapLevelGUI _mlg;

  private LevelSaveData _levelSaveData;
  private LevelElement.eElementType  _characterType = LevelElement.eElementType.None;

  public void Init(LevelSaveData lsd, MapLevelGUI mlg)
  {
    _levelSaveData = lsd;
    _mlg = mlg;
    _characterType = LevelElement.eElementType.None;

    // Without save data the type stays None, and the portrait is hidden.
    if(_levelSaveData != null)
    {
      _characterType = MapLevel.GetNewCharacterOnLevel(_levelSaveData.mapIndex);
    }

    InitLabels();
    InitButtons();
    InitCharacter();

    StartCoroutine(PlayShowAnim());
  }

  IEnumerator PlayShowAnim()
  {
    // ANIMATE COMPONENTS
    ComponentAnimation_Prepare(go_anim_comp.transform);
    ComponentAnimation_Prepare(ps_character.transform);
    ComponentAnimation_Prepare(lbl_name.transform);

    yield return new WaitForSeconds(0.2f);

    if(go_anim_comp != null)
    {
      // Each show is awaited, so parts appear in order: panel, then sound and portrait, then
      // label.
      yield return StartCoroutine(ComponentAnimation_Show(go_anim_comp.transform, 0.2f));
    }

    SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_NewFriend, 1, true);

    if(ps_character != null)
    {
      yield return StartCoroutine(ComponentAnimation_Show(ps_character.transform, 0.1f));
    }

    if(lbl_name != null)
    {
      yield return StartCoroutine(ComponentAnimation_Show(lbl_name.transform, 0.1f));
    }

    InitBackButton(OnClose);
  }


  private void InitLabels()
  {
    lbl_name.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
    lbl_name.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
    lbl_name.SetText(Localization.Localize("GENERAL_new_friend"));
  }

  private void InitButtons()
  {
    btn_black.SetInputDelegate(OnBtn_Bgr_Input);
  }

  private void InitCharacter()
  {
    if(_characterType != LevelElement.eElementType.None)
    {
      ps_character.gameObject.SetActive(true);

      // Portraits are indexed by offset from Character_Friend_DrataNex, so that type maps to slot
      // 0. The portrait is drawn at 1.2 times texture size.
      Texture2D texture = Storage.Instance.characterPortraits[ (int)(_characterType-LevelElement.eElementType.Character_Friend_DrataNex) ];

      if(texture != null)
      {
        ps_character.SetSize(texture.width*1.2f,texture.height*1.2f);
        ps_character.renderer.material.mainTexture = texture;
        ps_character.SetUVs(new Rect(0f,0f,1f,1f));
      }
      else
      {
        ps_character.gameObject.SetActive(false);
      }
    }
    else
    {
      ps_character.gameObject.SetActive(false);
    }
  }

  void OnDestroy()
  {
  }


  void OnBtn_Bgr_Input(ref POINTER_INFO ptr)
  {
    switch (ptr.evt)
    {
      case POINTER_INFO.INPUT_EVENT.TAP:
      case POINTER_INFO.INPUT_EVENT.RELEASE:
        // Both tap and release are handled, but only when the button allows release.
        if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;
        OnClose();
        break;
    }
  }

  void OnClose()
  {
    SoundManager.PlayButtonTapSound();
    CGame.popupLayer.DestroyMapGUINewPacPopup();
  }
}
