/*
 * Drives a NavMeshAgent through a five-state AI in which each state runs as one coroutine.
 * ChangeState stops every running coroutine before starting the one for the new state, so one
 * state loop is active at a time. Patrol and Run walk to random NavMesh points within
 * patrolDistance and then choose Rest or another leg; Rest idles and returns to Patrol. Chase
 * follows the player until close enough to Attack, or falls back to Patrol when the player is too
 * far. Start must find a Player-tagged object, whose transform every state reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Citizens : MonoBehaviour
{

    public enum ENEMY_STATE
    {
        PATROL,
        CHASE,
        ATTACK,
        REST,
        RUN
    }

    /// <summary>
    /// Range within which patrol reacts to the player and beyond which chase gives up; attack gives
    /// up only past this plus 2.
    /// </summary>
    public float chaseDistance = 20f;
    /// <summary>
    /// Chase switches to attack at or inside this distance, and the agent's stopping distance is
    /// set to it on entering attack.
    /// </summary>
    public float attckDistance = 5f;
    /// <summary>
    /// Radius of the random destinations for patrol and run, and also the farthest SamplePosition
    /// may move a point onto the NavMesh.
    /// </summary>
    public float patrolDistance = 25f;
    public AudioClip fireSound;

    public bool CanAttack;
    public ENEMY_STATE activeState;
    public int health;
    private float fireRate = 0.5f;
    private bool randompoint = true;
    protected Transform thisTransform;
    protected Transform playerTransform;
    protected UnityEngine.AI.NavMeshAgent Agent;
    private Animation anim;
    private AudioSource aud;
    private float nextFire;
    public GameObject blood;
    private GameObject bloodposition;
    public float walkspeed;
    public float runspeed;
    public bool playerfound;

    // Use this for initialization
    void Start()
    {
        aud = GetComponent<AudioSource>();
        anim = GetComponent<Animation>();

        Agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

        // FindGameObjectWithTag returns null when no object has the Player tag, and the next line
        // then throws.
        GameObject objPlayer = GameObject.FindGameObjectWithTag("Player");
        playerTransform = objPlayer.transform;
        thisTransform = transform;
        ChangeState(activeState);

    }

    public void ChangeState(ENEMY_STATE state)
    {
        // Callers inside a state loop follow ChangeState with yield break so they run no more of
        // the old state.
        StopAllCoroutines();
        activeState = state;

        switch (activeState)
        {
            case ENEMY_STATE.ATTACK:
                StartCoroutine(AI_Attack());

                break;

            case ENEMY_STATE.CHASE:
                StartCoroutine(AI_Chase());

                break;

            case ENEMY_STATE.PATROL:

                StartCoroutine(AI_Patrol());
                break;

            case ENEMY_STATE.REST:
                StartCoroutine(AI_Rest());
                break;

            case ENEMY_STATE.RUN:
                StartCoroutine(AI_Run());
                break;
        }
    }

    IEnumerator AI_Run()
    {
        while (activeState == ENEMY_STATE.RUN)
        {
            //set random point to go
            Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * patrolDistance;
            randomDirection += thisTransform.position;
            UnityEngine.AI.NavMeshHit hit;
            UnityEngine.AI.NavMesh.SamplePosition(randomDirection, out hit, patrolDistance, 3);

            Agent.SetDestination(hit.position);
            Agent.speed = runspeed;
            float Totaldistance;
            float timeout;
            float ElapsedTime = 0;
            Totaldistance = Vector3.Distance(thisTransform.position, hit.position);
            // Run legs last a quarter of the distance in seconds, e.g. 5 s for a 20-unit point,
            // whether or not the agent has arrived.
            timeout = Vector3.Distance(thisTransform.position, hit.position) / 4;
            while (ElapsedTime < timeout)
            {
                ElapsedTime += Time.deltaTime;
                // Accumulates seconds and compares them with a distance: the run animation plays
                // while elapsed time is below the distance in units.
                if (Totaldistance > ElapsedTime)
                {
                    anim.CrossFade("run");

                }

                float playerDistance = Vector3.Distance(thisTransform.position, playerTransform.position);

                // While running, the player only triggers a chase once playerfound is true.
                if (playerfound)
                {
                    //when see player
                    if (playerDistance < chaseDistance)
                    {
                        ChangeState(ENEMY_STATE.CHASE);
                        yield break;
                    }
                    else
                        yield return null;
                }
                else
                    yield return null;
            }
            // choice to continue patrol or take a rest
            int choice = UnityEngine.Random.Range(0, 2);
            if (choice == 0)
            {
                ChangeState(ENEMY_STATE.REST);
            }
            else
            {
                ChangeState(ENEMY_STATE.PATROL);
            }
            yield return null;

        }
    }

    void BackFromRun()
    {
        ChangeState(ENEMY_STATE.PATROL);
    }

    IEnumerator AI_Rest()
    {
        // Chosen once per rest: Range(1, 20) yields 1 to 19, so values 1 to 4 pick idle2, about
        // one rest in five.
        int choice = UnityEngine.Random.Range(1, 20);
        while (activeState == ENEMY_STATE.REST)
        {

            float timeout;
            float ElapsedTime = 0;
            timeout = 100;
            // Waits a frame at a time until the summed delta reaches 100.
            while (ElapsedTime < timeout)
            {
                ElapsedTime += Time.deltaTime;
                yield return null;
            }
            if (choice < 5)
            {
                anim.CrossFade("idle2");
            }
            else
            {
                anim.CrossFade("idle");
            }
            // The idle clip plays five seconds, then patrol resumes through BackToPatrol.
            Invoke("BackToPatrol", 5f);

            // Rest ends its own coroutine; the Invoke, not this loop, leads back to patrol.
            yield break;
        }
    }

    void BackToPatrol()
    {
        ChangeState(ENEMY_STATE.PATROL);
    }

    IEnumerator AI_Patrol()
    {

        while (activeState == ENEMY_STATE.PATROL)
        {


            //set random destination
            Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * patrolDistance;
            randomDirection += thisTransform.position;
            UnityEngine.AI.NavMeshHit hit;
            UnityEngine.AI.NavMesh.SamplePosition(randomDirection, out hit, patrolDistance, 3);

            Agent.SetDestination(hit.position);
            Agent.speed = walkspeed;
            float Totaldistance;
            float timeout;
            float ElapsedTime = 0;
            Totaldistance = Vector3.Distance(thisTransform.position, hit.position);
            // Patrol legs last the distance in seconds, e.g. 20 s for a 20-unit point, before the
            // next choice is made.
            timeout = Vector3.Distance(thisTransform.position, hit.position);
            while (ElapsedTime < timeout)
            {
                ElapsedTime += Time.deltaTime;
                if (Totaldistance > ElapsedTime)
                {
                    anim.CrossFade("walk");

                }

                float playerDistance = Vector3.Distance(thisTransform.position, playerTransform.position);
                // when see player => run

                if (playerDistance < chaseDistance)
                {
                    ChangeState(ENEMY_STATE.RUN);
                    yield break;
                }
                else
                {
                    if (playerfound)
                    {
                        if (playerDistance < chaseDistance)
                        {
                            ChangeState(ENEMY_STATE.CHASE);
                            yield break;
                        }
                        else
                            yield return null;
                    }
                    else
                        yield return null;
                }
            }
            // 0 ends the patrol leg in REST; 1 walks another leg.
            int choice = UnityEngine.Random.Range(0, 2);
            // On 1 no state change happens and the loop picks a new destination at once.
            if (choice == 0)
            {
                ChangeState(ENEMY_STATE.REST);
            }

        }
    }

    IEnumerator AI_Chase()
    {

        while (activeState == ENEMY_STATE.CHASE)
        {
            Agent.SetDestination(playerTransform.position);
            anim.CrossFade("run");

            Agent.speed = runspeed;
            float distance = Vector3.Distance(thisTransform.position, playerTransform.position);

            if (distance <= attckDistance)
            {
                ChangeState(ENEMY_STATE.ATTACK);
                yield break;
            }
            else if (distance > chaseDistance)
            {
                ChangeState(ENEMY_STATE.PATROL);
                yield break;
            }
            else
                yield return null;



        }
    }

    void takedamage()
    {
        float distance = Vector3.Distance(thisTransform.position, playerTransform.position);
        // The threshold is 1.5 short of attckDistance, e.g. 3.5 for the default 5.
        if (distance < attckDistance - 1.5)
        {

        }
    }

    IEnumerator AI_Attack()
    {
        // The agent halts attckDistance short of its destination from now on, including after
        // returning to chase.
        Agent.stoppingDistance = attckDistance;
        while (activeState == ENEMY_STATE.ATTACK)
        {
            if (gameObject.tag == "bear")
            {
                // Bears are raised half a unit while attacking; only the switch back to chase
                // resets the offset to 0.
                gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>().baseOffset = 0.5f;
            }
            // Every frame in this state the agent is held still, turned to face the player, given
            // a fresh random clip and a takedamage call scheduled one second ahead.
            Agent.Stop();
            transform.LookAt(playerTransform);
            // Range(0, 3) gives 0, 1 or 2, one for each attack clip.
            int choice = UnityEngine.Random.Range(0, 3);
            if (choice == 0)
            {
                anim.CrossFade("attack1");
                Invoke("takedamage", 1f);
            }
            if (choice == 1)
            {
                anim.CrossFade("attack2");
                Invoke("takedamage", 1f);
            }
            if (choice == 2)
            {
                anim.CrossFade("attack3");
                Invoke("takedamage", 1f);
            }

            float distance = Vector3.Distance(thisTransform.position, playerTransform.position);

            // The exit to patrol needs chaseDistance plus 2, e.g. beyond 22 with the default 20,
            // so a player just past chase range still pulls the citizen back to chase.
            if (distance > chaseDistance + 2f)
            {
                Agent.Resume();
                ChangeState(ENEMY_STATE.PATROL);
                yield break;
            }
            else if (distance > attckDistance)
            {
                gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>().baseOffset = 0f;
                Agent.Resume();
                ChangeState(ENEMY_STATE.CHASE);
                yield break;
            }
            else
                yield return null;

        }
    }

}
