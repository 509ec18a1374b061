/*
 * Puts the Kochava component on its own GameObject with an app ID set and debug mode off.
 * Terminate destroys that object, and the pause and resume hooks do nothing.
 */
using UnityEngine;
using System;

using dortelor.tech;
using dortelor.game;

namespace dortelor.tech
{
    public static class ThirdPartyKochava
    {
        private static Kochava kochava;
        private static GameObject goKochava = null;

        public static void Initialize()
        {
            // Set your Kochava app ID
            Kochava.kochavaAppId = "KOCHAVA_APP_ID";

            goKochava = new GameObject("Kochava");
            kochava = goKochava.AddComponent<Kochava>(); 
            kochava.debugMode = false;
        }

        public static void Terminate()
        {
			// Destroys the GameObject and its component. The static kochava field still refers to
			// the destroyed component.
			UnityEngine.Object.Destroy(goKochava);
        }

        public static void OnApplicationPause()
        {
        }

        public static void OnApplicationResume()
        {
        }
    }
}
