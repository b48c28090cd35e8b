/*
 * Shows one line of a story dialog. It holds the localized text and speaker name for a key, and on
 * Show it tweens two character transforms and their sprite scales between configured start and end
 * values. Start subscribes to the language manager's change event, picks a language and reads the
 * texts. OnLanguageChanged rereads them, and OnDestroy unsubscribes. Show resets positions, stops
 * earlier animators, starts new ones only for active characters whose start and end values differ,
 * then activates the object. Hide only deactivates it.
 */
using System;
using UnityEngine;
using SmartLocalization;
using Assets.Scripts.Animators;

public class DialogController : MonoBehaviour
{
    /// <summary>
    /// Ключ для перевода текста диалога;
    /// </summary>
    public string SmartLocalizationKey;
    /// <summary>
    /// Переведенный текст;
    /// </summary>
    public string TranslatedText;
    /// <summary>
    /// Переведенное имя говорящего;
    /// </summary>
    public string TranslatedCharacterName;
    /// <summary>
    /// Менеджер языков;
    /// </summary>
    private LanguageManager _languageManager;
    /// <summary>
    /// Цвет заливки;
    /// </summary>
    public Color FillColor;
    /// <summary>
    /// Цвет рамки;
    /// </summary>
    public Color FrameColor;
    /// <summary>
    /// Цвет текста бара;
    /// </summary>
    public Color DialogColor;
    /// <summary>
    /// Цвет текста имени;
    /// </summary>
    public Color SpeakerColor;
    /// <summary>
    /// Сторона отображения имени;
    /// </summary>
    public Sides SpeakerSide;
    /// <summary>
    /// Говорящий;
    /// </summary>
    public Characters SpeakerCharacter;
    /// <summary>
    /// Trace;
    /// </summary>
    public Transform Woman;
    /// <summary>
    /// The woman's scale tween drives this sprite's scale, while her move tween drives the Woman
    /// transform.
    /// </summary>
    public tk2dSprite WomanShape;
    public Transform Raven;
    /// <summary>
    /// The raven's scale tween drives this sprite's scale, while its move tween drives the Raven
    /// transform.
    /// </summary>
    public tk2dSprite RavenShape;

    #region AnimationProperties
    [Header("Woman move")]
    /// <summary>
    /// Блок параметров анимации перемещения Trace;
    /// </summary>
    public Vector2 WomanMoveStartValue;
    /// <summary>
    /// Start and end values are local x and y, and every update keeps the transform's current z.
    /// </summary>
    public Vector2 WomanMoveEndValue;
    public float WomanMoveTime;
    public GoEaseType WomanMoveEaseType;
    /// <summary>
    /// When true, Show passes -1 as the loop count together with the loop type below. When false,
    /// the loop type is not used.
    /// </summary>
    public bool WomanMoveIsLooped;
    public GoLoopType WomanMoveLoopType;

    [Header("Woman scale")]
    /// <summary>
    /// Блок параметров анимации масштабирования Trace;
    /// </summary>
    public Vector2 WomanScaleStartValue;
    public Vector2 WomanScaleEndValue;
    public float WomanScaleTime;
    public GoEaseType WomanScaleEaseType;
    public bool WomanScaleIsLooped;
    public GoLoopType WomanScaleLoopType;

    [Header("Raven move")]
    /// <summary>
    /// Блок параметров анимации перемещения Ghoul
    /// </summary>
    public Vector2 RavenMoveStartValue;
    public Vector2 RavenMoveEndValue;
    public float RavenMoveTime;
    public GoEaseType RavenMoveEaseType;
    public bool RavenMoveIsLooped;
    public GoLoopType RavenMoveLoopType;

    [Header("Raven scale")]
    /// <summary>
    /// Блок параметров анимации масштабирования Ghoul;
    /// </summary>
    public Vector2 RavenScaleStartValue;
    public Vector2 RavenScaleEndValue;
    public float RavenScaleTime;
    public GoEaseType RavenScaleEaseType;
    public bool RavenScaleIsLooped;
    public GoLoopType RavenScaleLoopType;

    /// <summary>
    /// Аниматоры;
    /// </summary>
    Vector2ValueAnimator _womanMoveVector2ValueAnimator;
    Vector2ValueAnimator _ravenMoveVector2ValueAnimator;
    Vector2ValueAnimator _womanScaleVector2ValueAnimator;
    Vector2ValueAnimator _ravenScaleVector2ValueAnimator;
    Vector2ValueAnimator _cameraMoveVector2ValueAnimator;
    FloatValueAnimator _cameraZoomFloatValueAnimator;
    #endregion

    /// <summary>
    /// Вызывается при запуске проекта;
    /// </summary>
    void Awake()
    {
        // Only an empty key is replaced, and a null key is kept. The derived key swaps underscores
        // in the object name for dots, so an object named A_B_C reads the key A.B.C.
        if (SmartLocalizationKey == string.Empty)
        {
            SmartLocalizationKey = gameObject.name.Replace("_", ".");
        }
    }

    /// <summary>
    /// Инициализация;
    /// </summary>
    void Start()
    {
        // Start runs after every Awake, so any derived key already exists when the text is first
        // read below.
        _languageManager = LanguageManager.Instance;
        _languageManager.OnChangeLanguage += OnLanguageChanged;
        string systemLanguageName = _languageManager.GetSystemLanguageEnglishName();
        // Picks the first supported language whose English name contains the system language's
        // English name. Each non-matching entry checked before it switches the manager to en-US.
        // With no match the manager ends on en-US, and with a match it ends on that language.
        foreach (var cultureInfo in _languageManager.GetSupportedLanguages())
        {
            if (cultureInfo.englishName.Contains(systemLanguageName))
            {
                _languageManager.ChangeLanguage(cultureInfo);
                break;
            }
            _languageManager.ChangeLanguage("en-US");
        }

        // The text and the speaker name are read here and again on each language change.
        TranslatedText = _languageManager.GetTextValue(SmartLocalizationKey);
        // The speaker key is Story. followed by the enum member name of SpeakerCharacter.
        TranslatedCharacterName = _languageManager.GetTextValue("Story." + SpeakerCharacter.ToString());
    }

    /// <summary>
    /// Вызывается при уничтожении объекта;
    /// </summary>
    void OnDestroy()
    {
        // Unsubscribes only while a language manager instance exists, so destruction does not rely
        // on one being present.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
        }
    }

    /// <summary>
    /// Вызывается при смене языка;
    /// </summary>
    void OnLanguageChanged(LanguageManager languageManager)
    {
        // Reads from the manager passed by the event rather than the cached field, so a later
        // GetTranslatedText returns the new language.
        TranslatedText = languageManager.GetTextValue(SmartLocalizationKey);
        TranslatedCharacterName = languageManager.GetTextValue("Story." + SpeakerCharacter.ToString());
    }

    /// <summary>
    /// Показывает диалог;
    /// </summary>
    public void Show()
    {
        // Characters are snapped to their start positions before any animator runs, so a replayed
        // dialog begins from the same place. A character that is not assigned is skipped.
        if (Woman)
            Woman.localPosition=new Vector3(WomanMoveStartValue.x,WomanMoveStartValue.y,Woman.localPosition.z);
        if (Raven)
            Raven.localPosition=new Vector3(RavenMoveStartValue.x,RavenMoveStartValue.y,Raven.localPosition.z);

        // Earlier tweens are stopped before new ones start, because GetOrAddComponent hands back
        // the same animator components on a replay.
        StopAllAnimators();

        // A move tween starts only for an assigned, self-active character whose start and end
        // differ. Equal values leave the character at the snapped start.
        if (Woman && Woman.gameObject.activeSelf && WomanMoveStartValue!=WomanMoveEndValue)
        {
            _womanMoveVector2ValueAnimator = Woman.GetOrAddComponent<Vector2ValueAnimator>();
            // The handler keeps the transform's current z, so only x and y follow the tween.
            _womanMoveVector2ValueAnimator.Vector2ValueChanged += vector2 => Woman.localPosition=new Vector3(vector2.x,vector2.y,Woman.localPosition.z);
            _womanMoveVector2ValueAnimator.Completed += () => { };
            if (WomanMoveIsLooped)
            {
                // Looped tweens get -1 and the loop type, while the other branch relies on the
                // animator's default arguments.
                _womanMoveVector2ValueAnimator.AnimateValue(WomanMoveStartValue, WomanMoveEndValue, WomanMoveTime,
                    WomanMoveEaseType, -1, WomanMoveLoopType);
            }
            else
            {
                _womanMoveVector2ValueAnimator.AnimateValue(WomanMoveStartValue, WomanMoveEndValue, WomanMoveTime,
                    WomanMoveEaseType);
            }
        }
        // The scale tween needs both the character transform and its sprite, and it checks the
        // character's active flag, not the sprite's.
        if (Woman && WomanShape && Woman.gameObject.activeSelf && WomanScaleStartValue!=WomanScaleEndValue)
        {
            _womanScaleVector2ValueAnimator = WomanShape.GetOrAddComponent<Vector2ValueAnimator>();
            // Writes only x and y of the tk2d sprite scale and keeps its current z.
            _womanScaleVector2ValueAnimator.Vector2ValueChanged += vector2 => WomanShape.scale=new Vector3(vector2.x,vector2.y,WomanShape.scale.z);
            _womanScaleVector2ValueAnimator.Completed += () => { };
            if (WomanScaleIsLooped)
            {
                _womanScaleVector2ValueAnimator.AnimateValue(WomanScaleStartValue, WomanScaleEndValue, WomanScaleTime,
                    WomanScaleEaseType, -1, WomanScaleLoopType);
            }
            else
            {
                _womanScaleVector2ValueAnimator.AnimateValue(WomanScaleStartValue, WomanScaleEndValue, WomanScaleTime,
                    WomanScaleEaseType);
            }
        }

        // The raven's branches follow the same conditions and argument choices as the woman's.
        if (Raven && Raven.gameObject.activeSelf && RavenMoveStartValue!=RavenMoveEndValue)
        {
            _ravenMoveVector2ValueAnimator = Raven.GetOrAddComponent<Vector2ValueAnimator>();
            _ravenMoveVector2ValueAnimator.Vector2ValueChanged += vector2 => Raven.localPosition=new Vector3(vector2.x,vector2.y,Raven.localPosition.z);
            _ravenMoveVector2ValueAnimator.Completed += () => { };
            if (RavenMoveIsLooped)
            {
                _ravenMoveVector2ValueAnimator.AnimateValue(RavenMoveStartValue, RavenMoveEndValue, RavenMoveTime,
                    RavenMoveEaseType, -1, RavenMoveLoopType);
            }
            else
            {
                _ravenMoveVector2ValueAnimator.AnimateValue(RavenMoveStartValue, RavenMoveEndValue, RavenMoveTime,
                    RavenMoveEaseType);
            }
        }
        // As with the woman, the raven's scale tween needs both the transform and its sprite.
        if (Raven && RavenShape && Raven.gameObject.activeSelf && RavenScaleStartValue!=RavenScaleEndValue)
        {
            _ravenScaleVector2ValueAnimator = RavenShape.GetOrAddComponent<Vector2ValueAnimator>();
            _ravenScaleVector2ValueAnimator.Vector2ValueChanged += vector2 => RavenShape.scale=new Vector3(vector2.x,vector2.y,RavenShape.scale.z);
            _ravenScaleVector2ValueAnimator.Completed += () => { };
            if (RavenScaleIsLooped)
            {
                _ravenScaleVector2ValueAnimator.AnimateValue(RavenScaleStartValue, RavenScaleEndValue, RavenScaleTime,
                    RavenScaleEaseType, -1, RavenScaleLoopType);
            }
            else
            {
                _ravenScaleVector2ValueAnimator.AnimateValue(RavenScaleStartValue, RavenScaleEndValue, RavenScaleTime,
                    RavenScaleEaseType);
            }
        }
        // The object is activated last, after all tweens have been started.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Скрывает объект;
    /// </summary>
    public void Hide()
    {
        // Hide does not stop any animator. Only Show, through StopAllAnimators, does.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Получает значение TranslatedText;
    /// </summary>
    /// <returns>Переведенный текст;</returns>
    public string GetTranslatedText()
    {
        // An empty translation is replaced by a marker carrying the key, so a missing Story.Intro
        // text returns "Empty String: Story.Intro".
        return TranslatedText == string.Empty
            ? "Empty String: " + SmartLocalizationKey
            : TranslatedText;
    }

    /// <summary>
    /// Останавливает все аниматоры;
    /// </summary>
    private void StopAllAnimators()
    {
        // Each animator field is stopped only if set. A field never assigned, or whose component
        // was destroyed, fails Unity's object test and is skipped.
        if (_womanMoveVector2ValueAnimator)
        {
            _womanMoveVector2ValueAnimator.Stop();
        }
        if (_ravenMoveVector2ValueAnimator)
        {
            _ravenMoveVector2ValueAnimator.Stop();
        }
        if (_womanScaleVector2ValueAnimator)
        {
            _womanScaleVector2ValueAnimator.Stop();
        }
        if (_ravenScaleVector2ValueAnimator)
        {
            _ravenScaleVector2ValueAnimator.Stop();
        }
        if (_cameraMoveVector2ValueAnimator)
        {
            _cameraMoveVector2ValueAnimator.Stop();
        }
        if (_cameraZoomFloatValueAnimator)
        {
            _cameraZoomFloatValueAnimator.Stop();
        }
    }
}
