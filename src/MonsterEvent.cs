/*
 * Moves a monster in local space toward a target, eased a little each frame, and turns ant and
 * cockroach sprites to face the way they move. A spider gets a vertical thread line while it
 * moves. MoveTo and MoveBy set the target and needMove, and Update moves toward it until within
 * 0.1. Clicks go to Lua through a PointerClick entry on an EventTrigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MonsterEvent : MonoBehaviour {

    /// <summary>
    /// Fixed y of the lower end of the spider's thread.
    /// </summary>
    private static float m_SpiderOffset = 72F;

    private bool needMove;
    private Vector3 targetPosition;

    /// <summary>
    /// Lerp factor per second: each frame covers speed × deltaTime of the remaining gap, so at 60
    /// fps 0.01 covers about 0.017% per frame and slows near the target.
    /// </summary>
    public float m_MoveSpeed = 0.01F;

    private LineRenderer lr;

    /// <summary>
    /// 怪物类型
    /// </summary>
    public int m_MonsterType;

    /// <summary>
    /// 怪物当前血量
    /// </summary>
    public int m_CurHP;

    /// <summary>
    /// Id
    /// </summary>
    public int m_Id;

    private EventTrigger.Entry entry;

    public float waitToEscapeTime;

    void Awake()
    {
    }

    // Use this for initialization
    void Start () {

        // Only the spider type sets up a LineRenderer.
        if (m_MonsterType == (int)MonsterTypeEnum.SPIDER_M)
        {
            lr = this.GetComponent<LineRenderer>();
            if (lr != null)
            {
                lr.SetVertexCount(2);
                lr.SetColors(Color.white, Color.white);
                lr.SetWidth(0.1F, 0.1F);
            }
        }
    }


	// Update is called once per frame
	void Update () {
	    if(needMove)
        {
            float distance = Vector3.Distance(targetPosition, this.transform.localPosition);
            if (distance > 0.1F)
            {
                this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, targetPosition, m_MoveSpeed * Time.deltaTime);
                if (m_MonsterType == (int)MonsterTypeEnum.SPIDER_M && lr != null)
                {
                    // Both ends are fixed points that don't depend on the monster's position. They
                    // are set only while moving.
                    Vector3 firstPoint = new Vector3(0, Screen.height * 2, -100);
                    Vector3 secPoint = new Vector3(0, m_SpiderOffset, -100);
                    lr.SetPosition(0, firstPoint);
                    lr.SetPosition(1, secPoint);
                }
            }
            else
            {
                needMove = false;
            }
        }
	}

    /// <summary>
    /// The entry check makes repeated calls add only one listener.
    /// </summary>
    public void RegisterButtonClickEvent()
    {
        if (entry == null)
        {
            EventTrigger trigger = this.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = this.gameObject.AddComponent<EventTrigger>();
            }
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>
    /// Expects the EventTrigger found at registration to still be attached.
    /// </summary>
    public void UnRegisterButtonClickEvent()
    {
        if (entry != null)
        {
            EventTrigger trigger = this.GetComponent<EventTrigger>();
            trigger.triggers.Remove(entry);
            entry = null;
        }
    }

    public void OnPointerClick(BaseEventData eventData)
    {
        UnityToLua.CallLua("OnMonsterClicked", this.m_Id, this.gameObject);
    }

    /// <summary>
    /// Keeps the current z and ignores targets closer than 0.01. Moving right sets x scale to -1
    /// and moving left sets 1; a purely vertical move keeps the current facing.
    /// </summary>
    public void MoveTo(string _point)
    {
        Vector3 targetPosition = MethodLibrary.StrToVec3(_point);
        targetPosition.z = this.transform.localPosition.z;
        float distance = Vector3.Distance(targetPosition, this.transform.localPosition);
        if (distance < 0.01)
        {
            return;
        }
        if (m_MonsterType == (int)MonsterTypeEnum.ANT_M || m_MonsterType == (int)MonsterTypeEnum.COCKROACH_M)
        {
            Vector3 dirVec = targetPosition - this.transform.localPosition;
            if (dirVec.x > 0)
            {
                this.transform.localScale = new Vector3(-1, 1, 1);
            }
            else if (dirVec.x < 0)
            {
                this.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        this.targetPosition = targetPosition;
        needMove = true;
    }

    /// <summary>
    /// The offset is relative, and its z is added too. Offsets shorter than 0.1 (squared length
    /// &lt; 0.01) are ignored, and facing isn't changed.
    /// </summary>
    public void MoveBy(string _point)
    {
        Vector3 targetPosition = MethodLibrary.StrToVec3(_point);
        if (targetPosition.sqrMagnitude < 0.01F)
        {
            return;
        }
        
        this.targetPosition = this.transform.localPosition + targetPosition;
        needMove = true;
    }
}
