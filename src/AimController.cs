/*
 * Drives a four-arrow crosshair that follows an aimed-at entity on screen and closes in over time
 * to model accuracy. Aim picks the target, using the head bone when TryLockHead finds one, places
 * the UI, and sets the spread m_length from the weapon values passed to SetWeaponData. Each Update
 * projects the target into UI space, spreads the arrows by m_length and shrinks it until it
 * reaches zero. At zero the crosshair turns red, starts fading and calls Lua once. ReAim and
 * BeAttacked widen the spread again, and GetHitRate converts the spread back into a 0..1 rate.
 */
using System;
using System.Linq;
using UnityEngine;
using LuaInterface;

public class AimController : MonoBehaviour
{
    //准心箭头
    GameObject m_upArrow;
    GameObject m_downArrow;
    GameObject m_leftArrow;
    GameObject m_rightArrow;
    //用于判定指针与瞄准圈接近程度的一个魔法数
    const float length_power = 50f;
    float m_init_hitrate = 0;           //初始命中范围
    float m_hitrate_inc = 0;            //正比命中增加效率
    float m_diffuse_hit = 0;            //命中恢复量
    float m_diffuse_beattacked = 0;     //被攻击扣除量
    float m_min_hitrate = 0;            //最小命中值
    bool isLockHead = false;            //是否锁定了头部
    public GameObject m_target;
    public bool m_hide = false;

    public LuaFunction m_AimChangeEvent; //更改准心UI大小

    void Awake()
    {
        m_upArrow = transform.Find("root/1").gameObject;
        m_downArrow = transform.Find("root/2").gameObject;
        m_leftArrow = transform.Find("root/3").gameObject;
        m_rightArrow = transform.Find("root/4").gameObject;
    }
    public void SetWeaponData(float init_HitRate, float hitRate_AddVelocity, float diffuse_Hit, float diffuse_BeAttacked, float min_HitRate)
    {
        m_init_hitrate = init_HitRate;
        m_hitrate_inc = hitRate_AddVelocity;
        m_diffuse_hit = diffuse_Hit;
        m_diffuse_beattacked = diffuse_BeAttacked;
        m_min_hitrate = min_HitRate;
    }

    /// <summary>
    /// Only direct children whose name contains "head" and that have a SkinnedMeshRenderer are
    /// checked, and the first match's rootBone becomes the target with isLockHead set. With no
    /// match, obj itself is returned with isLockHead false.
    /// </summary>
    public GameObject TryLockHead(GameObject obj)
    {
		if(obj==null) {
            isLockHead = false;
			return null;
		}
        GameObject head = obj;
        isLockHead = false;		//检索头部
        for (int i = 0; i < head.transform.childCount; i++)
        {
            if (head.transform.GetChild(i).name.Contains("head"))
            {
                Transform t = head.transform.GetChild(i);
                if (t.GetComponent<SkinnedMeshRenderer>() != null)
                {
                    head = t.GetComponent<SkinnedMeshRenderer>().rootBone.gameObject;
                    isLockHead = true;
                    break;
                }
            }
        }
        return head;
    }

    //接受游戏中的瞄准事件并开始现实准心UI
    public void Aim(Game3DAbout.Entity entity)
    {
        // A null result here sends Aim to the else branch, and the next Update then deactivates
        // the crosshair.
        m_target = TryLockHead(entity.gameObject);
        //开启UI显示
        if (m_target != null)
        {
            // The point goes from main-camera viewport coordinates to a world point under the UI
            // camera, so root sits over the target on screen. Any exception is swallowed, and root
            // keeps its last position.
            Vector3 viewPos = Camera.main.WorldToViewportPoint(m_target.transform.position);
            try
            {
                transform.Find("root").position = UICamera.currentCamera.ViewportToWorldPoint(viewPos);

                //锁定了头部的可以直接追踪头部
                if (!isLockHead)
                {
                    // Without a head bone, root is raised 60 local units above the body pivot.
                    // Both branches zero local z so the widget stays in the UI plane.
                    transform.Find("root").localPosition = new Vector3(transform.Find("root").localPosition.x, transform.Find("root").localPosition.y + 60f, 0);
                }
                else
                {
                    transform.Find("root").localPosition = new Vector3(transform.Find("root").localPosition.x, transform.Find("root").localPosition.y, 0);
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            //防止在节点上失败后跑到屏幕左下角，位置复位
            try
            {
                Vector3 viewPos = Camera.main.WorldToViewportPoint(entity.Position);
                transform.Find("root").position = UICamera.currentCamera.ViewportToWorldPoint(viewPos);
                transform.Find("root").localPosition = new Vector3(transform.Find("root").localPosition.x, transform.Find("root").localPosition.y + 60f, 0);
            }
            catch (System.Exception)
            {
            }
        }

        //重制箭头偏移
        m_length = (1 - m_init_hitrate) * length_power;

        //重置状态
        gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        // Rewinding and then disabling the fade that Update starts on completion makes a fresh aim
        // fully visible. With m_init_hitrate 0.6 the spread restarts at 20.
        gameObject.GetComponent<TweenAlpha>().enabled = false;
    }

    /// <summary>
    /// Adds m_diffuse_hit * 50 to the spread, capped at 50: from 10 with m_diffuse_hit 0.3 it goes
    /// to 25, a hit rate of 0.5. BeAttacked does the same with m_diffuse_beattacked.
    /// </summary>
    public void ReAim()
    {
        SetColor(Color.green);
        m_length += m_diffuse_hit * length_power;
        m_length = m_length > length_power ? length_power : m_length;
        gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        gameObject.GetComponent<TweenAlpha>().enabled = false;
    }

    public void BeAttacked()
    {
        SetColor(Color.green);
        m_length += m_diffuse_beattacked * length_power;
        m_length = m_length > length_power ? length_power : m_length;
        gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        gameObject.GetComponent<TweenAlpha>().enabled = false;
    }

    public void Hide(bool value)
    {
        m_hide = value;
    }

    public void SetLuaFunc(LuaFunction func)
    {
        m_AimChangeEvent = func;
    }

    public void NoticeLuaAimInfo(float percent)
    {
        if (m_AimChangeEvent != null)
        {
            m_AimChangeEvent.Call(percent);
        }
    }

    float m_lastlength = 0;
    float m_length = 0;
    /// <summary>
    /// Without a target the whole object is deactivated, so Update stops running until something
    /// reactivates it.
    /// </summary>
    void Update()
    {
        if (UICamera.currentCamera == null)
            return;
        if (m_target == null)
        {
            gameObject.SetActive(false);
            return;
        }
        //ui跟踪
        Vector3 viewPos = Camera.main.WorldToViewportPoint(m_target.transform.position);
        transform.Find("root").position = UICamera.currentCamera.ViewportToWorldPoint(viewPos);

        //锁定了头部的可以直接追踪头部
        if (!isLockHead)
        {
            transform.Find("root").localPosition = new Vector3(transform.Find("root").localPosition.x, transform.Find("root").localPosition.y + 60f, 0);
        }
        else
        {
            transform.Find("root").localPosition = new Vector3(transform.Find("root").localPosition.x, transform.Find("root").localPosition.y, 0);
        }

        //让箭头根据命中下降
        if (m_upArrow != null)
        {
            // Each arrow moves out from the centre along its own axis by m_length and keeps its
            // other coordinates.
            m_upArrow.transform.localPosition = new Vector3(m_upArrow.transform.localPosition.x, m_length, m_upArrow.transform.localPosition.z);
        }
        if (m_downArrow != null)
        {
            m_downArrow.transform.localPosition = new Vector3(m_downArrow.transform.localPosition.x, -m_length, m_downArrow.transform.localPosition.z);
        }
        if (m_leftArrow != null)
        {
            m_leftArrow.transform.localPosition = new Vector3(-m_length, m_leftArrow.transform.localPosition.y, m_leftArrow.transform.localPosition.z);
        }
        if (m_rightArrow != null)
        {
            m_rightArrow.transform.localPosition = new Vector3(m_length, m_rightArrow.transform.localPosition.y, m_rightArrow.transform.localPosition.z);
        }
        //判定是否完成
        if (m_length <= 0)
        {
            // Below zero the spread is clamped. Above zero it shrinks by m_hitrate_inc * 50 per
            // second, so with m_hitrate_inc 0.5 a spread of 20 closes in 0.8 s.
            m_length = 0;
            gameObject.GetComponent<TweenAlpha>().enabled = true;
            SetColor(Color.red);
        }
        else
        {
            m_length -= m_hitrate_inc * Time.deltaTime * length_power;
            SetColor(Color.green);
        }

        //通知外部自己大小的变化，用于显示当前命中百分比
        if (m_length == 0 && m_length != m_lastlength)
        {
            // Comparing with m_lastlength makes the callback fire only on the frame the spread
            // first reaches zero.
            NoticeLuaAimInfo(1f);
        }

        m_lastlength = m_length;

        // m_hide hides only root, and the tracking and spread logic above keep running.
        transform.Find("root").gameObject.SetActive(!m_hide);
    }

    void SetColor(Color cl)
    {
        m_upArrow.GetComponent<UISprite>().color = cl;
        m_downArrow.GetComponent<UISprite>().color = cl;
        m_leftArrow.GetComponent<UISprite>().color = cl;
        m_rightArrow.GetComponent<UISprite>().color = cl;
    }

    public float GetHitRate()
    {
        // Inverse of the spread mapping: a spread of 20 gives 1 - 20/50 = 0.6.
        return 1 - m_length / length_power;
    }
}
