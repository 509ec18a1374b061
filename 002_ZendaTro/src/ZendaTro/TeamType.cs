namespace ZendaTro
{
    /// <summary>
    /// The user (0) and the opponent; SIZE counts them. The other names are the same two teams as
    /// written in some screens.
    /// </summary>
    public enum TeamType
    {
        User = 0,
        Opponent,
        SIZE,

        NumTypes = SIZE,
        USER = User,
        user = User,
        eUser = User,
        UserTeam = User,
        Player = User,
        Home = User,
        HOME = User,
        Local = User,
        TEAM_Home = User,
        TEAMTYPE_HOME = User,
        Basic = User,
        OPPONENT = Opponent,
        ENEMY = Opponent,
        CPU = Opponent,
    }
}
