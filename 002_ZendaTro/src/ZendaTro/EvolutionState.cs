namespace ZendaTro
{
    /// <summary>
    /// 0 is a card that has not evolved; Ace is an evolved card, and code tests state >= Ace.
    /// </summary>
    public enum EvolutionState
    {
        Ace = 1,
    }
}
