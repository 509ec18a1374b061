/*
 * Declares handlers for ball hitting ground, cutscene over and net-plane hits; the last gets the
 * hit position.
 */
using UnityEngine;

namespace Interactivity
{
  public delegate void BallHitGroundEventHandler();

  public delegate void CutsceneOverEventHandler();

  public delegate void NetPlaneHitByBallEventHandler(Vector3 hitPos);

}
