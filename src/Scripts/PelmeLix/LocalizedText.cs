using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelmeLix;

/// <summary>
/// On a text: shows LanguageManager's word for its key (the key itself where the language has none), again
/// whenever a language is loaded; or a value with its unit's word. A new word fades in. Global, as some
/// callers name it without using PelmeLix.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    [SerializeField] private string str_key;

    private bool isShowingValue;
    private float displayedValue;
    private string str_unitKey;

    private const float crossFadeTime = 0.25f;
    private IEnumerator crossFadeCoroutine;

    /// <summary>True while a new word fades in.</summary>
    public bool isCrossFading { get; private set; }

    public string key
    {
        get { return str_key; }
        set
        {
            str_key = value;
            isShowingValue = false;
            if (SetText(GetWord(str_key)))
                CrossFade();
        }
    }

    #region Mono Behaviour Methods

    private void Awake()
    {
        if (!string.IsNullOrEmpty(str_key))
            SetText(GetWord(str_key));
    }

    private void OnEnable()
    {
        LanguageManager.OnLoadLanguage += OnLoadLanguage;
    }

    private void OnDisable()
    {
        LanguageManager.OnLoadLanguage -= OnLoadLanguage;
        isCrossFading = false;
        crossFadeCoroutine = null;
    }

    #endregion

    /// <summary>Shows the value and the word for the unit key: "5 kg". A unit beginning with a space is no key: it follows the value as it is.</summary>
    public void SetValueWithUnits(float _value, string _unitKey)
    {
        isShowingValue = true;
        displayedValue = _value;
        str_unitKey = _unitKey;
        SetText(GetValueText());
    }

    private string GetValueText()
    {
        if (string.IsNullOrEmpty(str_unitKey))
            return displayedValue.ToString();

        if (str_unitKey.StartsWith(" "))
            return displayedValue + str_unitKey;

        return displayedValue + " " + LanguageManager.GetWord(str_unitKey);
    }

    private void OnLoadLanguage()
    {
        if (LanguageManager.font != null && TryGetComponent(out TMP_Text _tmpText))
            _tmpText.font = LanguageManager.font;

        if (isShowingValue)
            SetText(GetValueText());
        else if (str_key != null)
            SetText(GetWord(str_key));
    }

    private static string GetWord(string _key)
    {
        return _key == null ? string.Empty : LanguageManager.GetWord(_key);
    }

    /// <summary>Puts the words on the text component; true when they changed.</summary>
    private bool SetText(string _text)
    {
        if (TryGetComponent(out TMP_Text _tmpText))
        {
            if (_tmpText.text == _text) return false;
            _tmpText.text = _text;
            return true;
        }

        if (TryGetComponent(out Text _uiText))
        {
            if (_uiText.text == _text) return false;
            _uiText.text = _text;
            return true;
        }

        // The text a scene would have held with it
        GetComponent<TextMeshProUGUI>().text = _text;
        return true;
    }

    private void CrossFade()
    {
        Graphic _graphic;
        if (!isActiveAndEnabled || !TryGetComponent(out _graphic))
            return;

        if (crossFadeCoroutine != null)
            StopCoroutine(crossFadeCoroutine);
        crossFadeCoroutine = CrossFadeCoroutine(_graphic);
        StartCoroutine(crossFadeCoroutine);
    }

    private IEnumerator CrossFadeCoroutine(Graphic _graphic)
    {
        isCrossFading = true;
        _graphic.CrossFadeAlpha(0f, 0f, true);
        _graphic.CrossFadeAlpha(1f, crossFadeTime, false);
        yield return new WaitForSeconds(crossFadeTime);
        isCrossFading = false;
        crossFadeCoroutine = null;
    }
}
