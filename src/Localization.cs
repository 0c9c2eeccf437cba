/*
 * Holds a lazily created singleton that loads id-to-text pairs for the current language from an
 * XML resource and pushes them into registered LocalizedText components. Components register by id
 * and get their text at once if it is known. They are refreshed when Language changes. Ids with no
 * entry fall back to showing the id itself. Arabic strings are stored both raw and reshaped with
 * ArabicFixer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using ArabicSupport;

public class Localization
{
    public enum LanguageType 
    { 
        English,
        Chinese,
        Arabic,
    };

	/// <summary>
	/// Each id maps to every component registered under it, so one language switch can retarget
	/// many components that share an id.
	/// </summary>
	private Dictionary<string, List<LocalizedText>> registerMap = new Dictionary<string, List<LocalizedText>>();
	/// <summary>
	/// Per id, Key is the raw attribute text and Value is what gets displayed; the two differ only
	/// for Arabic, where Value is passed through ArabicFixer.
	/// </summary>
	private Dictionary<string, KeyValuePair<string, string>> textMap = new Dictionary<string, KeyValuePair<string, string>>();
    private LanguageType _language;
    /// <summary>
    /// Resource paths per language, filled in Init; ReadConfigFile can only load languages present
    /// here.
    /// </summary>
    private Dictionary<LanguageType, string> lanConfFiles = new Dictionary<LanguageType, string>();

    private static Localization _instance;
    public static Localization Instance
    {
        get
        {
            if (_instance == null)
            {
                // _instance is assigned before Init runs, so the Instance references inside Init
                // return this same object instead of creating another.
                _instance = new Localization();
                _instance.Init();
            }
            return _instance;
        }
    }

    public LanguageType Language
    {
        get 
        {
            return _language;
        }
        set
        {
            // Setting the current language again is a no-op, so the file is not reloaded.
            if(_language == value)
            {
                return;
            }

            _language = value;

            // textMap is rebuilt before the loop below, so components receive the new language's
            // strings.
            ReadConfigFile(_language);

            //更新 当前活跃文本
            foreach(KeyValuePair<string,List<LocalizedText>> map in registerMap)
            {
                foreach(LocalizedText localtext in map.Value)
                {
                    // Only active and enabled components are updated here; disabled ones pick up
                    // the current text in their own OnEnable through GetText.
                    if(localtext.isActiveAndEnabled)
                    {
                        if(textMap.ContainsKey(map.Key))
                        {
                            localtext.SetText(textMap[map.Key].Value);
                        }
                        else
                        {
                            localtext.SetText(map.Key);
                        }
                    }
                }
            }
        }
    }
    //初始化
    void Init()
    {
        //设置初始化语言
        if(Application.systemLanguage == SystemLanguage.Arabic)
        {
            // Only Arabic and Chinese system languages are recognized; any other falls back to
            // English.
            _language = LanguageType.Arabic;
        }
        else if(Application.systemLanguage == SystemLanguage.Chinese)
        {
            _language = LanguageType.Chinese;
        }
        else
        {
            _language = LanguageType.English;
        }

        Instance.lanConfFiles.Add(LanguageType.English,"localization/english");
        Instance.lanConfFiles.Add(LanguageType.Chinese,"localization/chinese");
        Instance.lanConfFiles.Add(LanguageType.Arabic,"localization/arabic");

        //读取配置文件
        ReadConfigFile(_language);
    }

    //阅读配置文件
    void ReadConfigFile(LanguageType lan)
    {
        // A language without a resource path logs an error and leaves textMap untouched, keeping
        // the previous language's texts.
        if(!lanConfFiles.ContainsKey(lan))
        {
            Debug.LogError("Not Find Language File With:" +lan);
            return;
        }

        TextAsset ta = Resources.Load<TextAsset>(lanConfFiles[lan]);
        XmlDocument document = new XmlDocument();
        // The asset must hold XML with a root element named root whose children carry id and text
        // attributes.
        document.LoadXml(ta.text);


        XmlNode xmlNode = document.SelectSingleNode("root");
        XmlNodeList nodeList = xmlNode.ChildNodes;
        XmlElement roleElement = null;
        
        textMap.Clear();

        foreach(XmlNode temp in nodeList)
        {
            roleElement =(XmlElement)temp;
            
            string str = roleElement.GetAttribute("text");
            if(lan == LanguageType.Arabic)
            {
                // Dictionary.Add throws if an id appears twice in one file. Example: id "title"
                // with text "abc" stores ("abc","abc") outside Arabic.
                textMap.Add(roleElement.GetAttribute("id"),new KeyValuePair<string, string>(str,ArabicFixer.Fix(str, true, false)));
            }
            else
            {
                textMap.Add(roleElement.GetAttribute("id"),new KeyValuePair<string, string>(str,str));
            }

        }

        document = null;
        // The strings are already copied into textMap, so the TextAsset can be unloaded.
        Resources.UnloadAsset(ta);
    }

    /// <summary>
    /// Adds the component under the id once; registering the same component again returns early. If
    /// the id has loaded text, the component is set immediately; otherwise it keeps its content
    /// until a language change or its OnEnable.
    /// </summary>
    public void Register(string LanId, LocalizedText localtext)
    {
		if(registerMap.ContainsKey(LanId))
		{
			List<LocalizedText> tempList = registerMap[LanId];

            if(tempList.Contains(localtext) == true)
            {
                return;
            }
            
			tempList.Add(localtext);

            if(textMap.ContainsKey(LanId))
            {
			    localtext.SetText(textMap[LanId].Value);
            }
		}
		else
		{
			List<LocalizedText> tempList = new List<LocalizedText>();
			tempList.Add(localtext);
			registerMap.Add(LanId,tempList);

            if(textMap.ContainsKey(LanId))
            {
                localtext.SetText(textMap[LanId].Value);
            }
		}
	}

    public void UnRegister(string LanId, LocalizedText localtext)
    { 
        // Removes just the caller; other components registered under this id stay.
        if(registerMap.ContainsKey(LanId))
        {
            registerMap[LanId].Remove(localtext);
        }
    }

	/// <summary>
	/// Returns the display form; unknown ids come back unchanged, e.g. GetText("missing") yields
	/// "missing".
	/// </summary>
	public string GetText(string LanId)
	{
		if(textMap.ContainsKey(LanId))
		{
			return textMap[LanId].Value;
		}
		else
		{
			return LanId;
		}

	}

    /// <summary>
    /// Returns the raw text without Arabic reshaping, with the same fallback to the id.
    /// </summary>
    public string GetSrcText(string LanId)
    {
        if(textMap.ContainsKey(LanId))
        {
            return textMap[LanId].Key;
        }
        else
        {
            return LanId;
        }
    }
	
	/// <summary>
	/// Reshapes any string for display only when the current language is Arabic; reading Instance
	/// here also creates the singleton if needed.
	/// </summary>
	public static string LocalizedText(string text)
	{
		if(Instance.Language == LanguageType.Arabic)
		{
			return ArabicFixer.Fix(text, true, false);
		}
		return text;
	}
}
