/*
 * Shows the stored levels that the current editor password may open, as a scrolling list, and
 * loads the chosen one into the editor. OnEnable wires the button, radio and text-field callbacks,
 * clears the list and asks Storage for every level. OnLevelsLoaded then fills the list by level
 * id. Switching to index mode rebuilds the list by map index and records each map index with its
 * level id in indexes. List clicks and typed entries both set selectedID, which the Load button
 * looks up before starting the delayed load coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using ZenraTra;

public class LoadLevelGUI : MonoBehaviour
{
    public GameObject gettingLevelsLabel;
    public GameObject errorLabel;
    public GameObject loadingLabel;

    public UIScrollList scrollList;
    public UIRadioBtn listItem_prefab;
    /// <summary>
    /// Id of the level that Load will open. OnEnable sets it to -1, so Load finds no match until a
    /// level is chosen, as long as no stored level has that id.
    /// </summary>
    private int selectedID;

    public UIButton btn_Load;
    public UIButton btn_Back;

    public UIRadioBtn btn_IDMode;
    public UIRadioBtn btn_IndexMode;
    public UITextField field_Specify;
    /// <summary>
    /// Maps a map index shown in index mode to its level id. Keys must be unique, because
    /// Dictionary.Add throws on a repeated map index.
    /// </summary>
    private Dictionary<int, int> indexes = new Dictionary<int, int>();

    void OnEnable()
    {
        gettingLevelsLabel.gameObject.SetActive(true);
        errorLabel.gameObject.SetActive(false);
        loadingLabel.SetActive(false);
      
        btn_Load.SetInputDelegate(OnBtn_Load_Input);
        btn_Back.SetInputDelegate(OnBtn_Back_Input);

        btn_IDMode.SetValueChangedDelegate(On_IDMode_Changed);
        btn_IndexMode.SetValueChangedDelegate(On_IndexMode_Changed);
        field_Specify.SetValidationDelegate(OnField_Specify_Validate);
        field_Specify.SetCommitDelegate(OnField_Specify_Commit);

        // Passing true to ClearList drops the old items before the new level data arrives.
        scrollList.ClearList(true);

        selectedID = -1;

        // Storage reports back through OnLevelsLoaded, which fills the list or shows the error
        // label.
        Storage.Instance.LoadAllLevels(OnLevelsLoaded);

        btn_IDMode.Value = true;
    }

    private void FillListWithIDs()
    {
        // Sorts the shared Storage.Instance.levels list in place, so every other reader of that
        // list also sees id order.
        Storage.Instance.levels.Sort((x, y) => x.id.CompareTo(y.id));
        int selectedIndex = 0;
        int i = 0;
        foreach(var data in Storage.Instance.levels)
        {
            // Skips levels whose password differs from the editor's, unless the editor password
            // equals the fixed master string, which lists every level.
            if(data.password != LevelEditorLogic.instance.password && LevelEditorLogic.instance.password != "<master-password>")
                continue;

            UIRadioBtn item = Instantiate(listItem_prefab) as UIRadioBtn;
            item.GetComponentInChildren<SpriteText>().Text = data.id.ToString();
            item.SetValueChangedDelegate(On_Changed);

            // Preselects the level that Load last stored under LAST_LOADED_LEVEL, or id 1 when
            // nothing was stored yet.
            if (data.id == PlayerPrefs.GetInt("LAST_LOADED_LEVEL", 1))
            {
                selectedID = data.id;
                item.Value = true;
                selectedIndex = i;
            }
            else
            {
                item.Value = false;
            }

            scrollList.AddItem(item.gameObject);
            ++i;
        }
        // Scrolls to the preselected row as a fraction of the list: the 5th of 10 shown items
        // gives 4/10 = 0.4.
        scrollList.ScrollListTo((float)selectedIndex / (float)scrollList.Count);
    }

    private void FillListWithIndexes()
    {
        Storage.Instance.levels.Sort((x, y) => x.mapIndex.CompareTo(y.mapIndex));
        int i = 0;
        foreach(var data in Storage.Instance.levels)
        {
            if(data.password != LevelEditorLogic.instance.password && LevelEditorLogic.instance.password != "<master-password>")
                continue;

            // A map index of 0 keeps a level out of index mode entirely, so it cannot be picked
            // there.
            if (data.mapIndex == 0)
                continue;
            
            UIRadioBtn item = Instantiate(listItem_prefab) as UIRadioBtn;
            item.GetComponentInChildren<SpriteText>().Text = data.mapIndex.ToString();
            item.SetValueChangedDelegate(On_Changed);
            indexes.Add(data.mapIndex, data.id);
            // Index mode always preselects the first listed level rather than the last loaded one.
            if (i == 0)
            {
                selectedID = data.id;
                item.Value = true;
            }
            else
            {
                item.Value = false;
            }
            scrollList.AddItem(item.gameObject);
            ++i;
        }
    }

    private void OnLevelsLoaded(bool success)
    {
        // The panel may have been hidden, for example by Back, before Storage answers; then the
        // result is ignored.
        if (!gameObject.activeInHierarchy)
            return;
        
        if (success)
        {
            FillListWithIDs();
            gettingLevelsLabel.SetActive(false);
        }
        else
        {
            gettingLevelsLabel.SetActive(false);
            errorLabel.SetActive(true);
        }
    }

    private string OnField_Specify_Validate(UITextField field, string text, ref int num)
    {
        // Keeps only the digits and turns an empty result into "0", so "a1b2" becomes "12" and "x"
        // becomes "0".
        text = Regex.Replace(text, "[^0-9]", string.Empty);

        if(text == string.Empty)
            text = "0";

        return text;
    }

    private void OnField_Specify_Commit(IKeyFocusable field)
    {
        try
        {
            // In id mode the typed id is accepted only if a level with that id exists and its
            // password passes the same test as the list filter. Otherwise the throw lands in the
            // catch below.
            if (btn_IDMode.Value)
            {
                int id = int.Parse(field.Content);
                bool found = false;
                foreach (var lvl in Storage.Instance.levels)
                {
                    if (lvl.id == id && (LevelEditorLogic.instance.password == "<master-password>" || lvl.password == LevelEditorLogic.instance.password))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                    selectedID = id;
                else throw new Exception();
            }
            else
            {
                // In index mode, an index that is not listed throws KeyNotFoundException. A digit
                // string too large for int makes int.Parse throw. Both end in the catch.
                int id = indexes[int.Parse(field.Content)];
                foreach (var lvl in Storage.Instance.levels)
                {
                   
                    // Rejects the typed index when its level's password differs, unless the master
                    // string is in use.
                    if (lvl.id == id && lvl.password != LevelEditorLogic.instance.password && LevelEditorLogic.instance.password != "<master-password>")
                    {
                        throw new Exception();
                    }
                }    
                selectedID = indexes[int.Parse(field.Content)];
            }

        }
        catch (Exception)
        {
            // On any failure the field shows "N/A" and selectedID keeps its previous value.
            field_Specify.Text = "N/A";
        }
    }

    private void On_Changed(IUIObject uiobj)
    {
        // Reads the number back from the item's label. In index mode that number is a map index,
        // translated to a level id through indexes. The label is then mirrored into the text
        // field.
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            if(btn_IDMode.Value)
                selectedID = int.Parse(btn.GetComponentInChildren<SpriteText>().Text);
            else
                selectedID = indexes[int.Parse(btn.GetComponentInChildren<SpriteText>().Text)];
            
            field_Specify.Text = btn.GetComponentInChildren<SpriteText>().Text;
        }
    }

    private void On_IDMode_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            // The list is cleared first so that a refill does not append duplicate rows.
            scrollList.ClearList(true);
            FillListWithIDs();
        }
    }

    private void On_IndexMode_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            scrollList.ClearList(true);
            // indexes must be emptied before refilling, or Add would throw on the map indexes
            // already present.
            indexes.Clear();
            FillListWithIndexes();
        }
    }

    private void OnBtn_Load_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                // Both TAP and RELEASE reach here; a button whose release is disabled is ignored.
                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                // Loads only if selectedID matches a stored level. Storing it as LAST_LOADED_LEVEL
                // makes the id list preselect it next time.
                foreach (var data in Storage.Instance.levels)
                {
                    if (data.id == selectedID)
                    {
                        PlayerPrefs.SetInt("LAST_LOADED_LEVEL", data.id);
                        StartCoroutine(LoadLevel());
                        break;
                    }
                }

                break;
        }
    }

    private void OnBtn_Back_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                // Back hides this panel and returns to the editor menu without changing any
                // selection.
                gameObject.SetActive(false);
                LevelEditorLogic.instance.levelEditorMenu.gameObject.SetActive(true);

                break;
        }
    }

    IEnumerator LoadLevel()
    {
        loadingLabel.SetActive(true);
        // Keeps the loading label up for one second before LoadLevelForEditing runs with the
        // current selectedID.
        yield return new WaitForSeconds(1f);
        LevelEditorLogic.instance.LoadLevelForEditing(selectedID);
        loadingLabel.SetActive(false);
    }
}
