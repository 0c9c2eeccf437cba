using UnityEngine;
using System.Collections.Generic;


/**
 * 声音管理类
 *
 * */
public class AudioManage : MonoBehaviour
{
    /// <summary>
    /// One source per name. A name already present is replayed on its existing AudioSource rather
    /// than loaded again.
    /// </summary>
    Dictionary<string, AudioSource> audioList = new Dictionary<string, AudioSource>();
    public static AudioManage _instance = null;

    public static AudioManage GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;

    }
	public void Start()
	{
		DontDestroyOnLoad(this.transform);
	}
	/// 播放声音 在resources 中 /Audio/ 路径下; 存为AudioComponent
	
	/// @str 声音名 组件存储以名字存储 一个名字仅可有一个组件
	/// @isLoop 是否循环
    public void Play(string str, bool isLoop = false)
    {
        if(audioList.ContainsKey(str))
        {
            audioList[str].Play();
        }
        else
        {
            // Clips load from Resources/Audio. The source is kept under str, so a name with a
            // subfolder finds it again.
            AudioClip clip = (AudioClip)Resources.Load("Audio/" + str,typeof(AudioClip));
            PlayAudioClip(clip, isLoop, str);
        }
    }
	/// <summary>
	/// 播放语音
	/// </summary>
	
	/// @clip 语音类型
	/// @isLoop 是否循环
	/// @key the name it is stored under; clip.name when null
    public void PlayAudioClip(AudioClip clip,bool isLoop, string key = null)
    {
        if(clip == null)
        {
            return;
        }
        key = key ?? clip.name;
        // A name already stored replays its source, so each name keeps one source.
        if(audioList.ContainsKey(key))
        {
            audioList[key].Play();
            return;
        }
        GameObject go = new GameObject(clip.name);
        go.transform.parent = this.transform;
        AudioSource tempAuClip = go.transform.gameObject.GetComponent<AudioSource>();
        if(tempAuClip == null)
        {
            tempAuClip= go.transform.gameObject.AddComponent<AudioSource>();
        }
        tempAuClip.clip = clip;
        tempAuClip.Play();
        if(isLoop == true)
        {
            tempAuClip.loop = true;
        }
        audioList[key] = tempAuClip;
    }

	/// 停止某个声音的组件
	///
	/// @str 声音名字
    public void Stop(string str)
    {
        if(audioList.ContainsKey(str))
        {
            audioList[str].Stop();
            // Its GameObject goes with it; the next Play of this name loads the clip again and
            // builds a fresh GameObject.
            Destroy(audioList[str].gameObject);
            audioList.Remove(str);
        }
    }
}
