/*
 * Declares a matchmaker that reports its opponent count, whether it is complete, and a list of
 * match game states.
 */
using ZendaTro;
using dortelor.tech;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
///
///  Matchmaker -  Match Maker
///
///////////////////////////////////////////////////////////////////////////////
public interface IMatchmaker
{
  int GetNumOpponents();
  bool IsComplete();
  IList<GameStateData> GetMatches();
}
