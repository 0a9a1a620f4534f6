/*
 * Holds shared UI color settings: bracketed hex color tags for label text, plus Color values for
 * button labels and their outlines.
 */
#pragma warning disable 414
using UnityEngine;

public static class Smile
{
    /// <summary>
    /// These are public static fields, not readonly, so any code may change them at runtime for
    /// every later reader.
    /// </summary>
    public static string FONT_COLOR_BLACK = "[#000000]";
    public static string FONT_COLOR_WHITE = "[#FFFFFF]";
    public static string FONT_COLOR_ERROR = "[#800000]";
    public static string FONT_COLOR_UPGRADE_VALUE = "[#EC008C]";
    public static string FONT_COLOR_UPGRADE_DESCRIPTION = "[#333333]";
    public static string FONT_COLOR_HUD_DATA = "[#f99d1c]";

    public static string FONT_COLOR_ENDGAME_BEST = "[#ff0000]";
    public static string FONT_COLOR_ENDGAME_BASE = "[#094c78]";
    public static string FONT_COLOR_ENDGAME_CASH = "[#ffae00]";


    public static string FONT_COLOR_IAP_DATA = "[#f99d1c]";
    public static string FONT_COLOR_IAP_REALVALUE = "[#333333]";

    public static string FONT_COLOR_MISSION_PARAM = "[#FF8000]";

    public static Color BUTTON_LABEL_COLOR = Color.white;
    /// <summary>
    /// Color channels run from 0 to 1, so this outline is a dark red.
    /// </summary>
    public static Color BUTTON_LABEL_BORDERCOLOR = new Color(0.33f, 0.0f, 0.0f);
    public static Color BUTTON_LABEL_BORDERCOLOR_FACEBOOK = new Color(0.0f, 0.0f, 0.2f);
}
