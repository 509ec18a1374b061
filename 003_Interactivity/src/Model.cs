/// <summary>
/// Abstract IModel base that supplies only a settable string Id.
/// </summary>
public abstract class Model : IModel
{
  public string Id { get; set; }
}
