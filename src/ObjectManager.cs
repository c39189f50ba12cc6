/*
 * Acts as the shared registry for object pools, keyed by string, and loads two UI prefabs from
 * Resources in Start. ObjectPooler.CreatePool adds pools to this dictionary and attaches the pool
 * components to this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolveTec
{
    public class ObjectManager : Singleton<ObjectManager>
    {

        public string achievementPath;
        public GameObject achievementUI;

        public string abilityPath;
        public GameObject abilitytUI;

        Dictionary<string, ObjectPooler> objectPools;

        private void Start()
        {
            // Resources.Load returns null for a path that does not exist, and the as cast gives
            // null if the asset is not a GameObject.
            achievementUI = Resources.Load(achievementPath) as GameObject;
            abilitytUI = Resources.Load(abilityPath) as GameObject;
        }
        
        /// <summary>
        /// The dictionary is created on first access, so ObjectPools never returns null.
        /// </summary>
        public Dictionary<string, ObjectPooler> ObjectPools
            {
                get
                {
                    if (objectPools == null)
                    {
                        objectPools = new Dictionary<string, ObjectPooler>();
                    }

                    return objectPools;
                }
            }
    }
    
}
