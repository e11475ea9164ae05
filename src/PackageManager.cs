/*
 * Object pool for UI objects, kept separately for each game id. InitObj registers templates in
 * mapOldSave and parks them under the PACKAGE panel. Getobj hands out RectTransform instances from
 * mapPackobj: it reuses an inactive instance whose name matches, or clones the matching template.
 * Init or SetGameID must run first so that both maps have lists for the current id. Clear destroys
 * every instance and template and removes all ids, while ClearObjs only forgets the instances.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 对象池，所有游戏对象通用
/// </summary>
public class PackageManager : MonoBehaviour
{
    public static Dictionary<int, List<RectTransform>> mapPackobj = new Dictionary<int, List<RectTransform>>();

    public static Dictionary<int, List<GameObject>> mapOldSave = new Dictionary<int, List<GameObject>>();

    private static Transform objparent;

    private static int m_nGameID = 0;

    /// <summary>
    /// Uses Dictionary.Add, so calling Init a second time without a Clear in between throws,
    /// because id 1 already exists.
    /// </summary>
    public static void Init()
    {
        m_nGameID = 1;

        mapOldSave.Add(m_nGameID, new List<GameObject>());

        mapPackobj.Add(m_nGameID, new List<RectTransform>());   
    }

    public static void Clear()
    {
        // Destroys instances first, then templates. Afterwards both maps are empty, so Getobj and
        // InitObj throw KeyNotFoundException until Init or SetGameID adds the current id again.
        foreach (var item in mapPackobj)
        {
            List<RectTransform> list_objlist = item.Value;
            for (int i = 0; i < list_objlist.Count; i++)
            {
                if (null != list_objlist[i])
                {
                    GameObject.DestroyObject(list_objlist[i].gameObject);
                }
            }
            list_objlist.Clear();
        }

        foreach (var item in mapOldSave)
        {
             List<GameObject> list_obj = item.Value;
             for (int i = 0; i < list_obj.Count; i++)
             {
                 if (null != list_obj[i])
                 {
                     GameObject.DestroyObject(list_obj[i]);
                 }
             }
             list_obj.Clear();
        }

        mapPackobj.Clear();
        mapOldSave.Clear();
    }

    public static RectTransform Getobj(string _name)
    {
        List<RectTransform> list_objlist = mapPackobj[m_nGameID];
        if (list_objlist.Count > 0)
        {
            for (int i = 0; i < list_objlist.Count; i++)
            {
                // An inactive instance with the requested name counts as free. It is returned
                // still inactive and stays in the list, so once the caller activates it, it is no
                // longer picked.
                if (null != list_objlist[i] && list_objlist[i].name.Equals(_name) && !list_objlist[i].gameObject.activeInHierarchy && list_objlist[i].gameObject)
                {
                    return list_objlist[i];
                }
            }
        }

        // When no instance is free, the first template with that name is cloned. Renaming the
        // clone drops Unity's "(Clone)" suffix, so the name check above matches it next time.
        // Returns null when no template has the name.
        List<GameObject> list_obj = mapOldSave[m_nGameID];
        for (int i = 0; i < list_obj.Count; i++)
        {
            if (list_obj[i].name.Equals(_name))
            {
                GameObject newobj = (GameObject)Instantiate(list_obj[i]);
                newobj.transform.SetParent(objparent);
                newobj.transform.localScale = new Vector3(1,1,1);
                newobj.name = _name;

                list_objlist.Add(newobj.GetComponent<RectTransform>());

                return newobj.GetComponent<RectTransform>();
            }
        }

        return null;
    }

    public static void ClearObjs()
    {
        foreach (var item in mapPackobj)
        {
            List<RectTransform> list_objlist = item.Value;
            list_objlist.Clear();
        }
    }

    public static void InitObj(GameObject _obj)
    {
        if (null == objparent)
        {
            // The parent is looked up once by its scene path and cached for every later template
            // and clone.
            objparent = GameObject.Find("UIS/Canvas/Panel/PACKAGE").transform;
        }

        List<GameObject> list_obj = mapOldSave[m_nGameID];

        // A template that is already registered is skipped, so registering it again adds no second
        // PackageItem.
        if (!list_obj.Contains(_obj))
        {
            _obj.transform.SetParent(objparent);
            _obj.transform.localScale = new Vector3(1, 1, 1);
            // A local y of 10000 moves the template far from the parent's origin while it stays
            // under the pool parent.
            _obj.transform.localPosition = new Vector3(1, 10000, 1);

            PackageItem c = _obj.AddComponent<PackageItem>();
            c.objName = _obj.name;

            list_obj.Add(_obj);
        }
    }

    public static void RecycleObj(GameObject _obj)
    {
    }

    /// <summary>
    /// Each id has its own pair of lists, created on first use and kept. Switching back to an
    /// earlier id finds its templates and instances again.
    /// </summary>
    public static void SetGameID(int nGameID)
    {
        m_nGameID = nGameID;

        if (!mapOldSave.ContainsKey(m_nGameID))
        {
            mapOldSave.Add(m_nGameID, new List<GameObject>());
        }

        if (!mapPackobj.ContainsKey(m_nGameID))
        {
            mapPackobj.Add(m_nGameID, new List<RectTransform>());
        }
    }
}
