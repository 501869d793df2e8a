/*
 * Turns UI attack buttons into player animation and a timed window for the right hand. Each button
 * stores its type in Shared.Attacktype, sets Animator parameters, and schedules on to enable
 * righthand and of to disable it at 1.5 s. The enable delay is 0.5, 0.3 or 1 s for types 0, 1 and
 * 2, and 0.01 s for the throw. Start must find a Player-tagged object with an Animator.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject righthand;
    private GameObject player;
    private Animator m_Animator;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        m_Animator = player.GetComponent<Animator>();

        ADManager.HideBanner();

    }

    void on()
    {
        righthand.SetActive(true);
        m_Animator.SetBool("Attack", false);
    }

    void of()
    {
        righthand.SetActive(false);
    }

    public void Click_On_Attack(float type)
    {
        Shared.Attacktype = type;

        m_Animator.SetBool("Attack", true);
        m_Animator.SetFloat("attacktype", type);
        if (type == 0)
        {
            Invoke("on", .5f);
            Invoke("of", 1.5f);
        }
        if (type == 1)
        {
            Invoke("on", .3f);
            Invoke("of", 1.5f);
        }
        if (type == 2)
        {
            Invoke("on", 1f);
            Invoke("of", 1.5f);
        }

    }

    public void Click_On_throw()
    {
        Shared.Attacktype = 3;
        m_Animator.SetBool("Throw", true);
        Invoke("ofthrow", .1f);
        Invoke("on", .01f);
        Invoke("of", 1.5f);
    }

    void ofthrow()
    {
        m_Animator.SetBool("Throw", false);
    }

    void Update()
    {

    }



}
