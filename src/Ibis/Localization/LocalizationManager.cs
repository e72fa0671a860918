using UnityEngine;
using System.Collections;
using UnityEngine.Localization.Settings;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using System;

namespace Ibis.Localization
{
    /// <summary>
    /// This makes the script execute before the other scripts in the scene
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class LocalizationManager : MonoBehaviour
    {
        /// <summary>
        /// Both the code and the index are saved; a saved locale is restored only when both are
        /// present.
        /// </summary>
        const string LOCALE_KEY = "currentLocale";
        const string LOCALE_INDEX = "currentLocaleIndex";

        public static LocalizationManager _Instance;

        [SerializeField]
        bool loadAndSaveLocale = true;

        bool loadingLocale = false;

        [Header("Variable Groups")]
        public VariablesGroupAsset gameVariables;
        public VariablesGroupAsset UIVariables;
        public VariablesGroupAsset characterVariables;

        public string currentLocale;
        private int currentLocaleIndex = 0;

        public UnityEvent<string, int> onLocaleChanged;
        
        public static bool IsEnabled => _Instance != null;

        void Awake()
        {

            // Only the duplicate component is destroyed, not its GameObject.
            if (!_Instance)
            {
                _Instance = this;
                Setup();
            }
            else
            {
                Destroy(this);
            }

        }

        void Setup()
        {
            // Starts from the locale the Localization package already selected, so the saved
            // choice only applies when it differs.
            currentLocale = LocalizationSettings.SelectedLocale.Identifier.Code;
            currentLocaleIndex = GetLocaleIndex(currentLocale);

            if (loadAndSaveLocale)
            {
                // Load saved locale
                string loadedLocale = PlayerPrefs.GetString(LOCALE_KEY, string.Empty);
                int loadedLocaleIndex = PlayerPrefs.GetInt(LOCALE_INDEX, -1);
                
                // An empty code or a negative index means nothing was saved; a saved locale equal
                // to the current one needs no reload.
                if (loadedLocale != string.Empty && loadedLocaleIndex >= 0 && loadedLocale != currentLocale)
                {
                    SelectLocale(loadedLocale);
                }
            }
        }

        int GetLocaleIndex(string code)
        {
            for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
            {
                if (LocalizationSettings.AvailableLocales.Locales[i].Identifier.Code == code)
                {
                    return i;
                }
            }

            return -1;
        }

        public void SelectLocale(string locale)
        {
            // Requests made while a switch is running are ignored instead of queued; unknown codes
            // are ignored.
            if (!loadingLocale && LocalizationSettings.AvailableLocales.GetLocale(locale) != null)
            {
                StartCoroutine(ISelectLocale(locale));
            }
        }
        public void SelectLocale(int index)
        {
            // The index is used directly, so a value outside the locale list throws before the
            // null check is reached.
            if (!loadingLocale && LocalizationSettings.AvailableLocales.Locales[index] != null)
            {
                StartCoroutine(ISelectLocale(LocalizationSettings.AvailableLocales.Locales[index].Identifier.Code));
            }
        }

        IEnumerator ISelectLocale(string locale)
        {
            // Don't try to load again if already loading
            loadingLocale = true;

            // Waits for Localization to finish initializing before changing the selected locale.
            yield return LocalizationSettings.InitializationOperation;
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(locale);
            currentLocale = locale;

            currentLocaleIndex = GetLocaleIndex(currentLocale);

            // Listeners receive the code and its position in the available locales, for example
            // "fr" and 1.
            onLocaleChanged?.Invoke(currentLocale, currentLocaleIndex);

            // Save locale selection
            if (loadAndSaveLocale)
            {
                PlayerPrefs.SetString(LOCALE_KEY, locale);
                PlayerPrefs.SetInt(LOCALE_INDEX, currentLocaleIndex);
            }

            // Clearing the flag last lets the next SelectLocale call through only after saving is
            // done.
            loadingLocale = false;
        }
        /// <summary>
        /// Assign a string table reference to a variable value at runtime based on its name.
        /// </summary>
        /// <param name="type">type of variable (game, ui, or character)</param>
        /// <param name="name">name of the variable to be set</param>
        /// <param name="value">the id for the entry inside the string table</param>
        public void SetTableEntry(VariableType type, string name, string value)
        {
            (GetVariableGroup(type)[name] as LocalizedString).TableEntryReference = value;
        }
        /// <summary>
        /// Copies both the table and the entry, so the variable may point to a different table than
        /// before.
        /// </summary>
        public void SetTableEntry(LocalizationStringRef data)
        {
            LocalizedString targetString = GetVariableGroup(data.type)[data.variableName] as LocalizedString;
            targetString.TableReference = data.localizedString.TableReference;
            targetString.TableEntryReference = data.localizedString.TableEntryReference;
        }

        /// <summary>
        /// Change the value of a localizedString variable at runtime,
        /// </summary>
        /// <param name="type">type of variable (game, ui, or character)</param>
        /// <param name="name">name of the variable to be set</param>
        /// <param name="value">the localized string to be assigned</param>
        public void SetVariable(VariableType type, string name, LocalizedString value)
        {
            (GetVariableGroup(type)[name] as LocalizedString).TableReference = value.TableReference;
            (GetVariableGroup(type)[name] as LocalizedString).TableEntryReference = value.TableEntryReference;
        }
        /// <summary>
        /// Get a persistent variable's value as localized string
        /// </summary>
        /// <param name="type">the variable group of the value</param>
        /// <param name="key">the name of the variable</param>
        /// <returns></returns>
        public string GetLocalizedVariable(VariableType type, string key)
        {
            return (GetVariableGroup(type)[key] as LocalizedString).GetLocalizedString();
        }
        /// <summary>
        /// Get the name of a character as a localized string, based on their alias. 
        /// If the alias is 'wolf', the name of the wolf character will be returned
        /// </summary>
        /// <param name="alias">the alias of the character</param>
        /// <returns></returns>
        public string GetLocalizedName(string alias)
        {
            return (characterVariables[alias] as LocalizedString).GetLocalizedString();
        }

        /// <summary>
        /// An unknown type yields null, so callers indexing the result will throw.
        /// </summary>
        private VariablesGroupAsset GetVariableGroup(VariableType type)
        {
            return type switch
            {
                VariableType.Game => gameVariables,
                VariableType.Char => characterVariables,
                VariableType.UI => UIVariables,
                _ => null,
            };
        }
    }

    [Serializable]
    /// <summary>
    /// Wrapper data class for a Localization String Reference
    /// </summary>
    public class LocalizationStringRef
    {
        public string inGameId;
        public string variableName;
        public VariableType type;
        public LocalizedString localizedString;
    }
}
