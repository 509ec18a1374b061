/*
 * Defines a long-lived event record with id, revision, game id, owner, time and data, plus its
 * event types and the states of a request.
 */
namespace Sky
{
  public struct LongLivedEvent
  {
    public string _id;
    public string _rev;
    public string GameID;
    public LongLivedEventData Data;
    public double Time;
    public string Owner;
  }

  public enum LongLivedEventType
  {
    None,
    ThirdPartyReward,
    ThirdPartyVideoValidation
  }

  public enum RequestState
  {
    Unsent,
    Sent,
    Complete,
    Stale
  }
}
