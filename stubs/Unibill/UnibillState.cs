// Stand-in for Unibill's UnibillState: the outcome of Initialise, given to onBillerReady.
public enum UnibillState
{
    SUCCESS
}
