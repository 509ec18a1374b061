/*
 * Drives the country catalog screen, which holds one button per country card set in a serialized
 * list. Initialize, MarkAllAsViewed and OnTransitionInComplete each walk the Country enum values
 * in order and, inside each country, its card sets in order, advancing one shared button index.
 * The list must therefore hold its buttons in that same order and have at least as many entries as
 * there are card sets in total. Initialize hands each button its country, its set, the player's
 * owned players for that set and the flag sprite. Pressing back marks every button as viewed.
 * Finishing the transition in lets each button present itself.
 */
using ZendaTro;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using dalnevex.soccer;

public class UIScreen_Catalog_Countries : UIScreen
{
	[SerializeField]
	private GameObject PRB_Button;

	[SerializeField]
	private Transform ButtonParentTransform;

    [SerializeField]
    private List<Button_Catalog_Countries> _countryList;

	public override IEnumerator Initialize ()
	{
		// The game state manager must be initialized before this screen is set up.
		Debug.Assert(Manager<GameStateManager>.Initialized);
		GameStateManager gsm = Manager<GameStateManager>.Instance;
		GameStateProxy playerProxy = gsm.GetGameStateProxy(TeamType.User);

    	int dataIndex = 0;
    	foreach (Country country in System.Enum.GetValues(typeof(Country)))
    	{
    		IList<int> cardSets = gsm.tuning.playerdb.GetCardSetsForCountry(country);
    		for (int i = 0; i < cardSets.Count; i ++)
    		{
	    		Sprite flagSprite = SpriteAtlasResolver.GetSprite("MainGui", country.ToString());
                int catalogcardset = cardSets[i];
                // Groups the player's whole collection by country and then by card set, then picks
                // this pair's list; the grouping is rebuilt for every card set in the loop.
                IList<CardCatalogPlayerData> collection = gsm.tuning.playerdb.GroupPlayerTemplateIdsByCountry(playerProxy.collection.GetItems())[country][catalogcardset];
                _countryList[dataIndex].Setup(country, catalogcardset, collection, flagSprite);
                dataIndex++;
    		}
    	}

        return base.Initialize();
	}

    private void MarkAllAsViewed()
    {
        int i = 0;
        foreach (Country country in System.Enum.GetValues(typeof(Country)))
        {
            IList<int> cardsets = Manager<GameStateManager>.Instance.tuning.playerdb.GetCardSetsForCountry(country);
            for (int j = 0; j < cardsets.Count; j++, i++)
            {
                Button_Catalog_Countries button = _countryList[i];
                if (button != null)
                {
                    button.MarkAsViewed();
                }
            }
        }
    }

	public override void BackButtonSelected()
	{
        MarkAllAsViewed();
        base.BackButtonSelected();
	}

    public override void OnTransitionInComplete()
    {
        bool audioPlayed = false;
        int buttonIndex = 0;
        foreach (Country country in System.Enum.GetValues(typeof(Country)))
        {
            IList<int> cardsets = Manager<GameStateManager>.Instance.tuning.playerdb.GetCardSetsForCountry(country);
            for (int i = 0; i < cardsets.Count; ++i)
            {
                bool audioTriggered = _countryList[buttonIndex].OnPresentButton(country, cardsets[i]);
                // OR-ing keeps the flag set once any button reports audio, so the two sounds below
                // play at most once per transition rather than once per button.
                audioPlayed |= audioTriggered;
                ++buttonIndex;
            }
        }

        if (audioPlayed)
        {
            AudioController.Play("CountryCardUpBurst");
            AudioController.Play("CountryCardUpCheer");
        }
    }

	/// <summary>
	/// The empty override means nothing runs here when the screen becomes invisible.
	/// </summary>
	public override void OnSceneBecameInvisible() {}
}
