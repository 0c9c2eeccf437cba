/*
 * Keeps the last awakened instance in a static field for GetInstance and passes ad loading, ad
 * display and screenshot sharing on to Ads and the ShareNative beside it.
 */
using UnityEngine;

//~~~~ 广告与分享入口 ~~~~//
public class GameLogic : MonoBehaviour
{
    public static GameLogic _instance = null;

    public static GameLogic GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public void RequestAds(Ads.AdsType type)
    {
        Ads.RequestAds(type);
    }

    public bool ShowAds(Ads.AdsType type)
    {
        return Ads.ShowAds(type);
    }

	/// 分享截图
	/// @type 分享入口 (3 失败界面)
	/// @text 分享文字, null 为商店链接
    public void ShareLink(int type, string text)
    {
        GetComponent<ShareNative>().ShareScreenshot(text);
    }
}
