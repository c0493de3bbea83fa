/*
 * Field-only record of names for one PVP theme's symbols, chapter and backgrounds.
 */
using UnityEngine;

public class PVPThemeData
{
    public int id;
    public string symbolName;
    public string chapterName;
    public string inGameBG;
    public string PVPItemBG;
}
