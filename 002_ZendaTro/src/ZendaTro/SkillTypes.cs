namespace ZendaTro
{
    /// <summary>
    /// The five skills of PlayerDefs, then SpecialSkill, which also counts them (loops run up to
    /// it). INVALID is no skill.
    /// </summary>
    public enum SkillTypes
    {
        INVALID = -1,
        Speed = 0,
        Power,
        Vision,
        Awareness,
        Agility,
        SpecialSkill,
    }
}
