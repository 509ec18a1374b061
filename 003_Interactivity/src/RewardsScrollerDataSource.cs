using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZendaTro;

/// <summary>
/// Feeds the ladder reward rules, fewest games first, to the rewards scroller from a fixed number
/// of reward cards made from one prefab and reused across rules.
/// </summary>
public class RewardsScrollerDataSource : IScrollerDataSource
{
    private readonly GameObject cardPrefab;
    private readonly ScrollItemBehavior[] viewItems;
    private List<LadderRewardRule> rules;

    public RewardsScrollerDataSource(int viewItemCount, GameObject cardPrefab)
    {
        this.cardPrefab = cardPrefab;
        viewItems = new ScrollItemBehavior[viewItemCount];
    }

    public void Initialize(LadderRewardData rewardData)
    {
        rules = rewardData.GetRewards().OrderBy(rule => rule.Value).ToList();
    }

    /// <summary>
    /// The cards are destroyed; GetItemCount throws until Initialize runs again.
    /// </summary>
    public void Terminate()
    {
        for (int i = 0; i < viewItems.Length; i++)
        {
            if (viewItems[i] != null)
            {
                viewItems[i].ItemActive = false;
                viewItems[i].GetComponent<RewardCardView>().CleanUp();
                Object.Destroy(viewItems[i].gameObject);
                viewItems[i] = null;
            }
        }

        rules = null;
    }

    public int GetItemCount()
    {
        return rules.Count;
    }

    /// <summary>
    /// Fills the first empty slot with a new card, or reuses the first inactive one; null when all
    /// cards are in use.
    /// </summary>
    public ScrollItemBehavior GetItem(int index)
    {
        for (int i = 0; i < viewItems.Length; i++)
        {
            ScrollItemBehavior item = viewItems[i];
            if (item == null)
            {
                GameObject card = (GameObject)Object.Instantiate(cardPrefab);
                item = card.AddMissingComponent<RewardScrollItemBehavior>();
                viewItems[i] = item;
            }
            else if (item.ItemActive)
            {
                continue;
            }

            UpdateItem(index, item);
            return item;
        }

        return null;
    }

    public ScrollItemBehavior[] GetItems()
    {
        return viewItems;
    }

    public BreadcrumbItemBehaviour[] GetBreadcrumbItems()
    {
        return null;
    }

    public void DestroyBreadcrumbItems()
    {
    }

    public void RemoveItem(int index)
    {
        rules.RemoveAt(index);
    }

    public void UpdateItem(int index, ScrollItemBehavior item)
    {
        item.GetComponent<RewardCardView>().UpdateData(rules[index]);
    }

    public Vector2 GetItemSize(int index)
    {
        return cardPrefab.GetComponent<RectTransform>().sizeDelta;
    }
}
