/*
 * Fills a grid over xRange by zRange with tree prefabs: each cell draws a key from the weighted
 * tree list, and the ObjectRecycler turns it into a prefab. Each placement gets random position,
 * scale and rotation jitter, and then its material placers and aligners are refreshed.
 * UpdateLength clears the old children first, so each call, or the Refresh Placer menu item,
 * rebuilds the whole grid.
 */
using System.Collections.Generic;
using Lanretor.Recycler;
using Lanretor.Util;
using UnityEngine;

[ExecuteInEditMode]
public class TreeSmartPlacer : SmartPlacer
{
    public List<TreeItem> treeKeys;

    public Vector2 xRange;
    public Vector2 zRange;
    public float posY;

    public Vector3 spacing;

    public Vector3 oddRowOffset;

    [Header("Variance")]
    public Vector3 variance;

    [Header("Rotation Variance")]
    public Vector3 rotationVariance;

    [Header("Scale Values")]
    public Vector3 baseScale = Vector3.one;

    public Vector3 scaleVariance = Vector3.zero;

    [System.Serializable]
    public class TreeItem : WeightedItem<string> {}

    [ContextMenu("Refresh Placer")]
    public override void UpdateLength ()
    {
        base.UpdateLength();

        this.ClearChildren();

        // A zero spacing would never advance the loops below, so it places nothing.
        if(treeKeys.Count > 0 && spacing.x != 0 && spacing.z != 0)
        {
            // The grid's far z edge follows the slice length that MapSlice pushes into length.
            this.zRange.y = length;

            var randomizer = new WeightedRandomizer<string>();

            // A scene object tagged ObjectRecycler with an ObjectRecycler component must exist.
            var objectRecycler = GameObject.FindGameObjectWithTag("ObjectRecycler").GetComponent<ObjectRecycler>();

            foreach(var treeItem in treeKeys)
            {
                randomizer.AddItem(treeItem);
            }

            // Loop bounds are checked with the Contains extension; a negative spacing leaves the
            // range after the first step.
            for(float rowZ = zRange.x, row = 0; rowZ.Contains(zRange.x, zRange.y); rowZ += spacing.z, row++)
            {
                // The row counter starts at 0, so oddRowOffset lands on rows 0, 2, 4 and so on,
                // staggering alternate rows.
                bool isEvenRow = (row % 2) == 0;

                for(float columnX = xRange.x; columnX.Contains(xRange.x, xRange.y); columnX += spacing.x)
                {
                    GameObject prefab = objectRecycler.FindPrefab(randomizer.GetOne());
                    if(prefab != null)
                    {
                        GameObject placement = Instantiate(prefab);
                        placement.transform.SetParent(this.transform);

                        Vector3 posVariance = new Vector3(
                            Random.Range(-variance.x, variance.x),
                            Random.Range(-variance.y, variance.y),
                            Random.Range(-variance.z, variance.z));

                        // With column 5, row z 8, posY 0 and variance (1,0,1), a tree in row 0
                        // lands within 1 unit of (5, 0, 8), shifted by oddRowOffset.
                        placement.transform.localPosition = new Vector3(columnX, posY, rowZ) + posVariance + (isEvenRow ? oddRowOffset : Vector3.zero);

                        Vector3 scaleVariance = new Vector3(
                            Random.Range(-this.scaleVariance.x, this.scaleVariance.x),
                            Random.Range(-this.scaleVariance.y, this.scaleVariance.y),
                            Random.Range(-this.scaleVariance.z, this.scaleVariance.z));

                        // Each axis varies on its own, so trees can stretch unevenly; a variance
                        // larger than baseScale allows zero or negative scale.
                        placement.transform.localScale = this.baseScale + scaleVariance;

                        Vector3 rotationVariance = new Vector3(
                            Random.Range(-this.rotationVariance.x, this.rotationVariance.x),
                            Random.Range(-this.rotationVariance.y, this.rotationVariance.y),
                            Random.Range(-this.rotationVariance.z, this.rotationVariance.z));

                        placement.transform.localRotation = Quaternion.Euler(rotationVariance);

                        // These run after the transform is set, so they work from the final
                        // position, scale and rotation.
                        foreach (WeightedMaterialPlacer materialPlacer in placement.GetComponentsInChildren<WeightedMaterialPlacer>())
                        {
                            materialPlacer.Replace();
                        }

                        foreach (EditModeAligner aligner in placement.GetComponentsInChildren<EditModeAligner>())
                        {
                            aligner.Align();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the grid points without jitter or row offset, in world coordinates, with exclusive
    /// upper bounds. It returns early when a spacing is zero or negative, which would never end the
    /// loops, and for ranges over 40 by 120 units, which caps the number of cubes.
    /// </summary>
    public void OnDrawGizmos ()
    {
        if(xRange.y - xRange.x > 40)
        {
            return;
        }

        if(zRange.y - zRange.x > 120)
        {
            return;
        }

        if(spacing.x <= 0)
        {
            return;
        }

        if(spacing.z <= 0)
        {
            return;
        }

        for(var rowZ = zRange.x; rowZ < zRange.y; rowZ += spacing.z)
        {
            for (var columnX = xRange.x; columnX < xRange.y; columnX += spacing.x)
            {
                Gizmos.DrawCube(new Vector3(columnX, posY, rowZ), new Vector3(0.1f, 0.1f, 0.1f));
            }
        }
    }
}
