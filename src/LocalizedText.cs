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
        // Drops every component sharing this id.
        Localization.Instance.UnRegister(languageId);
    }
}
