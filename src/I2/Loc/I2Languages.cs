/*
 * Declares shared localization types: spreadsheet update modes, plural categories and flags, plus
 * interfaces for looking up parameter values, holding language source data and loading assets from
 * bundles by path and type.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    #region Localization
    public enum eSpreadsheetUpdateMode
    {
        None, Replace, Merge, AddNewTerms,
    }
    #endregion

    #region CodeArchitecture
    public interface ILocalizationParamsManager { string GetParameterValue (string Param); }

    public interface ILanguageSource { LanguageSourceData SourceData { get; set; } }

    public interface IResourceManager_Bundles { UnityEngine.Object LoadFromBundle(string path, Type assetType); }
    #endregion

    #region Language Data
    public enum ePluralType { Zero, One, Two, Few, Many, Plural }
    public enum TranslationFlag : byte { Normal=1, AutoTranslated=2 }
    /// <summary>
    /// The values are distinct powers of two, so several flags can be combined with bitwise OR in
    /// one value.
    /// </summary>
    public enum eLanguageDataFlags { DISABLED = 1, KEEP_LOADED = 2, NOT_LOADED = 4 }
    #endregion
}
