using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UI = UnityEngine.UI;
using dalnevex.soccer;
using dortelor.loaders.images;

/// <summary>
/// Team crest tinted from the home or enemy team's palette. All live instances are kept in a static
/// registry so UpdateShields can recolour them on demand.
/// </summary>
public class LogoShield : MonoBehaviour 
{
    [SerializeField] private UI.Image primary;
    [SerializeField] private UI.Image secondary;
    [SerializeField] private UI.Image tertiary;

    [SerializeField] private LogoShieldType type;

    ZendaTro.TeamTextureData colorSet;

	// Use this for initialization
	void Start () 
    {
        // Registration happens only in Start, so a shield that exists through a reboot is dropped
        // from the list and misses later UpdateShields calls.
        if (!_shields.Contains(this))
        {
            _shields.Add(this);
        }
    }

    void OnDestroy()
    {
        if (_shields.Contains(this))
        {
            _shields.Remove(this);
        }
    }

    //   The following is used to allow the shields to update themselves when needed instead of doing
    //   it in the Update routine.

    // This list must be referenced by all instances of this component.
    private static List<LogoShield> _shields = new List<LogoShield>();

    /// <summary>
    /// Adds listeners
    /// </summary>
    void OnEnable()
    {
        UpdateCurrentColorSet();

        // The flag gates only the first subscription. The line after it always adds Reboot, while
        // OnDisable removes both in the same way.
        if (!NoEventListeners)
        {
            EventManager.AddListener <RebootEvent>(Reboot);
        }

        EventManager.AddListener<RebootEvent>(Reboot);
    }

    /// <summary>
    /// Removes listeners
    /// </summary>
    void OnDisable()
    {
        if (!NoEventListeners)
        {
            EventManager.RemoveListener <RebootEvent>(Reboot);
        }

        EventManager.RemoveListener<RebootEvent>(Reboot);
    }

    [SerializeField] bool NoEventListeners;

    /// <summary>
    /// Empties the registry shared by all instances. Any single shield's listener clears it for
    /// every shield.
    /// </summary>
    void Reboot(RebootEvent e, object target)
    {
        // Since this is a static list, we need to make sure we dump the items within
        if (_shields != null)
        {
            _shields.Clear();
        }
    }

    /// <summary>
    /// Call this method when the game changes so that color sets are updated for this component.
    /// </summary>
    public static void UpdateShields()
    {
        // Entries can be destroyed Unity objects that still sit in the list, so Unity's null check
        // skips them.
        foreach (var shield in _shields)
        {
            if (shield != null)
            {
                shield.UpdateCurrentColorSet();
            }
        }
    }

    /// <summary>
    /// Calls the appropriate color set based on the type of shield that has been selected.
    /// </summary>
    public void UpdateCurrentColorSet()
    {
        if (type == LogoShieldType.PLAYER)
        {
            AssignLocalPlayerColorSet();
        }
        else if (type == LogoShieldType.ENEMY)
        {
            AssignEnemyPlayerColorSet();
        }
    }

    /// <summary>
    /// Grabs the local player's teams data and assigns the colors to the Logo Shield
    /// </summary>
    public void AssignLocalPlayerColorSet()
    {
        ZendaTro.GameStateProxy colorSource_home = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
        if (colorSource_home != null)
        {
            AssignColorSet(colorSource_home.userTeam);
        }
    }

    /// <summary>
    /// Grabs the enemy player's team data and assigns the colors to the Logo Shield
    /// </summary>
    public void AssignEnemyPlayerColorSet()
    {
        ZendaTro.GameStateProxy colorSource_enemy = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.Opponent);
        if (colorSource_enemy != null)
        {
            AssignColorSet(colorSource_enemy.userTeam);
        }
    }

    /// <summary>
    /// Assigns a color set for this logo shield from a team
    /// </summary>
    /// <param name="team">Team selected to assign color set of</param>
    public void AssignColorSet(ZendaTro.TeamData team)
    {
        if (team != null)
        {
            var gameState = Manager<GameStateManager>.Instance;

            // The colour set is cleared first, so a team with neither id leaves the old image
            // colours but no colorSet.
            colorSet = null;

            // A palette takes precedence over a texture. Both lookups are indexers and throw if
            // the id is absent.
            if (team.paletteId != null)
            {
                AssignColorSet(gameState.tuning.texturedb.Palettes[team.paletteId]);
            }
            else if (team.textureId != null)
            {
                AssignColorSet(gameState.tuning.texturedb.Textures[team.textureId]);
            }
        }
    }

    /// <summary>
    /// Assigns the color set of the team data to use to update the colors of the primary, secondard, and tertiary colors of this item.
    /// </summary>
    /// <param name="newColorSet">Color set to use to update colors</param>
    public void AssignColorSet(ZendaTro.TeamTextureData newColorSet)
    {
        colorSet = newColorSet;

        if (colorSet != null)
        {
            // Colours come from fixed texture keys, so the colour set must contain "jerseys_0" and
            // "shorts_0".
            primary.color = ImageCombiner.ToUnityColor(colorSet.textures["jerseys_0"].back.color);
            secondary.color = ImageCombiner.ToUnityColor(colorSet.textures["shorts_0"].back.color);
            tertiary.color = ImageCombiner.ToUnityColor(colorSet.textures["jerseys_0"].primary.color);
        }
    }
}
