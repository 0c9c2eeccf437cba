using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class Ads   
{  
    public delegate void AdsFinished(AdsType _type, string argType = null, double argAmount = 0); // 回调   
    public static AdsFinished OnAdsFinished = null;
	          
    public delegate void AdsOver(AdsType _type, string argType = null, double argAmount = 0); // 回调   
    public static AdsOver OnAdsOver = null;
	    
	private static Ads _instance = null;
	private static Ads Instance
	{
		get
        {
			if (_instance == null) {
				_instance = new Ads ();
				_instance.init ();
			}
			return _instance;
		}   
    }   

	public enum AdsType        
    {    
		banner= 0,          
		interstitial = 1,            
		rewardVideo = 2,      
	}			

	/// 请求广告
	/// @type 类型
	public static void RequestAds (AdsType type)        
    {            
		switch (type) {            
		case Ads.AdsType.banner:  
			Ads.Instance.RequestBanner ();           
			break;        
		case Ads.AdsType.interstitial:          
			Ads.Instance.RequestInterstitial ();     
			break;    
		case Ads.AdsType.rewardVideo: 
			Ads.Instance.RequestRewardVideo ();   
			break;            
		default:            
			break;        
		}  
	}	

    /// 显示广告
	/// @type 类型
	public static bool ShowAds (AdsType type)        
    {            
		switch (type) {            
		case Ads.AdsType.banner:       
			return Ads.Instance.RequestBanner ();       
		case Ads.AdsType.interstitial:          
			return Ads.Instance.ShowInterstitial ();          
		case Ads.AdsType.rewardVideo: 
			return Ads.Instance.ShowRewardVideo ();       
		default:            
			break;        
		}

		return false;  
	}	

    /// 滞空广告
	/// @type 类型
	public static void DestoryAds (AdsType type)        
    {            
		switch (type) {            
		case Ads.AdsType.banner:
			if (Ads.Instance.bannerView != null) {
				Ads.Instance.bannerView.Destroy ();
				Ads.Instance.bannerView = null;
			}
			break;        
		case Ads.AdsType.interstitial:
			if (Ads.Instance.interstitial != null) {
				Ads.Instance.interstitial.Destroy ();
				Ads.Instance.interstitial = null;
			}
			break;    
		case Ads.AdsType.rewardVideo: 
			break;            
		default:            
			break;
		}                    
	}	

    private string appIdAndroid = "YOUR_ADMOB_ANDROID_APP_ID";  
    private string appIdIphone = "YOUR_ADMOB_IOS_APP_ID";  
	// 正式广告id
	private string[] adIdAndroid = new string[]   
    {  
		//banner  
		"YOUR_ANDROID_AD_UNIT_ID_1",  
		// 插页 interstitial  
		"YOUR_ANDROID_AD_UNIT_ID_2",  
		// 激励视频  
		"YOUR_ANDROID_AD_UNIT_ID_1",
	};			
	
	private string[] adIdIphone = new string[]        
    {             
		//banner            
		"YOUR_IOS_BANNER_AD_UNIT_ID",            
		// 插页 interstitial          
		"YOUR_IOS_INTERSTITIAL_AD_UNIT_ID",           
		// 激励视频            
		"YOUR_IOS_REWARDED_AD_UNIT_ID",        
	};    
	
	
    private BannerView bannerView;  
    private InterstitialAd interstitial;  
    private RewardBasedVideoAd rewardBasedVideo;  
    private void init()        
    {            
		var AppId = appIdAndroid;  
		#if UNITY_IPHONE  
		AppId = appIdIphone;  
		#endif  
		MobileAds.SetiOSAppPauseOnBackground(true);  
		MobileAds.Initialize(AppId);    
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;
		// 订阅广告事件  
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;	
	}    
	
	/// 请求参数    
	private AdRequest CreateAdRequest()        
    {            
		return new AdRequest.Builder().AddTestDevice("SIMULATOR")
		.AddTestDevice ("0123456789ABCDEF0123456789ABCDEF")        
		.AddKeyword ("game")
		.SetGender (Gender.Male)
		.SetBirthday (new DateTime (1985, 1, 1))
		.TagForChildDirectedTreatment (false)
		.AddExtra ("color_bg", "9B30FF")
		.Build();    
	}    
	
	/// 请求banner    
	private bool RequestBanner()        
    {            
		string adUnitId;  
		#if UNITY_ANDROID  
		adUnitId = adIdAndroid[0];  
		#elif UNITY_IPHONE  
		adUnitId = adIdIphone[0];  
		#else  
		adUnitId = adIdAndroid[0];  
		#endif  
		if (bannerView != null) {          
			bannerView.Destroy();      
		}      
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);     
		// 订阅事件      
		bannerView.OnAdLoaded += this.HandleAdLoaded;      
		bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;     
		bannerView.OnAdOpening += this.HandleAdOpened;      
		bannerView.OnAdClosed += this.HandleAdClosed;      
		bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;       
		
		// Load a banner ad.
		bannerView.LoadAd(CreateAdRequest());   
		return true;  
	}    
	
	
	/// 请求插屏    
	private void RequestInterstitial()        
    {            
		string adUnitId;    
		#if UNITY_ANDROID        
		adUnitId = adIdAndroid[1];        
		#elif UNITY_IPHONE        
		adUnitId = adIdIphone[1];        
		#else        
		adUnitId = adIdAndroid[1];        
		#endif      
		// 防止内存溢出      
		if (interstitial != null) {          
			interstitial.Destroy();      
		}      
		interstitial = new InterstitialAd(adUnitId);        
		// 订阅插屏广告事件      
		interstitial.OnAdLoaded += this.HandleInterstitialLoaded;      
		interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;      
		interstitial.OnAdOpening += this.HandleInterstitialOpened;      
		interstitial.OnAdClosed += this.HandleInterstitialClosed;      
		interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;  

	    interstitial.LoadAd(CreateAdRequest());  
	}    
	/// 显示插屏    
	private bool ShowInterstitial()        
    {            
		if (interstitial != null && interstitial.IsLoaded()) {          
			interstitial.Show();          
			return true;
		}
		return false;  
	}    
	/// 请求激励视频    
	private void RequestRewardVideo()        
    {            
		string adUnitId;        
		#if UNITY_ANDROID        
		adUnitId = adIdAndroid[2];        
		#elif UNITY_IPHONE        
		adUnitId = adIdIphone[2];        
		#else        
		adUnitId = adIdAndroid[2];        
		#endif       
		
		this.rewardBasedVideo.LoadAd(this.CreateAdRequest(), adUnitId);   
		
	}    
	
	/// 显示激励广告    
	private bool ShowRewardVideo()        
    {            
		if (this.rewardBasedVideo.IsLoaded())        
        {         	
			Debug.Log("___成功 1111___");
			rewardBasedVideo.Show();            
			return true;
		}
		Debug.Log("___失败 22222___");		
		return false;  
	}			
#region Ads event    
	//！！！~~ 广告类型 banner    
	private void HandleAdLoaded(object sender, EventArgs args) { }    
	private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) { }    
	private void HandleAdOpened(object sender, EventArgs args) { }    
	// 关闭表示已经看过广告 回调
	private void HandleAdClosed(object sender, EventArgs args)
	{
		OnAdsFinished(AdsType.banner);
	}
	private void HandleAdLeftApplication(object sender, EventArgs args) { }    
	
	//！！！~~ 广告类型 插屏   
	private void HandleInterstitialLoaded(object sender, EventArgs args) { }
	private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) { }    
	private void HandleInterstitialOpened(object sender, EventArgs args) { }    
	// 关闭表示已经看过广告 回调
	private void HandleInterstitialClosed(object sender, EventArgs args)
	{
		OnAdsFinished(AdsType.interstitial);
	}
	private void HandleInterstitialLeftApplication(object sender, EventArgs args) { }    
	
	//！！！~~ 广告类型 激励    
	private void HandleRewardBasedVideoLoaded(object sender, EventArgs args) 
	{ 
		Debug.Log("___激励广告Loaded___");
	}
	private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) 
	{ 
		Debug.Log("___激励广告FailedToLoad___");
	}
	private void HandleRewardBasedVideoOpened(object sender, EventArgs args) 
	{ 
		Debug.Log("___激励广告open___");
	}
	private void HandleRewardBasedVideoStarted(object sender, EventArgs args) 
	{ 
		Debug.Log("___激励广告Start___");
	}
	// 关闭表示已经看过广告 回调
	private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		Debug.Log("___激励广告Closed___");
		OnAdsFinished(AdsType.rewardVideo);
	}
	// 播放成功， 发送奖励
	private void HandleRewardBasedVideoRewarded(object sender, Reward args)  
	{ 
		Debug.Log("___激励广告成功啦 ~~~~啦___");
		
		string type = args.Type;
		double amount = args.Amount;
		
		OnAdsOver(AdsType.rewardVideo, type, amount);
	}
	private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)   
	{ 
		Debug.Log("___激励广告LeftApplication___");
	}   
#endregion
}
