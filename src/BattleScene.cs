/*
 * Runs one round of a brick-stacking game. Start caches the audio, data and UI singletons, has
 * Data build its terraces, roles and bricks and load its XML, then calls Init, which resets the
 * floor count, score, background and camera and spawns the terrace and the player role. GameStart
 * spends any stored power-ups, starts looping music and schedules the first brick. PlayBrick then
 * either launches a flying item or starts the CreateBrick coroutine. SucceedTouch keeps the score
 * and best score, GameOver zooms out and shows the fail UI, and ReStart destroys what was spawned
 * and runs Init again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//~~~~ 游戏开始体 ~~~~//
public class BattleScene : MonoBehaviour
{       
    /// <summary>
    /// Set in Awake, so GetInstance returns null until this component has woken.
    /// </summary>
    public static BattleScene _instance = null;
    Data _Datainstance;
    UI _UIinstance;
    AudioManage _Audioinstance;
    //!! 绿色诱发 攻击状态， 爆炸体状态 	
    public Player player;
    /// 总层数
    public int nFloors;
    /// 是否防御体状态
    public bool BisDefense;
    ///~~~~ 加速中 //
     /// 超级 状态下 降落要弹跳
    public bool BisSpurt;
    ///下降的 基体 
    public Brick nowBrick;
    /// <summary>
    /// Collects every brick made by CreateBrick or QuickPlayBrick, so ReStart can destroy them all
    /// before the list is cleared.
    /// </summary>
    List<GameObject> golistBricks = new List<GameObject>();

    /// <summary>
    /// The music name picked in GameStart; GameOver passes the same name to AudioManage.Stop to end
    /// that looping source.
    /// </summary>
    string strnowBg;

    //~~~~操作容器 //
    Transform tranBricks;
    Transform uiBeginBg;
    Transform tranRoleRoot;
    Camera cameraMain;
    GameObject goBtnScreen;

    GameObject role;
    GameObject terrace;

    /// <summary>
    /// Holds the current run of bricks that landed within 0.1 on both x and z of the one before.
    /// The first entry is the run's base, and a miss restarts the run with the new brick.
    /// </summary>
    List<Transform> listPerfect = new List<Transform>();

    /// <summary>
    /// Written by GetSpeed and kept between calls until the next refresh.
    /// </summary>
    float mDuration;
    float mSpeed;
    //！！！  分数 规则  ~~~ // 
    int scores;
    Transform oldtranBrick;

    public static BattleScene GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }
	/// <summary>
	/// Data must build its tables here before Init runs, because Init and CreatePlayer read
	/// terraces, roles and listStencil. These speed values override whatever the inspector set.
	/// </summary>
	void Start()
    {
		_Audioinstance = AudioManage.GetInstance ();
		_Datainstance = Data.GetInstance ();
		_UIinstance = UI.GetInstance ();
        _Datainstance.InitTerraces();
        _Datainstance.InitRoles();
        _Datainstance.InitBricks();

        tranBricks = transform.Find("list_brick");
        uiBeginBg = transform.Find("bg");
        tranRoleRoot = transform.Find("role_root");
        cameraMain = GameObject.Find("MainCamera").GetComponent<Camera>();
        goBtnScreen = GameObject.Find("btn_screen");
        slow_speed = 2f;
        slow_show = 3.0f;
        fast_speed = 1.5f;
        fast_show = 2f;

        _Datainstance.LoadXml();

        Init();
    }
    void Update()
    {
        KeyDown();		
	}	
#region View
    /// <summary>
    /// A y of -1 snaps the background back to the origin. Any other y only selects the branch that
    /// tweens the best line down by baseY * val, and y is never used as a position.
    /// </summary>
    void MoveYBeginBg(float y, float duration = 0.5f, float val = 1)
    {
        if(y == -1)
        {
            uiBeginBg.transform.position = new Vector3(0,0,uiBeginBg.transform.position.z);
        }
        else
        {
            _UIinstance.uiBestLine.DOMoveY(_UIinstance.uiBestLine.position.y - _UIinstance.baseY * val, duration);
        }

        SceneBg();
    }
    /// <summary>
    /// Counts how many 27-unit background segments the camera has passed.
    /// </summary>
    int nf = 0;
    /// <summary>
    /// Recycles the background. When the camera height divided by 27, floored, passes nf, the
    /// lowest child moves just above the top one. For example, a camera at y 55 gives 2, so with nf
    /// at 1 one child moves. Only one child moves per call, even if the count jumps by more.
    /// </summary>
    void SceneBg()
    {
        float height = 27.0F;
        int nf2 = Mathf.FloorToInt( Mathf.Abs(this.cameraMain.transform.position.y  / height));
        if(nf2 > nf)
        {
            nf = nf2;

            float y =  uiBeginBg.GetChild(uiBeginBg.childCount -1).position.y;
            Transform tran = uiBeginBg.GetChild(0);
            tran.SetAsLastSibling();
            tran.position = new Vector3(0, y + height, tran.position.z);

        }

    }
    /// <summary>
    /// Background children must be named with integers from 0 to n-1. Int32.Parse throws on other
    /// names, and a gap in the numbers makes dicSce[i] throw. Each child is reordered by its number
    /// and stacked at i * 27.
    /// </summary>
    void InitSceneBg()
    {
        nf = 0;

        float height = 27.0F;
        Dictionary<int, Transform> dicSce = new Dictionary<int, Transform>();
        for (int i = 0; i < this.uiBeginBg.childCount; i++)
        {
            Transform child = uiBeginBg.GetChild(i);
            dicSce.Add(Int32.Parse(child.name), child);
        }

        for (int i = 0; i < dicSce.Count; i++)
        {
            Transform tran = dicSce[i];
            tran.SetSiblingIndex(i);
            tran.position = new Vector3(0, i * height, tran.position.z);
        }
    }
#endregion View

#region Tools
	/// 摄像机移动	
	/// @typ 类型 1向上移动 2 方向镜头
	/// @duration 持续时间
	/// @val 可变值 向上 或 向下 的距离
    public void CameraMove(int typ, float duration, float val = 1)
    {
        // Type 1 raises the camera by val and moves the best line down by the matching amount.
        if (typ == 1)
        {
            cameraMain.transform.DOMoveY(cameraMain.transform.position.y + val, duration);

            MoveYBeginBg(1, duration, val);
        }

        if (typ == 2)
        {
            // The field of view widens with the floor count and is capped at 70. For example, 25
            // floors gives 55 and 50 floors gives 70. nFloors / 2 is integer division, so 7 floors
            // lowers the camera by 3.
            float fv = (30 + nFloors);
            if (fv > 70)
            {
                fv = 70;
            }
            cameraMain.transform.DOMoveY(cameraMain.transform.position.y - nFloors / 2, duration);
            cameraMain.DOFieldOfView(fv, duration);
        }
    }


	/// 加分逻辑
	/// @tran 每次转换位置的物体
	/// @bisPer 直接注明 是不是 perfect
    public void SucceedTouch(Transform tran, bool bisPer = false)
    {
        // The first touch only seeds the perfect run. nScores is then set to 1, so each touch adds
        // exactly one point and one UI coin whatever AddScores returned. AddScores still runs for
        // its effect, its player coins and its upkeep of the run.
        int nScores = 0;
        if (listPerfect.Count == 0)
        {
            listPerfect.Add(tran);
            nScores = 1;
        }
        else
        {
            nScores = AddScores(tran, bisPer);
        }
		nScores = 1;
        scores = scores + nScores;
        _UIinstance.UpdateTyp("scores", scores);
        
        _UIinstance.UpdateTyp("coin", nScores);
        // The stored best is overwritten as soon as the running score passes it, not only at game
        // over.
        int best = _Datainstance.DataPlayerGet("best");
        if (this.scores > best)
        {
            _Datainstance.DataPlayerSet("best", this.scores);
        }
    }

	/// 分数计算
	/// @newTran 当前的位置
	/// @bisPer 
    int AddScores(Transform newTran, bool bisPer = false)
    {

        // A perfect landing lengthens the run and returns tier i, the first i whose sum 1+…+i
        // reaches the run length minus one. Runs of 2, 3, 4 and 5 give i = 1, 2, 2 and 3. A miss
        // on x or z resets the run and returns 1.
        int res = 0;
        Transform oldtran = listPerfect[listPerfect.Count - 1];

        if (Mathf.Abs(oldtran.position.x - newTran.position.x) <= 0.1)
        {
            if (Mathf.Abs(oldtran.position.z - newTran.position.z) <= 0.1)
            {

                PerfeceEffect(newTran);
                if (!bisPer)
                {
                    // Passing bisPer skips the two player coins, but the UI coin below is still
                    // added.
                    this.player.AddCoinCount(2);
                }
                _UIinstance.UpdateTyp("coin", 1);

                listPerfect.Add(newTran);

                int nextRoll = 0;
                for (int i = 1; i < 999; i++)
                {
                    nextRoll += i;
                    if (listPerfect.Count - 1 <= nextRoll) // 填满下一个阶段
                    {
                        res = i;
                        break;
                    }

                }
            }
            else
            {
                listPerfect.Clear();
                listPerfect.Add(newTran);
                res = 1;
            }
        }
        else
        {
            listPerfect.Clear();
            listPerfect.Add(newTran);
            res = 1;
        }
        return res;
    }	
	
	/// 击中 perfect			
	/// @brick 提示特效
    void PerfeceEffect(Transform brick)
    {
        // The brick needs a child named pic_perfect, or Find returns null and the next line
        // throws.
        Transform tranEff = brick.Find("pic_perfect");
        tranEff.gameObject.SetActive(true);

        Vector3 newE = new Vector3(33.5f, 30, 0);
        tranEff.DOScale(newE, 0.5f).OnComplete(() =>
        {
            tranEff.gameObject.SetActive(false);
        });
    }
	
	
#endregion Tools
#region GameInit


    void Init()
    {
        nFloors = 0;
        scores = 0;
        listPerfect.Clear();


        InitSceneBg();
		

		terrace = _Datainstance.GetTerraces ("terrace01", this.transform);
        terrace.name = "terrace01";
        terrace.transform.position = new Vector3(0, 1.5f, 0);


        // Gives rolelist a default of "0" when nothing is stored.
        string rolelist = Data.GetInstance().DataPlayerGetStr("rolelist");
        if (rolelist == string.Empty || rolelist == null)
        {
            Data.GetInstance().DataPlayerSet("rolelist", "0");
        }

		CreatePlayer();

        cameraMain.fieldOfView = 40;
        cameraMain.transform.position = new Vector3(0, 4, 30f);

        bisBegin = false;

    }
	
	/// 创建玩家 在跟节点 tranRoleRoot 下，便于销毁
	/// 
	public void CreatePlayer()
	{
		// Destroys the previous role's shield object and then the role itself before building the
		// new one.
		if (this.role != null) 
		{
            Destroy(this.role.GetComponent<Player>().goDefense);
            this.role.GetComponent<Player>().goDefense = null;
			Destroy (this.role);
            this.role = null;
        }

		/// 根据玩家选择的 id列表内容 默认第一个玩家； 
		//! 根据 name 存储加载创建玩家

        int roleid = this._Datainstance.DataPlayerGet("roleid");
        // The stored roleid must be a valid index into listStencil; that entry's name selects the
        // role prefab.
        string rolelist = _Datainstance.listStencil[roleid].name;

        role = _Datainstance.GetRoles(rolelist, this.transform);
		role.name = rolelist;
		role.transform.parent = this.tranRoleRoot;
		role.transform.position = Vector3.zero;
        this.player = role.GetComponent<Player>(); //! 赋值 player
    }

	
	/// 游戏开始
	public float slow_speed;
    public float slow_show;
    public float fast_speed;
    public float fast_show;
    /// <summary>
    /// Each stored power-up, num_3 for defense and num_2 for spurt, turns its mode on for this
    /// round and spends one unit.
    /// </summary>
    public void GameStart()
    {
        this.BisDefense = false;
        this.BisSpurt = false;
        int nDefense = Data.GetInstance().DataPlayerGet("num_3");
        if (nDefense > 0)
        {
            this.BisDefense = true;
            Data.GetInstance().DataAddPlayer("num_3", -1);
        }
        int nSpurt = Data.GetInstance().DataPlayerGet("num_2");
        if (nSpurt > 0)
        {
            this.BisSpurt = true;
            Data.GetInstance().DataAddPlayer("num_2", -1);
        }
		Debug.Log ("~~~ndefense~~" + nDefense + "____nspurt___" + nSpurt);
        //!! 背景声音播放
		string[] strlistBg = new string[]{"music_bg02", "music_bg03", "music_bg04"};
		// The integer Range excludes its maximum, so one of the three tracks is picked.
		int ra = UnityEngine.Random.Range(0 , strlistBg.Length);
		strnowBg = strlistBg[ra];
		this._Audioinstance.Play(this.strnowBg, true);

        float duration = 1f;
        this.cameraMain.DOFieldOfView(35, duration);
		this.cameraMain.transform.DOMove (new Vector3 (0, 4, 30), duration);

        _UIinstance.UIBattle();


		// The shield icon (listStencil[3]) flies from (-3, 6) to the player. On arrival, the
		// shield effect appears and the defense is applied. The one-second DOScaleY tween on this
		// object serves as a timer whose completion destroys the effect.
		if(this.BisDefense)
		{
			string p = _Datainstance.listStencil[3].pic;
			Sprite s = Resources.Load<Sprite> ("Images/UI/pic_item/" + p);
			GameObject go = new GameObject();
			go.transform.parent = this.transform;
			go.name = p;
			go.transform.position = new Vector3(-3, 6,0);
			go.transform.localScale = Vector3.one * 1.5f;
			go.AddComponent<SpriteRenderer>().sprite = s;

			go.transform.DOMove(this.player.transform.position, 0.5f).OnComplete(()=>{ 
				GameObject eff = this.player.LoadFx ("fx_get_shield", this.transform, new Vector3 (0, 2, 0));
                eff.transform.localScale = Vector3.one * 2;
				this.transform.DOScaleY(1, 1).OnComplete (() => {
					Destroy (eff);			
				});
				Destroy(go);
				this.player.SetDefense();
			});
		}


		// The spurt icon (listStencil[2]) arrives after 0.7 s, and DelaySetSpurt fires 0.5 s
		// later. This branch does not schedule PlayBrick; without spurt, the first brick is
		// scheduled after one second.
		if (this.BisSpurt)
		{
            this.player.BisJump = false;
            string p = _Datainstance.listStencil[2].pic;
			Sprite s = Resources.Load<Sprite> ("Images/UI/pic_item/" + p);
			GameObject go = new GameObject();
			go.transform.parent = this.transform;
			go.name = p;
			go.transform.position = new Vector3(3, 6,0);
			go.transform.localScale = Vector3.one  * 1.5f;
			go.AddComponent<SpriteRenderer>().sprite = s;

			go.transform.DOMove(this.player.transform.position, 0.7f).OnComplete(()=>{ 
				GameObject eff = this.player.LoadFx ("fx_get_trail", this.transform, new Vector3 (0, 2, 0));
                eff.transform.localScale = Vector3.one * 2;
                this.transform.DOScaleY(1, 1).OnComplete (() => {
					Destroy (eff);			
				});
				UnityEngine.Object.Destroy(go);
                Invoke("DelaySetSpurt", 0.5f);
			});
		}   
        else
        {
            Invoke("DelayPlayBrick", 1.0f);
        }
		

    }
    void DelayPlayBrick()
    {
        PlayBrick();
    }
    void DelaySetSpurt()
    {
        this.player.SetSpurt(0);
    }


	/// <summary>
	/// 加载速度			
    ///只存在情况 速度 开始速度 
	/// </summary>
    void GetSpeed()
    {
        //~~速度不变的 在 speed total 属性里~~//
        if (this.nFloors % 5 == 1)
        {
			
			// Floors 1, 6, 11 and so on draw a fresh random pace: either slow (show 3, speed 2) or
			// fast (show 2, speed 1.5).
			float duration, speed;
			int ra = UnityEngine.Random.Range(0 , 2);
			if(ra == 0)
			{
				duration = this.slow_show;
				speed = this.slow_speed;
			}
			else 
			{
				duration = this.fast_show;
                speed = this.fast_speed;
			}
			mDuration = duration;
			mSpeed = speed;
        }

		// Up to floor 10, the speed is forced to slow_speed, but a fast duration drawn above
		// stays.
		if (this.nFloors <= 10)
        {
			mSpeed = this.slow_speed;
		}
    }
    /// <summary>
    /// Unlike CreateBrick, this runs at once, always adds a floor, passes mode 1 with a fixed speed
    /// of 1.8, and leaves nowBrick unchanged.
    /// </summary>
    public Transform QuickPlayBrick()
    {
        nFloors++;

        GameObject go = _Datainstance.GetBrick(tranBricks);
        int dir = UnityEngine.Random.Range(0, 2);
        GetSpeed();
        go.GetComponent<Brick>().Init(dir, nFloors, mDuration, 1, 1.8f);
        golistBricks.Add(go);

        return go.transform;

    }

    //！！bisBegin  是否开始了游戏， 按下开始的时候， 此状态为真
    //！！ nFloors 为当前发射数 
    public bool bisBegin;
	
	/// <summary>
	/// Handle to the pending CreateBrick, so PlayBrick and ReStart can stop it.
	/// </summary>
	public Coroutine play;
    public void PlayBrick(bool bisRestart = false)
    {
        // Stopping the earlier coroutine keeps a second brick from spawning.
        if(this.play != null)
        {
            this.StopCoroutine(play);
            play = null;
        }

        // One draw in 30 (value 10) sends a flying item instead of a brick. The item's tween then
        // calls PlayBrick again, so the next brick comes after 3.5 s.
        int ra = UnityEngine.Random.Range(0, 30);
        if (ra == 10)
        {
            this.AddItems();
            return;
        }
        play = StartCoroutine( CreateBrick(bisRestart));
    }
    void AddItems()
    {
        // The integer Range yields 2 or 3. A defense item (3) becomes a spurt item (2) while
        // defense is already active.
        int ra = UnityEngine.Random.Range(2, 4);
        if (ra == 3 && this.BisDefense)
        {
            ra = 2;
        }
        string p = _Datainstance.listStencil[ra].pic;
        Sprite s = Resources.Load<Sprite>("Images/UI/pic_item/" + p);
        GameObject go = new GameObject();
        Debug.Log("_____id___" + ra + "~~_name~~" + p );
        go.transform.parent = this.transform;
        go.name = p;
        // The Item tag, box collider and kinematic Rigidbody let physics contacts pick the item
        // out while it is tweened from x -7 to x 7.
        go.tag = "Item";
        go.transform.position = new Vector3(-7, nFloors + 3.5f, 0f);
        go.transform.localScale = Vector3.one * 1.5f;
        go.AddComponent<SpriteRenderer>().sprite = s;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.8f;
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.transform.DOMoveX(7, 3.5f).OnComplete(() =>
        {
            Destroy(go);
            PlayBrick();
        });

    }
    /// <summary>
    /// Waits 0.5 s before spawning. A restart call reuses the current floor number instead of
    /// adding one. The spawned brick becomes nowBrick.
    /// </summary>
    IEnumerator CreateBrick(bool bisRestart)
    {
		yield return new WaitForSeconds (0.5f);
        if (!bisRestart)
        {
            nFloors++;
        }
        GameObject go = _Datainstance.GetBrick(tranBricks);
		int dir = UnityEngine.Random.Range(0, 2);
        GetSpeed();
        nowBrick = go.GetComponent<Brick>();
        nowBrick.Init(dir, nFloors, mDuration, 0, mSpeed);
        golistBricks.Add(go);
	}

    //！！~~ 失败
    public void GameOver()
    {
        // Clearing bisBegin marks the round as over before the camera zooms out.
        bisBegin = false;
        Debug.Log("___GameOver___");
        // 摄像头 移动  背景：音乐声音关闭~~！！~~
        CameraMove(2, 1f);
        _Audioinstance.Stop(strnowBg);
        Invoke("DelayShow", 1.0f);
	}
    /// <summary>
    /// Shows the fail UI and stops every coroutine on this component, including a pending
    /// CreateBrick.
    /// </summary>
    void DelayShow()
    {
        _UIinstance.UIFail();
		this.StopAllCoroutines ();
    }

    /// <summary>
    /// The terrace, role and bricks are destroyed and the pending brick coroutine is stopped before
    /// Init rebuilds the scene. MoveYBeginBg(-1) returns the background to the origin.
    /// </summary>
    public void ReStart()        
    {
        Destroy(terrace);
        Destroy(this.role);
        foreach (var item in golistBricks)
        {
            Destroy(item);
        }

        if (this.play != null) 
        {
            StopCoroutine(play);
            play = null;
        }
        golistBricks.Clear();

        MoveYBeginBg(-1);

        _UIinstance.UpdateTyp("scores", 0);
        Init();
    }
#endregion GameInit

#region  KeyEvent
    /// <summary>
    /// 监测按键
    /// </summary>
    void KeyDown()
    {
        // Keyboard shortcuts checked every frame, whether or not a round has begun: A plays
        // animation 2, D sets defense, Q starts a spurt and E launches an item.
        if (Input.GetKeyDown(KeyCode.A))
        {
            Debug.Log("按下了a");
            player.PlayerAnim(2);
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            Debug.Log("按下了D");
            player.SetDefense();
        }
		
		if (Input.GetKeyDown(KeyCode.Q))
		{
            Debug.Log("按下了Q");
            player.SetSpurt( 0);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            this.AddItems();
        }
    }
#endregion
}
