/*
 * Applies a named energy change to one energy pool of the user document. The refill names set the
 * pool to its tuned maximum, and increment and decrement move it by one.
 */
using ZendaTro.Util;
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    public static class Energy
    {
        private static Dictionary<string, int> nw;
        
        public static void ProvisionEnergy(ApiParams apiParams, GameStateData gameState, EnergyType type, string energyChangeType)
        {
            // The lambda looks the pool up again on every call, so each use reads the current user
            // document.
            Func<EnergyData> Target = () => gameState.GetDocument<UserData>(apiParams).GetEnergyByType(type);
            switch (energyChangeType)
            {
                case "GameEnergy_Refill":
                case "EventEnergy_Refill":
                case "EnergyRefill":
                    Target().SetEnergyLevel(apiParams, Target().GetEnergyMaxValue(apiParams.tuning), true);
                    break;
                case "EnergyIncrement":
                    Target().IncrementEnergyLevel(apiParams, 1);
                    break;
                case "EnergyDecrement":
                    Target().DecrementEnergyLevel(apiParams, 1);
                    break;
                default:
                    // An unknown change name is only logged, and the energy stays as it was.
                    Debug.Log("No implemenation yet for Energy Change Type: " + energyChangeType);
                    break;
            }
        }
    }
}
