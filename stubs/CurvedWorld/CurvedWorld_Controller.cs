// Stand-in for the Curved World plug-in (VacuumShaders.CurvedWorld): the controller keeps the bend it is given.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public Vector3 bendSize;

        public void SetBend(Vector3 bend)
        {
            bendSize = bend;
        }
    }
}
