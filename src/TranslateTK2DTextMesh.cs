/*
 * Sets a tk2d text mesh to the localized text for Key each time the language manager changes
 * language. At Start it picks the first supported language whose English name contains the system
 * language's English name.
 */
using SmartLocalization;
using UnityEngine;

public class TranslateTK2DTextMesh : MonoBehaviour
{
    private tk2dTextMesh _textMesh;
    private LanguageManager _languageManager;

    public string Key;

    private void Awake()
    {
        _textMesh = GetComponent<tk2dTextMesh>();
    }

    private void Start()
    {
        _languageManager = LanguageManager.Instance;
        // The handler is subscribed before any ChangeLanguage call, so the first change already
        // fills in the text.
        _languageManager.OnChangeLanguage += OnLanguageChanged;

        string sysLng = _languageManager.GetSystemLanguageEnglishName();

        foreach (var sci in _languageManager.GetSupportedLanguages())
        {
            if (sci.englishName.Contains(sysLng))
            {
                _languageManager.ChangeLanguage(sci);
                break;
            }

            // Each language that does not match switches to "en-US" before the next one is
            // checked, so "en-US" stays in place when no language matches.
            _languageManager.ChangeLanguage("en-US");
        }
    }

    private void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
        }
    }

    private void OnLanguageChanged(LanguageManager languageManager)
    {
        _textMesh.text = languageManager.GetTextValue(Key);
        // maxChars is set to the text length so the mesh can hold the whole translated string.
        _textMesh.maxChars = _textMesh.text.Length;
    }
}
