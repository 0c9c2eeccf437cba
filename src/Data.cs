/*
 * A single lazily created Data object loads prefab sets from Resources folders for terraces, roles
 * and bricks, and hands out fresh instances placed at their parent's origin with unit scale. It
 * also parses stencil records from an XML text asset into a dictionary keyed by id, and wraps
 * PlayerPrefs for integer and string player values. Each Init method must run before its matching
 * Get method. Until then the arrays are empty, so GetRoles and GetTerraces return null and
 * GetBrick indexes an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

public class Data
{
    public static Data _instance = null;

    public Dictionary<int, Stencil> listStencil = new Dictionary<int, Stencil>();

    private GameObject[] listBricks = new GameObject[] { };

    private GameObject[] listRoles = new GameObject[] { };

    private GameObject[] listTerraces = new GameObject[] { };

    public Data() {}

    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static Data GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Data();
        }
        return _instance;
    }

    public void InitTerraces()
    {
        listTerraces = Resources.LoadAll<GameObject>("Model/terrace");
    }

    public void InitRoles()
    {
        listRoles = Resources.LoadAll<GameObject>("Model/role");
    }

    public void InitBricks()
    {
        listBricks = Resources.LoadAll<GameObject>("Model/brick");
    }

    public GameObject GetBrick(Transform father = null)
    {
        // Integer Random.Range excludes the upper bound, so with 3 bricks num is 0, 1 or 2.
        var num = Random.Range(0, listBricks.Length);
        var go = GameObject.Instantiate(listBricks[num], father);
        // Instantiate adds a "(Clone)" suffix to the copy's name; this resets it to the prefab
        // name.
        go.name = listBricks[num].name;
        InitializeGO(ref go);
        return go;
    }

    public GameObject GetRoles(string name, Transform father = null)
    {
        // Returns a copy of the first prefab whose name matches exactly, or null when none
        // matches.
        foreach (GameObject go in listRoles)
        {
            if (go.name == name)
            {
                var go2 = GameObject.Instantiate(go, father);
                go2.name = name;
                InitializeGO(ref go2);
                return go2;
            }
        }

        return null;
    }

    public GameObject GetTerraces(string name, Transform father = null)
    {
        foreach (GameObject go in listTerraces)
        {
            if (go.name == name)
            {
                var go2 = GameObject.Instantiate(go, father);
                go2.name = name;
                InitializeGO(ref go2);
                return go2;
            }
        }

        return null;
    }

    private void InitializeGO(ref GameObject go)
    {
        // Under a parent, the later localPosition assignment leaves the object at the parent's
        // origin.
        go.transform.position = Vector3.zero;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
    }

    public void LoadXml()
    {
        var xmlAsset = Resources.Load("Data/DataStencil");

        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

        xmlDoc.LoadXml(xmlAsset.ToString());

        System.Xml.XmlNode rootNode = xmlDoc.SelectSingleNode("root");

        // Fields are read by child position, in the order id, type, name, pic, coin, view. A later
        // record with the same id replaces an earlier one.
        foreach (System.Xml.XmlElement xmlItem in rootNode)
        {
            var item = new Stencil();
            item.id = int.Parse(xmlItem.ChildNodes[0].InnerXml);
            item.type = int.Parse(xmlItem.ChildNodes[1].InnerXml);
            item.name = xmlItem.ChildNodes[2].InnerXml;
            item.pic = xmlItem.ChildNodes[3].InnerXml;
            item.coin = int.Parse(xmlItem.ChildNodes[4].InnerXml);
            item.view = int.Parse(xmlItem.ChildNodes[5].InnerXml);
            listStencil[item.id] = item;
        }
    }

    public void DataPlayerSet(string typ, int val)
    {
        PlayerPrefs.SetInt(typ, val);
    }
    
    public void DataPlayerSet(string typ, string val)
    {
        PlayerPrefs.SetString(typ, val);
    }
    
    public int DataPlayerGet(string typ)
    {
        return PlayerPrefs.GetInt(typ);
    }

    public string DataPlayerGetStr(string typ)
    {
        return PlayerPrefs.GetString(typ);
    }

    public int DataAddPlayer(string typ, int add)
    {
        // An unset key reads as 0, so adding 5 to it stores and returns 5.
        var start = PlayerPrefs.GetInt(typ);
        DataPlayerSet(typ, start + add);
        return start + add;
    }
}
