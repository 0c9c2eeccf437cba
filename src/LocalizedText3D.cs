/*
 * Drives a TextMesh from the localization table: registers in Awake and reloads its text on every
 * enable.
 */
using UnityEngine;

public class LocalizedText3D : LocalizedText
{
    private TextMesh text;

    private void Awake()
    { 
		text = GetComponent<TextMesh>();
        Localization.Instance.Register(languageId,this);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {   
        text.text = Localization.Instance.GetText(languageId);
    }

    public override void SetText(string str)
    {
        text.text = str;
    }
}
