/*
 * Runs coroutines on the ManagerBehaviour singleton through static calls; before it is
 * initialized, StartCoroutine returns null and the stop methods do nothing.
 */
using UnityEngine;
using System.Collections;

namespace dalnevex.soccer
{
   public static class CoroutineManager
   {
       public static Coroutine StartCoroutine(IEnumerator routine)
       {
           Coroutine coroutine = null;

           if (dalnevex.soccer.ManagerBehaviour.Initialized)
           {
               // The coroutine belongs to that instance and stops if it is destroyed or its
               // GameObject deactivated.
               coroutine = dalnevex.soccer.ManagerBehaviour.Instance.StartCoroutine(routine);
           }

           return coroutine;
       }

       public static void StopCoroutine(Coroutine routine)
       {
           if (dalnevex.soccer.ManagerBehaviour.Initialized)
           {
               dalnevex.soccer.ManagerBehaviour.Instance.StopCoroutine(routine);
           }
       }

       public static void StopAllCoroutines()
       {
           if (dalnevex.soccer.ManagerBehaviour.Initialized)
           {
               dalnevex.soccer.ManagerBehaviour.Instance.StopAllCoroutines();
           }
       }
   }
}
