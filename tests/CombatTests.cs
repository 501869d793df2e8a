using UnityEngine;
using Xunit;

public class CombatTests : SceneTest
{
    readonly GameObject player, hand;
    readonly GameManager manager;

    public CombatTests()
    {
        player = Make("Player", "Player");
        player.AddComponent<Animator>();
        hand = Make("RightHand", "hand", new Vector3(0, 1, 1));
        hand.SetActive(false);
        manager = Make("GameManager").AddComponent<GameManager>();
        manager.righthand = hand;
        Host.Run(Time.deltaTime);
    }

    [Theory]
    [InlineData(0, 0.5f)]
    [InlineData(1, 0.3f)]
    [InlineData(2, 1f)]
    [InlineData(5, -1f)]
    public void AttackButtonOpensTheHandFromItsDelayUntilOneAndAHalfSeconds(float type, float opens)
    {
        manager.Click_On_Attack(type);
        var animator = player.GetComponent<Animator>();
        Assert.Equal(type, Shared.Attacktype);
        Assert.Equal(type, animator.parameters["attacktype"]);
        Assert.Equal(true, animator.parameters["Attack"]);
        if (opens < 0)
        {
            Host.Run(2f);
            Assert.False(hand.activeSelf);
            return;
        }
        Host.Run(opens - 0.04f);
        Assert.False(hand.activeSelf);
        Host.Run(0.06f);
        Assert.True(hand.activeSelf);
        Assert.Equal(false, animator.parameters["Attack"]);
        Host.Run(1.44f - opens);
        Assert.True(hand.activeSelf);
        Host.Run(0.06f);
        Assert.False(hand.activeSelf);
    }
}
