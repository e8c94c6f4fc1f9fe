/*
 * Points a scene object at one transition area asset.
 */
using UnityEngine;

namespace Rowan.MapGeneration
{
    public class AreaList : MonoBehaviour
    {
        public AreaData transitionData;       
    }
}
