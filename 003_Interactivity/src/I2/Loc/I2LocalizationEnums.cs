/*
 * Defines the kinds of asset a localization term can hold, and the modes for updating terms from a
 * spreadsheet: none, replace, merge or add new terms.
 */
using UnityEngine;

namespace I2.Loc
{
    public enum eTermType
    {
        Text = 0,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        TextMeshPFont,
        Object
    };
    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }
}
