/*
 * Describes one placed map slice. Its length is snapped in the editor and then sets the z scale of
 * its Common group and the length of every SmartPlacer under it. At runtime the slice manager
 * fills in its IDs and its last-in-area flag, and calls Recycle before destroying it so child
 * recyclable placers give their objects back.
 */
using UnityEngine;

namespace Rowan.MapGeneration
{
    public class MapSlice : MonoBehaviour
    {
        [Range(1, 320), Tooltip("Length of Slice, 20 is default")]
        public float sliceLength = 20;

        private float maxSliceLength = 20;

        public float sliceDifficulty;
        public ChaserPath chaserPath;

        [HideInInspector]
        public bool lastSliceInArea;
        [HideInInspector]
        public string sliceID;
        [HideInInspector]
        public string areaID;

        private float sliceDivisor = 4;

        public bool showActual = true;

        private void OnValidate ()
        {
            // The length snaps down to a multiple of 4: 23 becomes 20, and anything under 4
            // becomes 0.
            int factor = (int)(this.sliceLength / sliceDivisor);
            this.sliceLength = factor * sliceDivisor;

            // The scale is relative to 20 units, so a 40-unit slice gets z scale 2.
            float scaleValue = this.sliceLength / maxSliceLength;

            Transform group = transform.Find("Common");
            if(group)
            {
                var scale = group.transform.localScale;
                scale.z = scaleValue;
                group.transform.localScale = scale;
            }

            SmartPlacer[] placers = this.GetComponentsInChildren<SmartPlacer>();
            foreach (SmartPlacer item in placers)
            {
                item.length = this.sliceLength;
            }
        }

        public void OnPrefabSave ()
        {

        }

        public void Recycle ()
        {
            ReturnPlacers();
        }

        public void ReturnPlacers()
        {
            var placers = this.GetComponentsInChildren<Lanretor.Recycler.RecyclablePlacer>();
            foreach (var item in placers)
            {
                item.Return();
            }
        }

        public void ReplacePlacers()
        {
            var placers = this.GetComponentsInChildren<Lanretor.Recycler.RecyclablePlacer>();
            foreach (var item in placers)
            {
                item.Replace();
            }
        }
    }
}
