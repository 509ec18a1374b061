/*
 * Lists every tournament from the manager in a scroller, sorted, with the manager's selected
 * tournament as the initial item. Picking an item passes it to TournamentUtil.SelectTournament.
 * OnSetup subscribes to the scroller's selection event, and OnTransitionOutComplete unsubscribes
 * and clears the scroller.
 */
using dortelor.tech;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_TournamentMode : UIScreen
{
    private ITournamentManager _TournamentManager = null;

    [SerializeField] private TournamentScrollerViewModel _TournamentScrollerVM;

    protected override void OnBackButtonUndefined()
    {
        ScreenManager.Instance.GoBackToScreen(Scenes.PlayMode);
    }

    /// <summary>
    /// Refreshes each tournament first so that State and TimeLeft are current for the comparison.
    /// Tournaments are ordered by ascending numeric State. Within the same unfinished state, less
    /// time left comes first, then ties are broken by title. Finished tournaments are ordered by
    /// title only. Example: two tournaments in the same unfinished state with 2h and 5h left put
    /// the 2h one first.
    /// </summary>
    private List<ITournament> GetSortedTournaments(ITournament[] tournaments)
    {
        // First add all
        List<ITournament> sortedTournaments = new List<ITournament>();
        foreach (ITournament t in tournaments)
        {
            t.Refresh();
            sortedTournaments.Add(t);
        }

        sortedTournaments.Sort(new Comparison<ITournament>(
        delegate (ITournament t1, ITournament t2)
        {
            int result = 0;

            // First order by state
            int t1Number = (int)t1.State;
            int t2Number = (int)t2.State;

            if (t1Number < t2Number)
            {
                result = -1;
            }
            else if (t1Number > t2Number)
            {
                result = 1;
            }
            else // Else if states are equal and not finished, show by least time left first
            {
                if (t1.State != TournamentCompletionState.Finished)
                {
                    result = t1.TimeLeft.CompareTo(t2.TimeLeft);
                    if (result == 0) // Then if dates are equal, alphabetize
                    {
                        result = t1.Title.CompareTo(t2.Title);
                    }
                }
                else // Else just alphabetize (Finished tournaments)
                {
                    result = t1.Title.CompareTo(t2.Title);
                }
            }

            return result;
        }));

        return sortedTournaments;
    }

    protected override void OnSetup(IModel model, bool cachedModel)
    {
        _TournamentManager = (ITournamentManager)model;

        if (_TournamentManager != null)
        {
            List<ITournament> sortedTournaments = GetSortedTournaments(_TournamentManager.Tournaments);
            
            List<ScrollerViewModelItem<ITournament>> viewModelItems = new List<ScrollerViewModelItem<ITournament>>();
            int itemNum = 0;
            for(int num = 0; num < sortedTournaments.Count; ++num)
            {
                ScrollerViewModelItem<ITournament> item = new ScrollerViewModelItem<ITournament>();
                item.Item = sortedTournaments[num];
                // Every tournament uses the first cell prefab.
                item.PrefabIndex = 0;
                viewModelItems.Add(item);

                // Match to initially selected, if any
                if(_TournamentManager.SelectedTournament != null && item.Item.Id == _TournamentManager.SelectedTournament.Id)
                {
                    // itemNum stays 0 when there is no selection or no Id match, so the scroller
                    // starts at the first item.
                    itemNum = num;
                }
            }

            _TournamentScrollerVM.Setup(viewModelItems, itemNum);
            _TournamentScrollerVM.OnItemSelectedEvent += OnSelectedTournament;
        }
    }

    private void OnSelectedTournament(ITournament selectedTournament)
    {
        TournamentUtil.SelectTournament(_TournamentManager, selectedTournament);
    }

    public override void OnTransitionInComplete()
    {
        _TournamentScrollerVM.OnTransitionInComplete();
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();

        // Removes the handler added in OnSetup, so a later setup does not leave two handlers
        // attached.
        _TournamentScrollerVM.OnItemSelectedEvent -= OnSelectedTournament;
        _TournamentScrollerVM.Clear();
    }


}
