using System;
using System.Collections.Generic;

public partial class UIScreen_GeneralRewardsSandbox
{
    /// <summary>
    /// Every player role (the non-negative values) at the same weight, for DiscretePDF to draw one role at random.
    /// </summary>
    SortedDictionary<ZendaTro.PlayerRole, int> CreateRandomRole()
    {
        var distribution = new SortedDictionary<ZendaTro.PlayerRole, int>();
        foreach (ZendaTro.PlayerRole role in Enum.GetValues(typeof(ZendaTro.PlayerRole)))
        {
            if ((int)role >= 0)
            {
                distribution[role] = 1;
            }
        }
        return distribution;
    }
}
