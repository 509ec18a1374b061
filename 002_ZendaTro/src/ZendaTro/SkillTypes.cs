namespace ZendaTro
{
    /// <summary>
    /// The five skills of PlayerDefs, then SpecialSkill, which also counts them (loops run up to
    /// it). Strength, Technique, Heading and Goalkeeping are other names for Power, Vision,
    /// Awareness and Agility.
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

        Undefined = INVALID,
        Strength = Power,
        Technique = Vision,
        Heading = Awareness,
        Goalkeeping = Agility,
    }
}
