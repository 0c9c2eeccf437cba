using UnityEngine;

public class LocalizedText : MonoBehaviour
{   
    public string languageId;

    /// <summary>
    /// Does nothing by default; subclasses apply the string.
    /// </summary>
    public virtual void SetText(string str)
    { 
    }
    
    //Deregister 
    void OnDestroy()
    {
        // Drops this component only; others sharing the id stay registered.
        Localization.Instance.UnRegister(languageId, this);
    }
}
