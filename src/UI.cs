/*
 * Drives a singleton game UI with a begin screen, a battle panel (holding the fail overlay and the
 * best-score line) and a store. Start looks up the child panels by name, wires the button
 * callbacks, shows the begin screen, requests ads and subscribes to the ad events. UpdateTyp
 * refreshes the score and coin labels, and UIBattle and UIBegin switch screens between runs.
 * UIStore binds the tab toggles, which set click_page, and then calls UpdateList. UpdateList picks
 * the Stencils for that tab, turns finished ad-view counts into unlocks and fills the grid rows.
 * The reward-video button records idItem, and the OnAdsOver handler reads it to credit the right
 * item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class UI : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake and null before that, so other scripts should call GetInstance only after
    /// this object has awoken.
    /// </summary>
    static public UI _instance = null;
    public Transform uiBestLine;
    /// <summary>
    /// Screen-space pixel height of one world unit, recomputed by BestLine each time a battle
    /// starts.
    /// </summary>
    public float baseY;

    Transform uiBegin;
    Transform uiBattle;
    Transform uiFail;
    Transform uiStore;
    AudioManage _Audioinstance;

    Transform btnPause;
    Transform btnGoon;

    GameObject fx_line;
    /// <summary>
    /// Becomes true the first time a run's score reaches the stored best, so ArriveBLine fires only
    /// once per run. UIBegin resets it.
    /// </summary>
    bool bisBest = false;
    /// <summary>
    /// Id of the store item whose ad button was pressed last. The OnAdsOver handler credits this
    /// id.
    /// </summary>
    int idItem;
    
    /// <summary>
    /// The gift check in Start grants the gift only when this equals 1.
    /// </summary>
    int AKPchannel = -1;
    /// <summary>
    /// -1 until the store opens. Tab 0 lists roles, tab 1 lists items, and tab 2 makes UpdateList
    /// return at once.
    /// </summary>
    int click_page = -1;  //footer index
    public static UI GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    static Ads.AdsFinished cn;

    void Start () {
        _Audioinstance = AudioManage.GetInstance();
        AKPchannel = 2;

        #region 扫描UI+设置回调
        // The child names must match the hierarchy. uiFail and the best line sit under uiBattle,
        // so they are visible only while the battle panel is active.
        uiBegin = transform.Find("ui_begin");
        uiBattle = transform.Find("ui_battle");
        uiBestLine = uiBattle.Find("best_line");
        uiFail = uiBattle.Find("ui_fail");
        uiStore = transform.Find("ui_store");
        uiStore.gameObject.SetActive(false);

        uiStore.Find("btnback").GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");
            uiStore.gameObject.SetActive(false); // return to last
        });

        uiFail.Find("btn_restart").GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");

            int RdmVal = UnityEngine.Random.Range(0, 3);
            RdmVal = 1;
            if (RdmVal == 1)
            {
                // The interstitial is shown, and one second later ReqInterstitial loads the next
                // one.
                GameLogic.GetInstance().ShowAds(Ads.AdsType.interstitial);
                Invoke("ReqInterstitial", 1.0f);
            }

            // The battle is reset before the fail overlay is hidden, and UIBegin then returns to
            // the start screen.
            BattleScene.GetInstance().ReStart();
            uiFail.gameObject.SetActive(false);
            UIBegin();
        });

        uiFail.Find("btn_share").GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");
            GameLogic.GetInstance().ShareLink(3, null);
        });

        uiBegin.Find("btn_shop").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIStore();
        });

        uiBegin.Find("btn_begin").GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");
            BattleScene.GetInstance().GameStart();
        });

        btnPause = uiBattle.Find("btn_pause");
        btnGoon = uiBattle.Find("btn_goon");
        btnPause.GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");

            btnPause.gameObject.SetActive(false);
            btnGoon.gameObject.SetActive(true);
            // A time scale of 0 freezes time-scaled updates and physics, and btnGoon sets it back
            // to 1.
            Time.timeScale = 0;
        });

        btnGoon.GetComponent<Button>().onClick.AddListener(() =>
        {
            _Audioinstance.Play("music_btn01");

            btnGoon.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(true);
            Time.timeScale = 1;
        });
        #endregion

        // This runs after btnPause and btnGoon are found, because UIBegin toggles them.
        UIBegin();

        uiBegin.Find("btn_begin").GetComponent<LocalizedTextUI>().CoverButton("id_start_press");
        uiBegin.Find("btn_shop").GetComponent<LocalizedTextUI>().CoverButton("id_store_press");
        uiFail.Find("btn_share").GetComponent<LocalizedTextUI>().CoverButton("id_share_press");
        uiFail.Find("btn_restart").GetComponent<LocalizedTextUI>().CoverButton("id_restart_press");

        //礼
        Transform gift = uiBegin.Find("Gift");
        gift.gameObject.SetActive(false);
        if (AKPchannel == 1)
        {
            int bGift = Data.GetInstance().DataPlayerGet("gift");
            if (bGift == 0)
            {
                // The flag is stored before anything else, so the gift is granted once. The role
                // list is overwritten with "0,1", which owns roles 0 and 1.
                Data.GetInstance().DataPlayerSet("gift", 1);
                gift.gameObject.SetActive(true);
                Data.GetInstance().DataPlayerSet("rolelist", "0,1");
            }
        }

        #region---AkpAds
        // All three ad types are requested at start so that they are loaded before any button
        // shows them.
        GameLogic.GetInstance().RequestAds(Ads.AdsType.banner);
        GameLogic.GetInstance().RequestAds(Ads.AdsType.interstitial);
        GameLogic.GetInstance().RequestAds(Ads.AdsType.rewardVideo);

        //激励视频播放完毕，触发回调
        Ads.OnAdsOver += new Ads.AdsOver((Ads.AdsType _type, string argType, double argAmount) =>
        {
            Debug.LogError("____厉害了呢~~___id :" + idItem);
            Data.GetInstance().DataAddPlayer("view_" + idItem, 1); // viewer++
            UpdateList();
        });

        //结束触发
        Ads.OnAdsFinished += new Ads.AdsFinished((Ads.AdsType _type, string argType, double argAmount) =>
        {
            // After any ad finishes, another reward video is requested so the store's ad buttons
            // stay usable.
            GameLogic.GetInstance().RequestAds(Ads.AdsType.rewardVideo);
        });
        #endregion
    }

    void ReqInterstitial()
    {
        GameLogic.GetInstance().RequestAds(Ads.AdsType.interstitial);
    }

   /// <summary>
   /// For "scores", val is the absolute score. For "coin", val is a delta added to the stored
   /// coins, so 0 only refreshes the labels. Example: with 50 coins, a purchase at 30 passes -30
   /// and both labels show 20.
   /// </summary>
   public void UpdateTyp(string key, int val)
    {
        if (key == "scores")
        {
            uiBattle.Find("score").GetComponent<Text>().text = val.ToString();
            int best = Data.GetInstance().DataPlayerGet("best");
            // With a stored best of 10, reaching a score of 10 triggers ArriveBLine once. When
            // best is 0 no line exists, so nothing triggers.
            if (best > 0 && val >= best && !bisBest)
            {
                ArriveBLine();
            }
        }
        else if (key == "coin")
        {
            //金币累加
            int coin = Data.GetInstance().DataAddPlayer("coin", val);
            uiStore.Find("gold/Text").GetComponent<Text>().text = coin.ToString();
            uiBattle.Find("gold/Text").GetComponent<Text>().text = coin.ToString();
        }
    }

    public void UIFail()
    {
        uiFail.gameObject.SetActive(true);
        _Audioinstance.Play("music_fail01");
    }

    void BestLine()
    {
        //第一次没line 后续随着best 变化
        int best = Data.GetInstance().DataPlayerGet("best");
        if (best == 0)
        {
            uiBestLine.gameObject.SetActive(false);
            return;
        }
        else
        {
            uiBestLine.gameObject.SetActive(true);
        }

        //线与player的距离 与0点差距画线
        Vector3 v1 = Camera.main.WorldToScreenPoint(Vector3.zero);
        Vector3 v2 = Camera.main.WorldToScreenPoint(Vector3.up);
        baseY = (v2 - v1).y;

        Vector3 plPos2d = Camera.main.WorldToScreenPoint(BattleScene.GetInstance().player.transform.position);
        // The line's z keeps the player's depth from WorldToScreenPoint, which ArriveBLine later
        // uses to convert back to world space.
        uiBestLine.position = plPos2d;
        uiBestLine.Find("Text").GetComponent<LocalizedTextUI>().CoverText("id_best", best);

        uiBestLine.position = new Vector3(uiBestLine.position.x, uiBestLine.position.y + best * baseY, uiBestLine.position.z);
    }

    void ArriveBLine()
    {
        // Hides the line, plays the win sound and spawns an effect where the line was. fx_line is
        // stored so that UIBegin can destroy it.
        uiBestLine.gameObject.SetActive(false);
        AudioManage.GetInstance().Play("music_win");
        //fx
        GameObject fx = Resources.Load<GameObject>("Effects/fx_line_01");
        fx = Instantiate(fx) as GameObject;
        // ScreenToWorldPoint takes the z of the screen position as the distance from the camera.
        Vector3 plPos3d = Camera.main.ScreenToWorldPoint(uiBestLine.transform.position);
        fx.transform.parent = BattleScene.GetInstance().transform;
        fx.transform.localPosition = plPos3d;
        fx_line = fx;
        bisBest = true;
    }

   public void UIBegin()
    {
        // Clears the state of the last run (the effect, bisBest and the pause buttons) before
        // showing the begin screen.
        if (fx_line != null)
        {
            Destroy(fx_line);
        }
        bisBest = false;

        uiBegin.gameObject.SetActive(true);
        uiBattle.gameObject.SetActive(false);

        btnPause.gameObject.SetActive(true);
        btnGoon.gameObject.SetActive(false);

        int best = Data.GetInstance().DataPlayerGet("best");
        uiBegin.Find("best").GetComponent<LocalizedTextUI>().CoverText("id_best", best);
        _Audioinstance.Stop("music_fail01");
    }

    void OnValueChanged(Transform item,bool value)
    {
        // A toggle group fires for the toggle turning off as well as the one turning on. Only the
        // "on" event is handled, so the sound and refresh run once.
        if (value == false)
            return;

        _Audioinstance.Play("music_btn01");

        //页签切换
        int page = int.Parse(item.name);
        click_page = page;
        UpdateList();
    }

    public void UpdateList()
    {
        // Tab 2 has no content, so the current rows are left as they are.
        if (click_page == 2)
        {
            return;
        }
        Data _instData = Data.GetInstance();
        List<Stencil> stencils = new List<Stencil>();
        // Rows follow the dictionary's order of enumeration for this tab's type.
        foreach (KeyValuePair<int, Stencil> item in _instData.listStencil)
        {
            if (item.Value.type == click_page)
            {
                stencils.Add(item.Value);
            }
        }

        Transform grid = uiStore.Find("ScrollView/Content");

        // Adds rows, cloned from child 0, until there are as many rows as entries. The grid must
        // keep at least one child.
        while (stencils.Count > grid.childCount)
        {
            //克隆 item
            Transform first = grid.GetChild(0);
            Transform ins = Instantiate(first) as Transform;
            ins.transform.parent = grid;
        }

        int own_coin = _instData.DataPlayerGet("coin");
        //order list
        string oldStr_rolelist = _instData.DataPlayerGetStr("rolelist");
        int roleId = _instData.DataPlayerGet("roleid");
        // The role list is a comma-separated string of ids. Empty entries are skipped wherever it
        // is parsed.
        string[] sp_rolelist = oldStr_rolelist.Split(',');

        //refresh list
        for (int i = 0; i < stencils.Count; i++)
        {
            Stencil data = stencils[i];
            int viewer = _instData.DataPlayerGet("view_" + data.id);
            // An entry unlocks once its ad views reach data.view. Example: with data.view 3 and 3
            // views, a role's id is appended to the role list, or an item's count rises by one,
            // and the view counter resets to 0.
            if (viewer >= data.view)
            {
                //解锁UI
                bool bHas = false;
                if (click_page == 0)
                {
                     for(int k=0; k< sp_rolelist.Length;k++)
                    {
                        if (sp_rolelist[k] != string.Empty && int.Parse(sp_rolelist[k]) == data.id)
                        {
                            bHas = true;
                            break;
                        }
                    }

                    if (!bHas)
                    {
                        string newStr_rolelist = oldStr_rolelist + "," + data.id;
                        _instData.DataPlayerSet("rolelist", newStr_rolelist);
                        // The local copies are updated so that later entries in this pass, and the
                        // display loop below, see the newly owned role.
                        oldStr_rolelist = newStr_rolelist; // update
                        sp_rolelist = newStr_rolelist.Split(',');
                        _instData.DataPlayerSet("view_" + data.id, 0);  //unlock
                    }
                }
                else if (click_page == 1)
                {
                    int num = _instData.DataAddPlayer("num_" + data.id, 1);
                    _instData.DataPlayerSet("view_" + data.id, 0);  //unlock
                }
            }
        }

        int idxClick = -1;
        for (int i = 0; i < grid.childCount; i++)
        {
            Transform item = grid.GetChild(i);
            // Rows beyond the entry count are hidden rather than destroyed, so they can be reused
            // on the next refresh.
            if (i > stencils.Count - 1)
            {
                item.gameObject.SetActive(false);
                continue;
            }
            Stencil data = stencils[i];
            item.gameObject.SetActive(true);

            #region CommonSetting()
            // The name encodes "id_index", for example "7_2". The click handlers parse it when
            // clicked, rather than relying on loop variables.
            item.name = data.id + "_" + i;

            Transform lock_role01 = item.Find("icon_bg/lock01");
            Transform lock_role02 = item.Find("icon_bg/lock02");
            lock_role01.gameObject.SetActive(false);
            lock_role02.gameObject.SetActive(false);

            Transform clickMark = item.Find("icon/click");
            clickMark.gameObject.SetActive(false);

            string subPath = string.Empty;
            Transform icon = item.Find("icon");
            Transform iconNum = icon.Find("num");
            iconNum.gameObject.SetActive(false);

            Transform btn_buy01 = item.Find("btn_buy01");
            Transform btn_buy02 = item.Find("btn_buy02");
            btn_buy01.gameObject.SetActive(true);
            btn_buy02.gameObject.SetActive(true);
            #endregion
            if (click_page == 0)
            {
                //角色页 武器忽略此处..
                subPath = "pic_role";

                bool bHas = false;
                // The selected role's row gets the click marker, and the player is rebuilt on
                // every refresh of the role tab.
                if (data.id == roleId)
                {
                    idxClick = i;
                    grid.GetChild(idxClick).Find("icon/click").gameObject.SetActive(true);
                    BattleScene.GetInstance().CreatePlayer(); //update playerComponent
                }

                for (int k = 0; k < sp_rolelist.Length; k++)
                {
                    if (sp_rolelist[k] != string.Empty && int.Parse(sp_rolelist[k]) == data.id)
                    {
                        bHas = true;
                        break;
                    }
                }
                if (bHas) //clicked one & no imgLock
                {
                    btn_buy01.gameObject.SetActive(false);
                    btn_buy02.gameObject.SetActive(false);
                    //click event
                    icon.GetComponent<Button>().onClick.RemoveAllListeners();
                    // idxClick is shared by every handler made in this call. Pressing another
                    // owned role moves the marker, saves roleid and rebuilds the player. The
                    // handler does nothing when the row is already selected or no selected role is
                    // listed.
                    icon.GetComponent<Button>().onClick.AddListener(() => {
                        int _id = int.Parse(item.name.Split('_')[0]);
                        int idx = int.Parse(item.name.Split('_')[1]);
                        if (idxClick == -1 || idxClick == idx)
                        {
                            return;
                        }
                        _Audioinstance.Play("music_btn01");

                        grid.GetChild(idx).Find("icon/click").gameObject.SetActive(true);
                        grid.GetChild(idxClick).Find("icon/click").gameObject.SetActive(false);
                        idxClick = idx;

                        _instData.DataPlayerSet("roleid", _id);
                        BattleScene.GetInstance().CreatePlayer(); //update playerComponent
                    });
                }
                else
                {
                    lock_role01.gameObject.SetActive(true);
                    lock_role02.gameObject.SetActive(true);
                    // A locked role hides the coin button when coins are short, but it keeps the
                    // ad button.
                    if (own_coin < data.coin)
                    {
                        btn_buy01.gameObject.SetActive(false);
                    }
                }

            }
            else if (click_page == 1)
            {
                //武器页
                subPath = "pic_item";
                icon.GetComponent<Button>().onClick.RemoveAllListeners();

                iconNum.gameObject.SetActive(true);
                int getOwn = _instData.DataPlayerGet("num_" + data.id);
                iconNum.GetComponent<Text>().text = getOwn.ToString();
                // An item that is already owned hides its ad button, so only the coin button can
                // add more.
                if (getOwn > 0)
                {
                    btn_buy02.gameObject.SetActive(false);
                }

                if (own_coin < data.coin)
                {
                    btn_buy01.gameObject.SetActive(false);
                }
            }

            // The path is built from the tab, for example Images/UI/pic_role/<pic>.
            Sprite icon_pic = Resources.Load<Sprite>("Images/UI/" + subPath + "/" + data.pic);
            icon.GetComponent<Image>().sprite = icon_pic;

            #region 限时金币买
            btn_buy01.GetComponent<Button>().onClick.RemoveAllListeners();
            btn_buy01.Find("Text").GetComponent<Text>().text = data.coin.ToString();
            btn_buy01.GetComponent<Button>().onClick.AddListener(() =>
            {
                int _idItem = int.Parse(item.name.Split('_')[0]);
                int idx = int.Parse(item.name.Split('_')[1]);
                Stencil _item = _instData.listStencil[_idItem];
                // own_coin is captured when the list is built. UpdateTyp then deducts the price,
                // BuyItem grants the entry, and UpdateList rebuilds the rows with the fresh coin
                // total.
                if (own_coin < _item.coin)
                {
                    return;
                }
                _Audioinstance.Play("music_btn01");
                UpdateTyp("coin", _item.coin * -1);
                BuyItem(_item);
                UpdateList();
            });
            #endregion

            #region AD
            int view = _instData.DataPlayerGet("view_" + data.id);
            btn_buy02.GetComponent<Button>().onClick.RemoveAllListeners();
            // Shows ad progress, for example "1/3".
            btn_buy02.Find("Text").GetComponent<Text>().text = view + "/" + data.view;
            btn_buy02.GetComponent<Button>().onClick.AddListener(() =>
            {
                int _idItem = int.Parse(item.name.Split('_')[0]);
                int idx = int.Parse(item.name.Split('_')[1]);
                Stencil _item = _instData.listStencil[_idItem];
                _Audioinstance.Play("music_btn01");
                // Records which item the rewarded ad credits, then shows the ad.
                idItem = _item.id;
                GameLogic.GetInstance().ShowAds(Ads.AdsType.rewardVideo);
            });
            #endregion

        }
    }

    //金币,广告获取物品
    void BuyItem(Stencil data)
    {
        // On the role tab, the bought role becomes the current one and is appended to the owned
        // list. On the item tab, the item's count rises by one.
        if (click_page == 0)
        {
            Data.GetInstance().DataPlayerSet("roleid", data.id);
            string oldStr_rolelist = Data.GetInstance().DataPlayerGetStr("rolelist");
            string newStr_rolelist = oldStr_rolelist + "," + data.id;
            Data.GetInstance().DataPlayerSet("rolelist", newStr_rolelist);
        }
        else if (click_page == 1)
        {
            int num = Data.GetInstance().DataAddPlayer("num_" + data.id, 1);
        }
    }

    public void UIStore()
    {
        uiStore.gameObject.SetActive(true);
        Transform tab = uiStore.Find("Tab");
        // Passing 0 only refreshes the coin labels.
        UpdateTyp("coin", 0);
        tab.GetChild(0).GetComponent<Toggle>().isOn = true;
        click_page = 0;
        for (int i = 0; i < tab.childCount; i++)
        {
            Transform item = tab.GetChild(i);
            // Old listeners are removed first so that opening the store again does not stack
            // duplicate handlers.
            item.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            item.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
            {
                OnValueChanged(item, value);
            });
        }

        //扩展page
        tab.GetChild(2).GetComponent<Toggle>().enabled = false;
        tab.GetChild(2).Find("Background/Checkmark").gameObject.SetActive(false);

        UpdateList();
    }

    public void UIBattle()
    {
        uiBattle.gameObject.SetActive(true);
        uiBegin.gameObject.SetActive(false);
        uiFail.gameObject.SetActive(false);

        // The score label starts at 0 and the coin labels are refreshed before the best line is
        // positioned.
        UpdateTyp("scores", 0);
        UpdateTyp("coin", 0);

        BestLine();

        // The battle flag is set last, after the panels and the best line are ready.
        BattleScene.GetInstance().bisBegin = true;
    }

}
