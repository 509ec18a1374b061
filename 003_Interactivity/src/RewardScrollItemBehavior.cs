/*
 * Scroll item type for reward cards, with no behavior beyond ScrollItemBehavior.
 */
using UnityEngine;
using ZendaTro;

public class RewardScrollItemBehavior : ScrollItemBehavior 
{
    public RewardScrollItemBehavior() {}
}
