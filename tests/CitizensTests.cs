/*
 * Tests the Citizens state machine (patrol, rest, run, chase, attack) by watching its state, its
 * NavMeshAgent's destination and stop flag, and the Animation clip playing. Citizen builds one
 * citizen at a chosen distance from the player at the origin and runs one step so its start-up
 * logic has acted. Run then advances frames, adds every state seen to a set shared by the whole
 * test, and counts destination changes made inside a single state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using State = Citizens.ENEMY_STATE;

public class CitizensTests : SceneTest
{
    readonly GameObject player;
    Citizens ai;
    Animation animation;
    NavMeshAgent agent;
    /// <summary>
    /// xUnit builds a new instance per test, so this set gathers states across every Run call of
    /// one test only.
    /// </summary>
    readonly HashSet<State> states = new();

    /// <summary>
    /// The base constructor clears the scene first, so the player tagged Player sits alone at the
    /// origin before any citizen is made.
    /// </summary>
    public CitizensTests() => player = Make("Player", "Player");

    void Citizen(Vector3 at, bool playerfound, float patrolDistance = 25f, State state = State.PATROL)
    {
        var citizen = Make("Citizen", "People", at);
        animation = citizen.AddComponent<Animation>();
        agent = citizen.AddComponent<NavMeshAgent>();
        citizen.AddComponent<AudioSource>();
        ai = citizen.AddComponent<Citizens>();
        ai.walkspeed = 2;
        ai.runspeed = 6;
        ai.playerfound = playerfound;
        ai.patrolDistance = patrolDistance;
        ai.activeState = state;
        Host.Run(Host.step);
    }

    /// <summary>Runs frames for the seconds given, or until the citizen leaves the state held;
    /// counts the new destinations it takes while staying in one state.</summary>
    int Run(float seconds, State? held = null)
    {
        int legs = 0;
        // When a state is held, the loop ends on the first frame the state differs; when it is
        // null, it runs for the full time.
        for (float t = 0; t < seconds && (held == null || ai.activeState == held); t += Time.deltaTime)
        {
            // Both values are taken before the frame so the comparison below sees what that single
            // frame changed.
            var (state, destination) = (ai.activeState, agent.destination);
            Host.Run(Time.deltaTime);
            states.Add(ai.activeState);
            // A new destination taken in the same frame as a state change is not counted; only
            // moves made while the state stays the same count as legs.
            if (ai.activeState == state && Vector3.Distance(destination, agent.destination) > 0) legs++;
        }
        return legs;
    }

    [Fact]
    public void CitizenThatFindsThePlayerChasesAttacksChasesAgainAndGivesUpWhenThePlayerIsGone()
    {
        Citizen(new Vector3(15, 0, 0), true);
        Assert.Equal(State.CHASE, ai.activeState);
        Assert.Equal("run", animation.playing);
        Run(2f, State.CHASE);
        Assert.Equal(State.ATTACK, ai.activeState);
        Assert.True(agent.isStopped);
        var clips = new HashSet<string>();
        // Random is seeded in the base class, so 30 frames reliably show all three attack clips.
        for (int i = 0; i < 30; i++)
        {
            Host.Run(Time.deltaTime);
            clips.Add(animation.playing);
        }
        Assert.Equal(new[] { "attack1", "attack2", "attack3" }, clips.OrderBy(c => c));

        // The player is now 10 units on the other side of the citizen, so the citizen leaves
        // ATTACK, restarts its agent and chases again.
        player.transform.position = new Vector3(-10, 0, 0);
        Host.Run(Time.deltaTime);
        Assert.Equal(State.CHASE, ai.activeState);
        Assert.False(agent.isStopped);
        Assert.Equal("run", animation.playing);
        Run(3f, State.CHASE);
        Assert.Equal(State.ATTACK, ai.activeState);
        // At 100 units away the player is treated as gone, and the citizen goes back to PATROL on
        // the next frame.
        player.transform.position = new Vector3(-100, 0, 0);
        Host.Run(Time.deltaTime);
        Assert.Equal(State.PATROL, ai.activeState);
        Assert.False(agent.isStopped);
    }

    [Fact]
    public void CitizenFarFromThePlayerPatrolsRestsAndPatrolsAgainFiveSecondsLater()
    {
        Citizen(new Vector3(100, 0, 0), false);
        Assert.Equal(State.PATROL, ai.activeState);
        Assert.Equal("walk", animation.playing);
        Assert.True(Run(100f, State.PATROL) > 0, "a finished leg can go on patrolling");
        Assert.Equal(State.REST, ai.activeState);
        // The timeline below runs from the moment REST begins: walk at 99 s, an idle clip by 100.1
        // s, still REST 4.8 s later, and PATROL with walk by 5 s.
        Host.Run(99f);
        Assert.Equal("walk", animation.playing);
        Host.Run(1.1f);
        Assert.StartsWith("idle", animation.playing);
        Host.Run(4.8f);
        Assert.Equal(State.REST, ai.activeState);
        Host.Run(0.2f);
        Assert.Equal(State.PATROL, ai.activeState);
        Assert.Equal("walk", animation.playing);
    }

    [Fact]
    public void RestBegunWhileTheGameIsPausedWaitsForTimeToRun()
    {
        Time.timeScale = 0;
        // With timeScale 0, building a resting citizen must still finish its frame within five
        // seconds instead of blocking the thread.
        Assert.True(Task.Run(() => Citizen(new Vector3(100, 0, 0), false, state: State.REST)).Wait(5000), "the frame ends");
        Host.Run(1f);
        Assert.Equal(State.REST, ai.activeState);
        Assert.Null(animation.playing);
    }

    [Fact]
    public void CitizenWithoutPlayerfoundRunsFromThePlayerAndNeverChases()
    {
        // Without playerfound, a patrolDistance of 5 with the player 10 away starts the citizen in
        // RUN.
        Citizen(new Vector3(10, 0, 0), false, 5f);
        Assert.Equal(State.RUN, ai.activeState);
        Assert.Equal("run", animation.playing);
        // No state is held here, so the run covers every transition for 150 s and fills the set
        // checked below.
        int legs = Run(150f);
        Assert.True(legs > 0, "a finished run can go back to patrol, and on to running");
        Assert.DoesNotContain(State.CHASE, states);
        Assert.DoesNotContain(State.ATTACK, states);
    }
}
