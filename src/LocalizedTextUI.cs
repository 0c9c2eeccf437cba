/*
 * Localizes a UI element that may carry a Text, an Image or a Button, using looked-up strings
 * either as the label or as a Resources path to a sprite. It registers in Awake and refreshes in
 * OnEnable. The Cover methods let callers point it at other ids.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedTextUI : LocalizedText
{
    private Text text;
	private Image image;
    private Button button;

    private void Awake()
    { 
		text = GetComponent<Text>();
		image = GetComponent<Image>();
        button = GetComponent<Button>();
        Localization.Instance.Register(languageId,this);
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void CoverButton(string languageId)
    {
        //button必须要存在
        if(!button)
            return;

        string str = Localization.Instance.GetText(languageId);
        Sprite img = Resources.Load<Sprite>(str);

        //langaugeId带有AR为阿拉伯语
        if(languageId.EndsWith("en"))
            languageId = languageId.Substring(0, languageId.Length - 2) + "ar";
        str = Localization.Instance.GetText(languageId);
        Sprite img2 = Resources.Load<Sprite>(str);
        
        //太坑了,SpriteState是结构体！因此不能修改结构体中得某个字段， 只能新建赋值 
        SpriteState spriteState = new SpriteState();
        spriteState.pressedSprite = img2;
        
        button.spriteState =spriteState;
        
    }

    //图文混排,arg0控制个数
    public void CoverText(string languageId, object arg0 = null)
    {
        string str = Localization.Instance.GetText(languageId);
        // arg0 fills the {0} placeholder; with null, the looked-up text is shown as is.
        if(arg0 == null)
            text.text = str;
        else 
            str = string.Format(str,arg0);
        

        text.text = str;
        
    }

    public void CoverImg(string languageId, bool bisSize = true)
    {   
        //image必须要存在
        if(!image)
            return;

        string str = Localization.Instance.GetText(languageId);
        Sprite sp = Resources.Load<Sprite>(str);
        image.sprite = sp;
        
        //若需要自行控制大小,传false
        if(bisSize)
            image.SetNativeSize();
    }

    void OnEnable()
    {
        SetText(Localization.Instance.GetText(languageId));
    }

    public override void SetText(string str)
    {
        if( text )
        {
            text.text = str;
        }

        if(image)
        {
            // The same string used as the label is also treated as a sprite path in Resources, so
            // an id mapped to a path drives the Image.
            Sprite sp = Resources.Load<Sprite>(str);
            image.sprite = sp;
            image.SetNativeSize();
        }
    }

    
}
