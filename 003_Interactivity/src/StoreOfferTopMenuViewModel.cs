using UnityEngine;
using TMPro;
using ZendaTro;

public class StoreOfferTopMenuViewModel : ViewModelBase<ClientInterfaces.IStoreOffer>
{

    [SerializeField]
    private TextMeshProUGUI RemainingTime;

    /// <summary>
    /// Seconds built up since the last refresh; reset to 0 after each refresh.
    /// </summary>
    float refreshDelay;
    readonly float refreshDelayLength = 1; //1 second

    /// <summary>
    /// Activation triggers OnEnable, but Model is already set, so the first countdown text waits
    /// for the next Update refresh.
    /// </summary>
    public override void Setup(ClientInterfaces.IStoreOffer model)
    {
        base.Setup(model);
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Refresh runs only while there is no model, and that hides the object straight away.
    /// </summary>
    void OnEnable()
    {
        if (Model == null)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        //make sure it is valid!
        if (Model == null)
        {
            gameObject.SetActive(false);
            return;
        }

        //make sure we still have offers to refer!
        StoreOfferClaimResult claimResult = Model.CanClaimOffer();
        // The offer hides once all offers are claimed; any other claim result keeps it shown.
        if (claimResult == StoreOfferClaimResult.AllOffersClaimed)
        {
            gameObject.SetActive(false);
            return;
        }

        //make sure we are not repeating any offers
        if (Model.IsOfferRepeating())
        {
            //no need to show these buttons
            gameObject.SetActive(false);
        }
        else
        {
            if (RemainingTime != null)
                RemainingTime.text = TimeSpanFormatHelper.Format(Model.GetOfferExpireTime() - ServerTime.UtcNow);
        }
    }

    void Update()
    {
        refreshDelay += Time.deltaTime;
        // Refreshes about once a second instead of every frame; leftover time beyond the second is
        // dropped.
        if (refreshDelay >= refreshDelayLength)
        {
            refreshDelay = 0;
            Refresh();
        }
    }

    public void OnClick()
    {
        if (Model != null)
        {
            // Clicks are ignored while a tutorial sequence is active.
            if (TutorialManagerBehaviour.IsTutorialSequenceFlowActive())
            {
                //to lock the click for the next step because it may initiate the tutorial arrow shows up here for a different click which we don't handle yet.
                return;
            }

            Debug.Assert(Model != null, "No offer exists to be shown!!!");
            ModalDialogManager.Instance.ShowOfferPackDialog(Model);
        }
    }
}
