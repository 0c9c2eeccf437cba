/*
 * Runs the player piece in a stacking-jump game. A tap or click starts a DOTween jump that rises
 * and then falls, and collisions with bricks, the terrace and item pickups decide what happens
 * next. BisJump is the gate between Jump, JumpEnd and OnCollisionEnter: Jump clears it, and only
 * JumpEnd or a terrace hit sets it again. Picking up a stencil with id 2 leads through SetSpurt to
 * Spurt, which launches the player upward and runs LoopJump to place ten bricks through
 * BattleScene before PlayLoopEff pays coins for them. Die spends the shield when BattleScene
 * reports one; otherwise it ends the game and knocks the body over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening; 
using Firebase.Analytics;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Backs BisJump: true while a new jump may start.
    /// </summary>
    private bool _bisJump;
    private bool _bisHurt;
    private Rigidbody _rigidbody;
    private bool _bidDead;
    /// <summary>
    /// tweenJump holds whichever leg of the current jump is running, first the rise and then the
    /// fall, so collisions and pickups can kill it mid-air; tweenRotate holds the death spin.
    /// </summary>
    private Tween tweenJump, tweenRotate;

    private GameObject fx_coin;
    private GameObject fx_jump_01, fx_jump_02;
    /// <summary>
    /// May be assigned in the inspector; Start only creates a shield when this is empty.
    /// </summary>
    public GameObject goDefense;//防护罩
    private GameObject goSpurt;//冲刺
    public bool BisHurt
    {
        set
        {
            _bisHurt = value;
        }
        get
        {
            return _bisHurt;
        }
    }
    public bool BisJump
    {
        set
        {
            _bisJump = value;
        }
        get
        {
            return _bisJump;
        }
    }
    public bool BisDead
    {
        set
        {
            _bidDead = value;
        }
        get
        {
            return _bidDead;
        }
    }
    /// <summary>
    /// Start overwrites these four values, so values set in the inspector do not survive into play.
    /// </summary>
    public float up_distance;//上跳距离
    public float up_time;//上跳时间
    public float down_distance;//下坠距离
    public float down_time;//下坠时间
    private BattleScene _Battleinstance;
    /// <summary>
    /// Game time of the last idle eye-animation roll in Update.
    /// </summary>
    float oldTime;
    void Start()
    {
        oldTime = 0;
        BisJump = true;
        BisHurt = false;
        BisDead = false;

        up_distance = 2f;
        up_time = 0.5f;
        down_distance = 2.4f;
        down_time = 0.5f;
        fx_coin = LoadFx("fx_coin", transform, Vector3.zero);
        fx_coin.SetActive(false);

        fx_jump_01 = LoadFx("fx_jump_01", transform, Vector3.zero);
        fx_jump_01.SetActive(false);

        fx_jump_02 = LoadFx("fx_jump_02", transform, new Vector3(0, 0, 1));
        fx_jump_02.SetActive(false);

        // The shield is parented to the player's parent rather than the player, so the player's
        // scale and rotation tweens do not reach it; Follow is given the same offset used for its
        // local position.
        if (goDefense == null)
        {
            goDefense = LoadFx("fx_shield_01", transform.parent, new Vector3(0, 0.65f,1));
            goDefense.AddComponent<Follow>().Init(transform, new Vector3(0,0.65f,1));
            goDefense.SetActive(false);
        }
        
        goSpurt = LoadFx("fx_trail_01", transform, Vector3.zero);
        goSpurt.SetActive(false);

        _rigidbody = transform.GetComponent<Rigidbody>();
        // Locks the body to its plane and allows rotation only about Z; Die removes all of these
        // constraints.
        _rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        _Battleinstance = BattleScene.GetInstance();

    }
    /// <summary>
    /// Loads the prefab from Resources under Effects/&lt;name&gt;, instantiates it, parents it to
    /// father and places it at pos in father's local space.
    /// </summary>
    public GameObject LoadFx(string name, Transform father, Vector3 pos)
    {
        string strName = "Effects/" + name;
        GameObject prefab = Resources.Load<GameObject>(strName);
        GameObject go = Instantiate(prefab);
        go.transform.parent = father;
        go.transform.localPosition = pos;
        return go;
    }
    public void AddCoinCount(int val)
    {
        // A zero-length tween snaps the popup back to scale 1, because the previous popup ended at
        // 1.3.
        fx_coin.transform.DOScale(Vector3.one, 0);
        fx_coin.gameObject.SetActive(true);
        fx_coin.transform.Find("num_coin").GetComponent<TextMesh>().text = "+" + val;
        // Grows the popup to 1.3 times over 0.3 s and then hides it; for val 19 the text reads
        // "+19".
        fx_coin.transform.DOScale(Vector3.one * 1.3f, 0.3f).OnComplete(() =>
        {
         
            fx_coin.gameObject.SetActive(false);
        });
    }
    void Update()
    {
        // Every 2 s there is a one-in-three chance of the eye animation. This runs before the
        // bisBegin check, so it also plays before the game starts.
        if (Time.time - oldTime > 2)
        {
            oldTime = Time.time;
            int rand = Random.Range(0, 3);
            if (rand == 0)
            {
                PlayerAnim(2);
            }
        }
        if (_Battleinstance.bisBegin == false)//游戏未开始玩家不可操作
            return;

        // On phones only a touch that is just beginning counts, and the fingerId check ignores
        // touches that land on UI.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        Jump();
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())//点击屏幕上物品不跳
            {
                Jump();
            }

        }
    }

    /// <summary>
    /// 玩家跳跃(逻辑实现)
    /// </summary>
    public void Jump()
    {
        // When BisJump is false the call only plays nothing and leaves the flag false.
        if (BisJump)
        {
            AudioManage.GetInstance().Play("music_jump01");
            BisHurt = false;
            fx_jump_02.SetActive(true);
            fx_jump_01.SetActive(false);
            // One jump in three also plays the body animation, 0.2 s later, through DelayAnim.
            int rand = Random.Range(0, 3);
            if (rand == 0)
            {
                Invoke("DelayAnim", 0.2f);
            }
            // Rises up_distance over up_time, then falls down_distance from where the rise ended.
            // With the defaults, a start at y 5 goes to 7 and then aims for 4.6, 0.4 below the
            // start, so a landing collision is what stops the fall by killing tweenJump.
            tweenJump = transform.DOMoveY(transform.position.y + up_distance, up_time).OnComplete(()=>
             {
                 tweenJump= transform.DOMoveY(transform.position.y - down_distance, down_time);
             });
        }
        // Cleared even when the jump was refused.
        BisJump = false;
    }

    private void DelayAnim()
    {
        PlayerAnim(1);
    }
    /// <summary>
    /// 完成跳跃
    /// </summary>
    public void JumpEnd()
    {
        // Re-enables jumping and hides the jump trail effect.
        BisJump = true;
        fx_jump_02.SetActive(false);
    }

    /// <summary>
    /// 触发防护罩
    /// </summary>
    public void SetDefense()
    {
        goDefense.gameObject.SetActive(true);
        // Die reads this flag to decide whether the shield absorbs the hit.
        BattleScene.GetInstance().BisDefense = true;
    }
    /// <summary>
    /// 触发冲刺
    /// </summary>
    public void SetSpurt(int typ=0)
    {
        BattleScene.GetInstance().BisSpurt = false;
        goSpurt.gameObject.SetActive(true);

        // Type 0 crouches to 0.7 height over 0.5 s, then starts Spurt while it springs back over
        // 0.2 s. Any other type (the item pickup uses 1) only runs a 0.3 s tween to full height
        // before Spurt.
        if (typ == 0)//冲刺一个台阶多一点再冲
        {
            transform.DOScaleY(0.7f, 0.5f).OnComplete(() => 
            {
                transform.DOScaleY(1, 0.2f);
                Spurt();
            });
        }
        else
        {
            transform.DOScaleY(1, 0.3f).OnComplete(() =>
            {
                Spurt();
            });
        }     
    }
    /// <summary>
    /// 冲刺
    /// </summary>
    private void Spurt()
    {
        // val is both the number of quick bricks and the camera's floor count. The player rises
        // val + 3 = 13 units in 0.2 s, gravity then returns, and it eases 2 units down over 0.3 s
        // before the trail hides.
        int val = 10;
        transform.DOMoveY(transform.position.y + val+3, 0.2f).OnComplete(() => 
        {
            _rigidbody.useGravity = true;
            transform.DOMoveY(transform.position.y - 2, 0.3f).OnComplete(() =>
               {
                   goSpurt.gameObject.SetActive(false);
               });
        });
        // If the current brick is still moving, its coroutine and tween are stopped and it is
        // snapped to (0, nFloors - 1, 0) before the quick bricks are placed.
        if (_Battleinstance.nowBrick != null)
        {
            if (_Battleinstance.nowBrick.brickState == Brick.BrickState.move
                ||_Battleinstance.nowBrick.brickState == Brick.BrickState.oneMove)
            {
                if (_Battleinstance.play != null)
                {
                    StopCoroutine(_Battleinstance.play);//上次状态的协程
                    _Battleinstance.nowBrick.tween.Kill();
                    _Battleinstance.play = null;
                }
                _Battleinstance.nowBrick.transform.position = new Vector3(0, _Battleinstance.nFloors - 1, 0);
            }

        }
        // LoopJump counts through this field, so it must be reset before each spurt.
        numLoop = 0;
        StartCoroutine(LoopJump(val));
        // With val 10 the camera is moved 9 floors.
        _Battleinstance.CameraMove(1, 0.5f, val - 1);

        AudioManage.GetInstance().Play("music_quick01");
    }
    /// <summary>
    /// Collects the bricks placed during a spurt; PlayLoopEff empties it.
    /// </summary>
    List<Transform> listBrick = new List<Transform>();
    private int numLoop;
    /// <summary>
    /// Each step waits 0.02 s, places one brick and starts a fresh coroutine for the next one. For
    /// max 10 that makes ten bricks in about 0.2 s, then PlayLoopEff runs 0.5 s later.
    /// </summary>
    IEnumerator LoopJump(int max)
    {
        if (numLoop < max)
        {
            yield return new WaitForSeconds(0.02f);
            numLoop++;
            Transform tran = _Battleinstance.QuickPlayBrick();
            listBrick.Add(tran);
            StartCoroutine(LoopJump(max));
        }
        else if(numLoop==max)
        {
            Invoke("PlayLoopEff", 0.5f);
        }
    }

    private void PlayLoopEff()
    {
        // Reward is 2n - 1 coins, so ten bricks give +19. The loop calls SucceedTouch on every
        // brick except the last in the list.
        AddCoinCount((listBrick.Count * 2-1));
        for (int i = 0; i < listBrick.Count-1; i++)
        {
            _Battleinstance.SucceedTouch(listBrick[i], true);
        }
        listBrick.Clear();
    }
    private void OnCollisionEnter(Collision coll)
    {
        // An item is destroyed at once and matched to a Stencil whose pic equals the object's
        // name. Id 2 triggers the spurt and id 3 the shield.
        if (coll.gameObject.tag == "Item")
        {
            Destroy(coll.gameObject);

            Dictionary<int, Stencil> listStencil = Data.GetInstance().listStencil;
            Stencil sten = null;
            foreach (var s in listStencil)
            {
                Debug.Log("~~s.Value.pic~~"+s.Value.pic+ "___coll.gameObject.name_——" + coll.gameObject.name);
                if (s.Value.pic == coll.gameObject.name)
                {
                    sten = s.Value;
                    break;
                }
            }

            if (sten.id == 2)
            {
                 GameObject eff = LoadFx("fx_get_trail", transform, new Vector3(0, 1, 0));
                eff.transform.localScale = Vector3.one * 2;
                // Stops the jump and freezes physics so Spurt's tweens alone move the player;
                // Spurt turns gravity back on at its peak.
                tweenJump.Kill();
                _rigidbody.useGravity = false;
                _rigidbody.velocity = Vector3.zero;
                SetSpurt(1);
                // Scaling to the height the player already has acts as a 1 s timer for removing
                // the pickup effect.
                transform.DOScaleY(1,1).OnComplete(() => 
                {
                    Destroy(eff);
                });
            }
            else if (sten.id == 3)
            {
                SetDefense();
                GameObject eff = LoadFx("fx_get_shield", transform, new Vector3(0, 1, 0));
                eff.transform.localScale = Vector3.one * 2;
                // Used as a 0.2 s delay before BattleScene places the next brick.
                transform.DOScaleY(1, 0.2f).OnComplete(() =>
                {
                    _Battleinstance.PlayBrick(false);
                });
                transform.DOScaleY(1, 1).OnComplete(() =>
                {
                    Destroy(eff);
                });
            }
        }
        else
        {
            // Any collision other than an item ends the current jump tween, so physics takes over.
            tweenJump.Kill();
            if (coll.gameObject.tag == "Terrace")//平台
            {
                BisJump = true;
            }
            if (coll.gameObject.tag == "Brick")
            {
                foreach (ContactPoint cont in coll.contacts)
                {
                    // Only a contact normal of exactly straight up counts as landing on a brick's
                    // top; side hits play no effect or sound.
                    if (cont.normal.y == 1)
                    {
                        fx_jump_01.SetActive(true);
                        AudioManage.GetInstance().Play("music_get01");
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// 玩家动画
    /// </summary>
    /// <param name="typ">1.跳跃 2.跑步</param>
    public void PlayerAnim(int typ)
    {
        // 1 plays the body animation and 2 plays the eye child's; other values do nothing.
        if (typ == 1)
        {
            transform.GetComponent<Animation>().Play();
        }
        else if (typ == 2)
        {
            transform.Find("eye").GetComponent<Animation>().Play();
        }
    }
    /// <summary>
    ///玩家死亡
    /// </summary>
    /// <param name="dir">掉落方向方向</param>
    public void Die(int dir)
    {
        // The shield absorbs one death: it is hidden, the flag is cleared, BisHurt is set and the
        // next brick is placed, while the player stays alive.
        if (BattleScene.GetInstance().BisDefense)
        {
            goDefense.gameObject.SetActive(false);
            BattleScene.GetInstance().BisDefense = false;
            BisHurt = true;
            AudioManage.GetInstance().Play("music_loose01");
            _Battleinstance.PlayBrick(true);
            //牺牲防护罩
        }
        else
        {
            // Without a shield the game ends, all constraints are lifted and the body gets a
            // 70-unit sideways impulse.
            BisDead = true;
            _Battleinstance.GameOver();
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.constraints = RigidbodyConstraints.None;
            AudioManage.GetInstance().Play("music_dead01");
            tweenJump.Kill();
            BisJump = false;
            
            // The spin is 89 or 179 degrees about Z, picked at random. dir 1 pushes right with a
            // negative angle, and any other value pushes left with a positive angle.
            float[] rotationanleY = { 89, 179 };
            int ranY = Random.Range(0, rotationanleY.Length);
            Vector3 v3Rotation;
            if (dir == 1)
            {
                _rigidbody.AddForce(Vector3.right * 70, ForceMode.Impulse);
                v3Rotation = new Vector3(0, 0, -rotationanleY[ranY]);
            }
            else
            {
                _rigidbody.AddForce(Vector3.left * 70, ForceMode.Impulse);
                v3Rotation = new Vector3(0, 0, rotationanleY[ranY]);
            }
            if (tweenRotate != null)
            {
                tweenRotate.Kill();
                tweenRotate = null;
            }
            tweenRotate = _rigidbody.DORotate(v3Rotation, 0.5f);
            // The shield is destroyed here; only a later Start creates a new one.
            Destroy(goDefense);
            goDefense = null;
            
        }
    }
}
