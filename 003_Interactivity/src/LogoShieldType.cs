using UnityEngine;

/// <summary>
/// Names whose logo shield is meant: player, enemy or other.
/// </summary>
public enum LogoShieldType
{
  PLAYER,
  ENEMY,
  OTHER,
}
