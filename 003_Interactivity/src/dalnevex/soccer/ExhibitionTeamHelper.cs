using UnityEngine;

namespace dalnevex.soccer
{
  public static class ExhibitionTeamHelper
  {
    // This is suffixed with the actual id to have an ID in the format:
    // Team_ExhibitionTeam_<teamIDSuffix>
    private const string __EXHIBITION_TEAM_ID_PREFIX = "Team_ExhibitionTeam_";

    /// <summary>
    /// Builds an ID of the form Team_ExhibitionTeam_ followed by the given suffix.
    /// </summary>
    public static string BuildExhibitionTeamID(string teamIDSuffix)
    {
      return __EXHIBITION_TEAM_ID_PREFIX + teamIDSuffix;
    }
  }
}
